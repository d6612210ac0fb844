/*
 * Holds the captions a font dialog shows, starting from English defaults and overwriting them from
 * resource DLLs. The constructor first tries a satellite .mui file named after the running
 * assembly and the current culture. Only when that fails does it run six device-specific setters,
 * and each of those acts for just one platform and edition pair, so at most one of them changes
 * anything. Every lookup goes through ReadDLLResources.LoadString, which returns an empty array
 * when the DLL cannot be loaded, and the length checks below rely on that to keep the defaults.
 */
using System;
using System.Reflection;
using System.IO;
using SybeVo.WMDevice.FontDialog;

namespace SybeVo.Windows.Forms
{
	/// <summary>
	/// String resource class of the FontDialog class.
	/// </summary>
	internal class LoadString
	{
		/// <summary>
		/// Cancel button text
		/// </summary>
		public string Cancel = "Cancel";

		public string Font = "Font";

		/// <summary>
		/// Select button text
		/// </summary>
		public string Select = "Select";

		/// <summary>
		/// Size label text
		/// </summary>
		public string Size = "Size";

		/// <summary>
		/// Regular font weight text
		/// </summary>
		public string Regular = "Regular";

		/// <summary>
		/// Bold font weight text
		/// </summary>
		public string Bold = "Bold";

		/// <summary>
		/// Italic font style text
		/// </summary>
		public string Italic = "Italic";

		/// <summary>
		/// Bold Italic font weight and style text
		/// </summary>
		public string BoldItalic = "Bold Italic";

		/// <summary>
		/// Underline font attribute text
		/// </summary>
		public string Underline = "Underline";

		/// <summary>
		/// Strikethrough font attribute text
		/// </summary>
		public string Strikethrough = "Strikethrough";

		/// <summary>
		/// FontPreview label text
		/// </summary>
		public string FontPreview = "AaBbYyZz";

		/// <summary>
		/// String of message box caption when clf file read error occurred.
		/// </summary>
		public string FontReadError = "Font Read Error";

		/// <summary>
		/// String of message box when except number char input.
		/// </summary>
		public string FontSizeError = "Size must be a number.";

		// For localize of the Font Dialog
		internal LoadString(PlatformInfo.Platform platform, PlatformInfo.OSEdition edition)
		{
			// Try the .mui method first
			if (!SetString_MUI())
			{
				// The pairs are mutually exclusive, so running all six acts like a switch; a pair
				// with no setter, such as PocketPC with PPC2003 or any WindowsCE device, keeps the
				// English defaults.
				SetString_PPC2003SE(platform, edition);
				SetString_PPC2005(platform, edition);
				SetString_PPC2006(platform, edition);
				SetString_SP2003SE(platform, edition);
				SetString_SP2005(platform, edition);
				SetString_SP2006(platform, edition);
			}
		}

		/// <summary>
		/// SetString - multi-lingual support
		/// </summary>
		private bool SetString_MUI()
		{
			// Takes the file part of CodeBase and adds the LCID as four lowercase hex digits, e.g.
			// App.exe with LCID 0x0411 gives App.exe.0411.mui.
			string muiName=Path.GetFileName(Assembly.GetExecutingAssembly().GetName().CodeBase)
			+ "." + System.Globalization.CultureInfo.CurrentCulture.LCID.ToString("x4") + ".mui";
			// IDs 1000 to 1012 map in order onto the thirteen fields below, Cancel through
			// FontSizeError.
			string[] muiString = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString(muiName, new int[] { 1000, 1001, 1002, 1003, 1004, 1005, 1006, 1007, 1008, 1009, 1010, 1011, 1012 });
			// Once the DLL opens, the bulk loader returns one entry per ID and uses an empty
			// string for any ID it cannot read, so this test fails only when the .mui file cannot
			// be loaded; a file that lacks some IDs still passes, and those fields become empty.
			if (muiString.Length > 12)
			{
				Cancel = muiString[0];
				Font = muiString[1];
				Select = muiString[2];
				Size = muiString[3];
				Regular = muiString[4];
				Bold = muiString[5];
				Italic = muiString[6];
				BoldItalic = muiString[7];
				Underline = muiString[8];
				Strikethrough = muiString[9];
				FontPreview = muiString[10];
				FontReadError = muiString[11];
				FontSizeError = muiString[12];
				return true;
			}
			return false;
		}

