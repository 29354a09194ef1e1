using System;
using ShurikenH2HViewer;
using ShurikenH2HViewer.Win32;

namespace LibH2H
{
    public static class H2HAPI
    {
        /// <summary>What the viewer may do on the host: the numbers of the /soa switch.</summary>
        public enum eSoaType
        {
            SOA_NONE = 0,
            /// <summary>view the screen and ask for control</summary>
            SOA_SNDRCV = 1,
            /// <summary>view the screen only</summary>
            SOA_ACCEPT_ONLY = 2,
        }

        /// <summary>The connect screen of a viewer that is already running; IntPtr.Zero when none (or no user32, as on Mono).</summary>
        public static IntPtr FindH2HViewerWindow()
        {
            try
            {
                return User32.FindWindow(null, H2HConnectFormEx.WINDOW_TITLE);
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }
    }
}
