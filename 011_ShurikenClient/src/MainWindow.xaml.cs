using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CpcpService;
using ShurikenClient.SubMenu;

namespace ShurikenClient
{
    /// <summary>The client's toolbar and page host: the capture memo page and the host's shared screen.</summary>
    public partial class MainWindow : Window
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

        public readonly ScreenSharePage SharePage = new ScreenSharePage();
        public readonly ScreenCapturePage CapturePage = new ScreenCapturePage();

        /// <summary>The eraser's width (8, 16 or 32).</summary>
        public int EraserWidth { get; private set; } = 16;

        private readonly System.Windows.Ink.DrawingAttributes m_ink = new System.Windows.Ink.DrawingAttributes { Color = System.Windows.Media.Colors.Black, Width = 4, Height = 4 };
        private MyPointerClient m_pointer;
        /// <summary>The host's documents by identifier and the revision last seen; a new one lights the File menu's Documents.</summary>
        private readonly Dictionary<string, int> m_documentRevisions = new Dictionary<string, int>();
        private bool m_haveNewDocument;
        private readonly DispatcherTimer m_documentTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public MainWindow()
        {
            InitializeComponent();
            ShurikenClientCpcp cpcp = ShurikenClientCpcp.GetInstance();
            cpcp.LoginStatusChanged += (state, manual) => Dispatcher.BeginInvoke(new Action(() => LoginChanged(state)));
            cpcp.DocumentReceived += (id, path, revision) => Dispatcher.BeginInvoke(new Action(() =>
                ToastWindow.ShowToast(this, Path.GetFileName(path), ToastWindow.Sound.FileReceive)));
            m_documentTimer.Tick += (s, e) => CheckDocuments();
            m_documentTimer.Start();
            frame.Navigate(CapturePage);
            LoginChanged(cpcp.LoginState);
        }

        private void homeBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowMenu(HomeWindow = new HomeMenuWindow(MenuSIZE == 0));
        }

        private void fileBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowMenu(FileWindow = new FileMenuWindow(MenuSIZE == 0, m_haveNewDocument));
        }

        private void penBtn_Click(object sender, RoutedEventArgs e)
        {
            ChagenPenMode(penBtn);
        }

        private void pointerBtn_Click(object sender, RoutedEventArgs e)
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
        }

        private void moreBtn_Click(object sender, RoutedEventArgs e)
        {
            new WrapMenuWindow { Owner = this }.Show();
        }

        /// <summary>Flags a new document when the host's list gains a document or a revision.</summary>
        private void CheckDocuments()
        {
            ShurikenClientCpcp cpcp = ShurikenClientCpcp.GetInstance();
            if (cpcp.LoginState != ShurikenClientCpcp.CpcpLoginState.LOGIN)
                return;
            foreach (DocumentEntry entry in CpcpClient.Documents(cpcp.HostAddress))
            {
                if (m_documentRevisions.TryGetValue(entry.Identifier, out int seen) && seen >= entry.Revision)
                    continue;
                m_documentRevisions[entry.Identifier] = entry.Revision;
                m_haveNewDocument = true;
                if (FileWindow != null)
                    FileWindow.HaveNewDocument = true;
            }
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
            else
                m_documentRevisions.Clear();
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

        /// <summary>Checks one of pen, pointer/eraser and hand, and puts the page in that mode (pen and eraser only on a capture).</summary>
        public void SelectBtn(ToggleButton button)
        {
            if (shareTab.IsChecked != true && button != handBtn && !CapturePage.HasCaptureImage)
                button = handBtn;
            foreach (ToggleButton tool in new[] { penBtn, pointerBtn, handBtn })
                tool.IsChecked = tool == button;
            if (shareTab.IsChecked == true)
            {
                SharePage.ChangeMode(button == pointerBtn ? ScreenSharePage.PAGE_MODE.POINTER : ScreenSharePage.PAGE_MODE.NORMAL);
                return;
            }
            // the page scales the ink it is given: a copy keeps the pen's own width
            if (button == penBtn)
                CapturePage.UseInk(m_ink.Clone());
            else if (button == pointerBtn)
                CapturePage.UseEraser(EraserWidth);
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
            EraserWindow = new EraserMenuWindow(MenuSIZE == 0, EraserWidth == 8 ? EraserMenuWindow.EraserType.Eraser1 : EraserWidth == 32 ? EraserMenuWindow.EraserType.Eraser3 : EraserMenuWindow.EraserType.Eraser2) { Owner = this };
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
            EraserWidth = width;
            SelectBtn(pointerBtn);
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
            m_haveNewDocument = false;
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
                CapturePage.ZoomFitImage();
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
