using System;
using System.Configuration;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;

namespace Shuriken
{
    /// <summary>
    /// The host program. Without arguments it stays resident with its main window; started by
    /// another program with a file to send to the client users:
    /// Shuriken.exe [file] [/pensoft] [/sem semaphoreName]; /extension opens the extension licence
    /// key entry and /licenseinfo the licence texts. The exit code is the SendFileResult.
    /// </summary>
    public class ShurikenApp : Application
    {
        public enum SendFileResultType
        {
            None = 0,
            Success = 1,
            Error = -1,
        }

        private static ShurikenClient.Log s_log;
        private readonly string[] m_args;

        public static new ShurikenApp Current
        {
            get { return (ShurikenApp)Application.Current; }
        }

        public ShurikenService Service { get; private set; }

        public SendFileResultType SendFileResult { get; set; }

        public static string ApplicationModulePath
        {
            get { return Assembly.GetExecutingAssembly().Location; }
        }

        [STAThread]
        public static int Main(string[] args)
        {
            var app = new ShurikenApp(args);
            app.Run();
            return (int)app.SendFileResult;
        }

        public ShurikenApp(string[] args)
        {
            m_args = args;
            ShutdownMode = ShutdownMode.OnLastWindowClose;
            Resources.Add("ResourcesInstance", new ObjectDataProvider { ObjectType = typeof(CultureResources), MethodName = "GetResourceInstance" });
        }

        public static void Log(LogLevel level, string tag, string message)
        {
            s_log?.AddLog((ShurikenClient.Log.LogLevel)(int)level, tag, message);
        }

        /// <summary>Redraws the window of the handle, or every window of the program for IntPtr.Zero.</summary>
        public static void RefreshWindow(IntPtr hWnd)
        {
            foreach (Window window in Current.Windows)
                if (hWnd == IntPtr.Zero || new WindowInteropHelper(window).Handle == hWnd)
                    window.InvalidateVisual();
        }

        /// <summary>The document picker; null when cancelled.</summary>
        public static LibDocManager.FormSelectDocumentEx.SelectFileInfo OpenFileDialog_SH(Window owner)
        {
            Settings settings = SettingsUtils.GetRegValues(false);
            return LibDocManager.FormSelectDocumentEx.SelectDocument(new OwnerHandle(owner), Shuriken.Properties.Resources.TransmitWindowOpenFileDialogTitle,
                Shuriken.Properties.Resources.TransmitWindowOpenFileDialogFilter, settings.TransmitLastOpenDir);
        }

        private class OwnerHandle : System.Windows.Forms.IWin32Window
        {
            public OwnerHandle(Window owner)
            {
                Handle = owner == null ? IntPtr.Zero : new WindowInteropHelper(owner).Handle;
            }

            public IntPtr Handle { get; }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Settings settings = SettingsUtils.GetRegValues();
            s_log = new ShurikenClient.Log(Dispatcher, settings._LogLevel);
            if (!string.IsNullOrEmpty(settings._LogFile))
                s_log.StartLiveLog(settings._LogFile);
            if (Array.IndexOf(m_args, "/extension") >= 0)
            {
                new ExtensionLicenseWindow().ShowDialog();
                Shutdown();
                return;
            }
            if (Array.IndexOf(m_args, "/licenseinfo") >= 0)
            {
                new LicenseInfoWindow().ShowDialog();
                Shutdown();
                return;
            }
            string file = null, semaphore = null;
            for (int i = 0; i < m_args.Length; i++)
            {
                if (m_args[i] == "/sem" && i + 1 < m_args.Length)
                    semaphore = m_args[++i];
                else if (!m_args[i].StartsWith("/"))
                    file = m_args[i];
            }
            bool pensoft = Array.IndexOf(m_args, "/pensoft") >= 0;

            LKCUtil.Initiate();
            int expireDays = LKCUtil.GetLicensesExpireDays();
            if (!LKCUtil.IsUsable(expireDays))
            {
                if (expireDays == LKCUtil.EXPIRED)
                    new LicenseExpiredMessageBox().ShowDialog();
                else
                    MessageBox.Show(Shuriken.Properties.Resources.LicenseDlgErrMessage, Shuriken.Properties.Resources.LicenseDlgErrTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                SendFileResult = SendFileResultType.Error;
                ReleaseSemaphore(semaphore);
                Shutdown((int)SendFileResult);
                return;
            }

            bool resident = file == null && !pensoft && semaphore == null;
            Service = new ShurikenService(ConfigurationManager.AppSettings["CpcpHostAddress"] ?? "127.0.0.1", Assembly.GetExecutingAssembly().GetName().Version, resident: resident);
            RequiredConnectionWindow requiredWindow = null;
            Service.RequiredPermissionWindowRect = () => requiredWindow == null ? (Rect?)null : new Rect(requiredWindow.Left, requiredWindow.Top, requiredWindow.ActualWidth, requiredWindow.ActualHeight);
            Service.AdmitRequested += () =>
            {
                if (requiredWindow != null)
                    return;
                requiredWindow = new RequiredConnectionWindow();
                requiredWindow.Closed += (s, a) => requiredWindow = null;
                Service.GetUserForAdmitLogon().CollectionChanged += (s, a) =>
                {
                    if (Service.GetUserForAdmitLogon().Count == 0)
                        requiredWindow?.Close();
                };
                requiredWindow.Show();
            };
            Service.LowVersionClientsFound += () =>
            {
                var forceLogOff = new ForceLogOffWindow();
                Service.GetLogonUserForLowVersionClient().CollectionChanged += (s, a) =>
                {
                    if (Service.GetLogonUserForLowVersionClient().Count == 0 && forceLogOff.IsVisible)
                        forceLogOff.Close();
                };
                forceLogOff.Show();
            };

            if (resident)
            {
                // resident host: the service runs while the main window is open
                ShutdownMode = ShutdownMode.OnMainWindowClose;
                MainWindow = new MainWindow();
                MainWindow.Show();
                return;
            }
            new TransmitWindow().Show(file, pensoft, semaphore);
        }

        /// <summary>Lets the caller waiting on the semaphore (the pen software) go on.</summary>
        private static void ReleaseSemaphore(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;
            try
            {
                using (var semaphore = System.Threading.Semaphore.OpenExisting(name))
                    semaphore.Release();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Service?.Dispose();
            s_log?.StopLiveLog();
            e.ApplicationExitCode = (int)SendFileResult;
            base.OnExit(e);
        }
    }
}
