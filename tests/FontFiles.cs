/*
 * Writes small font files for the tests: each face holds only a 'name' table, with Windows-platform
 * US English records and, where given, a Japanese full name.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

static class FontFiles
{
	public static void Ttf( string path, string family, string full, string japanese = null )
	{
		File.WriteAllBytes( path, Face( 0, family, full, japanese ) );
	}

	/// <summary>
	/// A collection of faces given as family and full name pairs.
	/// </summary>
	public static void Ttc( string path, params string[] names )
	{
		// The names come in family and full-name pairs, so an odd last name is ignored.
		int count = names.Length / 2;
		List<byte> file = new List<byte>( Encoding.ASCII.GetBytes( "ttcf" ) );
		List<byte> faces = new List<byte>();
		U16( file, 1 ); U16( file, 0 ); U32( file, count );
		for(int i=0; i<count; i++)
		{
			// The collection header takes 12 bytes, then 4 bytes per face offset. With two faces,
			// the first face starts at 20. Because "Beta" and "Beta Mono" take 26 bytes of
			// strings, that face is 84 bytes long and the next one starts at 104.
			long start = 12 + 4 * count + faces.Count;
			U32( file, start );
			faces.AddRange( Face( start, names[2 * i], names[2 * i + 1], null ) );
		}
		file.AddRange( faces );
		File.WriteAllBytes( path, file.ToArray() );
	}

	static byte[] Face( long start, string family, string full, string japanese )
	{
		List<byte> records = new List<byte>();
		List<byte> strings = new List<byte>();
		Record( records, strings, 0x0409, 1, family );
		Record( records, strings, 0x0409, 4, full );
		if(japanese != null)
		{
			Record( records, strings, 0x0411, 4, japanese );
		}
		List<byte> face = new List<byte>();
		// This offset table is 12 bytes with one table. Its 16-byte directory entry follows, so
		// the 'name' table begins 28 bytes into the face.
		U32( face, 0x00010000 ); U16( face, 1 ); U16( face, 16 ); U16( face, 0 ); U16( face, 0 );
		face.AddRange( Encoding.ASCII.GetBytes( "name" ) );
		// The offset must be absolute within the file, because the reader seeks to it from the
		// file's start; that is why start is added.
		U32( face, 0 ); U32( face, start + 28 ); U32( face, 6 + records.Count + strings.Count );
		// Each record is 12 bytes, and the strings follow the 6-byte header and the records.
		U16( face, 0 ); U16( face, records.Count / 12 ); U16( face, 6 + records.Count );
		face.AddRange( records );
		face.AddRange( strings );
		return face.ToArray();
	}

	static void Record( List<byte> records, List<byte> strings, int language, int nameID, string value )
	{
		byte[] text = Encoding.BigEndianUnicode.GetBytes( value );
		U16( records, 3 ); U16( records, 1 ); U16( records, language ); U16( records, nameID );
		// Offsets count from the start of the string storage, in bytes of UTF-16 big-endian text.
		U16( records, text.Length ); U16( records, strings.Count );
		strings.AddRange( text );
	}

	static void U16( List<byte> b, int v )
	{
		b.Add( (byte)(v >> 8) );
		b.Add( (byte)v );
	}

	static void U32( List<byte> b, long v )
	{
		// The high half is written first, giving big-endian order, and the byte casts keep only
		// the low 8 bits of each part.
		U16( b, (int)(v >> 16) );
		U16( b, (int)v );
	}
}
