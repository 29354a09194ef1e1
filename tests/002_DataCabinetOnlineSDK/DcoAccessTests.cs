using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DataCabinetOnlineSDK;
using Xunit;
using Code = DataCabinetOnlineSDK.DcoResponse.ResCode;

namespace Tests.CabinetPart
{
    public sealed class DcoAccessTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cabinet-" + Guid.NewGuid());
        private readonly int port = FreePort();
        private readonly CabinetServer.CabinetServer server;
        private readonly DcoAccess access;

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public DcoAccessTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "docs"));
            File.WriteAllText(Path.Combine(folder, "docs", "b.txt"), "bb");
            File.WriteAllText(Path.Combine(folder, "docs", "a.pdf"), "a");
            server = new CabinetServer.CabinetServer(port, folder, "tenant", "user", "secret");
            access = Client("secret");
        }

        private DcoAccess Client(string password)
        {
            var client = new DcoAccess("tenant", "user", password);
            client.setUri("http://127.0.0.1:" + port + "/cabinet/rest/");
            return client;
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(folder, true);
        }

        private string Local(string path) => Path.Combine(folder, path);

        [Fact]
        public void Login_LoginUser_Logout()
        {
            Assert.Equal(Code.SUCCESS, access.Login());
            Assert.Equal(30UL, access.User.interval);
            Assert.Equal(Code.SUCCESS, access.LoginUser());
            Assert.Equal("user", access.User.UserName);
            Assert.Equal(Code.SUCCESS, access.Logout());
            Assert.Equal(Code.RE_SESSION, access.LoginUser());
        }

        [Fact]
        public void GetFolderInfo_ItemFirstThenChildrenInOrder()
        {
            access.Login();
            Assert.Equal(Code.SUCCESS, access.GetFolderInfo("/docs"));
            Assert.Equal(new[] { "docs", "a.pdf", "b.txt" }, access.FolderList.Select(f => f.name));
            Assert.True(access.FolderList[0].isFolder);
            Assert.Equal(2UL, access.FolderList[2].size);
            Assert.Equal(File.GetLastWriteTime(Local("docs/b.txt")).ToString("yyyyMMddHHmmss"), access.FolderList[2].updateDateTime.ToString("yyyyMMddHHmmss"));
            Assert.Equal(Code.SUCCESS, access.GetFolderInfo("/docs", DcoAccess.Order.ND));
            Assert.Equal(new[] { "docs", "b.txt", "a.pdf" }, access.FolderList.Select(f => f.name));
            Assert.Equal(Code.SUCCESS, access.GetFolderInfo("/docs", DcoAccess.Order.ED));
            Assert.Equal(new[] { "docs", "b.txt", "a.pdf" }, access.FolderList.Select(f => f.name));
            Assert.Equal(Code.RE_OBJECT, access.GetFolderInfo("/missing"));
            Assert.Empty(access.FolderList);
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("th-TH");
            try { Assert.Equal(Code.SUCCESS, access.GetFolderInfo("/docs")); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
            Assert.Equal(File.GetLastWriteTime(Local("docs/b.txt")).ToString("yyyyMMddHHmmss"), access.FolderList[2].updateDateTime.ToString("yyyyMMddHHmmss"));
        }

        [Fact]
        public void Post_AfterAListing_CarriesNoQueryString()
        {
            var listener = new HttpListener();
            int other = FreePort();
            listener.Prefixes.Add("http://127.0.0.1:" + other + "/");
            listener.Start();
            var urls = new ConcurrentQueue<string>();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = listener.GetContext();
                        urls.Enqueue(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
                        byte[] answer = Encoding.UTF8.GetBytes("<response><retCode>0</retCode><result/></response>");
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                        context.Response.Close();
                    }
                    catch (Exception) { return; }
                }
            }) { IsBackground = true }.Start();
            try
            {
                var recorded = new DcoAccess("tenant", "user", "secret");
                recorded.setUri("http://127.0.0.1:" + other + "/cabinet/rest/");
                recorded.GetFolderInfo("/docs");
                Assert.Equal(Code.SUCCESS, recorded.MakeFolder("/", "new"));
                Assert.Contains("POST /cabinet/rest/Makefolder", urls);
            }
            finally { listener.Close(); }
        }

        [Fact]
        public void MakeFolder_Rename_Move_Delete_ChangeTheFolder()
        {
            access.Login();
            Assert.Equal(Code.SUCCESS, access.MakeFolder("/", "new"));
            Assert.True(Directory.Exists(Local("new")));
            Assert.Equal(Code.RE_OBJECT_OVERLAP, access.MakeFolder("/", "docs"));
            Assert.Equal(Code.SUCCESS, access.Rename("/docs/a.pdf", "c.pdf"));
            Assert.True(File.Exists(Local("docs/c.pdf")));
            Assert.Equal(Code.RE_OBJECT_OVERLAP, access.Rename("/docs/c.pdf", "b.txt"));
            Assert.Equal(Code.SUCCESS, access.Move("/docs/c.pdf", "/new"));
            Assert.True(File.Exists(Local("new/c.pdf")));
            Assert.Equal(Code.SUCCESS, access.Delete("/new"));
            Assert.False(Directory.Exists(Local("new")));
            Assert.Equal(Code.RE_OBJECT, access.Delete("/new"));
        }

        [Fact]
        public void Upload_Download_Thumbnail()
        {
            access.Login();
            string source = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (var image = new Bitmap(40, 20)) image.Save(source);
            Assert.Equal(Code.SUCCESS, access.Upload("/docs", source, "false"));
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(Local("docs/" + Path.GetFileName(source))));
            Assert.Equal(Code.SUCCESS, access.Upload("/docs", source, "false", "other.png"));
            Assert.Equal(Code.RE_OBJECT_OVERLAP, access.Upload("/docs", source, "false", "other.png"));
            string back = source + ".back";
            Assert.Equal(Code.SUCCESS, access.FileDownload("/docs/other.png", back));
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(back));
            foreach (var (size, side) in new[] { (DcoAccess.Thumbnail.S, 40), (DcoAccess.Thumbnail.M, 120), (DcoAccess.Thumbnail.L, 260) })
            {
                Assert.Equal(Code.SUCCESS, access.ThumbnailDownload("/docs/other.png", back, size));
                using (var thumb = new Bitmap(new MemoryStream(File.ReadAllBytes(back)))) Assert.Equal(side, thumb.Width);
            }
        }

        [Fact]
        public void NewSession_AfterDownload_IsTheCookiesOne()
        {
            access.Login();
            Assert.Equal(Code.SUCCESS, access.FileDownload("/docs/b.txt", Path.Combine(folder, "b.back")));
            Assert.Equal(Code.SUCCESS, access.Logout());
            Assert.Equal(Code.SUCCESS, access.Login());
            Assert.Equal(Code.SUCCESS, access.MakeFolder("/", "second"));
        }

        [Fact]
        public void Capacity_FillsTheTenant()
        {
            access.Login();
            Assert.Equal(Code.SUCCESS, access.Capacity());
            Assert.Equal(1UL << 30, access.Tenant.Capacity);
            Assert.Equal(3UL, access.Tenant.Used);
        }

        [Fact]
        public void GetMaintenanceInfo_LoadsScheduleOrReportsFailure()
        {
            Assert.Equal(Code.SUCCESS, access.GetMaintenanceInfo("http://127.0.0.1:" + port + "/service_info/service.xml"));
            Assert.NotNull(access.MainteDoc);
            Assert.Equal(Code.E_SEVER_MAINTENANCE, access.GetMaintenanceInfo("http://127.0.0.1:" + FreePort() + "/service_info/service.xml"));
            Assert.Null(access.MainteDoc);
        }

        [Fact]
        public void Errors_ComeBackAsTheirCodes()
        {
            Assert.Equal(Code.RE_LOGINAUTH, Client("wrong").Login());
            server.Maintenance = true;
            Assert.Equal(Code.E_SEVER_MAINTENANCE, access.Login());
            var down = new DcoAccess("tenant", "user", "secret");
            down.setUri("http://127.0.0.1:" + FreePort() + "/cabinet/rest/");
            Assert.Equal(Code.E_CONNECTION, down.Login());
        }

        [Fact]
        public void ResCodeAndMessage()
        {
            Assert.Equal(Code.RE_OBJECT_OVERLAP, DcoResponse.getResCode(40005));
            Assert.Equal(Code.RE_ETC, DcoResponse.getResCode(40017));
            Assert.Equal(Code.E_CONNECTION, DcoResponse.getResCode(-2));
            Assert.Equal(Code.E_SEVER_MAINTENANCE, DcoResponse.getResCode(-5));
            Assert.Equal("An item with the same name already exists.", DcoResponse.ToMessage(Code.RE_OBJECT_OVERLAP));
            Assert.Equal(DcoResponse.ToMessage(Code.E_SYSTEM), DcoResponse.ToMessage(Code.E_PROGRESS));
        }
    }
}
