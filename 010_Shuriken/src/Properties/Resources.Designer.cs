// The strongly typed access to Resources.resx (the form Visual Studio's resource generator writes).
namespace Shuriken.Properties {
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        public Resources() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Shuriken.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AppricationName {
            get { return ResourceManager.GetString("AppricationName", resourceCulture); }
        }
        public static string ForceLogOffWindowContinue {
            get { return ResourceManager.GetString("ForceLogOffWindowContinue", resourceCulture); }
        }
        public static string ForceLogOffWindowLogoff {
            get { return ResourceManager.GetString("ForceLogOffWindowLogoff", resourceCulture); }
        }
        public static string ForceLogOffWindowTitle {
            get { return ResourceManager.GetString("ForceLogOffWindowTitle", resourceCulture); }
        }
        public static string LicenseDlgErrMessage {
            get { return ResourceManager.GetString("LicenseDlgErrMessage", resourceCulture); }
        }
        public static string LicenseDlgErrTitle {
            get { return ResourceManager.GetString("LicenseDlgErrTitle", resourceCulture); }
        }
        public static string MainWindowSend {
            get { return ResourceManager.GetString("MainWindowSend", resourceCulture); }
        }
        public static string SendNetWorkFileError {
            get { return ResourceManager.GetString("SendNetWorkFileError", resourceCulture); }
        }
        public static string TransmitWindowDragAndDrop {
            get { return ResourceManager.GetString("TransmitWindowDragAndDrop", resourceCulture); }
        }
        public static string TransmitWindowNotSelectFile {
            get { return ResourceManager.GetString("TransmitWindowNotSelectFile", resourceCulture); }
        }
        public static string TransmitWindowNotSelectUser {
            get { return ResourceManager.GetString("TransmitWindowNotSelectUser", resourceCulture); }
        }
        public static string TransmitWindowOpenFileDialogFilter {
            get { return ResourceManager.GetString("TransmitWindowOpenFileDialogFilter", resourceCulture); }
        }
        public static string TransmitWindowOpenFileDialogTitle {
            get { return ResourceManager.GetString("TransmitWindowOpenFileDialogTitle", resourceCulture); }
        }
        public static string TransmitWindowSelectAll {
            get { return ResourceManager.GetString("TransmitWindowSelectAll", resourceCulture); }
        }
        public static string TransmitWindowStartFromPenSoft {
            get { return ResourceManager.GetString("TransmitWindowStartFromPenSoft", resourceCulture); }
        }
        public static string TransmitWindowUnselectAll {
            get { return ResourceManager.GetString("TransmitWindowUnselectAll", resourceCulture); }
        }
    }
}
