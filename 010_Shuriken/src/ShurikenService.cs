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
    /// logged on, older versions), their admission or refusal, and files sent to them.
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

        /// <summary>Raised (on the creating thread's context) when a client asks to connect.</summary>
        public event Action AdmitRequested;
        /// <summary>Raised when logged-on clients run an older version than the host.</summary>
        public event Action LowVersionClientsFound;
        /// <summary>Where the connection request window stands on the screen; null while it isn't shown.</summary>
        public Func<Rect?> RequiredPermissionWindowRect;

        public string Address { get { return m_host.Address; } }

        public ShurikenService(string address, Version version, bool poll = true)
        {
            m_host = new CpcpHost(address);
            m_version = version;
            m_context = SynchronizationContext.Current;
            if (poll)
                m_timer = new Timer(_ => Post(Poll), null, 0, 500);
        }

        public void Dispose()
        {
            m_timer?.Dispose();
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

        /// <summary>Reads the CPCP logins: new requests wait for admission; clients that logged off leave the lists.</summary>
        public void Poll()
        {
            bool requested = false;
            foreach (LoginRecord login in m_host.Logins())
            {
                User known = Find(m_logonUsers, login.ClientHandle) ?? Find(m_waitingUsers, login.ClientHandle);
                if (login.State == LoginState.Waiting && Find(m_waitingUsers, login.ClientHandle) == null)
                {
                    Remove(m_logonUsers, login.ClientHandle);
                    m_waitingUsers.Add(new User { ClientHandle = login.ClientHandle, NickName = login.UserName, Version = login.Version });
                    requested = true;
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
        }

        /// <summary>Admits a waiting user; one of an older version is also listed for logging off.</summary>
        public void LogonUser(User user)
        {
            if (Remove(m_waitingUsers, user.ClientHandle) == null)
                return;
            m_host.SetState(user.ClientHandle, LoginState.Admitted);
            user.LogonUser = true;
            m_logonUsers.Add(user);
            if (IsOlder(user.Version))
            {
                m_lowVersionUsers.Add(user);
                LowVersionClientsFound?.Invoke();
            }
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
    }
}
