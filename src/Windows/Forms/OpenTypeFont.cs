/*
 * One face of a TrueType or OpenType file: its offset table, its table directory keyed by tag and
 * the name strings of its 'name' table. Font files store numbers big-endian, so every field passes
 * through SwapShort or SwapInt.
 */
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;

namespace SybeVo.Windows.Forms
{
	internal class OpenTypeFont
	{
		/// <summary>
		/// Windows プラットフォーム
		/// </summary>
		private const ushort WindowsPlatformID = 3;
		/// <summary>
		/// 英語(米国)
		/// </summary>
		private const ushort DefaultLanguageID = 0x0409;

		private TableDirectoryTable TableDirectories = new TableDirectoryTable();
		public NameID DefaultNameID = new NameID();
		public NameID CurrentCultureNameID = new NameID();
		public string FontPath = string.Empty;

		public void Read( FileStream fs )
		{
			this.Read( fs, fs.Position );
		}
		/// <summary>
		/// Reads the offset table at offset, then one directory entry per table.
		/// </summary>
		public void Read( FileStream fs, long offset )
		{
			BinaryReader br = new BinaryReader( fs );
			TTFOffsetTable table = new TTFOffsetTable();

			this.FontPath = fs.Name;
			fs.Seek( offset, SeekOrigin.Begin );
			table.Position = fs.Position;
			table.MajorVersion = SwapShort( br.ReadBytes( 2 ));
			table.MinorVersion = SwapShort( br.ReadBytes( 2 ));
			table.NumOfTables = SwapShort( br.ReadBytes( 2 ));
			table.SearchRange = SwapShort( br.ReadBytes( 2 ));
			table.EntrySelector = SwapShort( br.ReadBytes( 2 ));
			table.RangeShift = SwapShort( br.ReadBytes( 2 ));

			for(int i=0; i<table.NumOfTables; i++)
			{
				TableDirectory dir = new TableDirectory();
				dir.Position = fs.Position;
				dir.Tag = Encoding.ASCII.GetString( br.ReadBytes( 4 ));
				dir.CheckSum = SwapInt( br.ReadBytes( 4 ));
				dir.Offset = SwapInt( br.ReadBytes( 4 ));
				dir.Length = SwapInt( br.ReadBytes( 4 ));
				this.TableDirectories[dir.Tag] = dir;
			}
		}

		/// <summary>
		/// Reads the 'name' table and fills DefaultNameID from the Windows US English records and
		/// CurrentCultureNameID from the Windows records in the current culture's language.
		/// </summary>
		public void GetNameID( FileStream fs )
		{
			BinaryReader br = new BinaryReader( fs );
			TableDirectory dir = this.TableDirectories["name"];
			NamingTable table = new NamingTable();
			NameRecordArray records = new NameRecordArray();

			fs.Seek( dir.Offset, SeekOrigin.Begin );
			table.Position = fs.Position;
			table.FormatSelector = SwapShort( br.ReadBytes( 2 ));
			table.NumberOfNameRecords = SwapShort( br.ReadBytes( 2 ));
			table.StorageOffset = SwapShort( br.ReadBytes( 2 ));

			for(int i=0; i<table.NumberOfNameRecords; i++)
			{
				NameRecord rec = new NameRecord();
				rec.Position = fs.Position;
				rec.PlatformID = SwapShort( br.ReadBytes( 2 ));
				rec.EncodingID = SwapShort( br.ReadBytes( 2 ));
				rec.LanguageID = SwapShort( br.ReadBytes( 2 ));
				rec.NameID = SwapShort( br.ReadBytes( 2 ));
				rec.StringLength = SwapShort( br.ReadBytes( 2 ));
				rec.StringOffset = SwapShort( br.ReadBytes( 2 ));
				records.Add( rec );
			}

			int lcid = CultureInfo.CurrentCulture.LCID;
			for(int i=0; i<records.Count; i++)
			{
				NameRecord rec = records[i];
				//Windows プラットフォームの文字列は UTF-16 ビッグエンディアン
				if(rec.PlatformID != WindowsPlatformID)
				{
					continue;
				}
				fs.Seek( dir.Offset + table.StorageOffset + rec.StringOffset, SeekOrigin.Begin );
				rec.Value = Encoding.BigEndianUnicode.GetString( br.ReadBytes( rec.StringLength ));
				if(rec.LanguageID == DefaultLanguageID)
				{
					SetNameID( this.DefaultNameID, rec );
				}
				if(rec.LanguageID == lcid)
				{
					SetNameID( this.CurrentCultureNameID, rec );
				}
			}
		}

		private static void SetNameID( NameID id, NameRecord rec )
		{
			switch(rec.NameID)
			{
				case 0:
					id.Copyright = rec.Value;
					break;
				case 1:
					id.FamilyName = rec.Value;
					break;
				case 2:
					id.SubFamilyName = rec.Value;
					break;
				case 3:
					id.UID = rec.Value;
					break;
				case 4:
					id.FullFontName = rec.Value;
					break;
				case 5:
					id.Version = rec.Value;
					break;
				case 6:
					id.PostscriptName = rec.Value;
					break;
				case 7:
					id.Trademark = rec.Value;
					break;
			}
		}

		public static ushort SwapShort( byte[] b )
		{
			return (ushort)(( b[0] << 8 ) | b[1] );
		}

		public static long SwapInt( byte[] b )
		{
			return ((long)b[0] << 24) | ((long)b[1] << 16) | ((long)b[2] << 8) | b[3];
		}
	}

	/// <summary>
	/// Sorts faces by the name the dialog lists: the current culture's full name, else the default
	/// one.
	/// </summary>
	internal class OpenTypeFontComparer : IComparer
	{
		public int Compare( object x, object y )
		{
			return string.Compare( GetFontName( (OpenTypeFont)x ), GetFontName( (OpenTypeFont)y ));
		}

		private static string GetFontName( OpenTypeFont font )
		{
			if(font.CurrentCultureNameID.FullFontName.Length > 0)
			{
				return font.CurrentCultureNameID.FullFontName;
			}
			return font.DefaultNameID.FullFontName;
		}
	}
}
