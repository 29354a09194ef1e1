using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace ShurikenClient
{
    /// <summary>The client program: log, secret files, settings, then the main window.</summary>
    public partial class ShurikenClientApp : Application
    {
        private static ShurikenClient.Log s_log;

        public static new ShurikenClientApp Current
        {
            get { return (ShurikenClientApp)Application.Current; }
        }

        public static string ApplicationModulePath
        {
            get { return Assembly.GetExecutingAssembly().Location; }
        }

        /// <summary>The folder of the images shipped beside the program (avatars thumbnail_userNN.png).</summary>
        public static string ImageResourceDirecotry
        {
            get { return Path.Combine(Path.GetDirectoryName(ApplicationModulePath), "Images"); }
        }

        public static void Log(ShurikenClient.Log.LogLevel level, string tag, string msg)
        {
            s_log?.AddLog(level, tag, msg);
        }

        public static void ShowLogger()
        {
            if (s_log != null)
                new LogWindow(s_log).Show();
        }

        /// <summary>Where the capture memo keeps its images.</summary>
        public string CaptureFolder
        {
            get { return Path.Combine(SettingsUtils.GetSettingFolderPath(), "Capture"); }
        }

        /// <summary>True for a file on a network drive or share (false for null).</summary>
        public bool CheckNetWorkFile(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            if (path.StartsWith(@"\\") || path.StartsWith("//"))
                return true;
            try
            {
                string root = Path.GetPathRoot(Path.GetFullPath(path));
                return !string.IsNullOrEmpty(root) && new DriveInfo(root).DriveType == DriveType.Network;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void ShowErrorMessageBox(string message)
        {
            MessageBox.Show(message, ShurikenClient.Properties.Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void ShowGuideWindow(bool isLarge)
        {
            new GuideWindow(isLarge) { Owner = MainWindow }.Show();
        }

        public void ShowLoginWindow()
        {
            new LoginWindow { Owner = MainWindow }.ShowDialog();
        }

        public void ShowSettingsWindow()
        {
            new SettingsWindow { Owner = MainWindow }.ShowDialog();
            (MainWindow as MainWindow)?.InitMenu(SettingsUtils.GetRegValues().IsMenuSizeLarge ? 0 : 1);
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Settings settings = SettingsUtils.GetRegValues();
            s_log = new ShurikenClient.Log(Dispatcher, settings._LogLevel);
            if (!string.IsNullOrEmpty(settings._LogFile))
                s_log.StartLiveLog(settings._LogFile);
            Log(ShurikenClient.Log.LogLevel.Info, "App", "Start " + ApplicationModulePath);
            SecretFileUtil.ReadAll();
            var window = new MainWindow();
            MainWindow = window;
            window.InitMenu(settings.IsMenuSizeLarge ? 0 : 1);
            window.Show();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            ShurikenClientCpcp cpcp = ShurikenClientCpcp.GetInstance();
            if (cpcp.LoginState == ShurikenClientCpcp.CpcpLoginState.LOGIN)
                cpcp.Logout();
            cpcp.StopWaitingForQuickSend();
            s_log?.StopLiveLog();
        }
    }
}
