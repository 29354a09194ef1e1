using System;
using System.Collections.Generic;
using System.IO;
using CpcpAPI;
using CpcpService;

namespace ShurikenClient
{
    public delegate void ShurikenCpcpFileIoCompleteEventHandler(string appHandle, FileStatusInfo info);
    public delegate void ShurikenCpcpFileIoProgressEventHandler(string appHandle, FileStatusInfo info);
    public delegate void ShurikenCpcpFileIoErrorEventHandler(string appHandle, FileStatusInfo info);

    /// <summary>The three callbacks of one file transfer.</summary>
    public class ShurikenCpcpFileIoDelegates
    {
        public readonly ShurikenCpcpFileIoCompleteEventHandler Complete;
        public readonly ShurikenCpcpFileIoProgressEventHandler Progress;
        public readonly ShurikenCpcpFileIoErrorEventHandler Error;

        public ShurikenCpcpFileIoDelegates(ShurikenCpcpFileIoCompleteEventHandler complete, ShurikenCpcpFileIoProgressEventHandler progress, ShurikenCpcpFileIoErrorEventHandler error)
        {
            Complete = complete;
            Progress = progress;
            Error = error;
        }

        internal TransferCallbacks ToCallbacks()
        {
            return new TransferCallbacks
            {
                Complete = (h, i) => Complete?.Invoke(h, i),
                Progress = (h, i) => Progress?.Invoke(h, i),
                Error = (h, i) => Error?.Invoke(h, i),
            };
        }
    }

    /// <summary>The client's session with the host PC over CPCP: login, files, documents, remote operation, quick receive.</summary>
    public class ShurikenClientCpcp
    {
        /// <summary>
        /// NOT_LOGIN: the host ended the session without a logout;
        /// LOGIN: logged in; LOGOUT: not logged in (at start, after a logout or a refused login).
        /// </summary>
        public enum CpcpLoginState { NOT_LOGIN, LOGIN, LOGOUT }

        public enum OperationHostState { none, onOperation, disallow }

        public enum OperationMyState { none, onOperation, Pending }

        public class OperationResponse
        {
            public OperationHostState HostState { get; set; }
            public OperationMyState MyState { get; set; }
        }

        public delegate void LoginStatusChangedHandler(CpcpLoginState status, bool isManual);
        public delegate void QuickFileSenderRegisterdHandler(string senderHandle);
        public delegate void ReceiveFileHandler(string senderHandle, string metadata, FileDescription receiveFileInfo);
        /// <summary>(document identifier, the received file's path, revision)</summary>
        public delegate void DocumentReceivedHandler(string identifier, string filePath, int revision);

        public const string CUSTOM_METADATA_AVATAR = "avatar=";
        public const int LOGIN_TIMEOUT_MS = 30000;

        private static ShurikenClientCpcp s_instance;
        private static readonly object s_lock = new object();

        private readonly CpcpClient m_client;
        private FolderReceiver m_quickReceiver;
        private FolderReceiver m_hostReceiver;
        private readonly HashSet<string> m_quickSenders = new HashSet<string>();
        private System.Threading.Timer m_loginWatch;

        public event LoginStatusChangedHandler LoginStatusChanged;
        /// <summary>A document or file the host sent arrived.</summary>
        public event DocumentReceivedHandler DocumentReceived;

        public CpcpLoginState LoginState { get; private set; } = CpcpLoginState.LOGOUT;
        public string HostAddress { get; private set; }
        /// <summary>The current login's id; the secret files the host sends are kept under it.</summary>
        public string MeetingId { get; private set; }
        public string ApplicationHandle { get { return m_client.Handle; } }

        public ShurikenCpcpFileIoDelegates ReceiveFileQuickDelegates { get; set; }
        public ReceiveFileHandler ReceiveQuickFile { get; set; }

        public static ShurikenClientCpcp GetInstance()
        {
            lock (s_lock)
                return s_instance ?? (s_instance = new ShurikenClientCpcp());
        }

