using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using CpcpAPI;
using CpcpService;

namespace Shuriken
{
    /// <summary>
    /// The host service: the client users from the CPCP service's logins (waiting for admission,
    /// logged on, older versions), their admission or refusal, files sent to them, the shared
    /// documents they ask for, and the shared screen while any is logged on.
    /// </summary>
    public class ShurikenService : IDisposable
    {
        private readonly CpcpHost m_host;
        private readonly Version m_version;
        private readonly ObservableCollection<User> m_logonUsers = new ObservableCollection<User>();
        private readonly ObservableCollection<User> m_waitingUsers = new ObservableCollection<User>();
        private readonly ObservableCollection<User> m_lowVersionUsers = new ObservableCollection<User>();
        private readonly Timer m_timer;
        private readonly SynchronizationContext m_context;
        private readonly ShurikenDocumentManager m_documents = new ShurikenDocumentManager();
        private readonly List<ShurikenDocumentSender> m_documentSenders = new List<ShurikenDocumentSender>();
        /// <summary>Named while a resident host runs: it alone serves the documents.</summary>
        private const string ResidentHostMutexName = "ShurikenResidentHost";
        private readonly Mutex m_residentHost;
        private readonly bool m_servesDocuments;

        /// <summary>Raised (on the creating thread's context) when a client asks to connect.</summary>
        public event Action AdmitRequested;
        /// <summary>Raised when logged-on clients run an older version than the host.</summary>
        public event Action LowVersionClientsFound;
        /// <summary>Where the connection request window stands on the screen; null while it isn't shown.</summary>
        public Func<Rect?> RequiredPermissionWindowRect;


        /// <param name="resident">
        /// The resident host (started without a file, /pensoft or /sem); while one runs, a host
        /// started to send files leaves the document list and the clients' messages to it.
        /// </param>
        public ShurikenService(string address, Version version, bool poll = true, bool resident = false)
        {
            m_host = new CpcpHost(address);
            m_version = version;
            m_context = SynchronizationContext.Current;
            Mutex residentHost = null;
            if (resident)
                m_residentHost = new Mutex(false, ResidentHostMutexName);
            else if (Mutex.TryOpenExisting(ResidentHostMutexName, out residentHost))
                residentHost.Dispose();
            m_servesDocuments = resident || residentHost == null;
            if (m_servesDocuments)
            {
                m_documents.GetShurikenDocuments().CollectionChanged += (s, e) => PublishDocuments();
                PublishDocuments();
            }
            m_logonUsers.CollectionChanged += ShareScreen;
            if (poll)
                m_timer = new Timer(_ => Post(Poll), null, 0, 500);
        }

        public void Dispose()
        {
            m_timer?.Dispose();
            m_host.StopScreenShare();
            m_residentHost?.Dispose();
        }

        private void Post(Action action)
        {
            if (m_context != null)
                m_context.Post(_ => action(), null);
            else
                action();
        }

        /// <summary>The logged-on users; the same collection on every call.</summary>
        public ObservableCollection<User> GetLogonUsersForUI()
        {
            return m_logonUsers;
        }

        public ObservableCollection<User> GetUserForAdmitLogon()
        {
            return m_waitingUsers;
        }

        public ObservableCollection<User> GetLogonUserForLowVersionClient()
        {
            return m_lowVersionUsers;
        }

        public bool isShowRequiredPermissionWindow()
        {
            return RequiredPermissionWindowRect?.Invoke() != null;
        }

        public Rect GetRequiredPermissionWindwRect()
        {
            return RequiredPermissionWindowRect?.Invoke() ?? Rect.Empty;
        }

