using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using ShurikenClient.SubMenu;

namespace ShurikenClient
{
    /// <summary>The client's toolbar and page host: the capture memo page and the host's shared screen.</summary>
    public class MainWindow : Window
    {
        public enum CONTROL_MODE { DISABLE, CONTROLABLE, REQUEST, UNCONTROLABLE }

        public enum SUBMENU_TYPE { PEN, ERASER }

        /// <summary>The remote operation state; DISABLE while not logged in.</summary>
        public CONTROL_MODE ControlMode { get; set; } = CONTROL_MODE.DISABLE;

        /// <summary>0 large, 1 small.</summary>
        public int MenuSIZE { get; private set; }

        public HomeMenuWindow HomeWindow;
        public FileMenuWindow FileWindow;
        public OperationMenuWindow OperationWindow;
        public PenMenuWindow PenWindow;
        public EraserSubMenuWindow PenSubMenuWindow;
        public EraserMenuWindow EraserWindow;

        public readonly ToggleButton shareTab = new ToggleButton { Content = "Shared screen" };
        public readonly ToggleButton captureTab = new ToggleButton { Content = "Capture memo", IsChecked = true };
        public readonly ToggleButton penBtn = new ToggleButton { Content = "Pen" };
        public readonly ToggleButton pointerBtn = new ToggleButton { Content = "Eraser" };
        public readonly ToggleButton handBtn = new ToggleButton { Content = "Hand", IsChecked = true };
        public readonly ToggleButton remoconBtn = new ToggleButton { Content = "Remote" };
        public readonly Button zoomoutBtn = new Button { Content = "−" };
        public readonly Button zoominBtn = new Button { Content = "+" };
        public readonly Button fitBtn = new Button { Content = "Fit" };

        public readonly ScreenSharePage SharePage = new ScreenSharePage();
        public readonly ScreenCapturePage CapturePage = new ScreenCapturePage();

        private readonly Button homeBtn = new Button { Content = "Home" };
        private readonly Button fileBtn = new Button { Content = "File" };
        private readonly Button cameraBtn = new Button { Content = "Capture" };
        private readonly Button captureSaveBtn = new Button { Content = "Save" };
        private readonly ToggleButton captureMemoBtn = new ToggleButton { Content = "History" };
        private readonly Button moreBtn = new Button { Content = "…" };
        private readonly StackPanel toolbar = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly Frame frame = new Frame { NavigationUIVisibility = NavigationUIVisibility.Hidden };
        private int m_eraserWidth = 16;
        private readonly System.Windows.Ink.DrawingAttributes m_ink = new System.Windows.Ink.DrawingAttributes { Color = System.Windows.Media.Colors.Black, Width = 4, Height = 4 };
        private MyPointerClient m_pointer;

        public MainWindow()
        {
            Title = ShurikenClient.Properties.Resources.ApplicationName;
            Width = 1024;
            Height = 720;
            var dock = new DockPanel();
            DockPanel.SetDock(toolbar, Dock.Top);
            dock.Children.Add(toolbar);
            dock.Children.Add(frame);
            Content = dock;
            foreach (ButtonBase button in new ButtonBase[] { homeBtn, fileBtn, shareTab, captureTab, penBtn, pointerBtn, handBtn, remoconBtn, zoomoutBtn, zoominBtn, fitBtn, cameraBtn, captureSaveBtn, captureMemoBtn, moreBtn })
                toolbar.Children.Add(button);

            homeBtn.Click += (s, e) => ShowMenu(HomeWindow = new HomeMenuWindow(MenuSIZE == 0));
            fileBtn.Click += (s, e) => ShowMenu(FileWindow = new FileMenuWindow(MenuSIZE == 0, false));
            shareTab.Click += shareTab_Click;
            captureTab.Click += captureTab_Click;
            penBtn.Click += (s, e) => ChagenPenMode(penBtn);
            pointerBtn.Click += (s, e) =>
            {
                if (shareTab.IsChecked == true)
                {
                    SharePage.ChangeMode(ScreenSharePage.PAGE_MODE.POINTER);
                    SelectBtn(pointerBtn);
                }
                else
                {
                    ShowSubMenu(SUBMENU_TYPE.ERASER, pointerBtn, false);
                }
            };
            handBtn.Click += handBtn_Click;
            remoconBtn.Click += remoconBtn_Click;
            zoomoutBtn.Click += zoomoutBtn_Click;
            zoominBtn.Click += zoominBtn_Click;
            fitBtn.Click += fitBtn_Click;
            cameraBtn.Click += cameraBtn_Click;
            captureSaveBtn.Click += captureSaveBtn_Click;
            captureMemoBtn.Click += captureMemoBtn_Click;
            moreBtn.Click += (s, e) => new WrapMenuWindow { Owner = this }.Show();

            ShurikenClientCpcp cpcp = ShurikenClientCpcp.GetInstance();
            cpcp.LoginStatusChanged += (state, manual) => Dispatcher.BeginInvoke(new Action(() => LoginChanged(state)));
            cpcp.DocumentReceived += (id, path, revision) => Dispatcher.BeginInvoke(new Action(() =>
                ToastWindow.ShowToast(this, Path.GetFileName(path), ToastWindow.Sound.FileReceive)));
            frame.Navigate(CapturePage);
            LoginChanged(cpcp.LoginState);
        }

