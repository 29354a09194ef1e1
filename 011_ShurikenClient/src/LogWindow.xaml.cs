using System.Windows;

namespace ShurikenClient
{
    /// <summary>The log of this run.</summary>
    public partial class LogWindow : Window
    {
        public LogWindow(Log log)
        {
            InitializeComponent();
            Style = (Style)FindResource("WindowLarge");
            LogList.ItemsSource = log.Logs;
        }
    }
}
