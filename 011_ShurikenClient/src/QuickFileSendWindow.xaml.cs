using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace ShurikenClient
{
    /// <summary>Sends a file to a nearby PC that waits for quick sends.</summary>
    public partial class QuickFileSendWindow : Window
    {
        private readonly ShurikenClientCpcp m_cpcp = ShurikenClientCpcp.GetInstance();

        public QuickFileSendWindow(bool isLarge)
        {
            InitializeComponent();
            Style = (Style)FindResource(isLarge ? "WindowLarge" : "WindowSmall");
            ListReceivers();
        }

        /// <summary>The waiting PCs as (handle, device name): the list shows the name.</summary>
        private void ListReceivers()
        {
            ReceiverList.ItemsSource = m_cpcp.GetQuickReceivers().Select(r => new KeyValuePair<string, string>(r.Key, r.Value.customDeviceName)).ToList();
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            ListReceivers();
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(ReceiverList.SelectedItem is KeyValuePair<string, string> receiver))
                return;
            string file = SendFileWindow.ShowFileSelectDialog();
            if (file == null)
                return;
            m_cpcp.QuickSendFile(receiver.Key, file, new ShurikenCpcpFileIoDelegates(
                (h, i) => Dispatcher.BeginInvoke(new Action(() => StatusText.Text = string.Format(Properties.Resources.QuickSendWindowSent, Path.GetFileName(file)))),
                (h, i) => Dispatcher.BeginInvoke(new Action(() => StatusText.Text = string.Format(Properties.Resources.QuickSendWindowSending, i.kBytesTransferred * 1024 * 100 / Math.Max(1, i.info.filesize)))),
                (h, i) => Dispatcher.BeginInvoke(new Action(() => StatusText.Text = Properties.Resources.ShurikenSendFileSendError))));
        }
    }
}
