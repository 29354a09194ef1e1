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
        public static string ButtonOK {
            get { return ResourceManager.GetString("ButtonOK", resourceCulture); }
        }
        public static string CaptureMemoPdfSaved {
            get { return ResourceManager.GetString("CaptureMemoPdfSaved", resourceCulture); }
        }
        public static string CaptureMemoPdfSavedError {
            get { return ResourceManager.GetString("CaptureMemoPdfSavedError", resourceCulture); }
        }
        public static string CaptureMemoExportError {
            get { return ResourceManager.GetString("CaptureMemoExportError", resourceCulture); }
        }
        public static string DocumentWindowCancel {
            get { return ResourceManager.GetString("DocumentWindowCancel", resourceCulture); }
        }
        public static string DocumentWindowOpen {
            get { return ResourceManager.GetString("DocumentWindowOpen", resourceCulture); }
        }
        public static string DocumentWindowRequest {
            get { return ResourceManager.GetString("DocumentWindowRequest", resourceCulture); }
        }
        public static string DownloadsFolderOpenError {
            get { return ResourceManager.GetString("DownloadsFolderOpenError", resourceCulture); }
        }
        public static string FileOpenError {
            get { return ResourceManager.GetString("FileOpenError", resourceCulture); }
        }
        public static string GuideWindowLicences {
            get { return ResourceManager.GetString("GuideWindowLicences", resourceCulture); }
        }
        public static string GuideWindowText {
            get { return ResourceManager.GetString("GuideWindowText", resourceCulture); }
        }
        public static string LicenseInfoCopyright {
            get { return ResourceManager.GetString("LicenseInfoCopyright", resourceCulture); }
        }
        public static string LoginWindowHost {
            get { return ResourceManager.GetString("LoginWindowHost", resourceCulture); }
        }
        public static string LoginWindowRefused {
            get { return ResourceManager.GetString("LoginWindowRefused", resourceCulture); }
        }
        public static string LoginWindowUserName {
            get { return ResourceManager.GetString("LoginWindowUserName", resourceCulture); }
        }
        public static string LogoutAskMessage {
            get { return ResourceManager.GetString("LogoutAskMessage", resourceCulture); }
        }
        public static string LogWindowTitle {
            get { return ResourceManager.GetString("LogWindowTitle", resourceCulture); }
        }
        public static string MenuBack {
            get { return ResourceManager.GetString("MenuBack", resourceCulture); }
        }
        public static string MenuDocuments {
            get { return ResourceManager.GetString("MenuDocuments", resourceCulture); }
        }
        public static string MenuExit {
            get { return ResourceManager.GetString("MenuExit", resourceCulture); }
        }
        public static string MenuGuide {
            get { return ResourceManager.GetString("MenuGuide", resourceCulture); }
        }
        public static string MenuLarge {
            get { return ResourceManager.GetString("MenuLarge", resourceCulture); }
        }
        public static string MenuLogin {
            get { return ResourceManager.GetString("MenuLogin", resourceCulture); }
        }
        public static string MenuLogout {
            get { return ResourceManager.GetString("MenuLogout", resourceCulture); }
        }
        public static string MenuMedium {
            get { return ResourceManager.GetString("MenuMedium", resourceCulture); }
        }
        public static string MenuOpenFolder {
            get { return ResourceManager.GetString("MenuOpenFolder", resourceCulture); }
        }
        public static string MenuOpenSaveFolder {
            get { return ResourceManager.GetString("MenuOpenSaveFolder", resourceCulture); }
        }
        public static string MenuPaste {
            get { return ResourceManager.GetString("MenuPaste", resourceCulture); }
        }
        public static string MenuReceiveFiles {
            get { return ResourceManager.GetString("MenuReceiveFiles", resourceCulture); }
        }
        public static string MenuReplace {
            get { return ResourceManager.GetString("MenuReplace", resourceCulture); }
        }
        public static string MenuSaveToFolder {
            get { return ResourceManager.GetString("MenuSaveToFolder", resourceCulture); }
        }
        public static string MenuSelectFile {
            get { return ResourceManager.GetString("MenuSelectFile", resourceCulture); }
        }
        public static string MenuSendToHost {
            get { return ResourceManager.GetString("MenuSendToHost", resourceCulture); }
        }
        public static string MenuSendToNearbyPC {
            get { return ResourceManager.GetString("MenuSendToNearbyPC", resourceCulture); }
        }
        public static string MenuSettings {
            get { return ResourceManager.GetString("MenuSettings", resourceCulture); }
        }
        public static string MenuSize {
            get { return ResourceManager.GetString("MenuSize", resourceCulture); }
        }
        public static string MenuSmall {
            get { return ResourceManager.GetString("MenuSmall", resourceCulture); }
        }
        public static string PenMenuBlack {
            get { return ResourceManager.GetString("PenMenuBlack", resourceCulture); }
        }
        public static string PenMenuBlue {
            get { return ResourceManager.GetString("PenMenuBlue", resourceCulture); }
        }
        public static string PenMenuRed {
            get { return ResourceManager.GetString("PenMenuRed", resourceCulture); }
        }
        public static string PenMenuThick {
            get { return ResourceManager.GetString("PenMenuThick", resourceCulture); }
        }
        public static string PenMenuThin {
            get { return ResourceManager.GetString("PenMenuThin", resourceCulture); }
        }
        public static string QuickSendWindowRefresh {
            get { return ResourceManager.GetString("QuickSendWindowRefresh", resourceCulture); }
        }
        public static string QuickSendWindowSend {
            get { return ResourceManager.GetString("QuickSendWindowSend", resourceCulture); }
        }
        public static string QuickSendWindowSending {
            get { return ResourceManager.GetString("QuickSendWindowSending", resourceCulture); }
        }
        public static string QuickSendWindowSent {
            get { return ResourceManager.GetString("QuickSendWindowSent", resourceCulture); }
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
        public static string SettingsWindowLargeMenus {
            get { return ResourceManager.GetString("SettingsWindowLargeMenus", resourceCulture); }
        }
        public static string SettingsWindowSaveFolder {
            get { return ResourceManager.GetString("SettingsWindowSaveFolder", resourceCulture); }
        }
        public static string ShurikenSendFileNoLogin {
            get { return ResourceManager.GetString("ShurikenSendFileNoLogin", resourceCulture); }
        }
        public static string ShurikenSendFileSendError {
            get { return ResourceManager.GetString("ShurikenSendFileSendError", resourceCulture); }
        }
        public static string ToolbarCapture {
            get { return ResourceManager.GetString("ToolbarCapture", resourceCulture); }
        }
        public static string ToolbarCaptureMemo {
            get { return ResourceManager.GetString("ToolbarCaptureMemo", resourceCulture); }
        }
        public static string ToolbarEraser {
            get { return ResourceManager.GetString("ToolbarEraser", resourceCulture); }
        }
        public static string ToolbarFile {
            get { return ResourceManager.GetString("ToolbarFile", resourceCulture); }
        }
        public static string ToolbarFit {
            get { return ResourceManager.GetString("ToolbarFit", resourceCulture); }
        }
        public static string ToolbarHand {
            get { return ResourceManager.GetString("ToolbarHand", resourceCulture); }
        }
        public static string ToolbarHide {
            get { return ResourceManager.GetString("ToolbarHide", resourceCulture); }
        }
        public static string ToolbarHistory {
            get { return ResourceManager.GetString("ToolbarHistory", resourceCulture); }
        }
        public static string ToolbarHome {
            get { return ResourceManager.GetString("ToolbarHome", resourceCulture); }
        }
        public static string ToolbarMaximize {
            get { return ResourceManager.GetString("ToolbarMaximize", resourceCulture); }
        }
        public static string ToolbarPen {
            get { return ResourceManager.GetString("ToolbarPen", resourceCulture); }
        }
        public static string ToolbarPointer {
            get { return ResourceManager.GetString("ToolbarPointer", resourceCulture); }
        }
        public static string ToolbarRemote {
            get { return ResourceManager.GetString("ToolbarRemote", resourceCulture); }
        }
        public static string ToolbarSave {
            get { return ResourceManager.GetString("ToolbarSave", resourceCulture); }
        }
        public static string ToolbarSharedScreen {
            get { return ResourceManager.GetString("ToolbarSharedScreen", resourceCulture); }
        }
        public static global::System.IO.UnmanagedMemoryStream kaze_sound {
            get { return ResourceManager.GetStream("kaze_sound", resourceCulture); }
        }
    }
}