        private ShurikenClientCpcp()
        {
            LastLoginInfo info = SettingsUtils.GetLastLoginInfoRegValue();
            if (string.IsNullOrEmpty(info.ApplicationHandle))
            {
                info.ApplicationHandle = Guid.NewGuid().ToString("N");
                SettingsUtils.SetLastLoginInfoRegValue(info);
            }
            m_client = new CpcpClient(info.ApplicationHandle, new ApplicationMetadata
            {
                customDeviceName = string.IsNullOrEmpty(info.UserName) ? Environment.MachineName : info.UserName,
                customMetadata = CUSTOM_METADATA_AVATAR + info.PresetThumbnailID,
            });
        }

        /// <summary>The avatar id in an application's custom metadata ("avatar=N"); 0 when there is none.</summary>
        public static int ConvertAvatarID(string customMetadata)
        {
            if (customMetadata == null)
                return 0;
            foreach (string part in customMetadata.Split(';'))
            {
                string value = part.Trim();
                if (value.StartsWith(CUSTOM_METADATA_AVATAR) && int.TryParse(value.Substring(CUSTOM_METADATA_AVATAR.Length), out int id))
                    return id;
            }
            return 0;
        }

        public ApplicationMetadata GetApplicationMetadata(string handle)
        {
            return Cpcp.GetApplicationMetadata(handle);
        }

        private void SetLoginState(CpcpLoginState state, bool isManual)
        {
            if (LoginState == state)
                return;
            LoginState = state;
            LoginStatusChanged?.Invoke(state, isManual);
        }

        /// <summary>Logs in to the host as the user with the avatar; true when the host admits it.</summary>
        public bool Login(string hostAddress, string userName, int avatarId)
        {
            Cpcp.Register(m_client.Handle, new ApplicationMetadata { customDeviceName = userName, customMetadata = CUSTOM_METADATA_AVATAR + avatarId });
            LoginState state = m_client.Login(hostAddress, userName, CUSTOM_METADATA_AVATAR + avatarId, GetType().Assembly.GetName().Version.ToString(), LOGIN_TIMEOUT_MS);
            if (state != CpcpService.LoginState.Admitted)
            {
                if (state == CpcpService.LoginState.Waiting)
                    m_client.Logout(hostAddress);
                SetLoginState(CpcpLoginState.LOGOUT, true);
                return false;
            }
            HostAddress = hostAddress;
            MeetingId = Guid.NewGuid().ToString("N");
            m_hostReceiver?.Dispose();
            m_hostReceiver = m_client.ReceiveFromHost(hostAddress, () => SettingsUtils.GetHostRegValues().SaveFolderName);
            m_hostReceiver.Callbacks.Complete = (sender, info) =>
            {
                ShurikenMetaData meta = ShurikenMetaData.Parse(m_hostMetadata.TryGetValue(info.info.identifier, out string text) ? text : null);
                if (meta?.ShurikenType == XShurikenType.SECRET_FILE)
                    SecretFileUtil.Add(info.info.filename, MeetingId);
                DocumentReceived?.Invoke(meta?.DocumentIdentifier, info.info.filename, meta?.DocumentRevision ?? 0);
            };
            m_hostReceiver.Started = (sender, metadata, file) => m_hostMetadata[file.identifier] = metadata;
            SetLoginState(CpcpLoginState.LOGIN, true);
            // the host may end the session: CheckLogin notices it
            m_loginWatch?.Dispose();
            m_loginWatch = new System.Threading.Timer(_ => CheckLogin(), null, 1000, 1000);
            return true;
        }

        private readonly Dictionary<string, string> m_hostMetadata = new Dictionary<string, string>();

        public void Logout()
        {
            m_loginWatch?.Dispose();
            m_loginWatch = null;
            if (HostAddress != null)
                m_client.Logout(HostAddress);
            m_hostReceiver?.Dispose();
            m_hostReceiver = null;
            SetLoginState(CpcpLoginState.LOGOUT, true);
        }

        /// <summary>
        /// The login state as the host has it now: a client the host logged off or refused becomes NOT_LOGIN.
        /// </summary>
        public CpcpLoginState CheckLogin()
        {
            if (LoginState == CpcpLoginState.LOGIN && m_client.GetState(HostAddress) != CpcpService.LoginState.Admitted)
                SetLoginState(CpcpLoginState.NOT_LOGIN, false);
            return LoginState;
        }

