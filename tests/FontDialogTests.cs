/*
 * Drives a real modal FontDialog for each test. Each test writes small font files into its own
 * temp folder, shows the dialog through Show, changes controls found by type and index, and closes
 * the dialog with menu item 0 (Select, giving OK) or item 1 (Cancel). It then checks the dialog's
 * properties. Parallel runs are turned off because some tests change the thread culture or process
 * environment variables, which every test shares.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using FontDialog = SybeVo.Windows.Forms.FontDialog;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>
/// xUnit builds a new instance for each test, so each test gets its own folder, and Dispose removes
/// it afterwards.
/// </summary>
public class FontDialogTests : IDisposable
{
	readonly string folder = Directory.CreateDirectory( Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() ) ).FullName;

	public void Dispose()
	{
		// Deleting recursively also removes the font files the test wrote into the folder.
		Directory.Delete( folder, true );
	}

	/// <summary>
	/// Controls by type in the order the dialog adds them: labels FontListLabel, FontSizeLabel,
	/// FontPreview; combo boxes FontList, FontStyleList, FontSizeList; check boxes Strikethrough,
	/// Underline.
	/// </summary>
	static T Get<T>( Form form, int index ) where T : Control
	{
		// The index counts only controls of type T, so adding a control of another type does not
		// shift it. ElementAt throws if there are fewer than index + 1 such controls.
		return form.Controls.OfType<T>().ElementAt( index );
	}

	/// <summary>
	/// Shows the dialog and runs act once it is on screen; act ends by clicking a menu item.
	/// </summary>
	static DialogResult Show( FontDialog dialog, Action<FontDialog> act )
	{
		// The action runs on the dialog's message loop. A failure there is captured and rethrown
		// later, after ShowDialog returns, with its original stack.
		ExceptionDispatchInfo error = null;
		EventHandler shown = null;
		shown = delegate
		{
			// Run after Shown returns, so that the same dialog raises Shown again when shown again.
			dialog.Shown -= shown;
			// BeginInvoke queues the action to run after the Shown handler returns, while the
			// modal loop is running.
			dialog.BeginInvoke( (MethodInvoker)delegate
			{
				try
				{
					act( dialog );
				}
				catch( Exception e )
				{
					// Setting DialogResult closes the modal form, so a failed assertion ends
					// ShowDialog instead of leaving the test hanging on an open dialog.
					error = ExceptionDispatchInfo.Capture( e );
					dialog.DialogResult = DialogResult.Cancel;
				}
			});
		};
		dialog.Shown += shown;
		DialogResult result = dialog.ShowDialog();
		if( error != null )
		{
			// The error is rethrown on the test thread so that xUnit reports the captured
			// assertion failure.
			error.Throw();
		}
		return result;
	}

	FontDialog Dialog()
	{
		// SearchPath limits the scan to this test's folder.
		return new FontDialog { SearchPath = folder };
	}

	[Fact]
	public void ReadFontListsEveryFaceByNameAndSelectReturnsTheChosenFace()
	{
		// An .otf file and a two-face .ttc file yield three faces in all.
		FontFiles.Ttf( Path.Combine( folder, "zeta.otf" ), "Zeta", "Zeta Sans" );
		FontFiles.Ttc( Path.Combine( folder, "pair.ttc" ), "Beta", "Beta Mono", "Alpha", "Alpha Serif" );
		FontDialog dialog = Dialog();

		// A second scan replaces the list of the first.
		Assert.True( dialog.ReadFont() );
		// If a second scan added to the first list, the list would hold six items, not three.
		Assert.True( dialog.ReadFont() );
		// The faces are sorted by full name across files, not by file or by order inside the file.
		Assert.Equal( new[] { "Alpha Serif", "Beta Mono", "Zeta Sans" }, Get<ComboBox>( dialog, 0 ).Items.Cast<string>() );
		Show( dialog, d =>
		{
			Get<ComboBox>( d, 0 ).SelectedIndex = 1;
			// Menu item 0 is Select.
			d.Menu.MenuItems[0].PerformClick();
		});
		Assert.Equal( "Beta Mono", dialog.FontName );
		Assert.Equal( "Beta", dialog.FontNameID.FamilyName );
		// Beta Mono is the first face of the collection, so FontPath is the .ttc file that holds
		// it.
		Assert.Equal( Path.Combine( folder, "pair.ttc" ), dialog.FontPath );

		// ReadFont returns false when the folder does not exist.
		Assert.False( new FontDialog { SearchPath = Path.Combine( folder, "none" ) }.ReadFont() );
	}

	[Fact]
	public void ListShowsTheCurrentCulturesNameElseTheUsEnglishOne()
	{
		CultureInfo culture = Thread.CurrentThread.CurrentCulture;
		// The Japanese full name is written with language 0x0411, the LCID of ja-JP. The de-DE
		// LCID has no record, so that list falls back to the US English name.
		FontFiles.Ttf( Path.Combine( folder, "gothic.ttf" ), "Gothic", "Gothic Regular", "ゴシック" );
		try
		{
			Thread.CurrentThread.CurrentCulture = new CultureInfo( "ja-JP" );
			FontDialog japanese = Dialog();
			japanese.ReadFont();
			Assert.Equal( "ゴシック", Get<ComboBox>( japanese, 0 ).Items[0] );

			Thread.CurrentThread.CurrentCulture = new CultureInfo( "de-DE" );
			FontDialog german = Dialog();
			german.ReadFont();
			Assert.Equal( "Gothic Regular", Get<ComboBox>( german, 0 ).Items[0] );
		}
		finally
		{
			// The culture is restored so that later tests see the thread's own culture.
			Thread.CurrentThread.CurrentCulture = culture;
		}
	}

	[Fact]
	public void ChosenSizeAndStyleShowInThePreviewAndComeBackAfterSelect()
	{
		FontFiles.Ttf( Path.Combine( folder, "a.ttf" ), "Alpha", "Alpha Serif" );
		FontFiles.Ttf( Path.Combine( folder, "b.ttf" ), "Beta", "Beta Mono" );
		FontDialog dialog = Dialog();
		FontStyle all = FontStyle.Bold | FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout;

		DialogResult result = Show( dialog, d =>
		{
			// Once the dialog is shown, every control is visible and has a nonzero size.
			Assert.All( d.Controls.Cast<Control>(), c => Assert.True( c.Visible && c.Width > 0 && c.Height > 0, c.GetType().Name ) );
			Label preview = Get<Label>( d, 2 );
			Get<ComboBox>( d, 0 ).SelectedIndex = 1;
			Get<ComboBox>( d, 2 ).SelectedIndex = 7;
			Assert.Equal( 16f, preview.Font.Size );
			// A size typed into the text box replaces the 16 chosen from the list.
			d.Controls.OfType<TextBox>().Single().Text = "13";
			// Strikethrough and underline come from the two check boxes, so style entry 3 must
			// supply Bold and Italic for the asserted style to hold.
			Get<ComboBox>( d, 1 ).SelectedIndex = 3;
			Get<CheckBox>( d, 0 ).CheckState = CheckState.Checked;
			Get<CheckBox>( d, 1 ).CheckState = CheckState.Checked;
			Assert.Equal( 13f, preview.Font.Size );
			Assert.Equal( all, preview.Font.Style );
			d.Menu.MenuItems[0].PerformClick();
		});
		Assert.Equal( DialogResult.OK, result );
		// After OK, SelectedFont carries the size and style set in the dialog.
		Assert.Equal( 13f, dialog.SelectedFont.Size );
		Assert.Equal( all, dialog.SelectedFont.Style );
		Assert.Equal( "Beta Mono", dialog.FontName );
		Assert.Equal( Path.Combine( folder, "b.ttf" ), dialog.FontPath );
	}

	[Fact]
	public void SelectedFontIsPreselectedAndCancelLeavesTheFields()
	{
		// The name that System.Drawing gives a font of a family it has.
		string name = new Font( FontFamily.GenericSansSerif, 10 ).Name;
		// The face named "0 First" sorts ahead of the sans-serif name, which puts the preselected
		// face at index 1.
		FontFiles.Ttf( Path.Combine( folder, "first.ttf" ), "0", "0 First" );
		FontFiles.Ttf( Path.Combine( folder, "sans.ttf" ), name, name );
		Font chosen = new Font( name, 14, FontStyle.Bold | FontStyle.Underline );
		FontDialog dialog = Dialog();
		dialog.SelectedFont = chosen;

		DialogResult result = Show( dialog, d =>
		{
			// Bold with underline selects style entry 1, leaves Strikethrough clear and checks
			// Underline.
			Assert.Equal( 1, Get<ComboBox>( d, 0 ).SelectedIndex );
			Assert.Equal( "14", Get<ComboBox>( d, 2 ).Text );
			Assert.Equal( 1, Get<ComboBox>( d, 1 ).SelectedIndex );
			Assert.False( Get<CheckBox>( d, 0 ).Checked );
			Assert.True( Get<CheckBox>( d, 1 ).Checked );
			Get<ComboBox>( d, 0 ).SelectedIndex = 0;
			d.Menu.MenuItems[1].PerformClick();
		});
		Assert.Equal( DialogResult.Cancel, result );
		// Cancel keeps the same Font object and leaves FontName, FontPath and FontNameID unset,
		// even though the list selection was changed.
		Assert.Same( chosen, dialog.SelectedFont );
		Assert.Equal( "", dialog.FontName );
		Assert.Equal( "", dialog.FontPath );
		Assert.Null( dialog.FontNameID );

		// Shown again with a regular font, the earlier bold and underline are gone.
		dialog.SelectedFont = new Font( name, 14 );
		Show( dialog, d =>
		{
			Assert.Equal( 0, Get<ComboBox>( d, 1 ).SelectedIndex );
			Assert.False( Get<CheckBox>( d, 1 ).Checked );
			d.Menu.MenuItems[1].PerformClick();
		});
	}

	[Fact]
	public void FontNameOnlyDisablesSizeAndStyle()
	{
		FontFiles.Ttf( Path.Combine( folder, "a.ttf" ), "Alpha", "Alpha Serif" );
		FontDialog dialog = Dialog();
		// With FontNameOnly set, only the name list stays enabled.
		dialog.FontNameOnly = true;

		Show( dialog, d =>
		{
			Assert.True( Get<ComboBox>( d, 0 ).Enabled );
			Assert.All( new Control[] { Get<ComboBox>( d, 1 ), Get<ComboBox>( d, 2 ), d.Controls.OfType<TextBox>().Single(),
				Get<CheckBox>( d, 0 ), Get<CheckBox>( d, 1 ) }, c => Assert.False( c.Enabled ) );
			d.Menu.MenuItems[1].PerformClick();
		});
	}

	[Fact]
	public void LayoutScalesWithTheScreensLogicalPixels()
	{
		FontFiles.Ttf( Path.Combine( folder, "a.ttf" ), "Alpha", "Alpha Serif" );
		// The expected bounds and top are the ones the layout gives when the logical pixels value
		// is 192.
		Environment.SetEnvironmentVariable( "COREDLL_LOGPIXELS", "192" );
		try
		{
			Show( Dialog(), d =>
			{
				Assert.Equal( new Rectangle( 6, 6, 140, 42 ), Get<Label>( d, 0 ).Bounds );
				Assert.Equal( 300, Get<Label>( d, 2 ).Top );
				d.Menu.MenuItems[1].PerformClick();
			});
		}
		finally
		{
			// Clearing the variable returns later tests to the default layout.
			Environment.SetEnvironmentVariable( "COREDLL_LOGPIXELS", null );
		}
	}
}