		//*****************************************************************
		//  "SetString_PPC2003SE()" procedure : String Retrieval (2003/2005/2006) 
		//*****************************************************************
		private void SetString_PPC2003SE(PlatformInfo.Platform platform, PlatformInfo.OSEdition edition)
		{
			string[] id2003SEstr;
			string temp;

			// PocketPC 2003 Second Edition
			if (platform == PlatformInfo.Platform.PocketPC && edition == PlatformInfo.OSEdition.PPC2003SE)
			{
				// The single-ID overload returns an empty string on any failure, so the length
				// test keeps the default Cancel text.
				temp = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("Browsres.dll", 6153);
				if (temp.Length > 0)
				{
					this.Cancel = temp;
				}
				// Seven IDs are requested, so Length > 6 means the DLL loaded; the same
				// Commdlg.dll list and mapping are reused for PocketPC WM2005 and WM2006.
				id2003SEstr = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("Commdlg.dll", new int[] { 6524, 6525, 6526, 6527, 6560, 6522, 6530 });
				if (id2003SEstr.Length > 6)
				{
					this.Regular = id2003SEstr[0];
					this.Bold = id2003SEstr[1];
					this.Italic = id2003SEstr[2];
					this.BoldItalic = id2003SEstr[3];
					this.FontPreview = id2003SEstr[4];
					this.FontReadError = id2003SEstr[5];
					this.FontSizeError = id2003SEstr[6];
				}
				// This setter and the WM2005 one both map 12913 to Size and 12824 to Underline;
				// only the array order differs, so each index must follow its own ID list.
				id2003SEstr = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("Officeres.dll", new int[] { 12820, 12913, 12824, 15005 });
				if (id2003SEstr.Length > 3)
				{
					this.Select = id2003SEstr[0];
					this.Size = id2003SEstr[1];
					this.Underline = id2003SEstr[2];
					this.Font = id2003SEstr[3];
				}
			}
		}

		private void SetString_PPC2005(PlatformInfo.Platform platform, PlatformInfo.OSEdition edition)
		{
			string[] id2005str;
			string temp;

			// PocketPC Windows Mobile 2005
			if (platform == PlatformInfo.Platform.PocketPC && edition == PlatformInfo.OSEdition.WM2005)
			{
				// WM2005 and WM2006 read Cancel from a different Browsres.dll ID than 2003SE does.
				temp = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("Browsres.dll", 5635);
				if (temp.Length > 0)
				{
					this.Cancel = temp;
				}
				id2005str = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("Commdlg.dll", new int[] { 6524, 6525, 6526, 6527, 6560, 6522, 6530 });
				if (id2005str.Length > 6)
				{
					this.Regular = id2005str[0];
					this.Bold = id2005str[1];
					this.Italic = id2005str[2];
					this.BoldItalic = id2005str[3];
					this.FontPreview = id2005str[4];
					this.FontReadError = id2005str[5];
					this.FontSizeError = id2005str[6];
				}
				id2005str = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("Officeres.dll", new int[] { 12820, 12824, 12913, 15005 });
				if (id2005str.Length > 3)
				{
					this.Select = id2005str[0];
					this.Underline = id2005str[1];
					this.Size = id2005str[2];
					this.Font = id2005str[3];
				}
			}
		}

