/*
 * Presents a popup of file actions sized from a large or small set of style resources chosen once
 * at construction. Each click handler closes the popup first and then either delegates to the
 * owning window, which must be a MainWindow, or acts locally. The document button's style also
 * depends on HaveNewDocument and is re-resolved by UpdateDocumentButtonStyle. Opening the save
 * folder reads it from host settings and checks the login state before launching it.
 */
using System;
using System.IO;
using System.Resources;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;

namespace ShurikenClient.SubMenu
{
    /// <summary>
    /// FileMenuWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FileMenuWindow : Window
    {
        private bool _HaveNewDocument = false;
        public bool HaveNewDocument
        {
            get
            {
                return _HaveNewDocument;
            }
            set
            {
                // Only a false-to-true change queues a restyle on the window's dispatcher. A
                // true-to-false change just stores the value, so the button keeps its highlighted
                // style until UpdateDocumentButtonStyle is called again.
                if (!_HaveNewDocument && true == value)
                {
                    _HaveNewDocument = value;
                    Dispatcher.BeginInvoke(new Action(() => { UpdateDocumentButtonStyle(); }));
                }
                else
                {
                    _HaveNewDocument = value;
                }
            }
        }

        /// <summary>
        /// Set once in the constructor, and it picks the Large or Small resource key for every
        /// styled element, including the document button later.
        /// </summary>
        private bool IsLarge = true;

        public FileMenuWindow(bool isLarge, bool haveNewDoc)
        {
            InitializeComponent();

            IsLarge = isLarge;
            if (IsLarge)
            {
                Style = (Style)FindResource("WindowBackgroundLarge");
                BackPath.Style = (Style)FindResource("WindowBackgroundPathLarge");
                Menu.Style = (Style)FindResource("BaseStackPanelLarge");
                FileSendHostButton.Style = (Style)FindResource("ButtonLarge");
                FileSendClientButton.Style = (Style)FindResource("ButtonLarge");
                FileReceiveButton.Style = (Style)FindResource("ButtonLarge");
                FileOpenButton.Style = (Style)FindResource("ButtonLarge");
            }
            else
            {
                Style = (Style)FindResource("WindowBackgroundSmall");
                BackPath.Style = (Style)FindResource("WindowBackgroundPathSmall");
                Menu.Style = (Style)FindResource("BaseStackPanelSmall");
                FileSendHostButton.Style = (Style)FindResource("ButtonSmall");
                FileSendClientButton.Style = (Style)FindResource("ButtonSmall");
                FileReceiveButton.Style = (Style)FindResource("ButtonSmall");
                FileOpenButton.Style = (Style)FindResource("ButtonSmall");
            }

            // A true value here also queues a dispatched restyle. The direct call below applies
            // the style at once in both cases, so a false value still gets the plain button style.
            HaveNewDocument = haveNewDoc;
            UpdateDocumentButtonStyle();
        }

        /// <summary>
        /// Picks one of four keys. For example, IsLarge false with HaveNewDocument true gives
        /// DocumentButtonSmall, and HaveNewDocument false gives the plain ButtonSmall or
        /// ButtonLarge.
        /// </summary>
        public void UpdateDocumentButtonStyle()
        {
            if (IsLarge)
            {
                if (HaveNewDocument)
                {
                    DocumentButton.Style = (Style)FindResource("DocumentButtonLarge");
                }
                else
                {
                    DocumentButton.Style = (Style)FindResource("ButtonLarge");
                }
            }
            else
            {
                if (HaveNewDocument)
                {
                    DocumentButton.Style = (Style)FindResource("DocumentButtonSmall");
                }
                else
                {
                    DocumentButton.Style = (Style)FindResource("ButtonSmall");
                }
            }
        }

        private void sendHostBtn_Click(object sender, RoutedEventArgs e)
        {
            // The popup closes before the owner opens the next window, and the cast requires Owner
            // to be a MainWindow.
            this.Close();
            ((MainWindow)Owner).ShowFileSendWindow();
        }

        private void sendClientBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            ((MainWindow)Owner).ShowQuickFileSendWindow();
        }

        private void receiveBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            ((MainWindow)Owner).ShowQuickFileReceiveWindow();
        }

        private void openBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();

            HostSettings.Settings host_setting = SettingsUtils.GetHostRegValues();

            string shared_directory = host_setting.SaveFolderName;

            // Surrounding double quotes are stripped so that a stored quoted path can still match
            // an existing directory.
            shared_directory = shared_directory.Trim(new char[] { '"' });
            if (Directory.Exists(shared_directory))
            {
                try
                {
                    ShurikenClientCpcp cpcp = ShurikenClientCpcp.GetInstance();
                    // SecretFileUtil.DeleteAll runs only in the NOT_LOGIN state, and it runs
                    // before the folder is opened.
                    if (ShurikenClientCpcp.CpcpLoginState.NOT_LOGIN == cpcp.LoginState)
                    {
                        SecretFileUtil.DeleteAll();
                    }
                    // Starting a process with a directory path opens it in the shell. An exception
                    // anywhere in this block, including from DeleteAll, shows the same error as a
                    // missing folder.
                    Process.Start(shared_directory);
                }
                catch (Exception)
                {
                    var title = Properties.Resources.DownloadsFolderOpenError;
                    var caption = "";
                    var button = MessageBoxButton.OK;
                    MessageBox.Show(title, caption, button);
                }
            }
            else
            {
                var title = Properties.Resources.DownloadsFolderOpenError;
                var caption = "";
                var button = MessageBoxButton.OK;
                MessageBox.Show(title, caption, button);
            }
        }

        private void DocumentButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            ShurikenClientCpcp cpcp = ShurikenClientCpcp.GetInstance();
            // Only the LOGIN state opens the document window. Any other state shows the no-login
            // warning instead.
            if (ShurikenClientCpcp.CpcpLoginState.LOGIN == cpcp.LoginState)
            {
                ((MainWindow)Owner).ShowDocumentWindow();
            }
            else
            {
                MessageBox.Show(Properties.Resources.ShurikenSendFileNoLogin,
                                Properties.Resources.ApplicationName,
                                MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
            }
        }
    }
}
