extern alias host;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using CpcpService;
using host::Shuriken;
using Tests.ShurikenClientPart;
using Xunit;

namespace Tests.ShurikenHostPart
{
    [Collection("process environment")]
    public class ShurikenHostTests : IsolatedTest
    {
        [Fact]
        public void LicenceGate_PassesOnlyAKeyOrTrialDays()
        {
            host::ShurikenClient.LKCUtil.Initiate();
            int days = host::ShurikenClient.LKCUtil.GetLicensesExpireDays();
            Assert.Equal(host::ShurikenClient.LKCUtil.ERROR, days);
            Assert.False(host::ShurikenClient.LKCUtil.IsUsable(days));
            Assert.False(host::ShurikenClient.LKCUtil.IsUsable(host::ShurikenClient.LKCUtil.EXPIRED));
            Assert.False(host::ShurikenClient.LKCUtil.IsUsable(1001));
            Assert.True(host::ShurikenClient.LKCUtil.IsUsable(host::ShurikenClient.LKCUtil.INFINITY));
            Assert.True(host::ShurikenClient.LKCUtil.IsUsable(1));
        }

        [Fact]
        public void DocumentManager_AddFindUpdateRemove_KeptAcrossARestart()
        {
            var manager = new ShurikenDocumentManager();
            var plan = new ShurikenDocument { Identifier = "1", FileName = "plan.pdf", TemporaryFilePath = "/tmp/plan.pdf" };
            Assert.True(manager.AddShurikenDocument(plan));
            Assert.False(manager.AddShurikenDocument(plan));
            Assert.True(manager.AddShurikenDocument(new[] { new ShurikenDocument { Identifier = "2", FileName = "memo.png" }, plan }));
            Assert.Same(plan, manager.GetShurikenDocument("1"));
            Assert.Equal("2", manager.GetShurikenDocumentByName("memo.png").Identifier);
            Assert.True(manager.UpdateShurikenDocument(new ShurikenDocument { Identifier = "1", FileName = "plan-v2.pdf" }));
            Assert.False(manager.UpdateShurikenDocument(new ShurikenDocument { Identifier = "9", FileName = "x" }));
            Assert.True(manager.RemoveShurikenDocument("2"));
            Assert.False(manager.RemoveShurikenDocument("2"));

            var reloaded = new ShurikenDocumentManager();
            Assert.Equal(new[] { "plan-v2.pdf" }, reloaded.GetShurikenDocuments().Select(d => d.FileName));
            Assert.True(File.Exists(Path.Combine(Folder, "tdldocs.xml")));
        }

        private const string Handwriting = @"<Data><Screen width='800' height='600' />
            <Object id='1' type='pen' color='112233' thickness='3' transparency='0'><Vectors><Point x='10' y='20' /><Point x='30' y='40' /></Vectors></Object>
            <Object id='2' type='pen' color='112233' thickness='3' transparency='0'><Vectors><Point x='50' y='5' /></Vectors></Object>
            <Object id='3' type='eraser' color='000000' thickness='9' transparency='0'><Vectors><Point x='1' y='2' /></Vectors></Object>
            <Object id='4' type='pen' color='112233' thickness='3' transparency='0'><Vectors><Point x='7' y='8' /></Vectors></Object>
            </Data>";

