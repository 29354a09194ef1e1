using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CpcpService;
using PdfSharp.Pdf.IO;
using ShurikenClient;
using Xunit;

namespace Tests.ShurikenClientPart
{
    /// <summary>Runs each test with its own CPCP folder, settings folder and TEMP.</summary>
    public abstract class IsolatedTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N"));
        private readonly string[] m_saved = { Environment.GetEnvironmentVariable("CPCP_ROOT"), Environment.GetEnvironmentVariable("TEMP") };

        protected IsolatedTest()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("CPCP_ROOT", Path.Combine(Folder, "cpcp"));
            Environment.SetEnvironmentVariable("TEMP", Folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("CPCP_ROOT", m_saved[0]);
            Environment.SetEnvironmentVariable("TEMP", m_saved[1]);
        }

        /// <summary>Files the host and nearby PCs send are saved in this test's folder.</summary>
        protected string SaveFolder()
        {
            var hostSettings = SettingsUtils.GetHostRegValues();
            hostSettings.SaveFolderName = Path.Combine(Folder, "saved");
            SettingsUtils.SetHostRegValues(hostSettings);
            return hostSettings.SaveFolderName;
        }

        protected string Jpeg(string name, int width, int height)
        {
            string path = Path.Combine(Folder, name);
            using (var bitmap = new Bitmap(width, height))
            {
                using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.Orange);
                bitmap.Save(path, ImageFormat.Jpeg);
            }
            return path;
        }
    }

    public class ShurikenMetaDataTests
    {
        [Fact]
        public void ToString_Parse_RoundTrip()
        {
            var meta = new ShurikenMetaData(MimeType.PNG, XShurikenType.AVATAR, XShurikenAction.PASTE, new[] { "a", "b" }, 3, 4, "doc-1", 7);
            string header = meta.ToString();
            Assert.Equal("Content-type: image/png;x-shuriken-type=avatar;x-shuriken-preset-avatar=3;x-shuriken-preset-cursor=4;x-shuriken-action=paste;x-shuriken-sbc-params=a,b;x-shuriken-document=doc-1,7", header);
            ShurikenMetaData parsed = ShurikenMetaData.Parse(header);
            Assert.Equal((MimeType.PNG, XShurikenType.AVATAR, XShurikenAction.PASTE, 3, 4, "doc-1", 7),
                (parsed.MimeType, parsed.ShurikenType, parsed.ShurikenAction, parsed.PresetAvatarId, parsed.PresetCursorId, parsed.DocumentIdentifier, parsed.DocumentRevision));
            Assert.Equal(new[] { "a", "b" }, parsed.ScanByCameraParams);
            Assert.Equal("Content-type: application/octet-stream", new ShurikenMetaData(MimeType.NONE).ToString());
            Assert.Equal(MimeType.BINARY, ShurikenMetaData.Parse("Content-type: text/x-unknown").MimeType);
            Assert.Null(ShurikenMetaData.Parse("X-Other: image/png"));
        }

        [Theory]
        [InlineData("a.JPE", MimeType.JPEG)]
        [InlineData("b.tiff", MimeType.TIFF)]
        [InlineData("c.pptx", MimeType.MSPOWERPOINT)]
        [InlineData("noextension", MimeType.BINARY)]
        [InlineData("d.txt", MimeType.BINARY)]
        public void GetMimeType_ByExtension(string file, MimeType type)
        {
            Assert.Equal(type, ShurikenMetaData.GetMimeType(file));
        }
    }

    [Collection("process environment")]
    public class ClientUtilityTests : IsolatedTest
    {
        [Fact]
        public void PdfCreater_OnePagePerJpeg_Oriented()
        {
            string pdf = Path.Combine(Folder, "memo.pdf");
            Assert.True(PdfCreater.Create(new[] { Jpeg("wide.jpg", 300, 100), Jpeg("tall.jpg", 100, 300) }, pdf));
            using (var document = PdfReader.Open(pdf, PdfDocumentOpenMode.Import))
            {
                Assert.Equal(2, document.PageCount);
                Assert.True(document.Pages[0].Width.Point > document.Pages[0].Height.Point);
                Assert.True(document.Pages[1].Width.Point < document.Pages[1].Height.Point);
            }
            Assert.False(PdfCreater.Create(new[] { Path.Combine(Folder, "missing.jpg") }, Path.Combine(Folder, "bad.pdf")));
        }

        [Fact]
        public void MyPointerClient_CommandsReachTheListener()
        {
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                listener.Client.ReceiveTimeout = 5000;
                int port = ((IPEndPoint)listener.Client.LocalEndPoint).Port;
                var pointer = new MyPointerClient("127.0.0.1", port);
                pointer.MoveToCursor(10, 20, 100, 200);
                var received = Enumerable.Range(0, 2).Select(_ =>
                {
                    IPEndPoint from = null;
                    return Encoding.UTF8.GetString(listener.Receive(ref from));
                }).ToArray();
                Assert.Contains("MYPOINTER: hello", received);
                Assert.Contains("MYPOINTER: moveto 10 20 100 200", received);
            }
        }

        [Fact]
        public void Log_FiltersByLevel_AndWritesTheLiveLog()
        {
            var log = new Log(System.Windows.Threading.Dispatcher.CurrentDispatcher, 3);
            string file = Path.Combine(Folder, "live.log");
            log.StartLiveLog(file);
            log.AddLog(Log.LogLevel.Info, "T", "dropped");
            log.AddLog(Log.LogLevel.Warning, "T", "kept");
            log.StopLiveLog();
            Assert.Equal(new[] { "kept" }, log.Logs.Select(l => l.Message));
            Assert.EndsWith("[W][T] kept", File.ReadAllLines(file).Single());
        }

        [Fact]
        public void LKCUtil_NoLicenceThroughTheStandIn()
        {
            Assert.Equal(LKCUtil.ERROR, LKCUtil.GetLicensesType());
            Assert.Equal(LKCUtil.ERROR, LKCUtil.GetLicensesExpireDays());
            Assert.Equal(LKCUtil.ERROR, LKCUtil.ToLicensesType("ANY-KEY"));
            Assert.Equal(LKCUtil.ERROR, LKCUtil.ToLicensesType(""));
        }

        [Fact]
        public void SecretFileUtil_AddThenReadBack()
        {
            string a = Jpeg("a.jpg", 2, 2);
            SecretFileUtil.Add(a, "meeting-1");
            string list = File.ReadAllText(Path.Combine(Folder, "tdlscrt.xml"));
            Assert.Contains(a, list);
            Assert.Contains("meeting-1", list);
            SecretFileUtil.ReadAll();
            SecretFileUtil.Add(Jpeg("b.jpg", 2, 2), "meeting-2");
            Assert.Contains(a, File.ReadAllText(Path.Combine(Folder, "tdlscrt.xml")));
        }
    }

    [Collection("process environment")]
    public class ClientCpcpTests : IsolatedTest
    {
        /// <summary>The host answers every waiting login for a few seconds.</summary>
        private static CpcpHost Host(string address, LoginState answer)
        {
            var host = new CpcpHost(address);
            new Thread(() =>
            {
                for (int i = 0; i < 100; i++, Thread.Sleep(50))
                    foreach (LoginRecord login in host.Logins().Where(l => l.State == LoginState.Waiting))
                        host.SetState(login.ClientHandle, answer);
            }) { IsBackground = true }.Start();
            return host;
        }

        [Fact]
        public void SendToHost_AndQuickReceive_ProgressReaches100()
        {
            Host("host-1", LoginState.Admitted);
            ShurikenClientCpcp cpcp = ShurikenClientCpcp.GetInstance();
            Assert.True(cpcp.Login("host-1", "alice", 3));
            Assert.Equal(ShurikenClientCpcp.CpcpLoginState.LOGIN, cpcp.LoginState);

            string file = Path.Combine(Folder, "report.bin");
            File.WriteAllBytes(file, new byte[100 * 1024]);
            var progress = new ConcurrentQueue<double>();
            var done = new ManualResetEventSlim();
            string id = null;
            Assert.True(cpcp.SendFileToLoginHost(new ShurikenMetaData(MimeType.BINARY), file,
                new ShurikenCpcpFileIoDelegates((h, i) => done.Set(), (h, i) => progress.Enqueue(i.kBytesTransferred * 1024.0 * 100 / i.info.filesize), (h, i) => done.Set()), ref id));
            Assert.True(done.Wait(10000));
            Assert.Equal(100, progress.Last());
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Cpcp.HostFolder("host-1", "inbox", cpcp.ApplicationHandle, "report.bin")));

            cpcp.Logout();
            Assert.Equal(ShurikenClientCpcp.CpcpLoginState.LOGOUT, cpcp.LoginState);
            Assert.Throws<CpcpAPI.CpcpException>(() => cpcp.SendFileToLoginHost(new ShurikenMetaData(MimeType.BINARY), file, null, ref id));

            // quick receive: another client sends to this one; the started file keeps its name
            string saveFolder = SaveFolder();
            var senders = new ConcurrentQueue<string>();
            var received = new ManualResetEventSlim();
            var quickProgress = new ConcurrentQueue<double>();
            CpcpAPI.FileDescription started = null;
            cpcp.ReceiveQuickFile = (sender, metadata, description) => started = description;
            cpcp.ReceiveFileQuickDelegates = new ShurikenCpcpFileIoDelegates((h, i) => received.Set(), (h, i) => quickProgress.Enqueue(i.kBytesTransferred * 1024.0 * 100 / i.info.filesize), (h, i) => received.Set());
            cpcp.StartWaitingForQuickSend(senders.Enqueue);
            var other = new CpcpClient("other", new CpcpAPI.ApplicationMetadata { customDeviceName = "Bob", customMetadata = "avatar=5" });
            Assert.Contains(cpcp.ApplicationHandle, CpcpClient.QuickReceivers());
            other.QuickSend(cpcp.ApplicationHandle, file, "Content-type: application/octet-stream", new TransferCallbacks());
            Assert.True(received.Wait(10000));
            cpcp.StopWaitingForQuickSend();
            Assert.DoesNotContain(cpcp.ApplicationHandle, CpcpClient.QuickReceivers());
            Assert.Equal(new[] { "other" }, senders);
            Assert.Equal("report.bin", started.filename);
            Assert.Equal(5, ShurikenClientCpcp.ConvertAvatarID(cpcp.GetApplicationMetadata("other").customMetadata));
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(saveFolder, "report.bin")));
        }

        [Fact]
        public void ClosingQuickReceive_CancelsTheSendersTransfer()
        {
            SaveFolder();
            ShurikenClientCpcp cpcp = ShurikenClientCpcp.GetInstance();
            var started = new ManualResetEventSlim();
            cpcp.ReceiveQuickFile = (sender, metadata, description) => started.Set();
            cpcp.ReceiveFileQuickDelegates = null;
            cpcp.StartWaitingForQuickSend(null);
            string file = Path.Combine(Folder, "big.bin");
            File.WriteAllBytes(file, new byte[200 * 1024]);
            var go = new ManualResetEventSlim();
            var ended = new ManualResetEventSlim();
            int? status = null;
            new CpcpClient("sender", new CpcpAPI.ApplicationMetadata()).QuickSend(cpcp.ApplicationHandle, file, "", new TransferCallbacks
            {
                Progress = (h, i) => go.Wait(10000),
                Complete = (h, i) => { status = i.status; ended.Set(); },
                Error = (h, i) => { status = i.status; ended.Set(); },
            });
            Assert.True(started.Wait(10000));
            // as the receive window closes
            cpcp.StopWaitingForQuickSend();
            cpcp.CancelQuickReceiveFiles();
            go.Set();
            Assert.True(ended.Wait(10000));
            Assert.Equal(Cpcp.STATUS_CANCELLED, status);
        }

        [Fact]
        public void HostSecretFile_IsKeptUnderTheMeeting()
        {
            string saveFolder = SaveFolder();
            CpcpHost host = Host("host-3", LoginState.Admitted);
            ShurikenClientCpcp cpcp = ShurikenClientCpcp.GetInstance();
            Assert.True(cpcp.Login("host-3", "alice", 1));
            string file = Path.Combine(Folder, "secret.pdf");
            File.WriteAllText(file, "secret");
            host.SendFile(cpcp.ApplicationHandle, file, new ShurikenMetaData(MimeType.PDF, XShurikenType.SECRET_FILE, XShurikenAction.NONE).ToString(), null, new TransferCallbacks());
            string saved = Path.Combine(saveFolder, "secret.pdf"), list = Path.Combine(Folder, "tdlscrt.xml");
            for (int i = 0; i < 100 && !(File.Exists(list) && File.ReadAllText(list).Contains(saved)); i++)
                Thread.Sleep(50);
            cpcp.Logout();
            Assert.Contains(saved, File.ReadAllText(list));
            Assert.Contains(cpcp.MeetingId, File.ReadAllText(list));

        }

        [Fact]
        public void RefusedLogin_LeavesLogout_AndTheHostsLogoffIsNoticed()
        {
            ShurikenClientCpcp cpcp = ShurikenClientCpcp.GetInstance();
            Host("host-4", LoginState.Refused);
            Assert.False(cpcp.Login("host-4", "alice", 1));
            Assert.Equal(ShurikenClientCpcp.CpcpLoginState.LOGOUT, cpcp.LoginState);

            CpcpHost host = Host("host-5", LoginState.Admitted);
            var changes = new BlockingCollection<(ShurikenClientCpcp.CpcpLoginState, bool)>();
            ShurikenClientCpcp.LoginStatusChangedHandler handler = (state, manual) => changes.Add((state, manual));
            Assert.True(cpcp.Login("host-5", "alice", 1));
            cpcp.LoginStatusChanged += handler;
            host.SetState(cpcp.ApplicationHandle, LoginState.LoggedOff);
            Assert.True(changes.TryTake(out var change, 10000));
            cpcp.LoginStatusChanged -= handler;
            Assert.Equal((ShurikenClientCpcp.CpcpLoginState.NOT_LOGIN, false), change);
            cpcp.Logout();
        }
    }
}