        /// <summary>
        /// Reads the CPCP logins: new requests wait for admission; clients admitted elsewhere (another
        /// host process) are listed; clients that logged off leave the lists. Then, unless a resident
        /// host serves them, the logged-on users' document requests.
        /// </summary>
        public void Poll()
        {
            bool requested = false, older = false;
            foreach (LoginRecord login in m_host.Logins())
            {
                User known = Find(m_logonUsers, login.ClientHandle) ?? Find(m_waitingUsers, login.ClientHandle);
                if (login.State == LoginState.Waiting && Find(m_waitingUsers, login.ClientHandle) == null)
                {
                    Remove(m_logonUsers, login.ClientHandle);
                    m_waitingUsers.Add(new User { ClientHandle = login.ClientHandle, NickName = login.UserName, Version = login.Version });
                    requested = true;
                }
                else if (login.State == LoginState.Admitted && Find(m_logonUsers, login.ClientHandle) == null)
                {
                    Remove(m_waitingUsers, login.ClientHandle);
                    older |= AddLogonUser(new User { ClientHandle = login.ClientHandle, NickName = login.UserName, Version = login.Version });
                }
                else if (login.State != LoginState.Waiting && login.State != LoginState.Admitted && known != null)
                {
                    Remove(m_logonUsers, login.ClientHandle);
                    Remove(m_waitingUsers, login.ClientHandle);
                    Remove(m_lowVersionUsers, login.ClientHandle);
                }
            }
            if (requested)
                AdmitRequested?.Invoke();
            if (older)
                LowVersionClientsFound?.Invoke();
            if (!m_servesDocuments)
                return;
            foreach (User user in m_logonUsers.ToArray())
                ReadMessages(user);
            SendReservedDocuments();
        }

        /// <summary>Admits a waiting user; one of an older version is also listed for logging off.</summary>
        public void LogonUser(User user)
        {
            if (Remove(m_waitingUsers, user.ClientHandle) == null)
                return;
            m_host.SetState(user.ClientHandle, LoginState.Admitted);
            if (AddLogonUser(user))
                LowVersionClientsFound?.Invoke();
        }

        /// <summary>Lists a logged-on user; true when it runs an older version (then listed for logging off too).</summary>
        private bool AddLogonUser(User user)
        {
            user.LogonUser = true;
            m_logonUsers.Add(user);
            if (!IsOlder(user.Version))
                return false;
            m_lowVersionUsers.Add(user);
            return true;
        }

        /// <summary>Refuses every user waiting for admission.</summary>
        public void RefuseUserForAdmitLogon()
        {
            foreach (User user in m_waitingUsers.ToArray())
                m_host.SetState(user.ClientHandle, LoginState.Refused);
            m_waitingUsers.Clear();
        }

        /// <summary>Logs off the users of an older version.</summary>
        public void LogoffLowVersionClient()
        {
            foreach (User user in m_lowVersionUsers.ToArray())
            {
                m_host.SetState(user.ClientHandle, LoginState.LoggedOff);
                Remove(m_logonUsers, user.ClientHandle);
            }
            m_lowVersionUsers.Clear();
        }

        /// <summary>Keeps the users of an older version logged on.</summary>
        public void ClearUserForLowVersionClient()
        {
            m_lowVersionUsers.Clear();
        }

        private bool IsOlder(string version)
        {
            return Version.TryParse(version, out Version client) && client < m_version;
        }

        private static User Find(ObservableCollection<User> users, string handle)
        {
            return users.FirstOrDefault(u => u.ClientHandle == handle);
        }

        private static User Remove(ObservableCollection<User> users, string handle)
        {
            User user = Find(users, handle);
            if (user != null)
                users.Remove(user);
            return user;
        }

        /// <summary>
        /// Sends each file to each user with its metadata header (the secret-file type when
        /// autoDelete); progress gives the percentage of all transfers, done tells once whether all succeeded.
        /// </summary>
        public void SendFiles(List<User> users, List<string> files, bool autoDelete, Action<int> progress, Action<bool> done)
        {
            files = files.Distinct().ToList();
            var sizes = files.ToDictionary(f => f, f => Math.Max(1L, new FileInfo(f).Length));
            long total = sizes.Values.Sum() * users.Count;
            var sent = new Dictionary<string, long>();
            int remaining = users.Count * files.Count;
            bool success = true;
            object gate = new object();
            foreach (User user in users)
            {
                foreach (string file in files)
                {
                    string key = user.ClientHandle + "|" + file;
                    var metadata = new ShurikenMetaData(ShurikenMetaData.GetMimeType(file), autoDelete ? XShurikenType.SECRET_FILE : XShurikenType.NONE, XShurikenAction.NONE);
                    FileStatusHandler finished = (h, info) =>
                    {
                        lock (gate)
                        {
                            if (info.status != Cpcp.STATUS_OK)
                                success = false;
                            sent[key] = sizes[file];
                            if (--remaining == 0)
                                Post(() => done(success));
                        }
                    };
                    m_host.SendFile(user.ClientHandle, file, metadata.ToString(), null, new TransferCallbacks
                    {
                        Complete = finished,
                        Error = finished,
                        Progress = (h, info) =>
                        {
                            int percent;
                            lock (gate)
                            {
                                sent[key] = info.kBytesTransferred * 1024;
                                percent = (int)(sent.Values.Sum() * 100 / total);
                            }
                            Post(() => progress(Math.Min(100, percent)));
                        },
                    });
                }
            }
        }
        private void PublishDocuments()
        {
            m_host.PublishDocuments(m_documents.GetShurikenDocuments()
                .Select(d => new DocumentEntry { Identifier = d.Identifier, FileName = d.FileName, Revision = d.Revision }).ToArray());
        }

