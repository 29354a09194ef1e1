// Stand-in for the CPCP service: the session between client PCs and the host PC and their file
// transfers, which can't be had here. It works through folders on this machine under Root (the
// CPCP_ROOT environment variable, else <temp>/cpcp):
//   apps/<handle>.xml                  what each application says about itself
//   hosts/<host>/logins/<client>.xml   a client's login and the host's answer
//   hosts/<host>/messages/<client>.txt lines a client sends the host (document requests, …)
//   hosts/<host>/operation.txt         who holds the remote operation ("disallow" when the host allows none)
//   hosts/<host>/documents.xml         the documents the host shares
//   hosts/<host>/screen.png            the host's shared screen, captured about once a second while shared
//   hosts/<host>/inbox/<client>/       files clients send to the host
//   hosts/<host>/outbox/<client>/      files the host sends to a client
//   quick/<client>/waiting             there while the client waits for quick sends
//   quick/<client>/<sender>/           files sent to a client for quick receive
// A transfer writes <name>.meta (size, id, metadata), then <name>.part in chunks, then renames the
// part to <name>; a receiver that cancels writes <name>.cancel. While a <name>.meta is there, another
// file of that name goes as "<name> (n)".
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using CpcpAPI;

namespace CpcpService
{
    public enum LoginState { Waiting, Admitted, Refused, LoggedOff }

    /// <summary>A client's login at a host.</summary>
    public class LoginRecord
    {
        public string ClientHandle { get; set; }
        public string UserName { get; set; }
        public string CustomMetadata { get; set; }
        public string Version { get; set; }
        public LoginState State { get; set; }
    }

    /// <summary>A document the host shares.</summary>
    public class DocumentEntry
    {
        public string Identifier { get; set; }
        public string FileName { get; set; }
        public int Revision { get; set; }
    }

    public delegate void FileStatusHandler(string appHandle, FileStatusInfo info);

    /// <summary>The callbacks of one transfer.</summary>
    public class TransferCallbacks
    {
        public FileStatusHandler Progress, Complete, Error;
    }

    public static class Cpcp
    {
        public const int STATUS_OK = 0, STATUS_CANCELLED = 1, STATUS_FAILED = 2;
        private const int CHUNK = 16 * 1024;

        public static string Root
        {
            get { return Environment.GetEnvironmentVariable("CPCP_ROOT") ?? Path.Combine(Path.GetTempPath(), "cpcp"); }
        }

        public static string HostFolder(string host, params string[] parts)
        {
            return Path.Combine(new[] { Root, "hosts", host }.Concat(parts).ToArray());
        }

        public static string QuickFolder(string client)
        {
            return Path.Combine(Root, "quick", client);
        }

        public static void WriteXml<T>(string path, T value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + "." + Guid.NewGuid().ToString("N");
            using (var file = File.Create(temp))
                new XmlSerializer(typeof(T)).Serialize(file, value);
            if (File.Exists(path))
                File.Delete(path);
            File.Move(temp, path);
        }

