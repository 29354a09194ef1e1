/*
 * Window that lists the users the service reports for low-version clients and lets the user either
 * continue or have the service log those clients off. On load it places itself near the
 * bottom-right of the primary screen's working area, lifted above the required-permission window
 * when that window is shown; on close it calls ShurikenApp.RefreshWindow with a zero handle.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace Shuriken
{
    /// <summary>
    /// ForceLogOffWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ForceLogOffWindow : Window
    {
        public ForceLogOffWindow()
        {
            InitializeComponent();
            listViewClientInfo.ItemsSource = ShurikenApp.Current.Service.GetLogonUserForLowVersionClient();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Screen sizes are in device pixels, so they are scaled by TransformFromDevice: at
            // 150% scaling M11 is about 0.667, which turns a 1920-pixel working area into 1280, so
            // Left is 1280 - Width - 10. Without a presentation source the scale stays 1.
            double dpix = 1.0, dpiy = 1.0;

            var source = PresentationSource.FromVisual(this);
            if (source != null)
            {
                var m = source.CompositionTarget.TransformFromDevice;
                dpix = m.M11;
                dpiy = source.CompositionTarget.TransformFromDevice.M22;
            }

            int height = (int)System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
            int width = (int)System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;

            this.Top = (double)(height * dpiy) - this.Height - 10;
            this.Left = (double)(width * dpix) - this.Width - 10;

            // 権限要求ウィンドウを表示していれば、
            // その上に10離して表示する。
            if (ShurikenApp.Current.Service.isShowRequiredPermissionWindow() == true) {
                Rect rectRequiredPermissionWindow = ShurikenApp.Current.Service.GetRequiredPermissionWindwRect();
                if (rectRequiredPermissionWindow.Height != 0) {
                    // Moves up by the other window's height plus a 10-unit gap.
                    this.Top = this.Top - rectRequiredPermissionWindow.Height - 10;
                }
            }

        }

        private void Title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void TitleText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void buttonContinue_Click(object sender, RoutedEventArgs e)
        {
            ShurikenApp.Current.Service.ClearUserForLowVersionClient();

            Close();
        }

        private void buttonLogoff_Click(object sender, RoutedEventArgs e)
        {
            ShurikenApp.Current.Service.LogoffLowVersionClient();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            ShurikenApp.RefreshWindow(System.IntPtr.Zero);
        }
    }
}
