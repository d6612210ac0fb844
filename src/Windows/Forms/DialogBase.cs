/*
 * Base form for dialogs that keeps layout scale values for derived forms and wraps the native
 * GetDeviceCaps call to read the screen's logical pixel counts.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace SybeVo.Windows.Forms
{
	public class DialogBase : System.Windows.Forms.Form
	{
		/// <summary>
		/// 論理ピクセル数
		/// </summary>
		protected Size LogicalPixel;
		/// <summary>
		/// 表示倍率
		/// </summary>
		protected int DisplayExpand;
		/// <summary>
		/// ツールバーの高さ
		/// </summary>
		protected int ToolBarHeight;

		public DialogBase()
		{
			// レイアウトの数値は 96 DPI で書かれている
			LogicalPixel = new Size( GetLogicalPixelX(), GetLogicalPixelY() );
			DisplayExpand = LogicalPixel.Width / 96;
			// メニューバーは 96 DPI で 26 ピクセル
			ToolBarHeight = 26 * DisplayExpand;
		}

		[DllImport("coredll.dll")]
		private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
		/// <summary>
		/// 現在の論理Ｘピクセルを取得します。
		/// </summary>
		protected static int GetLogicalPixelX()
		{
			// The Y variant below differs only in the capability index it passes.
			return GetDeviceCaps( IntPtr.Zero, 88 );
		}
		/// <summary>
		/// 現在の論理Ｙピクセルを取得します。
		/// </summary>
		protected static int GetLogicalPixelY()
		{
			return GetDeviceCaps( IntPtr.Zero, 90 );
		}
	}
}
