using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using LibH2H;
using LibH2HCore;
using ShurikenH2HViewer;
using Xunit;
using static Tests.H2HViewerPart.UiThread;

namespace Tests.H2HViewerPart
{
    public sealed class H2HViewerTests : IDisposable
    {
        private readonly H2HHost.H2HHost host = new H2HHost.H2HHost(H2HConnectFormEx.DEFAULT_PORT, "1234", 300, false);
        private readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
        private H2HConnectFormEx form;

        public H2HViewerTests()
        {
            host.MessageReceived += received.Enqueue;
        }

        public void Dispose()
        {
            if (form != null)
                Run(() => { foreach (Form open in Application.OpenForms.Cast<Form>().ToArray()) open.Close(); });
            host.Dispose();
        }

        private void Open()
        {
            Run(() => { form = new H2HConnectFormEx(H2HAPI.eSoaType.SOA_SNDRCV, "127.0.0.1", -1); form.Show(); });
        }

        private void EnterPin(string pin, bool expectError)
        {
            WaitFor(() => OpenForm<LoginPassDialog>() != null, "the connection ID dialog");
            Run(() =>
            {
                var dialog = OpenForm<LoginPassDialog>();
                Assert.Equal(expectError ? ShurikenH2HViewer.Properties.Resources.LoginPassDialog_InputError : "", Field<Label>(dialog, "label_ErrorMsg").Text);
                Field<TextBox>(dialog, "textBoxPinCode").Text = pin;
                Field<Button>(dialog, "connectButton").PerformClick();
            });
        }

        private string Message() => Run(() => Field<Label>(form, "labelMessage").Text);

        [Fact]
        public void Connect_WrongIdAsksAgain_RightIdShowsHostScreen()
        {
            Open();
            EnterPin("0000", false);
            EnterPin("1234", true);
            WaitFor(() => Field<PictureBox>(form, "pictureScreen").Image != null, "the host's screen");
            Assert.Equal(ShurikenH2HViewer.Properties.Resources.H2HViewerForm_MsgConnected, Message());
            Assert.Contains("CONNECT 0000", received);
            Assert.Contains("CONNECT 1234", received);
        }

        [Fact]
        public void GetAccess_CancelClosesDialog_GrantGivesControl_Release()
        {
            Open();
            EnterPin("1234", false);
            WaitFor(() => Field<Button>(form, "buttonGetAccess").Visible, "the Get access button");
            Run(() => Field<Button>(form, "buttonGetAccess").PerformClick());
            Run(() => Field<Button>(OpenForm<MessageDialog>(), "cancelButton").PerformClick());
            WaitFor(() => OpenForm<MessageDialog>() == null, "the request dialog to close");
            Thread.Sleep(600);
            Assert.False(Run(() => Field<Button>(form, "buttonRelAccess").Visible));
            Assert.Contains("ACL_CANCEL", received);

            Run(() => Field<Button>(form, "buttonGetAccess").PerformClick());
            Assert.NotNull(Run(() => OpenForm<MessageDialog>()));
            WaitFor(() => OpenForm<MessageDialog>() == null && Field<Button>(form, "buttonRelAccess").Visible, "the host to grant access");
            Assert.Equal(ShurikenH2HViewer.Properties.Resources.H2HViewerForm_MsgGetAccess, Message());

            Run(() => Field<Button>(form, "buttonRelAccess").PerformClick());
            Assert.Equal(ShurikenH2HViewer.Properties.Resources.H2HViewerForm_MsgRelAccess, Message());
            WaitFor(() => received.Contains("ACL_RELEASE"), "the host to get the release");
        }

        [Fact]
        public void HostNotRunning_ShowsStartError()
        {
            host.Dispose();
            Open();
            EnterPin("1234", false);
            WaitFor(() => Field<Label>(form, "labelMessage").Text == ShurikenH2HViewer.Properties.Resources.H2HConnectFormEx_MsgStartError, "the start error");
        }

