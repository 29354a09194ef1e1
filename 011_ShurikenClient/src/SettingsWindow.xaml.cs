using System.Windows;

namespace ShurikenClient
{
    /// <summary>The settings the windows read: menu size and save folder.</summary>
    public partial class SettingsWindow : Window
    {
        private readonly Settings m_settings = (Settings)SettingsUtils.GetRegValues().Clone();
        private readonly HostSettings.Settings m_host = SettingsUtils.GetHostRegValues();

        public SettingsWindow()
        {
            InitializeComponent();
            Style = (Style)FindResource("WindowLarge");
            LargeMenusCheck.IsChecked = m_settings.IsMenuSizeLarge;
            SaveFolderText.Text = m_host.SaveFolderName ?? "";
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            m_settings.IsMenuSizeLarge = LargeMenusCheck.IsChecked == true;
            SettingsUtils.SetRegValues(m_settings);
            m_host.SaveFolderName = SaveFolderText.Text.Trim();
            SettingsUtils.SetHostRegValues(m_host);
            Close();
        }
    }
}
