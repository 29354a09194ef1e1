using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using LibH2H;
using LibH2HCore;
using ShurikenH2HViewer.Properties;

namespace ShurikenH2HViewer
{
    /// <summary>
    /// The connect screen: chooses a host (or takes the one named by /hostname), asks for the
    /// connection ID, shows the host's screen and asks for or gives back access control.
    /// </summary>
    public class H2HConnectFormEx : Form
    {
        /// <summary>The title by which a second start finds this window.</summary>
        public const string WINDOW_TITLE = "Shuriken H2H Viewer";
        /// <summary>The settings file beside the program.</summary>
        public const string SETTINGS_FILE = "H2HSettings.xml";
        public const int DEFAULT_PORT = 50010;
        /// <summary>Posted by a second start: come to the front.</summary>
        private const int WM_SHOW_VIEWER = 0x8000;
        /// <summary>/lfix codes for the near (left/top) and far (right/bottom) screen edge.</summary>
        private const int EDGE_NEAR = -5000, EDGE_FAR = -1000;

        private readonly H2HAPI.eSoaType m_soaType;
        private readonly string m_hostname;
        private readonly int m_hostId;
        private readonly Point? m_location;
        private readonly bool m_rightBottom;
        private readonly bool m_tiploc;
        private readonly int m_tiplocValue;
        private readonly H2HSettings m_settings = LoadSettings();
        private readonly TcpViewer m_viewer = new TcpViewer();
        private MessageDialog m_requestDialog;

        private readonly Label labelMessage = new Label { Dock = DockStyle.Top, Height = 40, ForeColor = Color.White };
        private readonly ListBox listHosts = new ListBox { Dock = DockStyle.Fill };
        private readonly PictureBox pictureScreen = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, Visible = false };
        private readonly FlowLayoutPanel panelButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
        private readonly Button buttonConnect = new Button { Width = 110, Text = Resources.H2HConnectFormEx_ButtonConnect };
        private readonly Button buttonGetAccess = new Button { Width = 110, Text = Resources.H2HViewerForm_ButtonGetAccess, Visible = false };
        private readonly Button buttonRelAccess = new Button { Width = 110, Text = Resources.H2HViewerForm_ButtonRelAccess, Visible = false };
        private readonly Button buttonExit = new Button { Width = 110, Text = Resources.H2HViewerForm_ButtonExit };

        public H2HConnectFormEx(H2HAPI.eSoaType soaType, string hostname, int hostId, Point loc, bool rightBottom, bool tiploc, int tiplocValue)
            : this(soaType, hostname, hostId)
        {
            m_location = loc;
            m_rightBottom = rightBottom;
            m_tiploc = tiploc;
            m_tiplocValue = tiplocValue;
        }

        public H2HConnectFormEx(H2HAPI.eSoaType soaType, string hostname, int hostId)
        {
            m_soaType = soaType;
            m_hostname = hostname;
            m_hostId = hostId;
            Text = WINDOW_TITLE;
            ClientSize = new Size(640, 480);
            BackColor = Color.FromArgb(40, 40, 40);
            panelButtons.Controls.AddRange(new Control[] { buttonExit, buttonRelAccess, buttonGetAccess, buttonConnect });
            Controls.Add(listHosts);
            Controls.Add(pictureScreen);
            Controls.Add(panelButtons);
            Controls.Add(labelMessage);
            foreach (Button button in panelButtons.Controls)
                button.BackColor = SystemColors.Control;

            buttonConnect.Click += (s, e) => ConnectTo(SelectedAddress());
            buttonGetAccess.Click += (s, e) => RequestAccess();
            buttonRelAccess.Click += (s, e) => ReleaseAccess();
            buttonExit.Click += (s, e) => Close();
            m_viewer.ScreenReceived += image => OnUi(() => ShowScreen(image));
            m_viewer.AccessGiven += () => OnUi(() => AccessAnswered(true));
            m_viewer.AccessRefused += () => OnUi(() => AccessAnswered(false));
            m_viewer.Disconnected += () => OnUi(Disconnected);
        }

