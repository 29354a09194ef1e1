using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CpcpService;

namespace ShurikenClient
{
    /// <summary>The host's shared screen as the CPCP service delivers it; in POINTER mode a click points at the host's screen.</summary>
    public partial class ScreenSharePage : Page
    {
        public enum PAGE_MODE { NORMAL, POINTER }

        public PAGE_MODE Mode { get; private set; } = PAGE_MODE.NORMAL;

        private readonly DispatcherTimer m_timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        private string m_screenFile;
        private DateTime m_shown;
        private MyPointerClient m_pointer;

        public ScreenSharePage()
        {
            InitializeComponent();
            m_timer.Tick += (s, e) => Refresh();
        }

        public void Start(string host, object pointer)
        {
            m_screenFile = host == null ? null : CpcpClient.ScreenFile(host);
            m_pointer = pointer as MyPointerClient;
            m_shown = DateTime.MinValue;
            m_timer.Start();
            Refresh();
        }

        public void Stop()
        {
            m_timer.Stop();
            screenImage.Source = null;
        }

        public void ChangeMode(PAGE_MODE mode)
        {
            Mode = mode;
            Cursor = mode == PAGE_MODE.POINTER ? Cursors.Cross : null;
        }

        private void Refresh()
        {
            if (m_screenFile == null || !File.Exists(m_screenFile) || File.GetLastWriteTimeUtc(m_screenFile) == m_shown)
                return;
            try
            {
                m_shown = File.GetLastWriteTimeUtc(m_screenFile);
                screenImage.Source = BitmapFrame.Create(new MemoryStream(File.ReadAllBytes(m_screenFile)), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
            catch (Exception)
            {
                // the host is writing it: the next tick shows it
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Mode != PAGE_MODE.POINTER || m_pointer == null || screenImage.ActualWidth <= 0)
                return;
            Point p = e.GetPosition(screenImage);
            m_pointer.MoveToCursor((int)p.X, (int)p.Y, (int)screenImage.ActualWidth, (int)screenImage.ActualHeight);
        }
    }
}
