using System.Collections.Generic;
using System.Windows;

namespace Shuriken
{
    public delegate void SendFileResultEventHandler(ShurikenApp.SendFileResultType result);

    /// <summary>Shows the progress of sending files to the selected users and reports the outcome once.</summary>
    public partial class SendingDialog : Window
    {
        public event SendFileResultEventHandler SendFileResultEvent;

        public SendingDialog()
        {
            InitializeComponent();
        }

        public void SendFile(List<User> users, List<string> files, bool autoDelete)
        {
            Show();
            ShurikenApp.Current.Service.SendFiles(users, files, autoDelete, percent => progressBar.Value = percent, success =>
            {
                ShurikenApp.Log(LogLevel.Info, "Send", (success ? "Sent " : "Failed to send ") + files.Count + " file(s) to " + users.Count + " user(s)");
                Close();
                SendFileResultEvent?.Invoke(success ? ShurikenApp.SendFileResultType.Success : ShurikenApp.SendFileResultType.Error);
            });
        }
    }
}