        public static T ReadXml<T>(string path) where T : class
        {
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    if (!File.Exists(path))
                        return null;
                    using (var file = File.OpenRead(path))
                        return (T)new XmlSerializer(typeof(T)).Deserialize(file);
                }
                catch (IOException)
                {
                    Thread.Sleep(20);
                }
                catch (InvalidOperationException)
                {
                    Thread.Sleep(20);
                }
            }
            return null;
        }

        public static void Register(string handle, ApplicationMetadata metadata)
        {
            WriteXml(Path.Combine(Root, "apps", handle + ".xml"), metadata);
        }

        public static ApplicationMetadata GetApplicationMetadata(string handle)
        {
            return ReadXml<ApplicationMetadata>(Path.Combine(Root, "apps", handle + ".xml"));
        }

        /// <summary>Cancels the transfer into a target file while it is on its way.</summary>
        public static void Cancel(string target)
        {
            if (File.Exists(target + ".meta"))
                File.WriteAllText(target + ".cancel", "");
        }

        /// <summary>
        /// Sends a file into a folder on a thread of its own: progress per chunk, then complete, or
        /// error when it can't be read or written or the receiver cancels. Returns the transfer's id.
        /// </summary>
        public static string SendFile(string senderHandle, string path, string targetFolder, string metadata, string fileName, TransferCallbacks callbacks)
        {
            string id = Guid.NewGuid().ToString("N");
            var info = new FileStatusInfo { info = new FileDescription { filename = fileName ?? Path.GetFileName(path), identifier = id } };
            new Thread(() =>
            {
                string target = null;
                try
                {
                    Directory.CreateDirectory(targetFolder);
                    info.info.filesize = new FileInfo(path).Length;
                    target = Claim(targetFolder, info.info.filename);
                    info.info.filename = Path.GetFileName(target);
                    File.WriteAllLines(target + ".meta", new[] { "size=" + info.info.filesize, "id=" + id, metadata ?? "" });
                    using (var source = File.OpenRead(path))
                    using (var part = new FileStream(target + ".part", FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    {
                        var buffer = new byte[CHUNK];
                        int count;
                        long sent = 0;
                        while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (File.Exists(target + ".cancel"))
                                throw new OperationCanceledException();
                            part.Write(buffer, 0, count);
                            part.Flush();
                            sent += count;
                            info.kBytesTransferred = sent / 1024;
                            callbacks.Progress?.Invoke(senderHandle, info);
                        }
                    }
                    if (File.Exists(target))
                        File.Delete(target);
                    File.Move(target + ".part", target);
                    info.kBytesTransferred = info.info.filesize / 1024;
                    info.status = STATUS_OK;
                    callbacks.Complete?.Invoke(senderHandle, info);
                }
                catch (Exception e)
                {
                    foreach (string leftover in target == null ? new string[0] : new[] { target + ".part", target + ".meta", target + ".cancel" })
                        try { File.Delete(leftover); } catch (Exception) { }
                    info.status = e is OperationCanceledException ? STATUS_CANCELLED : STATUS_FAILED;
                    callbacks.Error?.Invoke(senderHandle, info);
                }
            }) { IsBackground = true, Name = "CPCP send " + info.info.filename }.Start();
            return id;
        }

        /// <summary>"name (n).ext" in the folder: where a file of the same name goes when the name is taken.</summary>
        internal static string Numbered(string folder, string fileName, int n)
        {
            return Path.Combine(folder, Path.GetFileNameWithoutExtension(fileName) + " (" + n + ")" + Path.GetExtension(fileName));
        }

        /// <summary>
        /// Claims a target in the folder by creating its .meta; while a file of that name is on its
        /// way or not yet taken (its .meta is there), the next free "name (n).ext" is taken.
        /// </summary>
        private static string Claim(string folder, string fileName)
        {
            string target = Path.Combine(folder, fileName);
            for (int n = 2; ; n++)
            {
                try
                {
                    new FileStream(target + ".meta", FileMode.CreateNew).Dispose();
                    return target;
                }
                catch (IOException) when (File.Exists(target + ".meta"))
                {
                    target = Numbered(folder, fileName, n);
                }
            }
        }
    }

    /// <summary>
    /// Watches a folder with one sub-folder per sender for incoming transfers: Started when one
    /// begins, then Progress, then Complete (the file moved into the save folder) or Error.
    /// </summary>
    public class FolderReceiver : IDisposable
    {
        private readonly string m_folder;
        private readonly Func<string> m_saveFolder;
        private readonly Timer m_timer;
        private readonly Dictionary<string, FileStatusInfo> m_started = new Dictionary<string, FileStatusInfo>();
        private readonly object m_lock = new object();

        /// <summary>(sender handle, metadata, file)</summary>
        public Action<string, string, FileDescription> Started;
        public TransferCallbacks Callbacks = new TransferCallbacks();

        public FolderReceiver(string folder, Func<string> saveFolder)
        {
            m_folder = folder;
            m_saveFolder = saveFolder;
            Directory.CreateDirectory(folder);
            m_timer = new Timer(_ => Poll(), null, 100, 100);
        }

        public void Dispose()
        {
            m_timer.Dispose();
        }

        /// <summary>Cancels an incoming file of a sender.</summary>
        public void Cancel(string senderHandle, string fileName)
        {
            Cpcp.Cancel(Path.Combine(m_folder, senderHandle, fileName));
        }

        public void CancelAll()
        {
            lock (m_lock)
                foreach (string key in m_started.Keys.ToArray())
                    Cancel(Path.GetFileName(Path.GetDirectoryName(key)), Path.GetFileName(key));
        }

        private void Poll()
        {
            if (!Monitor.TryEnter(m_lock))
                return;
            try
            {
                if (!Directory.Exists(m_folder))
                    return;
                foreach (string meta in Directory.GetFiles(m_folder, "*.meta", SearchOption.AllDirectories))
                {
                    string target = meta.Substring(0, meta.Length - 5);
                    string sender = Path.GetFileName(Path.GetDirectoryName(target));
                    if (!m_started.TryGetValue(target, out FileStatusInfo info))
                    {
                        string[] lines;
                        try { lines = File.ReadAllLines(meta); } catch (IOException) { continue; }
                        if (lines.Length < 2)
                            continue;
                        info = new FileStatusInfo
                        {
                            info = new FileDescription { filename = Path.GetFileName(target), filesize = long.Parse(lines[0].Substring(5)), identifier = lines[1].Substring(3) }
                        };
                        m_started[target] = info;
                        Started?.Invoke(sender, string.Join("\r\n", lines.Skip(2)), info.info);
                    }
                    if (File.Exists(target) && !File.Exists(target + ".part"))
                    {
                        string saveFolder = m_saveFolder();
                        Directory.CreateDirectory(saveFolder);
                        string saved = Path.Combine(saveFolder, Path.GetFileName(target));
                        for (int n = 2; File.Exists(saved); n++)
                            saved = Cpcp.Numbered(saveFolder, Path.GetFileName(target), n);
                        File.Move(target, saved);
                        File.Delete(meta);
                        m_started.Remove(target);
                        // the completion's own copy: the started one keeps the sent name
                        var done = new FileStatusInfo
                        {
                            info = new FileDescription { filename = saved, filesize = info.info.filesize, identifier = info.info.identifier },
                            kBytesTransferred = info.info.filesize / 1024,
                        };
                        Callbacks.Complete?.Invoke(sender, done);
                    }
                    else if (File.Exists(target + ".part"))
                    {
                        long kBytes = new FileInfo(target + ".part").Length / 1024;
                        if (kBytes != info.kBytesTransferred)
                        {
                            info.kBytesTransferred = kBytes;
                            Callbacks.Progress?.Invoke(sender, info);
                        }
                    }
                }
                // transfers whose files went away without completing: cancelled or failed
                foreach (string target in m_started.Keys.Where(t => !File.Exists(t + ".meta")).ToArray())
                {
                    FileStatusInfo info = m_started[target];
                    m_started.Remove(target);
                    info.status = Cpcp.STATUS_CANCELLED;
                    Callbacks.Error?.Invoke(Path.GetFileName(Path.GetDirectoryName(target)), info);
                }
            }
            catch (Exception)
            {
                // a file moved under us: the next poll sees the new state
            }
            finally
            {
                Monitor.Exit(m_lock);
            }
        }
    }

    /// <summary>A client's side of the session with a host.</summary>
    public class CpcpClient
    {
        public string Handle { get; }

        public CpcpClient(string handle, ApplicationMetadata metadata)
        {
            Handle = handle;
            Cpcp.Register(handle, metadata);
        }

        private string LoginFile(string host)
        {
            return Cpcp.HostFolder(host, "logins", Handle + ".xml");
        }

        /// <summary>Asks the host to let this client log in and waits for its answer (Waiting when none came in time).</summary>
        public LoginState Login(string host, string userName, string customMetadata, string version, int timeoutMs)
        {
            if (!Directory.Exists(Cpcp.HostFolder(host)))
                return LoginState.Refused;
            Cpcp.WriteXml(LoginFile(host), new LoginRecord { ClientHandle = Handle, UserName = userName, CustomMetadata = customMetadata, Version = version, State = LoginState.Waiting });
            for (int waited = 0; waited < timeoutMs; waited += 50)
            {
                LoginState state = GetState(host);
                if (state != LoginState.Waiting)
                    return state;
                Thread.Sleep(50);
            }
            return LoginState.Waiting;
        }

        public LoginState GetState(string host)
        {
            return Cpcp.ReadXml<LoginRecord>(LoginFile(host))?.State ?? LoginState.LoggedOff;
        }

        public void Logout(string host)
        {
            LoginRecord record = Cpcp.ReadXml<LoginRecord>(LoginFile(host));
            if (record == null)
                return;
            record.State = LoginState.LoggedOff;
            Cpcp.WriteXml(LoginFile(host), record);
        }

        public void SendMessage(string host, string line)
        {
            string path = Cpcp.HostFolder(host, "messages", Handle + ".txt");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, line + Environment.NewLine);
        }

        public string SendFile(string host, string path, string metadata, TransferCallbacks callbacks)
        {
            return Cpcp.SendFile(Handle, path, Cpcp.HostFolder(host, "inbox", Handle), metadata, null, callbacks);
        }

        /// <summary>Takes (true) or gives back (false) the remote operation; returns who holds it now.</summary>
        public string Operation(string host, bool take)
        {
            string path = Cpcp.HostFolder(host, "operation.txt");
            string holder = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
            if (holder == "disallow")
                return holder;
            if (take && holder == "")
                File.WriteAllText(path, holder = Handle);
            else if (!take && holder == Handle)
                File.WriteAllText(path, holder = "");
            return holder;
        }

        public static DocumentEntry[] Documents(string host)
        {
            return Cpcp.ReadXml<DocumentEntry[]>(Cpcp.HostFolder(host, "documents.xml")) ?? new DocumentEntry[0];
        }

        /// <summary>The host's shared screen image file.</summary>
        public static string ScreenFile(string host)
        {
            return Cpcp.HostFolder(host, "screen.png");
        }

        /// <summary>Receives the files the host sends to this client.</summary>
        public FolderReceiver ReceiveFromHost(string host, Func<string> saveFolder)
        {
            return new FolderReceiver(Cpcp.HostFolder(host, "outbox", Handle), saveFolder);
        }

        private const string WAITING = "waiting";

        /// <summary>Waits for quick sends from other clients (what an earlier wait left is dropped).</summary>
        public FolderReceiver StartQuickReceive(Func<string> saveFolder)
        {
            try { Directory.Delete(Cpcp.QuickFolder(Handle), true); } catch (IOException) { }
            var receiver = new FolderReceiver(Cpcp.QuickFolder(Handle), saveFolder);
            File.WriteAllText(Path.Combine(Cpcp.QuickFolder(Handle), WAITING), "");
            return receiver;
        }

        /// <summary>Stops waiting: no new sends come; files already on their way go on unless the receiver cancels them.</summary>
        public void StopQuickReceive()
        {
            File.Delete(Path.Combine(Cpcp.QuickFolder(Handle), WAITING));
        }

        /// <summary>The clients waiting for quick sends now.</summary>
        public static string[] QuickReceivers()
        {
            string folder = Path.Combine(Cpcp.Root, "quick");
            return Directory.Exists(folder) ? Directory.GetDirectories(folder).Where(d => File.Exists(Path.Combine(d, WAITING))).Select(Path.GetFileName).ToArray() : new string[0];
        }

        /// <summary>The senders that have started sending to this client's quick folder.</summary>
        public string[] QuickSenders()
        {
            string folder = Cpcp.QuickFolder(Handle);
            return Directory.Exists(folder) ? Directory.GetDirectories(folder).Select(Path.GetFileName).ToArray() : new string[0];
        }

        /// <summary>Sends a file to a client waiting for quick sends; one that isn't waiting gets nothing, and the send ends in error.</summary>
        public string QuickSend(string receiverHandle, string path, string metadata, TransferCallbacks callbacks)
        {
            if (!File.Exists(Path.Combine(Cpcp.QuickFolder(receiverHandle), WAITING)))
            {
                var info = new FileStatusInfo { info = new FileDescription { filename = Path.GetFileName(path), identifier = Guid.NewGuid().ToString("N") }, status = Cpcp.STATUS_FAILED };
                ThreadPool.QueueUserWorkItem(_ => callbacks.Error?.Invoke(Handle, info));
                return info.info.identifier;
            }
            return Cpcp.SendFile(Handle, path, Path.Combine(Cpcp.QuickFolder(receiverHandle), Handle), metadata, null, callbacks);
        }
    }

    /// <summary>The host's side: the logins of its clients, their files and messages, and files sent to them.</summary>
    public class CpcpHost
    {
        public string Address { get; }

        public CpcpHost(string address)
        {
            Address = address;
            Directory.CreateDirectory(Cpcp.HostFolder(address, "logins"));
        }

        public LoginRecord[] Logins()
        {
            string folder = Cpcp.HostFolder(Address, "logins");
            return Directory.GetFiles(folder, "*.xml").Select(Cpcp.ReadXml<LoginRecord>).Where(r => r != null).ToArray();
        }

        public void SetState(string clientHandle, LoginState state)
        {
            string path = Cpcp.HostFolder(Address, "logins", clientHandle + ".xml");
            LoginRecord record = Cpcp.ReadXml<LoginRecord>(path);
            if (record == null)
                return;
            record.State = state;
            Cpcp.WriteXml(path, record);
        }

        /// <summary>Takes the lines the client sent since the last call.</summary>
        public string[] Messages(string clientHandle)
        {
            string path = Cpcp.HostFolder(Address, "messages", clientHandle + ".txt"), taken = path + "." + Guid.NewGuid().ToString("N");
            try
            {
                File.Move(path, taken);
            }
            catch (IOException)
            {
                return new string[0];
            }
            string[] lines = File.ReadAllLines(taken);
            File.Delete(taken);
            return lines;
        }

        /// <summary>Cancels a file being sent to a client.</summary>
        public void CancelSend(string clientHandle, string fileName)
        {
            Cpcp.Cancel(Cpcp.HostFolder(Address, "outbox", clientHandle, fileName));
        }

        private Timer m_screenTimer;

        /// <summary>Shares an area of the screen: about once a second it is captured into the screen file, scaled to ratio percent.</summary>
        public void StartScreenShare(Rectangle bounds, int ratio)
        {
            StopScreenShare();
            m_screenTimer = new Timer(_ => CaptureScreen(bounds, ratio), null, 0, 1000);
        }

        public void StopScreenShare()
        {
            m_screenTimer?.Dispose();
            m_screenTimer = null;
        }

        private void CaptureScreen(Rectangle bounds, int ratio)
        {
            string path = CpcpClient.ScreenFile(Address), temp = path + ".new";
            try
            {
                using (var screen = new Bitmap(bounds.Width, bounds.Height))
                {
                    using (Graphics g = Graphics.FromImage(screen))
                        g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                    using (var scaled = new Bitmap(screen, Math.Max(1, bounds.Width * ratio / 100), Math.Max(1, bounds.Height * ratio / 100)))
                        scaled.Save(temp, ImageFormat.Png);
                }
                if (File.Exists(path))
                    File.Delete(path);
                File.Move(temp, path);
            }
            catch (Exception)
            {
                // no display to capture, or the client is reading the file: the next capture is sent
            }
        }

        /// <summary>Allows the remote operation (true) or forbids it to every client (false).</summary>
        public void AllowOperation(bool allow)
        {
            File.WriteAllText(Cpcp.HostFolder(Address, "operation.txt"), allow ? "" : "disallow");
        }

        public void PublishDocuments(DocumentEntry[] documents)
        {
            Cpcp.WriteXml(Cpcp.HostFolder(Address, "documents.xml"), documents);
        }

        public FolderReceiver ReceiveFromClients(Func<string> saveFolder)
        {
            return new FolderReceiver(Cpcp.HostFolder(Address, "inbox"), saveFolder);
        }

        public string SendFile(string clientHandle, string path, string metadata, string fileName, TransferCallbacks callbacks)
        {
            return Cpcp.SendFile(Address, path, Cpcp.HostFolder(Address, "outbox", clientHandle), metadata, fileName, callbacks);
        }
    }
}