        /// <summary>A user's document requests: REQ_DOCUMENT id reserves the document's sending, CANCEL_DOCUMENT id drops or cancels it.</summary>
        private void ReadMessages(User user)
        {
            foreach (string line in m_host.Messages(user.ClientHandle))
            {
                string[] message = line.Split(new[] { ' ' }, 2);
                if (message.Length < 2)
                    continue;
                lock (m_documentSenders)
                {
                    ShurikenDocumentSender reserved = m_documentSenders.FirstOrDefault(d => d.User == user && d.Document.Identifier == message[1]);
                    ShurikenDocument document = m_documents.GetShurikenDocument(message[1]);
                    if (message[0] == "REQ_DOCUMENT" && reserved == null && document != null)
                    {
                        var metadata = new ShurikenMetaData(ShurikenMetaData.GetMimeType(document.FileName), XShurikenType.NONE, XShurikenAction.NONE, document.Identifier, document.Revision);
                        m_documentSenders.Add(ShurikenDocumentSender.ReserveSendingDocument(user, document, metadata, null));
                    }
                    else if (message[0] == "CANCEL_DOCUMENT" && reserved != null)
                    {
                        m_documentSenders.Remove(reserved);
                        if (reserved.FileDescription != null)
                            m_host.CancelSend(user.ClientHandle, reserved.FileDescription.filename);
                    }
                }
            }
        }

        /// <summary>Starts sending the reserved documents; each reservation goes when its transfer ends.</summary>
        private void SendReservedDocuments()
        {
            lock (m_documentSenders)
            {
                foreach (ShurikenDocumentSender sender in m_documentSenders.Where(d => d.FileDescription == null))
                {
                    sender.FileDescription = new FileDescription { filename = Path.GetFileName(sender.Document.FileName) };
                    sender.FileDescription.identifier = m_host.SendFile(sender.User.ClientHandle, sender.Document.TemporaryFilePath, sender.MetaData.ToString(), sender.FileDescription.filename, new TransferCallbacks
                    {
                        Progress = (h, info) => Report(sender.SendFileProgress, info),
                        Complete = (h, info) => { Drop(sender); Report(sender.SendFileComplete, info); },
                        Error = (h, info) => { Drop(sender); Report(sender.SendFileError, info); },
                    });
                }
            }
        }

        private void Drop(ShurikenDocumentSender sender)
        {
            lock (m_documentSenders)
                m_documentSenders.Remove(sender);
        }

        /// <summary>
        /// Hands a transfer's status to its document sender, which logs through ShurikenApp (WPF).
        /// Mono has no WPF: there the sender can't run, and only the transfer goes on.
        /// </summary>
        private static void Report(Action<FileStatusInfo> report, FileStatusInfo info)
        {
            try
            {
                report(info);
            }
            catch (Exception e) when ((e is FileNotFoundException || e is TypeLoadException) && Type.GetType("Mono.Runtime") != null)
            {
            }
        }

        /// <summary>
        /// Shares the display of the settings (ScreenShareDisplayNo, at ScreenShareRatio) from the
        /// first logged-on user until none is left.
        /// </summary>
        private void ShareScreen(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (m_logonUsers.Count == 0)
            {
                m_host.StopScreenShare();
            }
            else if (m_logonUsers.Count == 1 && e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                Settings settings = SettingsUtils.GetRegValues();
                m_host.StartScreenShare(System.Windows.Forms.Screen.AllScreens[settings.ScreenShareDisplayNo].Bounds, settings.ScreenShareRatio);
            }
        }
    }
}
