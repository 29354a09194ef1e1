using System.Windows;

namespace Shuriken
{
    /// <summary>
    /// The resident host's window: the host service runs (admission and log-off pop-ups) while it
    /// is open, and it opens the send window.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void buttonSend_Click(object sender, RoutedEventArgs e)
        {
            new TransmitWindow().Show(this);
        }
    }
}
