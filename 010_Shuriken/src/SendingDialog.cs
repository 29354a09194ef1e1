using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Shuriken
{
    public delegate void SendFileResultEventHandler(ShurikenApp.SendFileResultType result);

    /// <summary>Shows the progress of sending files to the selected users and reports the outcome once.</summary>
    public class SendingDialog : Window
    {
        private readonly ProgressBar m_progress = new ProgressBar { Height = 20, Minimum = 0, Maximum = 100, Margin = new Thickness(12) };

        public event SendFileResultEventHandler SendFileResultEvent;

        public SendingDialog()
        {
            Title = Shuriken.Properties.Resources.AppricationName;
            Width = 360;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;
            Topmost = true;
            Content = m_progress;
        }

        public void SendFile(List<User> users, List<string> files, bool autoDelete)
        {
            Show();
            ShurikenApp.Current.Service.SendFiles(users, files, autoDelete, percent => m_progress.Value = percent, success =>
            {
                ShurikenApp.Log(LogLevel.Info, "Send", (success ? "Sent " : "Failed to send ") + files.Count + " file(s) to " + users.Count + " user(s)");
                Close();
                SendFileResultEvent?.Invoke(success ? ShurikenApp.SendFileResultType.Success : ShurikenApp.SendFileResultType.Error);
            });
        }
    }
}
