using System.Windows;

namespace ShurikenClient
{
    /// <summary>How to use the client, and its licence texts.</summary>
    public partial class GuideWindow : Window
    {
        private readonly bool m_isLarge;

        public GuideWindow(bool isLarge)
        {
            InitializeComponent();
            m_isLarge = isLarge;
            Style = (Style)FindResource(isLarge ? "WindowLarge" : "WindowSmall");
        }

        private void LicenceButton_Click(object sender, RoutedEventArgs e)
        {
            new LicenseInfoWindow(m_isLarge) { Owner = this }.Show();
        }
    }
}
