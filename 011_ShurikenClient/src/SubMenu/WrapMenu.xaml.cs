/*
 * Builds a popup toolbar that repeats the owning MainWindow's controls, sized by how far the full
 * toolbar width exceeds the owner's width. On load it stores the owner and picks the small or
 * large style dictionary. It then chooses the width, background path and pen/pointer button
 * visibility from lookup tables, and copies the checked, enabled and tag state from the owner's
 * buttons. A mouse press anywhere in the popup first closes the owner's other open popups. The
 * click handlers pass the event to the matching owner handler, so state changes happen in
 * MainWindow.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace ShurikenClient.SubMenu
{
    /// <summary>
    /// WrapMenuWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class WrapMenuWindow : Window
    {
        /// <summary>
        /// Assigned in Window_Loaded just before init runs; init and every handler reach the owner
        /// through it.
        /// </summary>
        private MainWindow owner;
        private Hashtable ResourceList = new Hashtable();
        /// <summary>
        /// Set by the width lookup in init; public, so code outside the class can read which of the
        /// two buttons were shown.
        /// </summary>
        public bool isVisiblePenBtn = false;
        public bool isVisibleEraserBtn = false;

        /// <summary>
        /// Holds an image key and, for toggles, a second key for the checked state; only the
        /// two-argument constructor sets isToggle.
        /// </summary>
        public class ButtonResource
        {
            public string image;
            public string checkedImage;
            public bool isToggle = false;

            public ButtonResource(string image)
            {
                this.image = image;
            }
            public ButtonResource(string image, string checkedImage)
            {
                this.image = image;
                this.checkedImage = checkedImage;
                this.isToggle = true;
            }
        }

        public WrapMenuWindow()
        {
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.owner = (MainWindow)this.Owner;
            this.init();
        }

        /// <summary>
        /// Preview fires before the pressed control handles the event, so the owner's home, file,
        /// operation, pen and eraser popups are closed and their references cleared first. The pen
        /// sub-menu is closed only when the pen popup is open.
        /// </summary>
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.owner.HomeWindow != null)
            {
                this.owner.HomeWindow.Close();
                this.owner.HomeWindow = null;
            }
            if (this.owner.FileWindow != null)
            {
                this.owner.FileWindow.Close();
                this.owner.FileWindow = null;
            }
            if (this.owner.OperationWindow != null)
            {
                this.owner.OperationWindow.Close();
                this.owner.OperationWindow = null;
            }
            if (this.owner.PenWindow != null)
            {
                this.owner.PenWindow.Close();
                this.owner.PenWindow = null;
                if (this.owner.PenSubMenuWindow != null)
                {
                    this.owner.PenSubMenuWindow.Close();
                    this.owner.PenSubMenuWindow = null;
                }
            }
            if (this.owner.EraserWindow != null)
            {
                this.owner.EraserWindow.Close();
                this.owner.EraserWindow = null;
            }
        }

        public void init()
        {
            // ウィンドウの基本サイズ
            double[] baseSize = { 360, 200 };
            // 各ボタンの追加サイズ
            double[,] btnSize = {
                {265, 434, 350},
                {145, 259, 220},
            };
            // The row is chosen by menuSize. width1 holds the shortfall thresholds, and width2
            // holds the popup width used when that threshold is the first one reached; column 8 is
            // the fallback.
            double[,] width1 = {
                { 90, 170, 240, 310, 390, 470, 550, 640, 720 },
                { 60, 110, 150, 190, 240, 280, 320, 370, 410 },
            };
            double[,] width2 = {
                { 90, 170, 250, 320, 390, 480, 560, 640, 720 },
                { 50, 100, 150, 190, 230, 280, 320, 360, 400 },
            };
            double[] removeSize = { 60, 40 };

            string[] backgroundPath = {
                "WindowBackgroundPath1",
                "WindowBackgroundPath2",
                "WindowBackgroundPath3",
                "WindowBackgroundPath4",
                "WindowBackgroundPath5",
                "WindowBackgroundPath6",
                "WindowBackgroundPath7",
                "WindowBackgroundPath8",
                "WindowBackgroundPath9",
            };

            int menuSize = this.owner.MenuSIZE;



            // The size index is also the row index into every table above, so it must be 0 or 1.
            if (menuSize == 1 /* MenuSIZE == SMALL */)
            {
                this.Styles.Source = new Uri("../Styles/SmallWrapMenuStyles.xaml", UriKind.Relative);
            }
            else
            {
                this.Styles.Source = new Uri("../Styles/LargeWrapMenuStyles.xaml", UriKind.Relative);
            }

            // Column of btnSize: 0 when the capture tab is hidden, 1 when it is visible and
            // checked, 2 when it is visible and unchecked.
            int tabIndex = 0;
            if (this.owner.captureTab.IsVisible)
            {
                if ((bool)this.owner.captureTab.IsChecked)
                {
                    tabIndex = 1;
                }
                else
                {
                    tabIndex = 2;
                }
            }
            // Worked example with menuSize 0 and tabIndex 0: width is 360 + 265 + 720 + 60 = 1405,
            // and an owner 1000 wide gives t = 405.
            double width = baseSize[menuSize] + btnSize[menuSize, tabIndex] + width1[menuSize, 8] + removeSize[menuSize];
            double t = width - this.owner.Width;
            double findwidth = width2[menuSize, 8];
            Style findPath = (Style)this.FindResource(backgroundPath[8]);
            isVisiblePenBtn = true;
            isVisibleEraserBtn = true;
		    // Takes the first threshold not below t among columns 0 to 7. For t = 405 that is 470
		    // at i = 5, which gives width 480, WindowBackgroundPath6, and hides both the pen and
		    // pointer buttons. At i = 6 only the pen is hidden, at i = 7 both show, and with no
		    // match the width stays 720 and both show.
		    for (int i = 0; i < 8; i++ )
		    {
                if (t <= width1[menuSize, i])
                {
                    findwidth = width2[menuSize, i];
                    findPath = (Style)this.FindResource(backgroundPath[i]);
                    if (i < 6)
                    {
                        isVisibleEraserBtn = false;
                    }
                    if (i < 7)
                    {
                        isVisiblePenBtn = false;
                    }
                    break;
                }
            }
            // The pointer button is shown or collapsed by isVisibleEraserBtn, not by a flag of its
            // own.
            this.penBtn.Visibility = isVisiblePenBtn ? Visibility.Visible : Visibility.Collapsed;
            this.pointerBtn.Visibility = isVisibleEraserBtn ? Visibility.Visible : Visibility.Collapsed;
            this.Width = findwidth;
            // Height comes from whichever style dictionary was loaded above, so this must follow
            // the Styles.Source change.
            this.Height = (double)FindResource("Height");
            this.BackgroundPath.Style = findPath;

            // Outside share mode the pointer button takes the eraser style, which matches
            // pointerBtn_Click opening the eraser menu in that case.
            if (this.owner.shareTab.IsChecked != true)
            {
                this.pointerBtn.Style = (Style)this.FindResource("EraserBtnStyle");
            }
            if (this.owner.WindowState == WindowState.Maximized)
            {
                this.maximizeBtn.IsChecked = true;
            }
            else
            {
                this.maximizeBtn.IsChecked = false;
            }

            // These are one-time copies, not bindings, so the popup shows the owner's state as it
            // was when init ran.
            this.penBtn.IsChecked = this.owner.penBtn.IsChecked;
            this.pointerBtn.IsChecked = this.owner.pointerBtn.IsChecked;
            this.handBtn.IsChecked = this.owner.handBtn.IsChecked;
            this.remoconBtn.IsChecked = this.owner.remoconBtn.IsChecked;

            this.penBtn.IsEnabled = this.owner.penBtn.IsEnabled;
            this.pointerBtn.IsEnabled = this.owner.pointerBtn.IsEnabled;
            this.handBtn.IsEnabled = this.owner.handBtn.IsEnabled;
            this.remoconBtn.IsEnabled = this.owner.remoconBtn.IsEnabled;
            this.zoomoutBtn.IsEnabled = this.owner.zoomoutBtn.IsEnabled;
            this.zoominBtn.IsEnabled = this.owner.zoominBtn.IsEnabled;
            this.fitBtn.IsEnabled = this.owner.fitBtn.IsEnabled;

            this.remoconBtn.Tag = this.owner.remoconBtn.Tag;
        }

        private void penBtn_Click(object sender, RoutedEventArgs e)
        {
            this.owner.ChagenPenMode(penBtn);
        }

        /// <summary>
        /// In share mode it switches the share page to pointer mode and selects the owner's pointer
        /// button. Otherwise it opens the eraser sub-menu, passing this popup's pointerBtn. Both
        /// pointer buttons stay checked only if the capture page reports Eraser mode right after
        /// that call; otherwise both are unchecked.
        /// </summary>
        private void pointerBtn_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)this.owner.shareTab.IsChecked)
            {
                this.owner.SharePage.ChangeMode(ScreenSharePage.PAGE_MODE.POINTER);
                this.owner.SelectBtn(this.owner.pointerBtn);
            }
            else
            {
                owner.ShowSubMenu(MainWindow.SUBMENU_TYPE.ERASER, pointerBtn, true);
                if (owner.CapturePage.GetCaptureMode() == ScreenCapturePage.CaptureMode.Eraser)
                {
                    this.owner.SelectBtn(this.owner.pointerBtn);
                }
                else
                {
                    this.owner.pointerBtn.IsChecked = false;
                    this.pointerBtn.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// This and the handlers below pass sender and event args on unchanged, so the owner's
        /// handler sees this popup's button as the sender.
        /// </summary>
        private void handBtn_Click(object sender, RoutedEventArgs e)
        {
            this.owner.handBtn_Click(sender, e);
        }

        private void maximizeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.owner.maximizeBtn_Click(sender, e);
        }

        private void menuHideBtn_Click(object sender, RoutedEventArgs e)
        {
            this.owner.menuHideBtn_Click(sender, e);
        }

        private void remoconBtn_Click(object sender, RoutedEventArgs e)
        {
            this.owner.remoconBtn_Click(sender, e);
        }

        private void zoomoutBtn_Click(object sender, RoutedEventArgs e)
        {
            this.owner.zoomoutBtn_Click(sender, e);
        }

        private void zoominBtn_Click(object sender, RoutedEventArgs e)
        {
            this.owner.zoominBtn_Click(sender, e);
        }

        private void fitBtn_Click(object sender, RoutedEventArgs e)
        {
            this.owner.fitBtn_Click(sender, e);
        }

        private void prevBtn_Click(object sender, RoutedEventArgs e)
        {
            this.owner.prevBtn_Click(sender, e);
        }

        private void nextBtn_Click(object sender, RoutedEventArgs e)
        {
            this.owner.nextBtn_Click(sender, e);
        }

        private void remoconZoomoutBtn_Click(object sender, RoutedEventArgs e)
        {
            this.owner.remoconZoomoutBtn_Click(sender, e);
        }

        private void remoconZoominBtn_Click(object sender, RoutedEventArgs e)
        {
            this.owner.remoconZoominBtn_Click(sender, e);
        }

        private void remoconFitBtn_Click(object sender, RoutedEventArgs e)
        {
            this.owner.remoconFitBtn_Click(sender, e);             
        }
        
        private void shareTab_Click(object sender, RoutedEventArgs e)
        {
            this.owner.shareTab_Click(sender, e);
        }

        private void captureTab_Click(object sender, RoutedEventArgs e)
        {
            this.owner.captureTab_Click(sender, e);
        }

        /// <summary>
        /// The camera tab goes to the owner's cameraBtn_Click, the same handler that cameraBtn uses
        /// below.
        /// </summary>
        private void cameraTab_Click(object sender, RoutedEventArgs e)
        {
            this.owner.cameraBtn_Click(sender, e);
        }

        private void captureSaveBtn_Click(object sender, RoutedEventArgs e)
        {
            this.owner.captureSaveBtn_Click(sender, e);
        }

        private void cameraBtn_Click(object sender, RoutedEventArgs e)
        {
            this.owner.cameraBtn_Click(sender, e);
        }

        private void captureMemoBtn_Click(object sender, RoutedEventArgs e)
        {
            this.owner.captureMemoBtn_Click(sender, e);
        }
    }
}
