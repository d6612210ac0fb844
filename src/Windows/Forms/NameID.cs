/*
 * Reads font names from TrueType and OpenType files. Small classes mirror the files' binary
 * structures, and typed ArrayList and Hashtable subclasses cast their items. OpenTypeFontReader
 * opens a file and checks its first four bytes for the collection tag. It returns one OpenTypeFont
 * per contained face, each read and given its name IDs from the same open stream.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;

namespace SybeVo.Windows.Forms
{
	#region structs
	internal class TTFOffsetTable
	{
		public ushort MajorVersion;
		public ushort MinorVersion;
		public ushort NumOfTables;
		public ushort SearchRange;
		public ushort EntrySelector;
		public ushort RangeShift;
		public long Position;
	}

	/// <summary>
	/// Font collection header: after the tag come the version words, then NumFonts and one start
	/// offset per font in OffsetTable.
	/// </summary>
	internal class TTCHeader
	{
		public ushort MajorVersion;
		public ushort MinorVersion;
		public long NumFonts;
		public long[] OffsetTable;
		public long Position;
	}

	internal class TableDirectory
	{
		public long CheckSum;
		public long Offset;
		public long Length;
		public long Position;
		public string Tag = string.Empty;
	}

	internal class NamingTable
	{
		public ushort FormatSelector;
		public ushort NumberOfNameRecords;
		public ushort StorageOffset;
		public long Position;
	}

	internal class NameRecord
	{
		public ushort PlatformID;
		public ushort EncodingID;
		public ushort LanguageID;
		public ushort NameID;
		public ushort StringLength;
		public ushort StringOffset;
		public long Position;
		public string Value = string.Empty;
	}

	/// <summary>
	/// Name strings for one font; fields start empty rather than null.
	/// </summary>
	public class NameID
	{
		public string Copyright = string.Empty;
		public string FamilyName = string.Empty;
		public string SubFamilyName = string.Empty;
		public string UID = string.Empty;
		public string FullFontName = string.Empty;
		public string Version = string.Empty;
		public string PostscriptName = string.Empty;
		public string Trademark = string.Empty;
	}
	#endregion

	#region arrays
	/// <summary>
	/// The indexers only cast, so an item of another type fails on read with InvalidCastException,
	/// not when it is added.
	/// </summary>
	internal class NameRecordArray : System.Collections.ArrayList
	{
		public NameRecord this[int index]
		{
			get { return (NameRecord)base[index]; }
			set { base[index] = value; }
		}
	}

	internal class TableDirectoryTable : System.Collections.Hashtable
	{
		public TableDirectory this[object key]
		{
			get { return (TableDirectory)base[key]; }
			set { base[key] = value; }
		}
	}

	internal class OpenTypeCollection : System.Collections.ArrayList
	{
		public OpenTypeFont this[int index]
		{
			get { return (OpenTypeFont)base[index]; }
			set { base[index] = value; }
		}
	}
	#endregion

	#region OpenTypeFontReader
	internal class OpenTypeFontReader
	{
		private FileStream File = null;

		public OpenTypeFontReader(){}
		public OpenTypeFontReader( string path )
		{
			this.Open( path );
		}
		public void Open( string path )
		{
			this.File = new FileStream( path,
				FileMode.Open,
				FileAccess.Read );
		}
		public void Close()
		{
			this.File.Close();
		}

		public long Position
		{
			set{ this.File.Position = value; }
			get{ return( this.File.Position ); }
		}

		public bool IsTTC()
		{
			return( this.IsTTC( this.File ) );
		}
		/// <summary>
		/// Rewinds before reading the tag. On a match the stream is left after the tag, which
		/// GetTTCHeader seeks past anyway. Otherwise it rewinds again so ReadTTF starts at zero.
		/// The BinaryReader is left open, since closing a BinaryReader closes its stream.
		/// </summary>
		public bool IsTTC( FileStream fs )
		{
			BinaryReader br = new BinaryReader( fs );
			fs.Position = 0;

			if(new string( br.ReadChars( 4 )).Equals( "ttcf" ))
			{
				return true;
			}
			else
			{
				fs.Position = 0;
				return false;
			}
		}

		public OpenTypeFont[] Read()
		{
			if( this.IsTTC() )
			{
				return( this.ReadTTC() );
			}
			else
			{
				return( this.ReadTTF() );
			}
		}
		private OpenTypeFont[] ReadTTC()
		{
			ArrayList fonts = new ArrayList();
			TTCHeader h = GetTTCHeader( this.File );

			for(int i=0; i<h.OffsetTable.Length; i++)
			{
				OpenTypeFont font = new OpenTypeFont();
				font.Read( this.File, h.OffsetTable[i] );
				font.GetNameID( this.File );
				fonts.Add( font );
			}

			return (OpenTypeFont[])fonts.ToArray( typeof( OpenTypeFont ) );
		}
		/// <summary>
		/// Font files store these fields big-endian, so raw bytes pass through the OpenTypeFont
		/// swap helpers. For example, a two-font collection gives NumFonts 2 and two offsets
		/// read right after.
		/// </summary>
		private TTCHeader GetTTCHeader( FileStream fs )
		{
			TTCHeader h = new TTCHeader();
			BinaryReader br = new BinaryReader( fs );

			fs.Seek( 4, SeekOrigin.Begin );
			h.Position = fs.Position;
			h.MajorVersion = OpenTypeFont.SwapShort( br.ReadBytes( 2 ));
			h.MinorVersion = OpenTypeFont.SwapShort( br.ReadBytes( 2 ));
			h.NumFonts = OpenTypeFont.SwapInt( br.ReadBytes( 4 ));
			h.OffsetTable = new long[h.NumFonts];
			for(int i=0; i<h.NumFonts; i++)
			{
				h.OffsetTable[i] = OpenTypeFont.SwapInt( br.ReadBytes( 4 ));
			}

			return (h);
		}

		/// <summary>
		/// Reads one face from where IsTTC left the stream, offset zero.
		/// </summary>
		private OpenTypeFont[] ReadTTF()
		{
			ArrayList fonts = new ArrayList();
			OpenTypeFont font = new OpenTypeFont();

			font.Read( this.File );
			font.GetNameID( this.File );
			fonts.Add( font );

			return (OpenTypeFont[])fonts.ToArray( typeof( OpenTypeFont ) );
		}
	}
	#endregion
}
