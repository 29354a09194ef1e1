using System.Windows;

namespace ShurikenClient
{
    /// <summary>Logs in to a host with the user's name.</summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
            Style = (Style)FindResource("WindowLarge");
            LastLoginInfo last = SettingsUtils.GetLastLoginInfoRegValue();
            HostText.Text = last.ServerAddress ?? "";
            UserNameText.Text = last.UserName ?? "";
        }

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            LastLoginInfo last = SettingsUtils.GetLastLoginInfoRegValue();
            last.ServerAddress = HostText.Text.Trim();
            last.UserName = UserNameText.Text.Trim();
            SettingsUtils.SetLastLoginInfoRegValue(last);
            if (ShurikenClientCpcp.GetInstance().Login(last.ServerAddress, last.UserName, last.PresetThumbnailID))
                Close();
            else
                MessageText.Text = Properties.Resources.LoginWindowRefused;
        }
    }
}
