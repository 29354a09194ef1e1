/*
 * Shows a menu window over the main window, which it reaches through Owner cast to MainWindow. The
 * constructor applies large or small styles and sets the login button text from the shared
 * connection instance's login state. Each button closes this window before acting. The size
 * buttons save the choice to the registry settings and have the owner rebuild its menu. The login
 * button either opens the login window or confirms and runs a logout with UI cleanup, and repeated
 * Shift-clicks on the size label show the log window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Media;

namespace ShurikenClient.SubMenu
{
    /// <summary>
    /// HomeMenuWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class HomeMenuWindow : Window
    {
        // Shift+クリックでログを表示できる受付時間
        private const long DebugAvailableTime = 10000000 * 10;
       
        // 受付時間内にこの回数クリックしたらログが出現する
        private const int DebugClickCountLimit = 7;
        /// <summary>
        /// Holds a snapshot of the state from the last changeLoginState call, and LoginButton_Click
        /// chooses login or logout from it; if the instance was null at construction, it keeps the
        /// enum's default value.
        /// </summary>
        private ShurikenClientCpcp.CpcpLoginState loginState;

        /// <summary>
        /// Tick value until which counted clicks stay valid; it starts at 0, so the first
        /// Shift-click always opens a fresh counting window.
        /// </summary>
        private long DebugAvailableTickCount;
        private int DebugClickCount;

        // メニューの表示サイズフラグ
        private bool IsLarge = true;
        /// <summary>
        /// FindResource throws when a key cannot be found, so every style key named here must exist
        /// in the window's or the application's resources.
        /// </summary>
        public HomeMenuWindow(Boolean isLarge)
        {
            InitializeComponent();
            IsLarge = isLarge;
            // トグルボタン
            MenuLargeButton.IsChecked = isLarge;
            MenuSmallButton.IsChecked = !isLarge;
            if (isLarge)
            {
                this.Style = (Style)this.FindResource("WindowBackgroundLarge");
                BackPath.Style = (Style)this.FindResource("WindowBackgroundPathLarge");
                Menu.Style = (Style)this.FindResource("BaseStackPanelLarge");
                ShowGuideButton.Style = (Style)this.FindResource("ButtonLarge");
                LoginButton.Style = (Style)this.FindResource("ButtonLarge");
                ExitButton.Style = (Style)this.FindResource("ButtonLarge");
                SettingsButton.Style = (Style)this.FindResource("ButtonLarge");
                MenuSizeArea.Style = (Style)this.FindResource("MenuSizeAreaLarge");
                MenuSizeTitle.Style = (Style)this.FindResource("MenuSizeLabelLarge");
                MenuLargeButton.Style = (Style)this.FindResource("MenuLargeButtonLarge");
                MenuSmallButton.Style = (Style)this.FindResource("MenuSmallButtonLarge");
            }
            else
            {
                this.Style = (Style)this.FindResource("WindowBackgroundSmall");
                BackPath.Style = (Style)this.FindResource("WindowBackgroundPathSmall");
                Menu.Style = (Style)this.FindResource("BaseStackPanelSmall");
                ShowGuideButton.Style = (Style)this.FindResource("ButtonSmall");
                LoginButton.Style = (Style)this.FindResource("ButtonSmall");
                ExitButton.Style = (Style)this.FindResource("ButtonSmall");
                SettingsButton.Style = (Style)this.FindResource("ButtonSmall");
                MenuSizeArea.Style = (Style)this.FindResource("MenuSizeAreaSmall");
                MenuSizeTitle.Style = (Style)this.FindResource("MenuSizeLabelSmall");
                MenuLargeButton.Style = (Style)this.FindResource("MenuLargeButtonSmall");
                MenuSmallButton.Style = (Style)this.FindResource("MenuSmallButtonSmall");
            }

            // 現在のログイン状態に合わせてログイン/ログアウトボタンの表示を切り替える
            var cpcpInstance = ShurikenClientCpcp.GetInstance();
            if (cpcpInstance != null)
            {
                changeLoginState(cpcpInstance.LoginState);
            }
        }

        /// <summary>
        /// Public so code outside this window can update the text; any state other than LOGOUT
        /// shows the logout label.
        /// </summary>
        public void changeLoginState(ShurikenClientCpcp.CpcpLoginState state)
        {
            loginState = state;

            if (loginState.Equals(ShurikenClientCpcp.CpcpLoginState.LOGOUT))
            {
                LoginButton.Content = Properties.Resources.MenuLogin;
            }
            else
            {
                LoginButton.Content = Properties.Resources.MenuLogout;
            }
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the main window; in WPF, closing an owner also closes the windows it owns,
            // this one included.
            Owner.Close();
        }

        private void ShowGuideButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

            ShurikenClientApp.Current.ShowGuideWindow(IsLarge);
        }

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

            var cpcpInstance = ShurikenClientCpcp.GetInstance();
            if (cpcpInstance != null)
            {
                // ログイン時
                if (loginState.Equals(ShurikenClientCpcp.CpcpLoginState.LOGOUT))
                {
                    //　確実に状態をログアウトであることにする
                    if (loginState.Equals(cpcpInstance.LoginState))
                    {
                        // The login window opens only while the live state still equals the LOGOUT
                        // snapshot; if the state changed after the menu opened, the click does
                        // nothing.
                        ShurikenClientApp.Current.ShowLoginWindow();
                    }
                }
                // ログアウト時
                else
                {
 
                    MessageBoxResult result = MessageBox.Show(
                        Properties.Resources.LogoutAskMessage,
                        Properties.Resources.ApplicationName,
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Question);
                    // Nothing changes unless the user picks OK.
                    if (result == MessageBoxResult.OK)
                    {
                        MainWindow mw;
                        mw = (MainWindow)this.Owner;
                        // Screen sharing is disconnected before Logout runs. After it, the share
                        // tab falls back to the hand button, the remote-control menu closes if it
                        // is open, and secret files are deleted.
                        mw.DisconnectScreenShare();

                        // ログアウト処理 
                        ShurikenClientCpcp.GetInstance().Logout();
                        //　デスクトップ共有画面のUI上を描画する

                        Boolean isShareTab = (bool)((MainWindow)Owner).shareTab.IsChecked;
                        if (isShareTab)
                        {
                            ((MainWindow)Owner).SelectBtn(((MainWindow)Owner).handBtn);
                        }

                        if (((MainWindow)Owner).remoconBtn.IsChecked.Value)
                        {
                            ((MainWindow)Owner).CloseRemoconMenu();
                        }

                        SecretFileUtil.DeleteAll();
                    }
                }
            }
        }

        private void MenuSmallButton_Click(object sender, RoutedEventArgs e)
        {
            // UI変更と
            // レジストリ値の書き換えが必要
            Settings currentSettings = (Settings)SettingsUtils.GetRegValues().Clone();
            // Edits a copy made with Clone rather than the object GetRegValues returned, then
            // writes the whole copy back.
            currentSettings.IsMenuSizeLarge = false;
            SettingsUtils.SetRegValues(currentSettings);  // 書き換え

            // The small button passes 1 to InitMenu and the large button passes 0, and the owner
            // is shown again afterwards.
            this.Close();
            ((MainWindow)Owner).InitMenu(1);
            Owner.Show();
        }

        private void MenuLargeButton_Click(object sender, RoutedEventArgs e)
        {
            Settings currentSettings = (Settings)SettingsUtils.GetRegValues().Clone();
            currentSettings.IsMenuSizeLarge = true;
            SettingsUtils.SetRegValues(currentSettings);

            this.Close();
            ((MainWindow)Owner).InitMenu(0);
            Owner.Show();
        }

        // メニューサイズのラベルを Shift+クリックしたらログが見えるようにする
        private void MenuSizeTitle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left Shift key counts; holding right Shift does nothing.
            if (e.LeftButton == MouseButtonState.Pressed && Keyboard.IsKeyDown(Key.LeftShift))
            {
                // DateTime ticks are 100 ns each, so DebugAvailableTime of 10,000,000 × 10 ticks
                // is 10 seconds.
                long tickCount = DateTime.Now.Ticks;

                // 受付時間を過ぎていればここからカウントし直す
                if (tickCount > DebugAvailableTickCount)
                {
                    // Example: a first Shift-click at time T sets the deadline to T + 10 s and the
                    // count to 0, and the increment makes the count 1; the seventh click before T
                    // + 10 s shows the log.
                    DebugAvailableTickCount = tickCount + DebugAvailableTime;
                    DebugClickCount = 0;
                }

                // 指定時間内にある回数クリックするとログが表示される[DebugClickCountLimitの回数で出現]
                DebugClickCount++;
                // The equality test means only the seventh click triggers; moving the deadline to
                // the current tick then makes a later click start a new count.
                if (DebugClickCount == DebugClickCountLimit)
                {
                    ShurikenClientApp.ShowLogger();
                    DebugAvailableTickCount = tickCount;
                }
            }
        }

        // 設定ウィンドウを表示する
        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes this window first, as the other buttons do, then opens the settings window.
            this.Close();
            
            ShurikenClientApp.Current.ShowSettingsWindow();
        }
    }
}
