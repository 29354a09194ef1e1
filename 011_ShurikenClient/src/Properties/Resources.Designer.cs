// The strongly typed access to Resources.resx (the form Visual Studio's resource generator writes).
namespace ShurikenClient.Properties {
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        public Resources() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ShurikenClient.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string ApplicationName {
            get { return ResourceManager.GetString("ApplicationName", resourceCulture); }
        }
        public static string CaptureMemoPdfSaved {
            get { return ResourceManager.GetString("CaptureMemoPdfSaved", resourceCulture); }
        }
        public static string CaptureMemoPdfSavedError {
            get { return ResourceManager.GetString("CaptureMemoPdfSavedError", resourceCulture); }
        }
        public static string DownloadsFolderOpenError {
            get { return ResourceManager.GetString("DownloadsFolderOpenError", resourceCulture); }
        }
        public static string FileOpenError {
            get { return ResourceManager.GetString("FileOpenError", resourceCulture); }
        }
        public static string LicenseInfoCopyright {
            get { return ResourceManager.GetString("LicenseInfoCopyright", resourceCulture); }
        }
        public static string LogoutAskMessage {
            get { return ResourceManager.GetString("LogoutAskMessage", resourceCulture); }
        }
        public static string MenuLogin {
            get { return ResourceManager.GetString("MenuLogin", resourceCulture); }
        }
        public static string MenuLogout {
            get { return ResourceManager.GetString("MenuLogout", resourceCulture); }
        }
        public static string RemoteMenuCancelOperation {
            get { return ResourceManager.GetString("RemoteMenuCancelOperation", resourceCulture); }
        }
        public static string RemoteMenuGetOperation {
            get { return ResourceManager.GetString("RemoteMenuGetOperation", resourceCulture); }
        }
        public static string RemoteMenuReleaseOperation {
            get { return ResourceManager.GetString("RemoteMenuReleaseOperation", resourceCulture); }
        }
        public static string SendFileOpenDialogFilter {
            get { return ResourceManager.GetString("SendFileOpenDialogFilter", resourceCulture); }
        }
        public static string SendNetWorkFileError {
            get { return ResourceManager.GetString("SendNetWorkFileError", resourceCulture); }
        }
        public static string ShurikenSendFileNoLogin {
            get { return ResourceManager.GetString("ShurikenSendFileNoLogin", resourceCulture); }
        }
        public static string ShurikenSendFileSendError {
            get { return ResourceManager.GetString("ShurikenSendFileSendError", resourceCulture); }
        }
        public static global::System.IO.UnmanagedMemoryStream kaze_sound {
            get { return ResourceManager.GetStream("kaze_sound", resourceCulture); }
        }
    }
}
