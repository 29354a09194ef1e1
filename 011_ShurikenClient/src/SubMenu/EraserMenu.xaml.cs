/*
 * Shows a small popup of three eraser toggle buttons, styled for a large or small menu, with the
 * current choice already checked. The owner window is stored when the popup loads. Each button
 * click closes the popup and then passes a fixed value (8, 16 or 32) to the owner's SetEraserMode.
 */
using ShurikenClient.SubMenu;
using System.Windows;
using System.Windows.Controls;

namespace ShurikenClient.SubMenu
{
    /// <summary>
    /// EraserMenuWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class EraserMenuWindow : Window
    {
        public enum EraserType
        {
            /// <summary>
            /// None has the value -1 and matches no case in the constructor's switch, so no button
            /// starts checked; Eraser1 to Eraser3 take 0 to 2.
            /// </summary>
            None = -1,
            Eraser1,
            Eraser2,
            Eraser3
        };

        /// <summary>
        /// Set only in Window_Loaded, so the click handlers depend on the popup having been shown
        /// with a MainWindow as its Owner.
        /// </summary>
        private MainWindow owner;
        public EraserMenuWindow(bool isLarge, EraserType type)
        {
            this.InitializeComponent();

            // Each element gets the Large or Small variant of the same named style; both sets of
            // keys must exist in the window's resources, or FindResource throws.
            if (isLarge)
            {
                this.Style = (Style)this.FindResource("WindowBackgroundLarge");
                this.BackgroundPath.Style = (Style)this.FindResource("WindowBackgroundPathLarge");
                this.Menu.Style = (Style)this.FindResource("BaseStackPanelLarge");
                this.EraserButton1.Style = (Style)this.FindResource("EraserToggleButtonLarge");
                this.EraserButton2.Style = (Style)this.FindResource("EraserToggleButtonLarge");
                this.EraserButton3.Style = (Style)this.FindResource("EraserToggleButtonLarge");
            }
            else
            {
                this.Style = (Style)this.FindResource("WindowBackgroundSmall");
                this.BackgroundPath.Style = (Style)this.FindResource("WindowBackgroundPathSmall");
                this.Menu.Style = (Style)this.FindResource("BaseStackPanelSmall");
                this.EraserButton1.Style = (Style)this.FindResource("EraserToggleButtonSmall");
                this.EraserButton2.Style = (Style)this.FindResource("EraserToggleButtonSmall");
                this.EraserButton3.Style = (Style)this.FindResource("EraserToggleButtonSmall");
            }

            switch (type)
            {
                case EraserType.Eraser1:
                    this.EraserButton1.IsChecked = true;
                    break;
                case EraserType.Eraser2:
                    this.EraserButton2.IsChecked = true;
                    break;
                case EraserType.Eraser3:
                    this.EraserButton3.IsChecked = true;
                    break;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.owner = (MainWindow)this.Owner;
        }

        private void eraser1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The popup is closed before the owner reacts; the stored owner field stays readable
            // after Close, so the call still reaches it.
            this.Close();
            this.owner.SetEraserMode(8);
        }

        private void eraser2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
            this.owner.SetEraserMode(16);
        }

        private void eraser3_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
            this.owner.SetEraserMode(32);
        }
    }
}