		private void SetString_PPC2006(PlatformInfo.Platform platform, PlatformInfo.OSEdition edition)
		{
			string[] id2006str;
			string temp;

			// PocketPC Windows Mobile 2006
			if (platform == PlatformInfo.Platform.PocketPC && edition == PlatformInfo.OSEdition.WM2006)
			{
				temp = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("Browsres.dll", 5635);
				if (temp.Length > 0)
				{
					this.Cancel = temp;
				}
				// On WM2006, Select comes from shellres.dll rather than Officeres.dll, so the
				// Officeres list below drops that ID and has only three entries.
				temp = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("shellres.dll", 8671);
				if (temp.Length > 0)
				{
					this.Select = temp;
				}
				id2006str = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("Commdlg.dll", new int[] { 6524, 6525, 6526, 6527, 6560, 6522, 6530 });
				if (id2006str.Length > 6)
				{
					this.Regular = id2006str[0];
					this.Bold = id2006str[1];
					this.Italic = id2006str[2];
					this.BoldItalic = id2006str[3];
					this.FontPreview = id2006str[4];
					this.FontReadError = id2006str[5];
					this.FontSizeError = id2006str[6];
				}
				id2006str = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("Officeres.dll", new int[] { 12824, 12913, 15005 });
				// Length > 2 confirms all three entries for Underline, Size and Font.
				if (id2006str.Length > 2)
				{
					this.Underline = id2006str[0];
					this.Size = id2006str[1];
					this.Font = id2006str[2];
				}
			}
		}

		private void SetString_SP2003SE(PlatformInfo.Platform platform, PlatformInfo.OSEdition edition)
		{
			string[] id2003SEstr;
			string temp;

			// GetPlatformEdition reports Smartphones with the same edition values as PocketPCs, so
			// PPC2003SE here means a Smartphone on OS 4 with a minor version above 20.
			if (platform == PlatformInfo.Platform.Smartphone && edition == PlatformInfo.OSEdition.PPC2003SE)
			{
				// On both 2003SE and WM2005 Smartphones, two Browsres.dll IDs give Cancel and
				// Select.
				id2003SEstr = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("Browsres.dll", new int[] { 4100, 4117 });
				if (id2003SEstr.Length > 1)
				{
					this.Cancel = id2003SEstr[0];
					this.Select = id2003SEstr[1];
				}
				// Unlike the PocketPC lists, this one starts with an extra ID for Font, which
				// shifts every later field up one index; that is why the check is Length > 7.
				id2003SEstr = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("Commdlg.dll", new int[] { 6520, 6524, 6525, 6526, 6527, 6560, 6522, 6530 });
				if (id2003SEstr.Length > 7)
				{
					this.Font = id2003SEstr[0];
					this.Regular = id2003SEstr[1];
					this.Bold = id2003SEstr[2];
					this.Italic = id2003SEstr[3];
					this.BoldItalic = id2003SEstr[4];
					this.FontPreview = id2003SEstr[5];
					this.FontReadError = id2003SEstr[6];
					this.FontSizeError = id2003SEstr[7];
				}
				temp = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("Shellres.dll", 8453);
				if (temp.Length > 0)
				{
					this.Size = temp;
				}
			}
		}

		private void SetString_SP2005(PlatformInfo.Platform platform, PlatformInfo.OSEdition edition)
		{
			string[] id2005str;
			string temp;
			// WM2005 Smartphones set only Cancel, Select and Size, so the style names, preview and
			// messages keep their English defaults.
			if (platform == PlatformInfo.Platform.Smartphone && edition == PlatformInfo.OSEdition.WM2005)
			{
				id2005str = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("Browsres.dll", new int[] { 4100, 4117 });
				if (id2005str.Length > 1)
				{
					this.Cancel = id2005str[0];
					this.Select = id2005str[1];
				}
				temp = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("Shellres.dll", 8453);
				if (temp.Length > 0)
				{
					this.Size = temp;
				}
			}
		}

		private void SetString_SP2006(PlatformInfo.Platform platform, PlatformInfo.OSEdition edition)
		{
			string temp;
			if (platform == PlatformInfo.Platform.Smartphone && edition == PlatformInfo.OSEdition.WM2006)
			{
				// WM2006 Smartphones take Cancel from commctrl.dll and Select from a single
				// browsres.dll ID, and each is kept only if it is non-empty.
				temp = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("commctrl.dll", 502);
				if (temp.Length > 0)
				{
					this.Cancel = temp;
				}
				temp = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("browsres.dll", 4117);
				if (temp.Length > 0)
				{
					this.Select = temp;
				}
				temp = SybeVo.GetFileInfo.FontDialog.ReadDLLResources.LoadString("Shellres.dll", 8453);
				if (temp.Length > 0)
				{
					this.Size = temp;
				}
			}
		}
	}
}
