using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CpcpService;

namespace ShurikenClient
{
    /// <summary>Small windows built in code: a caption, fields or a list, and buttons.</summary>
    public abstract class SimpleWindow : Window
    {
        protected readonly StackPanel Body = new StackPanel { Margin = new Thickness(12) };

        protected SimpleWindow(string title, bool isLarge = true)
        {
            Title = title;
            Style = (Style)FindResource(isLarge ? "WindowLarge" : "WindowSmall");
            SizeToContent = SizeToContent.Height;
            Content = new ScrollViewer { Content = Body };
        }

        protected TextBox Field(string label, string value)
        {
            Body.Children.Add(new TextBlock { Text = label, Margin = new Thickness(0, 8, 0, 2) });
            var box = new TextBox { Text = value ?? "" };
            Body.Children.Add(box);
            return box;
        }

        protected Button AddButton(string caption, Action click)
        {
            var button = new Button { Content = caption, Margin = new Thickness(0, 8, 0, 0), Padding = new Thickness(8, 4, 8, 4) };
            button.Click += (s, e) => click();
            Body.Children.Add(button);
            return button;
        }
    }

    /// <summary>Logs in to a host with the user's name.</summary>
    public class LoginWindow : SimpleWindow
    {
        public LoginWindow() : base(ShurikenClient.Properties.Resources.MenuLogin)
        {
            LastLoginInfo last = SettingsUtils.GetLastLoginInfoRegValue();
            TextBox host = Field("Host address", last.ServerAddress);
            TextBox name = Field("User name", last.UserName);
            var message = new TextBlock();
            AddButton(ShurikenClient.Properties.Resources.MenuLogin, () =>
            {
                last = SettingsUtils.GetLastLoginInfoRegValue();
                last.ServerAddress = host.Text.Trim();
                last.UserName = name.Text.Trim();
                SettingsUtils.SetLastLoginInfoRegValue(last);
                if (ShurikenClientCpcp.GetInstance().Login(last.ServerAddress, last.UserName, last.PresetThumbnailID))
                    Close();
                else
                    message.Text = "The host did not admit the login.";
            });
            Body.Children.Add(message);
        }
    }

    /// <summary>The settings the windows read: menu size, save folder, capture export folder.</summary>
    public class SettingsWindow : SimpleWindow
    {
        public SettingsWindow() : base("Settings")
        {
            Settings settings = (Settings)SettingsUtils.GetRegValues().Clone();
            HostSettings.Settings host = SettingsUtils.GetHostRegValues();
            var large = new CheckBox { Content = "Large menus", IsChecked = settings.IsMenuSizeLarge, Margin = new Thickness(0, 8, 0, 0) };
            var sound = new CheckBox { Content = "Sound effects", IsChecked = settings.IsSoundEffect, Margin = new Thickness(0, 8, 0, 0) };
            Body.Children.Add(large);
            Body.Children.Add(sound);
            TextBox save = Field("Save folder", host.SaveFolderName);
            TextBox export = Field("Capture memo export folder", settings.HistoryExportFolderName);
            AddButton("OK", () =>
            {
                settings.IsMenuSizeLarge = large.IsChecked == true;
                settings.IsSoundEffect = sound.IsChecked == true;
                settings.HistoryExportFolderName = export.Text.Trim();
                SettingsUtils.SetRegValues(settings);
                host.SaveFolderName = save.Text.Trim();
                SettingsUtils.SetHostRegValues(host);
                Close();
            });
        }
    }

    /// <summary>How to use the client.</summary>
    public class GuideWindow : SimpleWindow
    {
        public GuideWindow(bool isLarge) : base("Guide", isLarge)
        {
            Body.Children.Add(new TextBlock
            {
                TextWrapping = TextWrapping.Wrap,
                Text = "Home: log in to the host, settings, menu size, exit.\n" +
                       "File: send a file to the host or to a nearby PC, receive files, open the save folder, the host's documents.\n" +
                       "Shared screen: the host's screen; Remote asks for its operation.\n" +
                       "Capture memo: capture the screen, write with the pen, erase, zoom, save, history and PDF export.",
            });
        }
    }

