using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using CpcpService;

namespace ShurikenClient
{
    /// <summary>The host's shared documents: request, cancel, open.</summary>
    public partial class DocumentWindow : Window
    {
        private readonly ObservableCollection<ShurikenClientDocument> m_documents = new ObservableCollection<ShurikenClientDocument>();
        private readonly ShurikenClientCpcp m_cpcp = ShurikenClientCpcp.GetInstance();

        public DocumentWindow(bool isLarge)
        {
            InitializeComponent();
            Style = (Style)FindResource(isLarge ? "WindowLarge" : "WindowSmall");
            DocumentList.ItemsSource = m_documents;
            foreach (DocumentEntry entry in m_cpcp.HostAddress == null ? new DocumentEntry[0] : CpcpClient.Documents(m_cpcp.HostAddress))
                m_documents.Add(new ShurikenClientDocument(entry.FileName, entry.Identifier, entry.Revision));
            m_cpcp.DocumentReceived += Received;
        }

        private ShurikenClientDocument Selected
        {
            get { return DocumentList.SelectedItem as ShurikenClientDocument; }
        }

        private void Received(string identifier, string path, int revision)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                m_documents.FirstOrDefault(d => d.Identifier == identifier)?.Receive(path, revision);
                DocumentList.Items.Refresh();
            }));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            m_cpcp.DocumentReceived -= Received;
        }

        private void RequestButton_Click(object sender, RoutedEventArgs e)
        {
            if (Selected?.CanRequest == true)
                Selected.Request();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Selected?.Cancel();
        }

        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            if (Selected?.Exist() == true)
                System.Diagnostics.Process.Start(Selected.LatestFilePath);
        }
    }
}