        /// <summary>The settings beside the program; the defaults (and the default port) when absent or unreadable.</summary>
        public static H2HSettings LoadSettings()
        {
            H2HSettings settings = null;
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SETTINGS_FILE);
            try
            {
                if (File.Exists(path))
                    using (var file = File.OpenRead(path))
                        settings = (H2HSettings)new XmlSerializer(typeof(H2HSettings)).Deserialize(file);
            }
            catch (Exception)
            {
                settings = null;
            }
            settings = settings ?? new H2HSettings();
            if (settings.H2HPortNumber <= 0)
                settings.H2HPortNumber = DEFAULT_PORT;
            return settings;
        }

        /// <summary>The place of the window's top-left corner for the requested point (/l, /lrb, /lfix).</summary>
        public static Point PlaceWindow(Point requested, bool rightBottom, Size size, Rectangle workingArea)
        {
            int x = Edge(requested.X, workingArea.Left, workingArea.Right, size.Width, rightBottom);
            int y = Edge(requested.Y, workingArea.Top, workingArea.Bottom, size.Height, rightBottom);
            return new Point(x, y);
        }

        private static int Edge(int value, int near, int far, int extent, bool rightBottom)
        {
            if (value == EDGE_NEAR)
                return near;
            if (value == EDGE_FAR)
                return far - extent;
            return rightBottom ? value - extent : value;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (m_location.HasValue)
            {
                StartPosition = FormStartPosition.Manual;
                Location = PlaceWindow(m_location.Value, m_rightBottom, Size, Screen.FromPoint(m_location.Value).WorkingArea);
            }
            if (string.IsNullOrEmpty(m_hostname))
            {
                foreach (HostIpAddr host in m_settings.HostIpAddrList)
                    listHosts.Items.Add(host.Name + " (" + host.IpAddr + ")");
                if (m_hostId >= 0 && m_hostId < listHosts.Items.Count)
                    listHosts.SelectedIndex = m_hostId;
                labelMessage.Text = Resources.H2HConnectFormEx_MsgChooseHost + "\n" + Resources.H2HConnectFormEx_MsgChooseHostSub;
            }
            else
            {
                listHosts.Visible = false;
                buttonConnect.Visible = false;
                labelMessage.Text = string.Format(Resources.H2HConnectFormEx_MsgDirectTarget, m_hostname);
                BeginInvoke(new Action(() => ConnectTo(m_hostname)));
            }
        }

        private string SelectedAddress()
        {
            int index = listHosts.SelectedIndex;
            return index >= 0 && index < m_settings.HostIpAddrList.Count ? m_settings.HostIpAddrList[index].IpAddr : null;
        }

        /// <summary>Asks for the connection ID (again after a wrong one) and connects.</summary>
        private void ConnectTo(string address)
        {
            if (string.IsNullOrEmpty(address))
                return;
            bool error = false;
            while (true)
            {
                string pinCode;
                using (var dialog = new LoginPassDialog(error))
                {
                    if (dialog.ShowDialog(this) != DialogResult.OK)
                        return;
                    pinCode = dialog.GetPinCode();
                }
                H2HRET ret = m_viewer.Connect(address, m_settings.H2HPortNumber, pinCode);
                if (ret == H2HRET.H2H_ERR_PINCODE)
                {
                    error = true;
                    continue;
                }
                if (ret == H2HRET.SUCCESS)
                    ShowConnected(true);
                else
                    labelMessage.Text = Message(ret);
                return;
            }
        }

        /// <summary>The resource message of a result code.</summary>
        public static string Message(H2HRET ret)
        {
            switch (ret)
            {
                case H2HRET.H2H_ERR_CONNECT: return Resources.H2HConnectFormEx_MsgStartError;
                case H2HRET.H2H_ERR_TIMEOUT: return Resources.H2HViewerForm_MsgTimeOutError;
                case H2HRET.H2H_ERR_REFUSED: return Resources.H2HViewerForm_MsgGetAccessError;
                case H2HRET.H2H_ERR_TARGET_OLD: return Resources.H2HViewerForm_MsgTargetHostOldError;
                case H2HRET.H2H_ERR_SCREEN_LOCKED: return Resources.H2HViewerForm_MsgTargetScreenLocked;
                case H2HRET.H2H_ERR_PINCODE: return Resources.LoginPassDialog_InputError;
                default: return Resources.H2HViewerForm_MsgOtherError;
            }
        }

        private void ShowConnected(bool connected)
        {
            listHosts.Visible = !connected && string.IsNullOrEmpty(m_hostname);
            buttonConnect.Visible = listHosts.Visible;
            pictureScreen.Visible = connected;
            buttonGetAccess.Visible = connected && m_soaType != H2HAPI.eSoaType.SOA_ACCEPT_ONLY;
            buttonRelAccess.Visible = false;
            labelMessage.Text = connected ? Resources.H2HViewerForm_MsgConnected : Resources.H2HViewerForm_MsgCancelConnection;
        }

        private void ShowScreen(Image image)
        {
            Image old = pictureScreen.Image;
            pictureScreen.Image = image;
            old?.Dispose();
        }

        private void RequestAccess()
        {
            if (m_requestDialog != null && !m_requestDialog.IsDisposed)
                return;
            H2HRET ret = m_viewer.RequestAclGive();
            if (ret != H2HRET.SUCCESS)
            {
                labelMessage.Text = Message(ret);
                return;
            }
            m_requestDialog = new MessageDialog(m_viewer);
            m_requestDialog.Show(this);
        }

        private void AccessAnswered(bool given)
        {
            if (m_requestDialog != null && !m_requestDialog.IsDisposed)
                m_requestDialog.Close();
            m_requestDialog = null;
            buttonGetAccess.Visible = !given;
            buttonRelAccess.Visible = given;
            labelMessage.Text = given ? Resources.H2HViewerForm_MsgGetAccess : Resources.H2HViewerForm_MsgGetAccessError;
        }

        private void ReleaseAccess()
        {
            H2HRET ret = m_viewer.ReleaseAcl();
            if (ret != H2HRET.SUCCESS)
            {
                labelMessage.Text = Message(ret);
                return;
            }
            buttonRelAccess.Visible = false;
            buttonGetAccess.Visible = true;
            labelMessage.Text = Resources.H2HViewerForm_MsgRelAccess;
        }

        private void Disconnected()
        {
            if (m_requestDialog != null && !m_requestDialog.IsDisposed)
                m_requestDialog.Close();
            m_requestDialog = null;
            ShowConnected(false);
        }

        private void OnUi(Action action)
        {
            if (IsHandleCreated && !IsDisposed)
                BeginInvoke(action);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            m_viewer.Disconnect();
            base.OnFormClosed(e);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_SHOW_VIEWER)
            {
                if (WindowState == FormWindowState.Minimized)
                    WindowState = FormWindowState.Normal;
                Activate();
                BringToFront();
                return;
            }
            base.WndProc(ref m);
        }
    }
}
