/*
 * Shows the users waiting to be admitted, as supplied by the app's service. Selecting a user logs
 * them on at once, and the deny button refuses the waiting users. Before the window appears, it is
 * placed in the lower-left corner of the primary screen's working area with 10-pixel margins.
 * Depending on the configured HD screen size, that position may first be scaled by the DPI factor.
 * Closing the window asks the app to refresh its window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Shuriken
{
	/// <summary>
	/// Interaction logic for RequiredConnectionWindow.xaml
	/// </summary>
	public partial class RequiredConnectionWindow : Window
	{
		public RequiredConnectionWindow()
		{
			InitializeComponent();

			// The list is filled once, at construction; the selection handler casts each item to
			// User.
			listViewClientInfo.ItemsSource = (System.Collections.IEnumerable)ShurikenApp.Current.Service.GetUserForAdmitLogon();
		}

		private void Window_SourceInitialized(object sender, EventArgs e)
		{
			// A factor of 1 leaves working-area pixels unscaled.
			double dpiX = 1;
			double dpiY = 1;
			// HDビューアの起動した画面解像度から表示位置を設定する.
			int hdWindowWidth = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["HDScreenWidth"]);
			// A missing setting converts to 0 and falls into the DPI branch below; a non-numeric
			// value makes Convert.ToInt32 throw.
			int hdWindowHeight = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["HDScreenHeight"]);
			// Scaling applies when either size is unset, or when the working area is smaller in
			// both dimensions. With 1920x1080 configured, a 1366x728 area is scaled, but a
			// 1920x1040 area is not, because its width is not smaller.
			if (hdWindowWidth == 0 || hdWindowHeight == 0 ||
				(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width < hdWindowWidth &&
				System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height < hdWindowHeight))
			{
				PresentationSource source = PresentationSource.FromVisual(this);
				if (source != null)
				{
					// TransformFromDevice converts device pixels to WPF units; at 144 DPI, M11 is
					// 96/144, about 0.667.
					dpiX = source.CompositionTarget.TransformFromDevice.M11;
					dpiY = source.CompositionTarget.TransformFromDevice.M22;
				}
			}
			else
			{
				dpiX = 1;
				dpiY = 1;
			}

			// Working-area pixels are scaled to WPF units before Height is subtracted. For
			// example, with Bottom 1040, dpiY 1 and Height 200, Top is 830.
			Top = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Bottom * dpiY) - Height - 10;// 10pix の余白を下端に設ける
			Left = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Left * dpiX) + 10;        // 10pix の余白を左端に設ける
			int Left2 = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Left;
			int Top2 = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Top;
			int Right2 = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Right;
			int Bottom2 = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Bottom;
			int Width2 = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
			int Height2 = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
			// Logs the factors, the working area and the final position so that placement can be
			// traced on different displays.
			ShurikenApp.Log(LogLevel.Debug, "RequiredConnect",
				"dpiX:" + dpiX + ", dpiY:" + dpiY + ", WorkingArea right:" + Right2 + ", bottom:" + Bottom2 + ", this.Left:" + this.Left + ", Top:" + this.Top + ", Width:" + this.Width + ", Height:" + this.Height);
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}


		private void buttonDeny_Click(object sender, RoutedEventArgs e)
		{
			ShurikenApp.Current.Service.RefuseUserForAdmitLogon();
		}

		private void listViewClientInfo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				// Selecting a user admits them at once. When the selection is cleared,
				// SelectedIndex is -1, the indexer throws, and nothing happens; a failed logon is
				// logged.
				User user = (User)listViewClientInfo.Items[listViewClientInfo.SelectedIndex];
				ShurikenApp.Current.Service.LogonUser(user);
			}
			catch (Exception ex)
			{
				if (listViewClientInfo.SelectedIndex >= 0)
					ShurikenApp.Log(LogLevel.Error, "RequiredConnect", "LogonUser failed: " + ex.Message);
			}
		}

		/// <summary>
		/// Both the title area and its text start a drag, so a press on either one moves the
		/// window.
		/// </summary>
		private void Title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DragMove();
		}

		private void TitleText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DragMove();
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			ShurikenApp.RefreshWindow(System.IntPtr.Zero);
		}
	}
}
