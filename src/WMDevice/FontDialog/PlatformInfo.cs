/*
 * Answers three questions about the running device through SystemParametersInfo in CoreDll: its
 * shell type, its OS edition and its OEM info string. The three static methods are independent;
 * GetPlatformEdition uses the Platform only to split major version 3, so callers pass it the
 * result of GetPlatform.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace SybeVo.WMDevice.FontDialog
{
	/// <summary>
	/// Contains information about the current device platform type.
	/// </summary>
	public sealed class PlatformInfo
	{
		/// <summary>
		/// Indicates the platform type.
		/// </summary>
		public enum Platform : int
		{
			WindowsCE = 0,
			PocketPC = 1,
			Smartphone = 2
		}

		/// <summary>
		/// OS edition
		/// </summary>
		public enum OSEdition : int
		{
			Unknown = 0,
			PPC2000 = 1,
			PPC2002 = 2,
			PPC2003 = 3,
			PPC2003SE = 4,
			WM2005 = 5,
			WM2006 = 6
		}

		[DllImport("CoreDll.dll")]
		internal static extern bool SystemParametersInfo(
			uint uiAction,
			uint uiParam,
			byte[] pvParam,
			uint fWinIni);

		[DllImport("CoreDll.dll")]
		internal static extern bool SystemParametersInfo(
			uint uiAction,
			uint uiParam,
			StringBuilder pvParam,
			uint fWinIni);

		const uint SPI_GETPLATFORMTYPE = 0x0101;
		const uint SPI_GETOEMINFO = 0x0102;

		/// <summary>
		/// Gets the current platform type.
		/// </summary>
		/// <returns>Platform type.</returns>
		public static Platform GetPlatform()
		{
			// Buffer to hold the string.
			StringBuilder sb = new StringBuilder(200);
			SystemParametersInfo(SPI_GETPLATFORMTYPE, 200, sb, 0);
			string value = sb.ToString();
			// Matching is exact and case-sensitive, so any other text, including an empty buffer
			// after a failed call, yields WindowsCE.
			switch (value)
			{
				case "PocketPC":
					return Platform.PocketPC;
				case "SmartPhone":
					return Platform.Smartphone;
				default:
					return Platform.WindowsCE;
			}
		}

		public static OSEdition GetPlatformEdition(Platform plat)
		{
			// Only version 3 consults plat; for 4 and 5 the minor number alone decides, e.g. 4.21
			// gives PPC2003SE, 4.20 gives PPC2003, and 5.2 gives WM2006.
			if (Environment.OSVersion.Version.Major == 3)
			{
				if (plat == Platform.PocketPC || plat == Platform.Smartphone)
				{
					return OSEdition.PPC2002;
				}
				// WindowsCE ?
				return OSEdition.PPC2000;
			}
			if (Environment.OSVersion.Version.Major == 4)
			{
				if (Environment.OSVersion.Version.Minor > 20)
				{
					return OSEdition.PPC2003SE;
				}
				return OSEdition.PPC2003;
			}
			if (Environment.OSVersion.Version.Major == 5)
			{
				if (Environment.OSVersion.Version.Minor > 1)
				{
					return OSEdition.WM2006;
				}
				return OSEdition.WM2005;
			}
			return OSEdition.Unknown;
		}

		public static string GetOEMInfo()
		{
			// specfies how big we want the buffer to be
			const int OEMInfoSize = 128;

			byte[] buffer = new byte[OEMInfoSize];
			int length = buffer.Length;
			// The buffer size goes into the first four bytes before the call and is also passed as
			// uiParam.
			BitConverter.GetBytes(length).CopyTo(buffer, 0);
			try
			{
				SystemParametersInfo(SPI_GETOEMINFO, (uint)length, buffer, 0);
			}
			catch
			{
				return "";
			}
			// All 128 bytes are decoded as UTF-16 and every NUL is removed, so unused tail space
			// leaves no trace in the result.
			return Encoding.Unicode.GetString(buffer, 0, length).Replace("\0", "");
		}
	}
}
