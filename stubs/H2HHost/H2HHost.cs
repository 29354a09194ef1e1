// Stand-in for the host PC that shares its screen over H2H, which can't be had here. It listens on
// 127.0.0.1, checks the connection ID, sends a picture of its own every second, and grants (or with
// --refuse refuses) an access request after a delay unless it is cancelled first. It prints every
// message it receives.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LibH2HCore;

namespace H2HHost
{
    public class H2HHost : TcpBase, IDisposable
    {
        private readonly TcpListener m_listener;
        private readonly string m_pinCode;
        private readonly int m_grantDelay;
        private readonly bool m_refuse;

        /// <summary>The messages received, one line each, as printed.</summary>
        public event Action<string> MessageReceived;

        public int Port { get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; } }

        public H2HHost(int port, string pinCode, int grantDelay, bool refuse)
        {
            m_pinCode = pinCode;
            m_grantDelay = grantDelay;
            m_refuse = refuse;
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            m_listener.Stop();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = m_listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n" };
            var reader = new StreamReader(stream, Encoding.UTF8);
            var sendLock = new object();
            Func<TicketEncoder.DataType, string, string, H2HRET> send = (type, name, data) =>
            {
                lock (sendLock) return SendH2HMessage(writer, type, name, data);
            };
            int request = 0;
            Timer screen = null, acl = null;
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (!TicketEncoder.ParseMessage(line, out TicketEncoder.DataType type, out _, out string data))
                    {
                        Report("? " + line);
                        continue;
                    }
                    Report(type + (type == TicketEncoder.DataType.CONNECT ? " " + data : ""));
                    switch (type)
                    {
                        case TicketEncoder.DataType.CONNECT:
                            if (data != m_pinCode)
                            {
                                send(TicketEncoder.DataType.CONNECT_NG, "", ((int)H2HRET.H2H_ERR_PINCODE).ToString());
                                return;
                            }
                            send(TicketEncoder.DataType.CONNECT_OK, "", "");
                            int frame = 0;
                            screen = new Timer(_ => send(TicketEncoder.DataType.SCREEN, "screen.png", Picture(++frame)), null, 0, 1000);
                            break;
                        case TicketEncoder.DataType.ACL_REQUEST:
                            int mine = Interlocked.Increment(ref request);
                            acl?.Dispose();
                            acl = new Timer(_ =>
                            {
                                if (Interlocked.CompareExchange(ref request, mine, mine) == mine)
                                    send(m_refuse ? TicketEncoder.DataType.ACL_REFUSE : TicketEncoder.DataType.ACL_GIVE, "", "");
                            }, null, m_grantDelay, Timeout.Infinite);
                            break;
                        case TicketEncoder.DataType.ACL_CANCEL:
                            Interlocked.Increment(ref request);
                            break;
                        case TicketEncoder.DataType.DISCONNECT:
                            return;
                    }
                }
            }
            catch (Exception)
            {
                // the viewer went away
            }
            finally
            {
                screen?.Dispose();
                acl?.Dispose();
                client.Close();
            }
        }

        private void Report(string message)
        {
            Console.WriteLine(message);
            MessageReceived?.Invoke(message);
        }

        /// <summary>A generated picture of the "host screen": a frame counter and the time.</summary>
        private static string Picture(int frame)
        {
            using (var bitmap = new Bitmap(320, 200))
            using (var g = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 14))
            using (var png = new MemoryStream())
            {
                g.Clear(Color.FromArgb(30, 60, 120));
                g.FillRectangle(Brushes.Orange, (frame * 20) % 300, 150, 20, 20);
                g.DrawString("H2H host frame " + frame + "\n" + DateTime.Now.ToString("HH:mm:ss"), font, Brushes.White, 10, 10);
                bitmap.Save(png, ImageFormat.Png);
                return Convert.ToBase64String(png.ToArray());
            }
        }
    }

    static class Program
    {
        /// <summary>H2HHost.exe &lt;port&gt; &lt;connectionId&gt; [grant delay ms, default 2000] [--refuse]</summary>
        static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: H2HHost.exe <port> <connectionId> [grant delay ms] [--refuse]");
                return 1;
            }
            int delay = args.Length > 2 && int.TryParse(args[2], out int d) ? d : 2000;
            using (var host = new H2HHost(port, args[1], delay, Array.IndexOf(args, "--refuse") >= 0))
            {
                Console.WriteLine("H2H host stand-in on 127.0.0.1:" + host.Port + " (Ctrl+C stops)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
