/*
 * A dialog for entering a license key split over three text boxes and registering it through the
 * LKC2 native library. The OK handler joins the three parts with hyphens and passes the result to
 * LKC_Register. A purchased key closes the dialog with a true result. An evaluation key must also
 * start evaluation through LKC_Start before the dialog closes. Every other outcome leaves the
 * dialog open and shows a warning box. When settings hide the title bar, the window becomes
 * borderless and is dragged by its back label; closing it asks the app to refresh its window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Shuriken
{
	/// <summary>
	/// ExtensionLicenseWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class ExtensionLicenseWindow : Window
	{
		private const int VALIDATION_NA = 0;       // Not Applicable (バージョン判定ができない)
		private const int VALIDATION_SUCCESS = 1;       // インストール可能
		private const int VALDIATION_FAILED = -1;      // インストール不可: LKC2で判定した拡張機能がインストールできない
		private const int VALDIATION_VER_10 = -2;      // バージョン判定(バージョン1.0.0): 入力キー判定(成功)
		private const int VALDIATION_FAILED_VER_10 = -3;      // バージョン判定(バージョン1.0.0): 入力キー判定(失敗)
		private const int VALDIATION_FAILED_TRIAL = -4;      // インストール不可: トライアルX
		private const int VALDIATION_FAILED_UPDATE = -5;      // インストール不可: 正版L/R/D でユーザーサポート期間が切れている
		private const int VALDIATION_FAILED_PRE_INST = -6;      // インストール不可: エディション/モデルが違う
		private const int VALDIATION_FAILED_BUNDLE = -7;      // インストール不可: TouchDisplayLink(Bundle)非対応拡張機能はインストールできない

		private string LicenseCode;
		private int[,] Matrix = new int[,] { { 0, 0, 0, 1, 0, 1, 1, 1, 1, 1, 1, 1, 1 },
											 { 1, 1, -4, 0, -4, 0, 0, 0, -4, -4, -4, -4, -4 },
											 { -3, -3, -3, 0, -3, 0, 0, 0, -3, -3, -3, -3, -3 },
											 { 1, 1, 1, 0, 1, 0, 0, 0, 1, 1, 1, 1, 1 },
											 { -3, -3, -3, 0, -3, 0, 0, 0, -3, -3, -3, -3, -3 },
											 { 1, 1, 1, 0, 1, 0, 0, 0, 1, 1, 1, 1, 1 },
											 { -2, -2, 1, 0, 1, 0, 0, 0, -5, -5, -5, -5, -5 },
											 { 1, 1, 1, 0, 1, 0, 0, 0, -6, -6, -6, -6, -6 },
											 { 1, 1, 1, 0, 1, 0, 0, 0, -6, -6, -6, -6, -6 },
											 { 1, 1, 1, 0, 1, 0, 0, 0, -6, -6, -6, -6, -6 },
											 { 1, 1, 1, 0, 1, 0, 0, 0, -7, -7, -7, -7, -7 },
											 { 1, 1, 1, 0, 1, 0, 0, 0, -7, -7, -7, -7, -7 },
											 { 1, 1, 1, 0, 1, 0, 0, 0, -7, -7, -7, -7, -7 },
											};

		public ExtensionLicenseWindow()
		{
			InitializeComponent();
			// With the title bar hidden, the system frame is removed and the BaseBorder element is
			// shown in its place.
			if (SettingsUtils.IsHideTitleBar())
			{
				WindowStyle = WindowStyle.None;
				BaseBorder.Visibility = Visibility.Visible;
			}
		}

		private void buttonOk_Click(object sender, RoutedEventArgs e)
		{
			// The parts are joined before they are checked; for "AAAA", "BBBBBB" and "CCCCCCCC"
			// the key is "AAAA-BBBBBB-CCCCCCCC".
			string key = textBox1.Text + "-" + textBox2.Text + "-" + textBox3.Text;

			// If any part is empty, the native library is never called and the dialog stays open.
			if (textBox1.Text.Length == 0 || textBox2.Text.Length == 0 || textBox3.Text.Length == 0)
			{
				ErrorMessageBoxShow(Shuriken.Properties.Resources.LicenseDlgErrMessage);
				return;
			}

			// Only the purchased and evaluation codes are accepted; any other code, such as an
			// invalid key, falls through to the error box.
			int state = LKC2.LKC_Register(key);

			if (state == LKC2.LKC_S_PURCHASED)
			{
				// 製品版ライセンス用のキーが入力された場合
				DialogResult = true;
			}
			else if (state == LKC2.LKC_S_EVALUATION)
			{
				// 評価版用のキーが入力された場合

				state = LKC2.LKC_Start(); // 評価開始
				// An evaluation that is already running also counts as success, so entering the
				// evaluation key again still closes the dialog.
				if (state == LKC2.LKC_S_OK || state == LKC2.LKC_E_ALREADY_IN_EVALUATION)
				{
					// 評価モードになった
					DialogResult = true;
				}
				else
					ErrorMessageBoxShow(Shuriken.Properties.Resources.LicenseDlgErrMessage);
			}
			else
				ErrorMessageBoxShow(Shuriken.Properties.Resources.LicenseDlgErrMessage);
		}


		private void ClearTextBox()
		{
			textBox1.Text = "";
			textBox2.Text = "";
			textBox3.Text = "";
		}

		/// <summary>
		/// Uses the shared error title from the resources.
		/// </summary>
		private void ErrorMessageBoxShow(String msg)
		{
			String caption = Shuriken.Properties.Resources.LicenseDlgErrTitle;
			ErrorMessageBoxShow(msg, caption);
		}

		/// <summary>
		/// Every error is shown with an OK button and a warning icon.
		/// </summary>
		private void ErrorMessageBoxShow(String msg, String caption)
		{
			MessageBoxButton button = MessageBoxButton.OK;
			MessageBoxImage image = MessageBoxImage.Warning;
			MessageBox.Show(msg, caption, button, image);
		}

		/// <summary>
		/// Without a title bar, this handler is the only way to move the window.
		/// </summary>
		private void BackLabel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DragMove();
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			ShurikenApp.RefreshWindow(System.IntPtr.Zero);
		}
	}
}
