using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Text;

namespace SybeVo.GetFileInfo.FontDialog
{
	/// <summary>
	/// This class enumerates string data from a specified dll file.
	/// 指定されたDLLファイルから文字列データ列挙するクラスです。
	/// </summary>
	public partial class ReadDLLResources
	{
		#region DLL Imports
		[DllImport("coredll.dll", EntryPoint = "LoadLibrary")]
		internal extern static IntPtr _LoadLibrary(string lpFileName);
		[DllImport("coredll.dll", EntryPoint = "FreeLibrary")]
		internal extern static bool _FreeLibrary(IntPtr hModule);

		[DllImport("coredll.dll", EntryPoint = "LoadResource")]
		internal extern static IntPtr _LoadResource(IntPtr hModule, IntPtr hResInfo);
		[DllImport("coredll.dll", EntryPoint = "LoadString")]
		private extern static IntPtr _LoadString(IntPtr HInstance, int uID, StringBuilder lpBuffer, int nBufferMax);

		[DllImport("coredll.dll", EntryPoint = "LoadMenuW")]
		internal extern static IntPtr _LoadMenuW(IntPtr HInstance, int lpString);
		[DllImport("Coredll.dll", EntryPoint = "GetMenuItemInfoW")]
		private extern static bool _GetMenuItemInfoW(IntPtr hMenu, int uItem, bool fByPosition, ref MENUITEMINFO lpmii);
		#endregion

		#region Constant
		const int stringBufferLength = 2048;
		const int menuStringBufferLength = 256;
		const uint MIIM_TYPE = 0x00000010;
		const uint MFT_STRING = 0x00000000;
		#endregion