        [Fact]
        public void AcceptOnly_OffersNoAccessButton()
        {
            Run(() => { form = new H2HConnectFormEx(H2HAPI.eSoaType.SOA_ACCEPT_ONLY, "127.0.0.1", -1); form.Show(); });
            EnterPin("1234", false);
            WaitFor(() => Field<PictureBox>(form, "pictureScreen").Visible, "the connected screen");
            Assert.False(Run(() => Field<Button>(form, "buttonGetAccess").Visible));
        }
    }

    public class H2HRulesTests
    {
        [Fact]
        public void TicketEncoder_RoundTripAndRefusals()
        {
            string line = TicketEncoder.MakeMessage(TicketEncoder.DataType.SCREEN, "screen.png", "QUJD");
            Assert.True(TicketEncoder.ParseMessage(line, out var type, out string name, out string data));
            Assert.Equal((TicketEncoder.DataType.SCREEN, "screen.png", "QUJD"), (type, name, data));
            Assert.Null(TicketEncoder.MakeMessage(TicketEncoder.DataType.CONNECT, "", "a\nb"));
            Assert.Null(TicketEncoder.MakeMessage((TicketEncoder.DataType)99, "", ""));
            Assert.False(TicketEncoder.ParseMessage("NOPE\t\t", out _, out _, out _));
            Assert.False(TicketEncoder.ParseMessage("SCREEN\tonly two", out _, out _, out _));
        }

        [Fact]
        public void TcpViewer_RefusesRequestsOutOfState()
        {
            var viewer = new TcpViewer();
            Assert.Equal(H2HRET.H2H_ERR_STATE, viewer.RequestAclGive());
            Assert.Equal(H2HRET.H2H_ERR_STATE, viewer.CancelRequestAclGive());
            Assert.Equal(H2HRET.H2H_ERR_STATE, viewer.ReleaseAcl());
        }

        [Fact]
        public void PlaceWindow_EdgeCodesAndCorners()
        {
            var area = new Rectangle(0, 0, 1000, 800);
            var size = new Size(200, 100);
            Assert.Equal(new Point(0, 0), H2HConnectFormEx.PlaceWindow(new Point(-5000, -5000), false, size, area));
            Assert.Equal(new Point(800, 700), H2HConnectFormEx.PlaceWindow(new Point(-1000, -1000), false, size, area));
            Assert.Equal(new Point(30, 40), H2HConnectFormEx.PlaceWindow(new Point(30, 40), false, size, area));
            Assert.Equal(new Point(300, 300), H2HConnectFormEx.PlaceWindow(new Point(500, 400), true, size, area));
        }

        [Fact]
        public void CultureName_MapsRegistryLanguage()
        {
            Assert.Equal("zh-TW", ShurikenH2HViewer.CultureResources.GetCultureName("TW"));
            Assert.Equal("en-US", ShurikenH2HViewer.CultureResources.GetCultureName("xx"));
        }

        private static string StartAndRead(string args, string wanted)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ShurikenH2HViewer.exe") + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["DISPLAY"] = Environment.GetEnvironmentVariable("DISPLAY");
            var output = new ConcurrentQueue<string>();
            using (var process = Process.Start(start))
            {
                process.OutputDataReceived += (s, e) => { if (e.Data != null) output.Enqueue(e.Data); };
                process.BeginOutputReadLine();
                for (int i = 0; i < 60 && !output.Any(l => l.Contains(wanted)) && !process.HasExited; i++)
                    Thread.Sleep(100);
                Thread.Sleep(300);
                if (!process.HasExited)
                    process.Kill();
                process.WaitForExit();
            }
            return string.Join("\n", output);
        }

        [Fact]
        public void Switches_GoodValuesTaken_BadOnesIgnored()
        {
            string good = StartAndRead("/SOA 2 /hostid 3 /l 10 20 /lrb 30 40 /hostname 127.0.0.9", "hostname found");
            Assert.Contains("soa found - SOA_ACCEPT_ONLY", good);
            Assert.Contains("hostid found  - 3", good);
            Assert.Contains("loc found (10, 20)", good);
            Assert.Contains("lrb found (30, 40)", good);
            string bad = StartAndRead("/soa 7 /hostid x /l 10 /lrb 1 y /hostname", "hostname");
            Assert.DoesNotContain("found", bad);
        }
    }
}