        /// <summary>Sends a file with its metadata header to the host; throws CpcpException when not logged in.</summary>
        public bool SendFileToLoginHost(ShurikenMetaData metaData, string path, ShurikenCpcpFileIoDelegates delegates, ref string requestId)
        {
            if (CheckLogin() != CpcpLoginState.LOGIN)
                throw new CpcpException("Not logged in to a host.");
            if (!File.Exists(path))
                return false;
            requestId = m_client.SendFile(HostAddress, path, metaData.ToString(), delegates.ToCallbacks());
            return true;
        }

        public void SendReqDocument(string identifier)
        {
            if (HostAddress != null)
                m_client.SendMessage(HostAddress, "REQ_DOCUMENT " + identifier);
        }

        public void SendCancelDocument(string identifier)
        {
            if (HostAddress != null)
                m_client.SendMessage(HostAddress, "CANCEL_DOCUMENT " + identifier);
        }

        /// <summary>Asks for the remote operation (false) or asks about giving it back (true).</summary>
        public OperationResponse GetOperation(bool release)
        {
            var response = new OperationResponse();
            if (HostAddress == null)
            {
                response.HostState = OperationHostState.disallow;
                return response;
            }
            // a release leaves nobody holding it (unless the host allows none)
            string holder = m_client.Operation(HostAddress, !release);
            if (release && holder != "disallow")
                holder = "";
            if (holder == "disallow")
                response.HostState = OperationHostState.disallow;
            else if (holder == m_client.Handle)
                response.MyState = OperationMyState.onOperation;
            else if (holder != "")
                response.MyState = OperationMyState.Pending;
            return response;
        }

        public void ReleaseOperation()
        {
            if (HostAddress != null)
                m_client.Operation(HostAddress, false);
        }

        /// <summary>Waits for quick sends from other clients; the handler learns each new sender.</summary>
        public void StartWaitingForQuickSend(QuickFileSenderRegisterdHandler senderRegistered)
        {
            StopWaitingForQuickSend();
            m_quickSenders.Clear();
            m_quickReceiver = m_client.StartQuickReceive(() => SettingsUtils.GetHostRegValues().SaveFolderName);
            m_quickReceiver.Started = (sender, metadata, file) =>
            {
                if (m_quickSenders.Add(sender))
                    senderRegistered?.Invoke(sender);
                ReceiveQuickFile?.Invoke(sender, metadata, file);
            };
            m_quickReceiver.Callbacks = new TransferCallbacks
            {
                Complete = (h, i) => ReceiveFileQuickDelegates?.Complete?.Invoke(h, i),
                Progress = (h, i) => ReceiveFileQuickDelegates?.Progress?.Invoke(h, i),
                Error = (h, i) => ReceiveFileQuickDelegates?.Error?.Invoke(h, i),
            };
        }

        public void StopWaitingForQuickSend()
        {
            if (m_quickReceiver == null)
                return;
            m_quickReceiver.CancelAll();
            m_quickReceiver.Dispose();
            m_quickReceiver = null;
            m_client.StopQuickReceive();
        }

        public void CancelQuickReceiveFiles()
        {
            m_quickReceiver?.CancelAll();
        }

        public void CancelQuickReceive(string senderHandle, string fileName)
        {
            m_quickReceiver?.Cancel(senderHandle, fileName);
        }

        /// <summary>The other clients waiting for quick sends, with what they say about themselves.</summary>
        public Dictionary<string, ApplicationMetadata> GetQuickReceivers()
        {
            var receivers = new Dictionary<string, ApplicationMetadata>();
            foreach (string handle in CpcpClient.QuickReceivers())
                if (handle != m_client.Handle)
                    receivers[handle] = GetApplicationMetadata(handle) ?? new ApplicationMetadata { customDeviceName = handle };
            return receivers;
        }

        /// <summary>Sends a file to a client waiting for quick sends.</summary>
        public string QuickSendFile(string receiverHandle, string path, ShurikenCpcpFileIoDelegates delegates)
        {
            var meta = new ShurikenMetaData(ShurikenMetaData.GetMimeType(path), XShurikenType.NONE, XShurikenAction.QUICK);
            return m_client.QuickSend(receiverHandle, path, meta.ToString(), delegates.ToCallbacks());
        }
    }
}