        [Fact]
        public void HandWriteData_MergesLikeStrokes_KeepsEraser_SwapsColour_AddsOrigin()
        {
            var data = new HandWriteData();
            Assert.True(data.Read(Handwriting));
            var bounds = System.Windows.Forms.Screen.AllScreens[0].Bounds;
            Assert.Equal((10 + bounds.Left, 20 + bounds.Top), (data.StartX, data.StartY));
            Assert.Equal((25, 21), (data.X, data.Y));

            var output = new MemoryStream();
            Assert.True(data.Write(output));
            XDocument sheet = XDocument.Parse(System.Text.Encoding.UTF8.GetString(output.ToArray()).TrimStart('\uFEFF'));
            Assert.Equal(new[] { "800", "600" }, new[] { sheet.Root.Attribute("sizex").Value, sheet.Root.Attribute("sizey").Value });
            XElement offset = sheet.Descendants("Offset").Single();
            Assert.Equal((bounds.X.ToString(), bounds.Y.ToString()), (offset.Attribute("x").Value, offset.Attribute("y").Value));
            XElement[] objects = sheet.Descendants("Objects").Single().Elements("Object").ToArray();
            Assert.Equal(new[] { "Pen", "Eraser", "Pen" }, objects.Select(o => o.Attribute("type").Value));
            Assert.Equal(new[] { "1", "3", "4" }, objects.Select(o => o.Attribute("id").Value));
            Assert.Equal("332211", objects[0].Attribute("linecolor").Value);
            Assert.Equal(new[] { "MoveTo", "LineTo", "MoveTo" }, objects[0].Descendants().Where(e => e.Name != "Vectors").Select(e => e.Name.LocalName));
            Assert.Equal(("30", "22", "40", "35"), (objects[0].Attribute("x").Value, objects[0].Attribute("y").Value, objects[0].Attribute("width").Value, objects[0].Attribute("height").Value));
            Assert.Equal(new[] { "1", "3", "4" }, sheet.Descendants("Order").Single().Elements().Select(e => e.Value));
            Assert.False(new HandWriteData().Read("<Data><Object"));
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void Service_AdmitRefuseAndLogOffOlderClients()
        {
            using (var service = new ShurikenService("host-s", new Version(2, 0), poll: false))
            {
                int requests = 0, older = 0;
                service.AdmitRequested += () => requests++;
                service.LowVersionClientsFound += () => older++;
                var oldClient = new CpcpClient("old", new CpcpAPI.ApplicationMetadata());
                var newClient = new CpcpClient("new", new CpcpAPI.ApplicationMetadata());
                var logins = new[] { Login(oldClient, "host-s", "1.5"), Login(newClient, "host-s", "2.0") };
                WaitFor(() => { service.Poll(); return service.GetUserForAdmitLogon().Count == 2; });
                Assert.True(requests >= 1);

                User old = service.GetUserForAdmitLogon().Single(u => u.ClientHandle == "old");
                service.LogonUser(old);
                Assert.Equal(LoginState.Admitted, oldClient.GetState("host-s"));
                Assert.Same(old, service.GetLogonUsersForUI().Single());
                Assert.True(old.LogonUser);
                Assert.Equal(1, older);
                Assert.Same(old, service.GetLogonUserForLowVersionClient().Single());

                service.RefuseUserForAdmitLogon();
                Assert.Equal(LoginState.Refused, newClient.GetState("host-s"));
                Assert.Empty(service.GetUserForAdmitLogon());

                service.LogoffLowVersionClient();
                Assert.Equal(LoginState.LoggedOff, oldClient.GetState("host-s"));
                Assert.Empty(service.GetLogonUsersForUI());
                Assert.Empty(service.GetLogonUserForLowVersionClient());
                foreach (Thread t in logins) t.Join();
            }
        }

        [Fact]
        public void Service_SendFiles_EachFileOnce_WithTheSecretHeader()
        {
            // without a synchronization context the service reports on the sending thread, in order
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            var created = new ShurikenService("host-t", new Version(1, 0), poll: false);
            SynchronizationContext.SetSynchronizationContext(context);
            using (var service = created)
            {
                var client = new CpcpClient("c1", new CpcpAPI.ApplicationMetadata());
                Thread login = Login(client, "host-t", "1.0");
                WaitFor(() => { service.Poll(); return service.GetUserForAdmitLogon().Count == 1; });
                service.LogonUser(service.GetUserForAdmitLogon()[0]);
                login.Join();

                string file = Path.Combine(Folder, "notes.txt");
                File.WriteAllBytes(file, new byte[40 * 1024]);
                var percents = new List<int>();
                bool? result = null;
                service.SendFiles(service.GetLogonUsersForUI().ToList(), new List<string> { file, file }, true, p => { lock (percents) percents.Add(p); }, ok => result = ok);
                WaitFor(() => result != null);
                Assert.True(result);
                Assert.Equal(100, percents.Last());
                string received = Cpcp.HostFolder("host-t", "outbox", "c1", "notes.txt");
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(received));
                Assert.Contains("x-shuriken-type=secret-file", File.ReadAllText(received + ".meta"));
            }
        }
        private static Thread Login(CpcpClient client, string host, string version)
        {
            var login = new Thread(() => client.Login(host, client.Handle, "", version, 20000));
            login.Start();
            return login;
        }

        [Fact]
        public void Service_ListsAClientAdmittedByAnotherService()
        {
            using (var first = new ShurikenService("host-a", new Version(2, 0), poll: false))
            using (var second = new ShurikenService("host-a", new Version(2, 0), poll: false))
            {
                int older = 0;
                second.LowVersionClientsFound += () => older++;
                Thread login = Login(new CpcpClient("alice", new CpcpAPI.ApplicationMetadata()), "host-a", "1.0");
                WaitFor(() => { first.Poll(); return first.GetUserForAdmitLogon().Count == 1; });
                first.LogonUser(first.GetUserForAdmitLogon()[0]);
                login.Join();
                second.Poll();
                second.Poll();
                Assert.Equal("alice", second.GetLogonUsersForUI().Single().ClientHandle);
                Assert.Equal("alice", second.GetLogonUserForLowVersionClient().Single().ClientHandle);
                Assert.Equal(1, older);
            }
        }