        private void ShowMenu(Window menu)
        {
            menu.Owner = this;
            menu.Show();
        }

        private void LoginChanged(ShurikenClientCpcp.CpcpLoginState state)
        {
            bool loggedIn = state == ShurikenClientCpcp.CpcpLoginState.LOGIN;
            ControlMode = loggedIn ? CONTROL_MODE.UNCONTROLABLE : CONTROL_MODE.DISABLE;
            remoconBtn.Tag = ControlMode;
            shareTab.IsEnabled = loggedIn;
            HomeWindow?.changeLoginState(state);
            string host = ShurikenClientCpcp.GetInstance().HostAddress;
            int port = SettingsUtils.GetRegValues().PortNumber;
            m_pointer = loggedIn && host != null ? new MyPointerClient(host, port > 0 ? port : 50011) : null;
            if (!loggedIn)
                DisconnectScreenShare();
        }

        /// <summary>0 large, 1 small: the size of the toolbar and of the menus opened from it.</summary>
        public void InitMenu(int size)
        {
            MenuSIZE = size;
            foreach (FrameworkElement element in toolbar.Children)
            {
                element.Height = size == 0 ? 56 : 36;
                element.MinWidth = size == 0 ? 72 : 48;
                element.Margin = new Thickness(2);
                if (element is Control control)
                    control.FontSize = size == 0 ? 18 : 13;
            }
        }

        /// <summary>Checks one of pen, pointer/eraser and hand, and puts the page in that mode.</summary>
        public void SelectBtn(ToggleButton button)
        {
            foreach (ToggleButton tool in new[] { penBtn, pointerBtn, handBtn })
                tool.IsChecked = tool == button;
            if (shareTab.IsChecked == true)
            {
                SharePage.ChangeMode(button == pointerBtn ? ScreenSharePage.PAGE_MODE.POINTER : ScreenSharePage.PAGE_MODE.NORMAL);
                return;
            }
            if (button == penBtn)
                CapturePage.UseInk(m_ink);
            else if (button == pointerBtn)
                CapturePage.UseEraser(m_eraserWidth);
            else
                CapturePage.UseHand();
        }

        /// <summary>Opens the pen menu (colour, width, eraser) and draws with the pen.</summary>
        public void ChagenPenMode(ToggleButton button)
        {
            if (PenWindow == null)
            {
                PenWindow = new PenMenuWindow(MenuSIZE == 0, m_ink) { Owner = this };
                PenWindow.Closed += (s, e) => PenWindow = null;
                PenWindow.Show();
            }
            SelectBtn(penBtn);
        }

        /// <summary>Opens a sub-menu; the eraser menu is modal, so its choice is made when this returns.</summary>
        public void ShowSubMenu(SUBMENU_TYPE type, ToggleButton button, bool fromWrapMenu)
        {
            if (type == SUBMENU_TYPE.PEN)
            {
                ChagenPenMode(button);
                return;
            }
            EraserWindow = new EraserMenuWindow(MenuSIZE == 0, m_eraserWidth == 8 ? EraserMenuWindow.EraserType.Eraser1 : m_eraserWidth == 32 ? EraserMenuWindow.EraserType.Eraser3 : EraserMenuWindow.EraserType.Eraser2) { Owner = this };
            EraserWindow.ShowDialog();
            EraserWindow = null;
            if (CapturePage.GetCaptureMode() == ScreenCapturePage.CaptureMode.Eraser)
                SelectBtn(pointerBtn);
            else
                pointerBtn.IsChecked = false;
        }

        /// <summary>Erases with an eraser of that width (8, 16 or 32).</summary>
        public void SetEraserMode(int width)
        {
            m_eraserWidth = width;
            CapturePage.UseEraser(width);
        }

        /// <summary>The remote operation menu opened (true) or closed (false).</summary>
        public void SetMenuOperation(bool open)
        {
            remoconBtn.IsChecked = open || ControlMode == CONTROL_MODE.CONTROLABLE;
            remoconBtn.Tag = ControlMode;
            if (!open)
                OperationWindow = null;
        }

