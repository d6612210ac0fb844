/*
 * Checks ReadDLLResources against a resource DLL: lookups of single strings, arrays of ids, all
 * strings and menu item strings, and empty results when the file does not exist. It also checks
 * that the dialog takes its title and menu text from a Japanese .mui file when one exists. Finally
 * it checks that PlatformInfo reads the platform and OEM string from COREDLL environment
 * variables.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Threading;
using SybeVo.GetFileInfo.FontDialog;
using SybeVo.WMDevice.FontDialog;
using Xunit;
using FontDialog = SybeVo.Windows.Forms.FontDialog;

public class ReadDLLResourcesTests
{
	/// <summary>
	/// Built from Resources.rc beside the tests.
	/// </summary>
	static readonly string Dll = Path.Combine( Path.GetDirectoryName( typeof( ReadDLLResourcesTests ).Assembly.Location ), "Resources.dll" );

	[Fact]
	public void StringsAndMenuItemsComeFromTheResourceDll()
	{
		Assert.Equal( "seventeen", ReadDLLResources.LoadString( Dll, 17 ) );
		// An id with no string gives an empty string, not an error.
		Assert.Equal( "", ReadDLLResources.LoadString( Dll, 18 ) );
		// The result has one entry per id, in the order given, with an empty entry for an id that
		// has no string.
		Assert.Equal( new[] { "フォント", "", "キャンセル" }, ReadDLLResources.LoadString( Dll, new[] { 1001, 999, 1000 } ) );
		Assert.Equal( new[] { "選択", "サイズ" }, ReadDLLResources.LoadString( Dll, 1002, 1003 ) );
		// Loading all strings returns a table keyed by the id as a string.
		Hashtable all = ReadDLLResources.LoadString( Dll );
		Assert.Equal( 14, all.Count );
		Assert.Equal( "サイズは数値で入力してください", all["1012"] );
		Assert.Equal( "Help", ReadDLLResources.LoadMenuString( Dll, 100, 202 ) );
		Assert.Equal( new[] { "Open", "" }, ReadDLLResources.LoadMenuString( Dll, new[] {
			new ReadDLLResources.LoadMenuStringsParameter( 100, 201 ),
			new ReadDLLResources.LoadMenuStringsParameter( 100, 203 ) } ) );

		// A DLL that does not exist gives empty results from every overload.
		string missing = Path.Combine( Path.GetTempPath(), "missing.dll" );
		Assert.Equal( "", ReadDLLResources.LoadString( missing, 17 ) );
		Assert.Empty( ReadDLLResources.LoadString( missing, 1000, 1012 ) );
		Assert.Empty( ReadDLLResources.LoadString( missing ) );
		Assert.Equal( "", ReadDLLResources.LoadMenuString( missing, 100, 202 ) );
	}

	[Fact]
	public void DialogTakesItsLabelsFromTheMuiWhenItIsThere()
	{
		CultureInfo culture = Thread.CurrentThread.CurrentCulture;
		// The file name ends in 0411, the LCID of ja-JP, the culture set below.
		string mui = Path.Combine( Environment.CurrentDirectory, "SybeVo.FontDialog.dll.0411.mui" );
		try
		{
			Thread.CurrentThread.CurrentCulture = new CultureInfo( "ja-JP" );
			FontDialog english = new FontDialog();
			// This dialog is built before the .mui exists, so it keeps the English labels.
			Assert.Equal( "Font", english.Text );
			Assert.Equal( "Select", english.Menu.MenuItems[0].Text );

			// The test DLL is copied in as the .mui, which a dialog built after the copy then
			// reads.
			File.Copy( Dll, mui, true );
			FontDialog japanese = new FontDialog();
			Assert.Equal( "フォント", japanese.Text );
			Assert.Equal( "選択", japanese.Menu.MenuItems[0].Text );
			Assert.Equal( "キャンセル", japanese.Menu.MenuItems[1].Text );
		}
		finally
		{
			// Deleting the .mui lets later tests see the English labels again.
			File.Delete( mui );
			Thread.CurrentThread.CurrentCulture = culture;
		}
	}

	[Fact]
	public void PlatformAndOemInfoComeFromTheDeviceSettings()
	{
		try
		{
			// With no platform variable set, the platform is PocketPC.
			Assert.Equal( PlatformInfo.Platform.PocketPC, PlatformInfo.GetPlatform() );
			Environment.SetEnvironmentVariable( "COREDLL_PLATFORMTYPE", "SmartPhone" );
			Assert.Equal( PlatformInfo.Platform.Smartphone, PlatformInfo.GetPlatform() );
			// "Smartphone", differing from the value above only in case, gives WindowsCE, so the
			// match is case-sensitive.
			Environment.SetEnvironmentVariable( "COREDLL_PLATFORMTYPE", "Smartphone" );
			Assert.Equal( PlatformInfo.Platform.WindowsCE, PlatformInfo.GetPlatform() );

			Environment.SetEnvironmentVariable( "COREDLL_OEMINFO", "テスト端末 T-01" );
			Assert.Equal( "テスト端末 T-01", PlatformInfo.GetOEMInfo() );
		}
		finally
		{
			// Both variables are cleared so that later tests see the default platform and OEM
			// information.
			Environment.SetEnvironmentVariable( "COREDLL_PLATFORMTYPE", null );
			Environment.SetEnvironmentVariable( "COREDLL_OEMINFO", null );
		}
	}
}
