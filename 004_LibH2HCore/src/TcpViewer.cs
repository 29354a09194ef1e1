using System;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LibH2HCore
{
    /// <summary>
    /// The viewer's side of an H2H connection: connects to a host with a connection ID, receives
    /// its screen, and asks for, cancels and gives back access control.
    /// Events are raised on the reading thread.
    /// </summary>
    public class TcpViewer : TcpBase, IDisposable
    {
        /// <summary>How long the host has to answer a connect, in milliseconds.</summary>
        public int Timeout { get; set; } = 5000;

        public event Action<Image> ScreenReceived;
        public event Action AccessGiven;
        public event Action AccessRefused;
        public event Action Disconnected;

        public bool IsConnected { get { return m_client != null; } }
        public bool IsRequesting { get; private set; }
        public bool HasAccess { get; private set; }

        private TcpClient m_client;
        private StreamWriter m_writer;
        private StreamReader m_reader;
        private readonly object m_lock = new object();

        public H2HRET Connect(string host, int port, string pinCode)
        {
            if (IsConnected)
                return H2HRET.H2H_ERR_STATE;
            var client = new TcpClient();
            try
            {
                if (!client.ConnectAsync(host, port).Wait(Timeout))
                {
                    client.Close();
                    return H2HRET.H2H_ERR_TIMEOUT;
                }
            }
            catch (Exception)
            {
                client.Close();
                return H2HRET.H2H_ERR_CONNECT;
            }
            client.ReceiveTimeout = Timeout;
            var stream = client.GetStream();
            var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n" };
            var reader = new StreamReader(stream, Encoding.UTF8);
            if (SendH2HMessage(writer, TicketEncoder.DataType.CONNECT, "", pinCode) != H2HRET.SUCCESS)
            {
                client.Close();
                return H2HRET.H2H_ERR_CONNECT;
            }
            H2HRET ret;
            try
            {
                if (!TicketEncoder.ParseMessage(reader.ReadLine(), out TicketEncoder.DataType type, out _, out string data))
                    ret = H2HRET.H2H_ERR_CONNECT;
                else if (type == TicketEncoder.DataType.CONNECT_OK)
                    ret = H2HRET.SUCCESS;
                else if (type == TicketEncoder.DataType.CONNECT_NG && int.TryParse(data, out int code) && Enum.IsDefined(typeof(H2HRET), code))
                    ret = (H2HRET)code;
                else
                    ret = H2HRET.H2H_ERR_TARGET_OLD;
            }
            catch (IOException)
            {
                ret = H2HRET.H2H_ERR_TIMEOUT;
            }
            if (ret != H2HRET.SUCCESS)
            {
                client.Close();
                return ret;
            }
            client.ReceiveTimeout = 0;
            m_client = client;
            m_writer = writer;
            m_reader = reader;
            new Thread(ReadLoop) { IsBackground = true, Name = "H2H viewer" }.Start(client);
            return H2HRET.SUCCESS;
        }

        /// <summary>Asks the host for access control; AccessGiven or AccessRefused tells the answer.</summary>
        public H2HRET RequestAclGive()
        {
            lock (m_lock)
            {
                if (!IsConnected || IsRequesting || HasAccess)
                    return H2HRET.H2H_ERR_STATE;
                H2HRET ret = SendH2HMessage(m_writer, TicketEncoder.DataType.ACL_REQUEST, "", "");
                IsRequesting = ret == H2HRET.SUCCESS;
                return ret;
            }
        }

        /// <summary>Cancels a pending access request.</summary>
        public H2HRET CancelRequestAclGive()
        {
            lock (m_lock)
            {
                if (!IsConnected || !IsRequesting)
                    return H2HRET.H2H_ERR_STATE;
                H2HRET ret = SendH2HMessage(m_writer, TicketEncoder.DataType.ACL_CANCEL, "", "");
                if (ret == H2HRET.SUCCESS)
                    IsRequesting = false;
                return ret;
            }
        }

        /// <summary>Gives access control back to the host.</summary>
        public H2HRET ReleaseAcl()
        {
            lock (m_lock)
            {
                if (!IsConnected || !HasAccess)
                    return H2HRET.H2H_ERR_STATE;
                H2HRET ret = SendH2HMessage(m_writer, TicketEncoder.DataType.ACL_RELEASE, "", "");
                if (ret == H2HRET.SUCCESS)
                    HasAccess = false;
                return ret;
            }
        }

        public void Disconnect()
        {
            TcpClient client;
            lock (m_lock)
            {
                client = m_client;
                if (client == null)
                    return;
                SendH2HMessage(m_writer, TicketEncoder.DataType.DISCONNECT, "", "");
                m_client = null;
                IsRequesting = false;
                HasAccess = false;
            }
            client.Close();
        }

        public void Dispose()
        {
            Disconnect();
        }

        private void ReadLoop(object state)
        {
            var client = (TcpClient)state;
            try
            {
                string line;
                while ((line = m_reader.ReadLine()) != null)
                {
                    if (!TicketEncoder.ParseMessage(line, out TicketEncoder.DataType type, out _, out string data))
                        continue;
                    if (type == TicketEncoder.DataType.DISCONNECT)
                        break;
                    Handle(type, data);
                }
            }
            catch (Exception)
            {
                // the connection is gone
            }
            bool wasOpen;
            lock (m_lock)
            {
                wasOpen = m_client == client;
                if (wasOpen)
                {
                    m_client = null;
                    IsRequesting = false;
                    HasAccess = false;
                }
            }
            client.Close();
            if (wasOpen)
                Disconnected?.Invoke();
        }

        private void Handle(TicketEncoder.DataType type, string data)
        {
            switch (type)
            {
                case TicketEncoder.DataType.SCREEN:
                    Image image;
                    try
                    {
                        image = Image.FromStream(new MemoryStream(Convert.FromBase64String(data)));
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    ScreenReceived?.Invoke(image);
                    break;
                case TicketEncoder.DataType.ACL_GIVE:
                    lock (m_lock)
                    {
                        // an answer to a request that was cancelled meanwhile is not taken
                        if (!IsRequesting)
                        {
                            SendH2HMessage(m_writer, TicketEncoder.DataType.ACL_RELEASE, "", "");
                            return;
                        }
                        IsRequesting = false;
                        HasAccess = true;
                    }
                    AccessGiven?.Invoke();
                    break;
                case TicketEncoder.DataType.ACL_REFUSE:
                    lock (m_lock)
                    {
                        if (!IsRequesting)
                            return;
                        IsRequesting = false;
                    }
                    AccessRefused?.Invoke();
                    break;
            }
        }
    }
}