        public void DisconnectScreenShare()
        {
            SharePage.Stop();
            if (shareTab.IsChecked == true)
                captureTab_Click(captureTab, null);
        }

        public void CloseRemoconMenu()
        {
            OperationWindow?.Close();
            OperationWindow = null;
            remoconBtn.IsChecked = false;
        }

        private bool LoggedIn()
        {
            if (ShurikenClientCpcp.GetInstance().CheckLogin() == ShurikenClientCpcp.CpcpLoginState.LOGIN)
                return true;
            MessageBox.Show(ShurikenClient.Properties.Resources.ShurikenSendFileNoLogin, ShurikenClient.Properties.Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return false;
        }

        public void ShowFileSendWindow()
        {
            if (!LoggedIn())
                return;
            string file = SendFileWindow.ShowFileSelectDialog();
            if (file != null)
                new SendFileWindow(file) { Owner = this }.Show();
        }

        public void ShowQuickFileSendWindow()
        {
            new QuickFileSendWindow(MenuSIZE == 0) { Owner = this }.Show();
        }

        public void ShowQuickFileReceiveWindow()
        {
            new QuickFileReceiveWindow { Owner = this }.Show();
        }

        public void ShowDocumentWindow()
        {
            new DocumentWindow(MenuSIZE == 0) { Owner = this }.Show();
        }

        public void handBtn_Click(object sender, RoutedEventArgs e)
        {
            SelectBtn(handBtn);
        }

        public void maximizeBtn_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        public void menuHideBtn_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        public void remoconBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ControlMode == CONTROL_MODE.DISABLE)
            {
                remoconBtn.IsChecked = false;
                return;
            }
            OperationWindow = new OperationMenuWindow(MenuSIZE == 0, ControlMode) { Owner = this };
            OperationWindow.Show();
            SetMenuOperation(true);
        }

        public void zoomoutBtn_Click(object sender, RoutedEventArgs e)
        {
            CapturePage.ZoomOutImage();
        }

        public void zoominBtn_Click(object sender, RoutedEventArgs e)
        {
            CapturePage.ZoomInImage();
        }

        public void fitBtn_Click(object sender, RoutedEventArgs e)
        {
            CapturePage.ZoomFitImage();
        }

        public void prevBtn_Click(object sender, RoutedEventArgs e)
        {
            m_pointer?.PrevPagePensoft();
        }

        public void nextBtn_Click(object sender, RoutedEventArgs e)
        {
            m_pointer?.NextPagePensoft();
        }

        public void remoconZoomoutBtn_Click(object sender, RoutedEventArgs e)
        {
            m_pointer?.ZoomoutPensoft();
        }

        public void remoconZoominBtn_Click(object sender, RoutedEventArgs e)
        {
            m_pointer?.ZoominPensoft();
        }

        public void remoconFitBtn_Click(object sender, RoutedEventArgs e)
        {
            m_pointer?.FitPensoft();
        }

        public void shareTab_Click(object sender, RoutedEventArgs e)
        {
            shareTab.IsChecked = true;
            captureTab.IsChecked = false;
            SharePage.Start(ShurikenClientCpcp.GetInstance().HostAddress, m_pointer);
            frame.Navigate(SharePage);
            SelectBtn(handBtn);
        }

        public void captureTab_Click(object sender, RoutedEventArgs e)
        {
            captureTab.IsChecked = true;
            shareTab.IsChecked = false;
            frame.Navigate(CapturePage);
            SelectBtn(handBtn);
        }

        /// <summary>Captures the primary screen into the capture memo.</summary>
        public void cameraBtn_Click(object sender, RoutedEventArgs e)
        {
            var area = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            using (var bitmap = new System.Drawing.Bitmap(area.Width, area.Height))
            {
                using (var g = System.Drawing.Graphics.FromImage(bitmap))
                    g.CopyFromScreen(area.Location, System.Drawing.Point.Empty, area.Size);
                var png = new MemoryStream();
                bitmap.Save(png, ImageFormat.Png);
                png.Position = 0;
                BitmapSource image = BitmapFrame.Create(png, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                CapturePage.SetCaptureImage(image);
            }
            captureTab_Click(sender, e);
        }

        public void captureSaveBtn_Click(object sender, RoutedEventArgs e)
        {
            CapturePage.SaveImage();
        }

        public void captureMemoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CapturePage.IsHistoryAreaShown)
                CapturePage.CloseHistoryArea();
            else
                CapturePage.OpenHistoryArea();
        }
    }
}
