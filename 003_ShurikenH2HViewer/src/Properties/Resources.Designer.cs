namespace ShurikenH2HViewer.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder が ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ShurikenH2HViewer.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   この厳密に型指定されたリソース クラスを使用して、すべての検索リソースの現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap btn_close {
            get {
                object obj = ResourceManager.GetObject("btn_close", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string CreateH2HTargetMsgSameAddressError {
            get {
                return ResourceManager.GetString("CreateH2HTargetMsgSameAddressError", resourceCulture);
            }
        }
        
        internal static string CreateH2HTargetMsgSameNameError {
            get {
                return ResourceManager.GetString("CreateH2HTargetMsgSameNameError", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap floatmenu_check_on {
            get {
                object obj = ResourceManager.GetObject("floatmenu_check_on", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string H2HConnectFormEx_ButtonCancel {
            get {
                return ResourceManager.GetString("H2HConnectFormEx_ButtonCancel", resourceCulture);
            }
        }
        
        internal static string H2HConnectFormEx_ButtonConnect {
            get {
                return ResourceManager.GetString("H2HConnectFormEx_ButtonConnect", resourceCulture);
            }
        }
        
        internal static string H2HConnectFormEx_ButtonEditInfo {
            get {
                return ResourceManager.GetString("H2HConnectFormEx_ButtonEditInfo", resourceCulture);
            }
        }
        
        internal static string H2HConnectFormEx_MsgChooseHost {
            get {
                return ResourceManager.GetString("H2HConnectFormEx_MsgChooseHost", resourceCulture);
            }
        }
        
        internal static string H2HConnectFormEx_MsgChooseHostSub {
            get {
                return ResourceManager.GetString("H2HConnectFormEx_MsgChooseHostSub", resourceCulture);
            }
        }
        
        internal static string H2HConnectFormEx_MsgDirectTarget {
            get {
                return ResourceManager.GetString("H2HConnectFormEx_MsgDirectTarget", resourceCulture);
            }
        }
        
        internal static string H2HConnectFormEx_MsgNestedConnectionError {
            get {
                return ResourceManager.GetString("H2HConnectFormEx_MsgNestedConnectionError", resourceCulture);
            }
        }
        
        internal static string H2HConnectFormEx_MsgStartError {
            get {
                return ResourceManager.GetString("H2HConnectFormEx_MsgStartError", resourceCulture);
            }
        }
        
        internal static string H2HManualConnectForm_AddToList {
            get {
                return ResourceManager.GetString("H2HManualConnectForm_AddToList", resourceCulture);
            }
        }
        
        internal static string H2HManualConnectForm_ErrorInvalidString {
            get {
                return ResourceManager.GetString("H2HManualConnectForm_ErrorInvalidString", resourceCulture);
            }
        }
        
        internal static string H2HManualConnectForm_InputInfo {
            get {
                return ResourceManager.GetString("H2HManualConnectForm_InputInfo", resourceCulture);
            }
        }
        
        internal static string H2HManualConnectForm_IPAddress {
            get {
                return ResourceManager.GetString("H2HManualConnectForm_IPAddress", resourceCulture);
            }
        }
        
        internal static string H2HManualConnectForm_Name {
            get {
                return ResourceManager.GetString("H2HManualConnectForm_Name", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_ButtonExit {
            get {
                return ResourceManager.GetString("H2HViewerForm_ButtonExit", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_ButtonGetAccess {
            get {
                return ResourceManager.GetString("H2HViewerForm_ButtonGetAccess", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_ButtonKeyboard {
            get {
                return ResourceManager.GetString("H2HViewerForm_ButtonKeyboard", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_ButtonMaximize {
            get {
                return ResourceManager.GetString("H2HViewerForm_ButtonMaximize", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_ButtonMinimize {
            get {
                return ResourceManager.GetString("H2HViewerForm_ButtonMinimize", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_ButtonRelAccess {
            get {
                return ResourceManager.GetString("H2HViewerForm_ButtonRelAccess", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_ButtonRestore {
            get {
                return ResourceManager.GetString("H2HViewerForm_ButtonRestore", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_MsgCancelConnection {
            get {
                return ResourceManager.GetString("H2HViewerForm_MsgCancelConnection", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_MsgConnected {
            get {
                return ResourceManager.GetString("H2HViewerForm_MsgConnected", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_MsgErrorAccessControlForTargetSetting {
            get {
                return ResourceManager.GetString("H2HViewerForm_MsgErrorAccessControlForTargetSetting", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_MsgErrorH2HForTargetSetting {
            get {
                return ResourceManager.GetString("H2HViewerForm_MsgErrorH2HForTargetSetting", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_MsgErrorTargetUseH2H {
            get {
                return ResourceManager.GetString("H2HViewerForm_MsgErrorTargetUseH2H", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_MsgGetAccess {
            get {
                return ResourceManager.GetString("H2HViewerForm_MsgGetAccess", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_MsgGetAccessError {
            get {
                return ResourceManager.GetString("H2HViewerForm_MsgGetAccessError", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_MsgOtherError {
            get {
                return ResourceManager.GetString("H2HViewerForm_MsgOtherError", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_MsgProcessMessageError {
            get {
                return ResourceManager.GetString("H2HViewerForm_MsgProcessMessageError", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_MsgRelAccess {
            get {
                return ResourceManager.GetString("H2HViewerForm_MsgRelAccess", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_MsgTargetError {
            get {
                return ResourceManager.GetString("H2HViewerForm_MsgTargetError", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_MsgTargetHostOldError {
            get {
                return ResourceManager.GetString("H2HViewerForm_MsgTargetHostOldError", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_MsgTargetScreenLocked {
            get {
                return ResourceManager.GetString("H2HViewerForm_MsgTargetScreenLocked", resourceCulture);
            }
        }
        
        internal static string H2HViewerForm_MsgTimeOutError {
            get {
                return ResourceManager.GetString("H2HViewerForm_MsgTimeOutError", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap header_bk {
            get {
                object obj = ResourceManager.GetObject("header_bk", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap host_menu_bk {
            get {
                object obj = ResourceManager.GetObject("host_menu_bk", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap host_menu_btn {
            get {
                object obj = ResourceManager.GetObject("host_menu_btn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap host_menu_btn_pressed {
            get {
                object obj = ResourceManager.GetObject("host_menu_btn_pressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string LoginPassDialog_ConnectID {
            get {
                return ResourceManager.GetString("LoginPassDialog_ConnectID", resourceCulture);
            }
        }
        
        internal static string LoginPassDialog_InputConnectID {
            get {
                return ResourceManager.GetString("LoginPassDialog_InputConnectID", resourceCulture);
            }
        }
        
        internal static string LoginPassDialog_InputError {
            get {
                return ResourceManager.GetString("LoginPassDialog_InputError", resourceCulture);
            }
        }
        
        internal static string MessageDialog_RequestingAccessCtrl {
            get {
                return ResourceManager.GetString("MessageDialog_RequestingAccessCtrl", resourceCulture);
            }
        }
        
        internal static string SettingsWindowH2HMsgDeleteTarget {
            get {
                return ResourceManager.GetString("SettingsWindowH2HMsgDeleteTarget", resourceCulture);
            }
        }
        
        internal static string SettingsWindowH2HRegistryError {
            get {
                return ResourceManager.GetString("SettingsWindowH2HRegistryError", resourceCulture);
            }
        }
        
        internal static string SoftKeyboardMessage {
            get {
                return ResourceManager.GetString("SoftKeyboardMessage", resourceCulture);
            }
        }
    }
}