    /// <summary>The log of this run.</summary>
    public class LogWindow : SimpleWindow
    {
        public LogWindow(Log log) : base("Log")
        {
            Body.Children.Add(new ListBox { Height = 480, ItemsSource = log.Logs, DisplayMemberPath = "Message" });
        }
    }

    /// <summary>Sends a file to a nearby PC that waits for quick sends.</summary>
    public class QuickFileSendWindow : SimpleWindow
    {
        public QuickFileSendWindow(bool isLarge) : base("Send to a nearby PC", isLarge)
        {
            ShurikenClientCpcp cpcp = ShurikenClientCpcp.GetInstance();
            var receivers = new ListBox { Height = 200, DisplayMemberPath = "Value.customDeviceName" };
            var status = new TextBlock();
            AddButton("Refresh", () => receivers.ItemsSource = cpcp.GetQuickReceivers().ToList());
            Body.Children.Add(receivers);
            AddButton("Choose a file and send", () =>
            {
                if (!(receivers.SelectedItem is System.Collections.Generic.KeyValuePair<string, CpcpAPI.ApplicationMetadata> receiver))
                    return;
                string file = SendFileWindow.ShowFileSelectDialog();
                if (file == null)
                    return;
                cpcp.QuickSendFile(receiver.Key, file, new ShurikenCpcpFileIoDelegates(
                    (h, i) => Dispatcher.BeginInvoke(new Action(() => status.Text = "Sent " + Path.GetFileName(file))),
                    (h, i) => Dispatcher.BeginInvoke(new Action(() => status.Text = "Sending " + (i.kBytesTransferred * 1024 * 100 / Math.Max(1, i.info.filesize)) + " %")),
                    (h, i) => Dispatcher.BeginInvoke(new Action(() => status.Text = ShurikenClient.Properties.Resources.ShurikenSendFileSendError))));
            });
            Body.Children.Add(status);
            receivers.ItemsSource = cpcp.GetQuickReceivers().ToList();
        }
    }

    /// <summary>The host's shared documents: request, cancel, open.</summary>
    public class DocumentWindow : SimpleWindow
    {
        private readonly ObservableCollection<ShurikenClientDocument> m_documents = new ObservableCollection<ShurikenClientDocument>();

        public DocumentWindow(bool isLarge) : base("Documents", isLarge)
        {
            ShurikenClientCpcp cpcp = ShurikenClientCpcp.GetInstance();
            var list = new ListBox { Height = 300, ItemsSource = m_documents, DisplayMemberPath = "FileName" };
            Body.Children.Add(list);
            foreach (DocumentEntry entry in cpcp.HostAddress == null ? new DocumentEntry[0] : CpcpClient.Documents(cpcp.HostAddress))
                m_documents.Add(new ShurikenClientDocument(entry.FileName, entry.Identifier, entry.Revision));
            ShurikenClientCpcp.DocumentReceivedHandler received = (id, path, revision) => Dispatcher.BeginInvoke(new Action(() =>
            {
                ShurikenClientDocument document = m_documents.FirstOrDefault(d => d.Identifier == id);
                document?.Receive(path, revision);
                list.Items.Refresh();
            }));
            cpcp.DocumentReceived += received;
            Closed += (s, e) => cpcp.DocumentReceived -= received;
            Func<ShurikenClientDocument> selected = () => list.SelectedItem as ShurikenClientDocument;
            AddButton("Request", () => { if (selected()?.CanRequest == true) selected().Request(); });
            AddButton("Cancel", () => selected()?.Cancel());
            AddButton("Open", () =>
            {
                if (selected()?.Exist() == true)
                    System.Diagnostics.Process.Start(selected().LatestFilePath);
            });
        }
    }
}
