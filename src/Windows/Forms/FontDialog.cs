/*
 * Shows a font picker and builds a System.Drawing.Font from the user's choices. On load it lays
 * out the controls and scans the search folders for font files. It reads one name record per
 * contained font, fills the name list, and then preselects the controls from SelectedFont. Every
 * control change rebuilds the preview through GetSelectedFont. Closing with OK, or with no result
 * set, writes SelectedFont, FontNameID, FontName and FontPath back to public fields for the
 * caller.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Collections;

namespace SybeVo.Windows.Forms
{
	public class FontDialog : SybeVo.Windows.Forms.DialogBase
	{
		private System.Windows.Forms.Label FontListLabel;
		private System.Windows.Forms.ComboBox FontList;
		private System.Windows.Forms.Label FontSizeLabel;
		private System.Windows.Forms.TextBox FontSize;
		private System.Windows.Forms.ComboBox FontSizeList;
		private System.Windows.Forms.ComboBox FontStyleList;
		private System.Windows.Forms.CheckBox Strikethrough;
		private System.Windows.Forms.CheckBox Underline;
		private System.Windows.Forms.Label FontPreview;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem MenuAction;
		private System.Windows.Forms.MenuItem MenuCancel;

		public System.Drawing.Font SelectedFont;
		/// <summary>
		/// Semicolon-separated patterns, each passed separately to DirectoryInfo.GetFiles for every
		/// search folder.
		/// </summary>
		public string FontFileExt = "*.ttf;*.ttc;*.otf";
		public NameID FontNameID;
		public string FontName = "";
		/// <summary>
		/// When true, ChangeFormState disables every size and style control, so only the name can
		/// change.
		/// </summary>
		public bool FontNameOnly = false;
		public string FontPath = "";
		public string SearchPath = "\\Windows";
		private ArrayList FontFileInfo = new ArrayList();
		private OpenTypeCollection FontFiles = new OpenTypeCollection();
		private ArrayList FontNameIDs = new ArrayList();

		private LoadString ls;

		public FontDialog()
		{
			ls = new LoadString( SybeVo.WMDevice.FontDialog.PlatformInfo.GetPlatform(),
				SybeVo.WMDevice.FontDialog.PlatformInfo.GetPlatformEdition( SybeVo.WMDevice.FontDialog.PlatformInfo.GetPlatform() ) );

			InitializeComponent();
		}

		/// <summary>
		/// Windows フォーム デザイナのサポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.FontListLabel = new System.Windows.Forms.Label();
			this.FontList = new System.Windows.Forms.ComboBox();
			this.FontSizeLabel = new System.Windows.Forms.Label();
			this.FontPreview = new System.Windows.Forms.Label();
			this.FontSize = new System.Windows.Forms.TextBox();
			this.FontSizeList = new System.Windows.Forms.ComboBox();
			this.FontStyleList = new System.Windows.Forms.ComboBox();
			this.Strikethrough = new System.Windows.Forms.CheckBox();
			this.Underline = new System.Windows.Forms.CheckBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.MenuAction = new System.Windows.Forms.MenuItem();
			this.MenuCancel = new System.Windows.Forms.MenuItem();
			this.FontListLabel.Parent = this;
			this.FontSizeLabel.Parent = this;
			this.FontPreview.Parent = this;
			this.FontList.Parent = this;
			this.FontStyleList.Parent = this;
			this.FontSize.Parent = this;
			this.FontSizeList.Parent = this;
			this.Strikethrough.Parent = this;
			this.Underline.Parent = this;
			// 
			// FontListLabel
			// 
			this.FontListLabel.Text = ls.Font;
			this.FontListLabel.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 9F, System.Drawing.FontStyle.Regular);
			// 
			// FontList
			// 
			this.FontList.SelectedIndexChanged += new System.EventHandler(this.FontList_SelectedIndexChanged);
			this.FontList.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 9F, System.Drawing.FontStyle.Regular);
			// 
			// FontPreview
			// 
			this.FontPreview.Text = ls.FontPreview;
			this.FontPreview.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 9F, System.Drawing.FontStyle.Regular);
			// 
			// FontSizeLabel
			// 
			this.FontSizeLabel.Text = ls.Size;
			this.FontSizeLabel.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 9F, System.Drawing.FontStyle.Regular);
			// 
			// FontSize
			// 
			this.FontSize.TextChanged += new System.EventHandler(this.FontSize_TextChanged);
			this.FontSize.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 9F, System.Drawing.FontStyle.Regular);
			// 
			// FontSizeList
			// 
			this.FontSizeList.Items.Add( "7" );
			this.FontSizeList.Items.Add( "8" );
			this.FontSizeList.Items.Add( "9" );
			this.FontSizeList.Items.Add( "10" );
			this.FontSizeList.Items.Add( "11" );
			this.FontSizeList.Items.Add( "12" );
			this.FontSizeList.Items.Add( "14" );
			this.FontSizeList.Items.Add( "16" );
			this.FontSizeList.Items.Add( "18" );
			this.FontSizeList.Items.Add( "20" );
			this.FontSizeList.Items.Add( "22" );
			this.FontSizeList.Items.Add( "24" );
			this.FontSizeList.Items.Add( "26" );
			this.FontSizeList.Items.Add( "28" );
			this.FontSizeList.Items.Add( "36" );
			this.FontSizeList.Items.Add( "48" );
			this.FontSizeList.Items.Add( "72" );
			this.FontSizeList.SelectedIndexChanged += new System.EventHandler(this.FontSizeList_SelectedIndexChanged);
			this.FontSizeList.SelectedIndex = 3;
			this.FontSizeList.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 9F, System.Drawing.FontStyle.Regular);
			// 
			// FontStyleList
			// 
			this.FontStyleList.Items.Add( ls.Regular );
			this.FontStyleList.Items.Add( ls.Bold );
			this.FontStyleList.Items.Add( ls.Italic );
			this.FontStyleList.Items.Add( ls.BoldItalic );
			this.FontStyleList.SelectedIndexChanged += new System.EventHandler(this.FontStyleList_SelectedIndexChanged);
			this.FontStyleList.SelectedIndex = 0;
			this.FontStyleList.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 9F, System.Drawing.FontStyle.Regular);
			// 
			// Strikethrough
			// 
			this.Strikethrough.Text = ls.Strikethrough;
			this.Strikethrough.CheckStateChanged += new System.EventHandler(this.Strikethrough_CheckStateChanged);
			this.Strikethrough.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 9F, System.Drawing.FontStyle.Regular);
			// 
			// Underline
			// 
			this.Underline.Text = ls.Underline;
			this.Underline.CheckStateChanged += new System.EventHandler(this.Underline_CheckStateChanged);
			this.Underline.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 9F, System.Drawing.FontStyle.Regular);
			// 
			// MenuAction
			// 
			this.MenuAction.Text = ls.Select;
			this.MenuAction.Click += new System.EventHandler(this.MenuAction_Click);
			// 
			// MenuCancel
			// 
			this.MenuCancel.Text = ls.Cancel;
			this.MenuCancel.Click += new System.EventHandler(this.MenuCancel_Click);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add( this.MenuAction );
			this.mainMenu1.MenuItems.Add( this.MenuCancel );
			// 
			// FontDialog
			// 
			this.Menu = this.mainMenu1;
			this.Text = ls.Font;
			this.Load += new System.EventHandler(this.Form_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form_Closing);
			this.GotFocus += new System.EventHandler(this.Form_GotFocus);
			this.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 9F, System.Drawing.FontStyle.Regular);
			this.MinimizeBox = false;
			this.ControlBox = true;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
		}

		private void Form_Load(object sender, System.EventArgs e)
		{
			this.Resize +=new EventHandler(Form_Resize);
			SetForm();

			//画面更新
			Update();
			//カーソル切り替え
			Cursor.Current = Cursors.WaitCursor;

			ChangeFormState();

			// Files are scanned only while FontFiles is empty, so showing the same dialog instance
			// again reuses the earlier scan.
			if(FontFiles.Count < 1)
			{
				if(!ReadFont())
				{
					// Abort makes Form_Closing skip reading the controls back.
					MessageBox.Show( ls.FontReadError );
					Cursor.Current = Cursors.Default;
					//中止
					DialogResult = DialogResult.Abort;
					Close();
					return;
				}
			}

			// Preselects from the caller's SelectedFont; a null font selects the first entry, regular.
			SetFontList( SelectedFont );

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Matches the name exactly and the size by its text. A 10-point font gives "10", found at
		/// index 3. A size of 13 matches nothing, so the list falls back to index 3 while FontSize
		/// still shows "13". FontSize.Text is written after SelectedIndex because changing the
		/// index copies the list text into FontSize.
		/// </summary>
		private void SetFontList( Font font )
		{
			FontStyleList.SelectedIndex = 0;
			Strikethrough.Checked = false;
			Underline.Checked = false;
			//未指定
			if(font == null)
			{
				FontList.SelectedIndex = 0;
				return;
			}
			//フォント名
			for(int i=0; i<FontList.Items.Count; i++)
			{
				if(FontList.Items[i].ToString().Equals(font.Name))
				{
					FontList.SelectedIndex = i;
					//完了
					break;
				}
				if(i==(FontList.Items.Count-1))
				{
					FontList.SelectedIndex = 0;
					//未見付け
					break;
				}
			}
			//フォント
			string size = font.Size.ToString();
			for(int i=0; i<FontSizeList.Items.Count; i++)
			{
				if(FontSizeList.Items[i].ToString().Equals(size))
				{
					FontSizeList.SelectedIndex = i;
					FontSize.Text = size;

					//完了
					break;
				}
				if(i==(FontSizeList.Items.Count-1))
				{
					FontSizeList.SelectedIndex = 3;
					FontSize.Text = size;

					//未見付け
					break;
				}
			}
			//スタイル
			if((font.Style & FontStyle.Bold) == FontStyle.Bold)
			{
				FontStyleList.SelectedIndex = 1;
			}
			if((font.Style & FontStyle.Italic) == FontStyle.Italic)
			{
				FontStyleList.SelectedIndex = 2;
			}
			// This check runs last, so Bold plus Italic ends on index 3.
			if((font.Style & FontStyle.Bold) == FontStyle.Bold && (font.Style & FontStyle.Italic) == FontStyle.Italic)
			{
				FontStyleList.SelectedIndex = 3;
			}
			if((font.Style & FontStyle.Strikeout) == FontStyle.Strikeout)
			{
				Strikethrough.Checked = true;
			}
			if((font.Style & FontStyle.Underline) == FontStyle.Underline)
			{
				Underline.Checked = true;
			}
		}

		/// <summary>
		/// Runs on every close, but only None or OK commit; Cancel and Abort leave the public
		/// result fields as they were.
		/// </summary>
		private void Form_Closing(object sender, CancelEventArgs e)
		{
			//未設定またはOK
			if(DialogResult==DialogResult.None || DialogResult==DialogResult.OK )
			{
				try
				{
					SelectedFont = GetSelectedFont();
					// One SelectedIndex addresses FontNameIDs and FontFiles, because SetFontList()
					// fills the list from FontFiles in order.
					FontNameID = (NameID)(FontNameIDs[FontList.SelectedIndex]);
					FontName = FontList.Text;
					FontPath = FontFiles[FontList.SelectedIndex].FontPath;
				}
				catch
				{
					// Reached when the size text does not parse or no entry is selected;
					// cancelling keeps the dialog open.
					MessageBox.Show( ls.FontSizeError );
					FontSizeList.Focus();
					e.Cancel = true;
				}
			}
		}

		private void Form_GotFocus(object sender, System.EventArgs e)
		{
		}

		private void Form_Resize(object sender, System.EventArgs e)
		{
			SetForm();
		}

		/// <summary>
		/// Labels sit at x 3 and inputs at x 76 in scaled units. With DisplayExpand 1 on a
		/// 240-pixel screen, inputs are 240-76-3 = 161 wide. The preview starts at y 150 and fills
		/// the working area above ToolBarHeight.
		/// </summary>
		private void SetForm()
		{
			int ScreenX = Screen.PrimaryScreen.Bounds.Width;//Window W.H.
			int ScreenY = Screen.PrimaryScreen.WorkingArea.Height-2;// Client W.H. -SIP H.

			ClientSize = new System.Drawing.Size(Screen.PrimaryScreen.Bounds.Width,Screen.PrimaryScreen.Bounds.Height);

			FontListLabel.Bounds = new Rectangle( 3*DisplayExpand, 3*DisplayExpand, 70*DisplayExpand, 21*DisplayExpand );

			FontList.Bounds = new Rectangle( 76*DisplayExpand, 3*DisplayExpand, ScreenX-76*DisplayExpand-3*DisplayExpand, 21*DisplayExpand );
			FontStyleList.Bounds = new Rectangle( 76*DisplayExpand, 27*DisplayExpand, ScreenX-76*DisplayExpand-3*DisplayExpand, 21*DisplayExpand );

			FontSizeLabel.Bounds = new Rectangle( 3*DisplayExpand, 51*DisplayExpand, 70*DisplayExpand, 21*DisplayExpand );
			FontSize.Bounds = new Rectangle( 76*DisplayExpand, 51*DisplayExpand, ScreenX-76*DisplayExpand-3*DisplayExpand, 21*DisplayExpand );
			FontSizeList.Bounds = new Rectangle( 76*DisplayExpand, 78*DisplayExpand, ScreenX-76*DisplayExpand-3*DisplayExpand, 21*DisplayExpand );
			Strikethrough.Bounds = new Rectangle( 76*DisplayExpand, 102*DisplayExpand, ScreenX-76*DisplayExpand-3*DisplayExpand, 21*DisplayExpand );
			Underline.Bounds = new Rectangle( 76*DisplayExpand, 126*DisplayExpand, ScreenX-76*DisplayExpand-3*DisplayExpand, 21*DisplayExpand );

			FontPreview.Bounds = new Rectangle( 3*DisplayExpand, 150*DisplayExpand, ScreenX-3*DisplayExpand-3*DisplayExpand, ScreenY-ToolBarHeight-150*DisplayExpand-3*DisplayExpand );
			Update();
		}

		private void ChangeFormState()
		{
			if(FontNameOnly)
			{
				FontSize.Enabled = false;
				FontSizeList.Enabled = false;
				FontStyleList.Enabled = false;
				Strikethrough.Enabled = false;
				Underline.Enabled = false;
			}
		}

		private void FontList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			PreviewFont();
		}

		private void FontSize_TextChanged(object sender, System.EventArgs e)
		{
			PreviewFont();
		}

		private void FontSizeList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Copying the text raises FontSize_TextChanged, so the preview is rebuilt twice here.
			FontSize.Text = FontSizeList.Text;
			PreviewFont();
		}

		private void FontStyleList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			PreviewFont();
		}

		private void Strikethrough_CheckStateChanged(object sender, System.EventArgs e)
		{
			PreviewFont();
		}

		private void Underline_CheckStateChanged(object sender, System.EventArgs e)
		{
			PreviewFont();
		}

		private void FontList_Focus()
		{
			FontList_Focus( 0 );
		}
		
		/// <summary>
		/// Clamps the index: with three items, 5 becomes 2 and -4 becomes 0.
		/// </summary>
		private void FontList_Focus( int index )
		{
			//エラー軽減
			if(index<0)
			{
				index = 0;
			}
			if(index>=FontList.Items.Count)
			{
				index = FontList.Items.Count - 1;
			}
			FontList.SelectedIndex = index;
			FontList.Focus();
		}

		private bool FontList_FocusTop()
		{
			if(FontList.SelectedIndex<1)
				return true;
			else
				return false;
		}

		private bool FontList_FocusBottom()
		{
			if(FontList.SelectedIndex>=FontList.Items.Count-1)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Setting DialogResult on a modal form closes it, which runs Form_Closing.
		/// </summary>
		private void MenuAction_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		private void MenuCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Finds files, reads their fonts and fills the list, in that order. Any exception, such as
		/// from an unreadable file, is shown and returns false, as does finding no fonts.
		/// </summary>
		public bool ReadFont()
		{
			try
			{
				FindFontFiles();
				ReadFontFiles();
				SetFontList();
				if(FontFiles.Count < 1)
				{
					return false;
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show( ex.Message );
				return false;
			}

			return true;
		}

		private void FindFontFiles()
		{
			// Two folders and three patterns mean six GetFiles calls. Clearing first stops
			// repeated scans from accumulating.
			string[] path = SearchPath.Split(';');
			string[] ext = FontFileExt.Split(';');

			FontFileInfo.Clear();

			for(int i=0; i<path.Length; i++)
			{
				DirectoryInfo dir = new DirectoryInfo( path[i] );

				if(dir.Exists)
				{
					for(int j=0; j<ext.Length; j++)
					{
						FontFileInfo.AddRange( dir.GetFiles(ext[j]) );
					}
				}
			}
		}

		private void ReadFontFiles()
		{
			FontFiles.Clear();

			foreach(FileInfo file in FontFileInfo)
			{
				OpenTypeFontReader reader = new OpenTypeFontReader( file.FullName );
				// A collection file yields several fonts, so FontFiles can outnumber FontFileInfo.
				FontFiles.AddRange( reader.Read() );
			}
			//フォント名でソート
			FontFiles.Sort( new OpenTypeFontComparer() );
		}

		private void SetFontList()
		{
			FontList.Items.Clear();
			FontNameIDs.Clear();

			//ユーザー言語はフォント名
			foreach(OpenTypeFont font in FontFiles)
			{
				// Prefers the current-culture full name and falls back to the default name when it
				// is null or empty.
				if(font.CurrentCultureNameID.FullFontName!=null &&
					!font.CurrentCultureNameID.FullFontName.Equals(string.Empty))
				{
					FontList.Items.Add( font.CurrentCultureNameID.FullFontName );
					FontNameIDs.Add( font.CurrentCultureNameID );
				}
				else
				{
					FontList.Items.Add( font.DefaultNameID.FullFontName );
					FontNameIDs.Add( font.DefaultNameID );
				}
			}
		}

		private void PreviewFont()
		{
			try
			{
				// While a size is being typed, the box can hold text such as an empty string that
				// fails to parse; the old preview stays until it parses.
				FontPreview.Font = GetSelectedFont();
			}
			catch
			{
				//サイズ変更途中のエラー
			}
		}

		private Font GetSelectedFont()
		{
			// Convert.ToSingle uses the current culture and throws on empty or non-numeric text.
			return new Font( FontList.Text,
				Convert.ToSingle( FontSize.Text ),
				GetSelectedFontStyle() );
		}

		private FontStyle GetSelectedFontStyle()
		{
			FontStyle fs = FontStyle.Regular;

			// Index 0 or no selection stays Regular. Index 3 with Underline checked gives Bold |
			// Italic | Underline, value 7.
			switch(FontStyleList.SelectedIndex)
			{
				case 1:
					fs |= FontStyle.Bold;
					break;
				case 2:
					fs |=  FontStyle.Italic;
					break;
				case 3:
					fs = fs |  FontStyle.Bold |  FontStyle.Italic;
					break;
			}

			if(Strikethrough.Checked)
			{
				fs |= FontStyle.Strikeout;
			}

			if(Underline.Checked)
			{
				fs |= FontStyle.Underline;
			}

			return fs;
		}
	}
}