		#region LoadString()
		/// <summary>
		/// Returns a string resource from a specified dll file.
		/// </summary>
		/// <param name="dllname">Dll file name.</param>
		/// <param name="id">String resource ID.</param>
		/// <returns>String resource.</returns>
		public static string LoadString(string dllname, int id)
		{
			string[] retstring;
			// Returns an empty string both when the library cannot be loaded and when the ID has
			// no string.
			retstring = ReadDLLResources.LoadString(dllname, new int[] { id });
			if (retstring.Length > 0)
			{
				return retstring[0];
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns a arraystring resource from a specified dll file.
		/// </summary>
		/// <param name="dllname">Dll file name.</param>
		/// <param name="id">String resource ID array.</param>
		/// <returns>String resource array.</returns>
		public static string[] LoadString(string dllname, int[] id)
		{
			IntPtr strLength = IntPtr.Zero;
			IntPtr ptrLibrary;
			StringBuilder strBuffer = new StringBuilder(stringBufferLength);
			ArrayList ret = new ArrayList();
			int i;
			string[] retString;

			// Get the dll file handle.
			try
			{
				ptrLibrary = ReadDLLResources._LoadLibrary(dllname);
				// A zero handle means the library was not found; callers receive an empty array,
				// never null, and test its Length.
				if (ptrLibrary.Equals(IntPtr.Zero))
				{
					return new string[0];
				}
			}
			catch (Exception e)
			{
				e.ToString();
				return new string[0];
			}
			// Reads string resources.
			for (i = 0; i < id.Length; i++)
			{
				try
				{
					// The count passed here is in characters and matches the StringBuilder
					// capacity of 2048. A return value of zero means there is no string for this
					// ID.
					strLength = ReadDLLResources._LoadString(ptrLibrary, id[i], strBuffer, stringBufferLength);
					// An empty entry is added even when nothing is found, so result index i always
					// matches id[i].
					ret.Add((strLength.ToInt32() != 0) ? strBuffer.ToString() : string.Empty);
				}
				catch (Exception e)
				{
					e.ToString();
					ret.Add(string.Empty);
				}
			}
			// Returns the aquired string resources.
			try
			{
				ReadDLLResources._FreeLibrary(ptrLibrary);
				// The library is released only after every ID has been read, because the buffer is
				// reused between calls.
				retString = (string[])ret.ToArray(typeof(string));
			}
			catch (Exception e)
			{
				e.ToString();
				retString = new string[0];
			}
			return retString;
		}

		/// <summary>
		/// Returns a arraystring resource from a specified dll file.
		/// </summary>
		/// <param name="dllname">Dll file name.</param>
		/// <param name="startid">First string resource ID.</param>
		/// <param name="endid">Last string resource ID.</param>
		/// <returns>String resource array.</returns>
		public static string[] LoadString(string dllname, int startid, int endid)
		{
			IntPtr strLength;
			IntPtr ptrLibrary;
			StringBuilder strBuffer = new StringBuilder(stringBufferLength);
			ArrayList ret = new ArrayList();
			int i;
			string[] retString;

			// Gets the dll file handle.
			try
			{
				ptrLibrary = ReadDLLResources._LoadLibrary(dllname);
				if (ptrLibrary.Equals(IntPtr.Zero))
				{
					return new string[0];
				}
			}
			catch (Exception e)
			{
				e.ToString();
				return new string[0];
			}
			// Reads string resources.
			for (i = startid; i < endid + 1; i++)
			{
				try
				{
					strLength = ReadDLLResources._LoadString(ptrLibrary, i, strBuffer, stringBufferLength);
					ret.Add((strLength.ToInt32() != 0) ? strBuffer.ToString() : string.Empty);
				}
				catch (Exception e)
				{
					e.ToString();
					ret.Add(string.Empty);
				}
			}
			// Returns the aquired string resources.
			try
			{
				ReadDLLResources._FreeLibrary(ptrLibrary);
				retString = (string[])ret.ToArray(typeof(string));
			}
			catch (Exception e)
			{
				e.ToString();
				retString = new string[0];
			}
			return retString;
		}

		/// <summary>
		/// Returns a all string resource from a specified dll file.
		/// </summary>
		/// <param name="dllname">Dll file name.</param>
		/// <returns>String and Id.</returns>
		public static Hashtable LoadString(string dllname)
		{
			IntPtr strLength;
			IntPtr ptrLibrary;
			Hashtable hashString = new Hashtable();
			StringBuilder strBuffer = new StringBuilder(stringBufferLength);

			// Gets the dll file handle.
			try
			{
				ptrLibrary = ReadDLLResources._LoadLibrary(dllname);
				if (ptrLibrary.Equals(IntPtr.Zero))
				{
					return new Hashtable();
				}
			}
			catch (Exception e)
			{
				e.ToString();
				return new Hashtable();
			}
			// Reads string resources.
			for (int i = 0; i < 65535; i++)
			{
				strLength = ReadDLLResources._LoadString(ptrLibrary, i, strBuffer, stringBufferLength);
				if (strLength.ToInt32() != 0)
				{
					hashString.Add(i.ToString(), strBuffer.ToString());
				}
			}
			// Returns the aquired string resources.
			try
			{
				ReadDLLResources._FreeLibrary(ptrLibrary);
				return hashString;
			}
			catch (Exception e)
			{
				e.ToString();
				return new Hashtable();
			}
		}
		#endregion

		#region LoadMenuString()
		/// <summary>
		/// Returns a menu string resource from a specified dll file.
		/// </summary>
		/// <param name="dllName">Dll file name.</param>
		/// <param name="menuName">The menu name parameter</param>
		/// <param name="menuID">The menu id parameter</param>
		/// <returns>String resource.</returns>
		public static string LoadMenuString(string dllName, int menuName, int menuID)
		{
			string[] retstring;
			retstring = ReadDLLResources.LoadMenuString(dllName, new LoadMenuStringsParameter[] { new LoadMenuStringsParameter(menuName, menuID)});
			if (retstring.Length > 0)
			{
				return retstring[0];
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns a menu string resource from a specified dll file.
		/// </summary>
		/// <param name="dllName">Dll file name.</param>
		/// <param name="param">The menu Metadata.</param>
		/// <returns>String resource.</returns>
		public static string[] LoadMenuString(string dllName, LoadMenuStringsParameter[] param)
		{
			// A Length is never negative, so this exception is never thrown.
			if (param.Length < 0)
			{
				throw new ArgumentException();
			}
			IntPtr ptrLibrary;
			ArrayList retString = new ArrayList();
			// Gets the dll file handle.
			try
			{
				// A zero handle is not checked here, so each lookup receives that handle. The
				// finally block still frees it.
				ptrLibrary = ReadDLLResources._LoadLibrary(dllName);
			}
			catch (Exception e)
			{
				e.ToString();
				return new string[0];
			}
			try
			{
				for (int i = 0; i < param.Length; i++)
				{
					retString.Add(GetMenuString(ptrLibrary, param[i]));
				}
				return (string[])retString.ToArray(typeof(string));
			}
			finally
			{
				ReadDLLResources._FreeLibrary(ptrLibrary);
			}
		}

		/// <summary>
		/// Returns the text of menu item param.ID in menu param.Name, or an empty string.
		/// </summary>
		private static string GetMenuString(IntPtr ptrLibrary, LoadMenuStringsParameter param)
		{
			MENUITEMINFO mii = new MENUITEMINFO();
			mii.cbSize = (uint)Marshal.SizeOf(typeof(MENUITEMINFO));
			mii.fMask = MIIM_TYPE;
			mii.fType = MFT_STRING;
			mii.dwTypeData = new StringPtr(new string('\0', menuStringBufferLength));
			mii.cch = menuStringBufferLength;
			try
			{
				IntPtr ptrMenu = ReadDLLResources._LoadMenuW(ptrLibrary, param.Name);
				if (!ReadDLLResources._GetMenuItemInfoW(ptrMenu, param.ID, false, ref mii))
				{
					return string.Empty;
				}
				return mii.dwTypeData.ToString();
			}
			finally
			{
				mii.Dispose();
			}
		}

		private struct MENUITEMINFO : IDisposable
		{
			public uint cbSize;

			public uint fMask;

			public uint fType;

			public uint fState;

			public int wID;

			public int hSubMenu;

			public int hbmpChecked;

			public int hbmpUnchecked;

			public int dwItemData;

			public StringPtr dwTypeData;

			public uint cch;

			public int hbmpItem;

			#region IDisposable Members

			public void Dispose()
			{
				dwTypeData.Free();
			}

			#endregion
		}

		public class LoadMenuStringsParameter
		{
			public int Name = 0;
			public int ID = 0;

			public LoadMenuStringsParameter(int Name, int ID)
			{
				this.Name = Name;
				this.ID = ID;
			}
		}

		class ManagedStringPointer
		{
			[DllImport("Coredll.dll", SetLastError = true)]
			static extern IntPtr LocalAlloc(int uFlags, int uBytes);

			/// <summary>
			/// LPTR is LMEM_FIXED combined with LMEM_ZEROINIT, giving fixed memory that starts
			/// zeroed.
			/// </summary>
			const int LPTR = LMEM_FIXED | LMEM_ZEROINIT;
			public static IntPtr AllocHLocal(int cb)
			{
				return LocalAlloc(LPTR, cb);
			}

			[DllImport("Coredll.dll", SetLastError = true)]
			static extern IntPtr LocalFree(IntPtr hMem);
			public static void FreeHLocal(IntPtr hlocal)
			{
				if (!hlocal.Equals(IntPtr.Zero))
				{
					// LocalFree returns zero on success; any other result is reported as an
					// ArgumentException.
					if (!IntPtr.Zero.Equals(LocalFree(hlocal)))
					{
						throw new ArgumentException();
					}
					// This clears only the local copy, so the caller's pointer is left unchanged.
					hlocal = IntPtr.Zero;
				}
			}

			[DllImport("Coredll.dll", SetLastError = true)]
			static extern IntPtr LocalReAlloc(IntPtr hMem, int uBytes, int fuFlags);
			const int LMEM_FIXED = 0x0000;
			const int LMEM_MOVABLE = 0x0002;
			const int LMEM_ZEROINIT = 0x0040;

			public static IntPtr ReAllocHLocal(IntPtr pv, int cb)
			{
				IntPtr ret = LocalReAlloc(pv, cb, LMEM_MOVABLE);
				if (ret.Equals(IntPtr.Zero))
				{
					throw new OutOfMemoryException();
				}
				return ret;
			}

			public static IntPtr StringToHLocalUni(string s)
			{
				if (s == null)
				{
					return IntPtr.Zero;
				}

				int cchs = s.Length;
				// Two bytes per UTF-16 character plus one for the terminator, e.g. "Font" needs 10
				// bytes. Only the characters are copied; the terminator comes from the
				// zero-initialised allocation.
				int cb = 2 * (1 + cchs);

				IntPtr ret = AllocHLocal(cb);
				if (ret.Equals(IntPtr.Zero))
				{
					throw new OutOfMemoryException() ;
				}
				System.Runtime.InteropServices.Marshal.Copy(s.ToCharArray(), 0, ret, s.Length);
				return ret;
			}
		}

		struct StringPtr
		{
			private IntPtr szString;

			public StringPtr(string s)
			{
				szString = ReadDLLResources.ManagedStringPointer.StringToHLocalUni(s);
			}

			public override string ToString()
			{
				// A zero pointer, as produced from a null string, is passed to PtrToStringUni
				// unchanged.
				return System.Runtime.InteropServices.Marshal.PtrToStringUni(szString);
			}

			public void Free()
			{
				ReadDLLResources.ManagedStringPointer.FreeHLocal(szString);
			}
		}
		#endregion
	}
}