        /// <summary>
        /// Shares plan.pdf (d1) and memo.png (d2), logs the client on through the host, asks for d2,
        /// lets a host started to send (if withSendStart) poll, cancels d2 and asks for d1; only d1 arrives.
        /// </summary>
        private void RequestPlanCancelMemo(string host, bool withSendStart)
        {
            string plan = Path.Combine(Folder, "plan.pdf"), memo = Path.Combine(Folder, "memo.png");
            File.WriteAllBytes(plan, Enumerable.Range(0, 50000).Select(i => (byte)i).ToArray());
            File.WriteAllBytes(memo, new byte[10]);
            new ShurikenDocumentManager().AddShurikenDocument(new[]
            {
                new ShurikenDocument { Identifier = "d1", FileName = "plan.pdf", TemporaryFilePath = plan, Revision = 2 },
                new ShurikenDocument { Identifier = "d2", FileName = "memo.png", TemporaryFilePath = memo },
            });
            using (var service = new ShurikenService(host, new Version(1, 0), poll: false, resident: withSendStart))
            using (var sending = withSendStart ? new ShurikenService(host, new Version(1, 0), poll: false) : null)
            {
                var cpcp = global::ShurikenClient.ShurikenClientCpcp.GetInstance();
                SaveFolder();
                var login = new Thread(() => cpcp.Login(host, "alice", 1));
                login.Start();
                WaitFor(() => { service.Poll(); return service.GetUserForAdmitLogon().Count == 1; });
                service.LogonUser(service.GetUserForAdmitLogon()[0]);
                login.Join();
                Assert.Equal(new[] { "memo.png", "plan.pdf" }, CpcpClient.Documents(host).Select(d => d.FileName).OrderBy(n => n));

                var received = new ConcurrentQueue<(string, string, int)>();
                global::ShurikenClient.ShurikenClientCpcp.DocumentReceivedHandler handler = (id, path, revision) => received.Enqueue((id, path, revision));
                cpcp.DocumentReceived += handler;
                cpcp.SendReqDocument("d2");
                sending?.Poll();
                sending?.Poll();
                cpcp.SendCancelDocument("d2");
                cpcp.SendReqDocument("d1");
                WaitFor(() => { sending?.Poll(); service.Poll(); return received.Count > 0; });
                Thread.Sleep(500);
                cpcp.DocumentReceived -= handler;
                cpcp.Logout();
                var (identifier, file, rev) = received.Single();
                Assert.Equal(("d1", 2), (identifier, rev));
                Assert.Equal(File.ReadAllBytes(plan), File.ReadAllBytes(file));
                Assert.False(File.Exists(Path.Combine(Folder, "saved", "memo.png")));
                Assert.Empty(Directory.GetFiles(Cpcp.HostFolder(host, "outbox", cpcp.ApplicationHandle), "memo.png*"));
            }
        }

        [Fact]
        public void Service_SendsARequestedDocument_DropsACancelledRequest()
        {
            RequestPlanCancelMemo("host-d", false);
        }

        [Fact]
        public void Service_StartedToSend_LeavesDocumentRequestsToTheResidentHost()
        {
            RequestPlanCancelMemo("host-r", true);
        }

        [Fact]
        public void Service_SharesTheScreenWhileAClientIsLoggedOn()
        {
            using (var service = new ShurikenService("host-v", new Version(1, 0), poll: false))
            {
                string screen = CpcpClient.ScreenFile("host-v");
                var client = new CpcpClient("viewer", new CpcpAPI.ApplicationMetadata());
                Thread login = Login(client, "host-v", "1.0");
                WaitFor(() => { service.Poll(); return service.GetUserForAdmitLogon().Count == 1; });
                Assert.False(File.Exists(screen));
                service.LogonUser(service.GetUserForAdmitLogon()[0]);
                login.Join();
                WaitFor(() => File.Exists(screen));
                DateTime first = File.GetLastWriteTimeUtc(screen);
                using (var image = new System.Drawing.Bitmap(new MemoryStream(File.ReadAllBytes(screen))))
                    Assert.Equal(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size, image.Size);
                WaitFor(() => File.GetLastWriteTimeUtc(screen) != first);

                client.Logout("host-v");
                WaitFor(() => { service.Poll(); return service.GetLogonUsersForUI().Count == 0; });
                Thread.Sleep(200);
                DateTime last = File.GetLastWriteTimeUtc(screen);
                Thread.Sleep(1500);
                Assert.Equal(last, File.GetLastWriteTimeUtc(screen));
            }
        }
    }
}
