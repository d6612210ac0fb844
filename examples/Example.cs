/*
 * Shows the font dialog on the folders of the first argument (separated by ';') and prints what
 * the user chose and what the device reports.
 */
using System;
using System.Windows.Forms;
using SybeVo.WMDevice.FontDialog;

class Example
{
	[STAThread]
	static void Main( string[] args )
	{
		SybeVo.Windows.Forms.FontDialog dialog = new SybeVo.Windows.Forms.FontDialog();
		if(args.Length > 0)
		{
			dialog.SearchPath = args[0];
		}
		DialogResult result = dialog.ShowDialog();
		Console.WriteLine( "DialogResult: " + result );
		if(result == DialogResult.OK)
		{
			Console.WriteLine( "SelectedFont: " + dialog.SelectedFont );
			Console.WriteLine( "FontName: " + dialog.FontName );
			Console.WriteLine( "FontPath: " + dialog.FontPath );
			Console.WriteLine( "FamilyName: " + dialog.FontNameID.FamilyName );
		}
		PlatformInfo.Platform platform = PlatformInfo.GetPlatform();
		Console.WriteLine( "Platform: " + platform );
		Console.WriteLine( "Edition: " + PlatformInfo.GetPlatformEdition( platform ));
		Console.WriteLine( "OEMInfo: " + PlatformInfo.GetOEMInfo() );
	}
}
