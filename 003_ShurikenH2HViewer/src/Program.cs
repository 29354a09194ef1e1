/*
 * Entry point that keeps a single viewer window: if one is found, it only posts message 0x8000 to
 * it and exits. Otherwise it sets the UI culture from a registry language value, scans the
 * command-line switches for SOA mode, host name, host id, window location and tip location, and
 * runs H2HConnectFormEx with the results. Switches match case-insensitively, and their values come
 * from the arguments that follow them. When a switch repeats, the last valid one wins, and /lfix,
 * /l and /lrb all write the same location fields, so the last of these wins too.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using LibH2H;
using Microsoft.Win32;
using ShurikenH2HViewer.Win32;
using System.Drawing;

namespace ShurikenH2HViewer
{
    static class Program
    {
        // LOC設定：eLocSetting(none/左上/右下)
        private enum eLocSetting
        {
            locNoReq = 0,
            locLT,  // 左上
            /// <summary>
            /// Only locRB makes Main pass true for the form's boolean location argument; locLT
            /// passes false.
            /// </summary>
            locRB,  // 右下
        }

        [STAThread]
        static void Main()
        {
            IntPtr hWnd = LibH2H.H2HAPI.FindH2HViewerWindow();

            if (hWnd != IntPtr.Zero)
            {
                // Both message parameters are zero, and this branch sets up no culture, form or
                // switch parsing.
                User32.PostMessage(hWnd, 0x8000, 0, 0);
            }
            else
            {
                // The culture is switched before any form is built, so the form's resource lookups
                // use the new UI culture.
                SetLanguage();

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // Index 0 holds the program path. Every index is checked, values included, so a
                // value spelled like a switch is also read as one.
                string[] args = System.Environment.GetCommandLineArgs();
                bool blRet = false;

                // SOA設定
                LibH2H.H2HAPI.eSoaType soaType = LibH2H.H2HAPI.eSoaType.SOA_NONE;


                // HostName
                string hostname = "";
                // 保存モニター設定
                int hostId = -1;

                // Stays locNoReq unless /lfix, /l or /lrb supplies a valid value, and in that case
                // the shorter form constructor is used.
                eLocSetting locSetting = eLocSetting.locNoReq;
                // LOC設定座標
                Point locPoint = new Point(0, 0);

                // TIPLOC設定
                bool tiploc = false;
                // Neither tiploc nor tiplocValue reaches the form when no location switch is
                // given, because the three-argument constructor call leaves them out.
                int tiplocValue = 0;

                for (int i = 0; i < args.Length; i++)
                {
                    // /SOA ?
                    if (args[i].ToLower().Equals("/soa"))
                    {
                        // A switch at the very end of the argument list has no value and is
                        // ignored.
                        if (args.Length > (i + 1))
                        {
                            int tmpSoa = -1;

                            blRet = int.TryParse(args[i + 1], out tmpSoa);
                            if (blRet)
                            {
                                // Only these two SOA types are accepted; any other integer leaves
                                // soaType as it was.
                                if (tmpSoa == (int)LibH2H.H2HAPI.eSoaType.SOA_SNDRCV ||
                                    tmpSoa == (int)LibH2H.H2HAPI.eSoaType.SOA_ACCEPT_ONLY)
                                {
                                    soaType = (LibH2H.H2HAPI.eSoaType)tmpSoa;
                                    System.Console.WriteLine("soa found - " + soaType);
                                }
                            }
                        }
                    }
                    // /HOSTNAME ?
                    if (args[i].ToLower().Equals("/hostname"))
                    {
                        if (args.Length > (i + 1))
                        {
                            string tmpHostname = args[i + 1];
                            if (tmpHostname != null)
                            {
                                hostname = tmpHostname;
                                System.Console.WriteLine("hostname found - " + hostname);
                            }
                        }
                    }
                    // /HOSTID ?
                    if (args[i].ToLower().Equals("/hostid"))
                    {
                        if (args.Length > (i + 1))
                        {
                            int tmpHostId = 0;

                            // Any integer is taken, negatives included; without a valid /hostid
                            // the form gets the -1 default.
                            blRet = int.TryParse(args[i + 1], out tmpHostId);
                            if (blRet)
                            {
                                hostId = tmpHostId;
                                System.Console.WriteLine("hostid found  - " + tmpHostId);
                            }
                        }
                    }
                    // /lfix ?
                    if (args[i].ToLower().Equals("/lfix"))
                    {
                        if (args.Length > (i + 1))
                        {
                            int tmpLfix = -1;

                            blRet = int.TryParse(args[i + 1], out tmpLfix);
                            if (blRet)
                            {
                                // Values 1 to 4 each set a fixed top-left point, for example /lfix
                                // 2 gives (-1000, -5000). Any other number leaves the location
                                // fields untouched.
                                switch (tmpLfix)
                                {
                                    case 1:
                                        {
                                            locSetting = eLocSetting.locLT;
                                            locPoint.X = -5000;
                                            locPoint.Y = -5000;
                                        }
                                        break;
                                    case 2:
                                        {
                                            locSetting = eLocSetting.locLT;
                                            locPoint.X = -1000;
                                            locPoint.Y = -5000;
                                        }
                                        break;
                                    case 3:
                                        {
                                            locSetting = eLocSetting.locLT;
                                            locPoint.X = -5000;
                                            locPoint.Y = -1000;
                                        }
                                        break;
                                    case 4:
                                        {
                                            locSetting = eLocSetting.locLT;
                                            locPoint.X = -1000;
                                            locPoint.Y = -1000;
                                        }
                                        break;

                                }
                            }
                        }
                    }
                    // /l ?
                    if (args[i].ToLower().Equals("/l"))
                    {
                        // Needs two following arguments, X then Y. Both must parse before any
                        // field is written, so if X parses but Y does not, nothing changes.
                        // Example: /l 100 200 gives locLT at (100, 200).
                        if (args.Length > (i + 2))
                        {
                            int tmpX = 0, tmpY = 0;

                            blRet = int.TryParse(args[i + 1], out tmpX);
                            if (blRet)
                            {
                                blRet = int.TryParse(args[i + 2], out tmpY);
                                if (blRet)
                                {
                                    // 左上
                                    locSetting = eLocSetting.locLT;
                                    locPoint.X = tmpX;
                                    locPoint.Y = tmpY;
                                    System.Console.WriteLine("loc found (" + tmpX + ", " + tmpY + ")");
                                }
                            }
                        }
                    }
                    // /lrb ?
                    if (args[i].ToLower().Equals("/lrb"))
                    {
                        // Parsed like /l but records locRB, so /lrb 1920 1080 makes Main pass
                        // (1920, 1080) with true to the form.
                        if (args.Length > (i + 2))
                        {
                            int tmpX = 0, tmpY = 0;

                            blRet = int.TryParse(args[i + 1], out tmpX);
                            if (blRet)
                            {
                                blRet = int.TryParse(args[i + 2], out tmpY);
                                if (blRet)
                                {
                                    // 右下
                                    locSetting = eLocSetting.locRB;
                                    locPoint.X = tmpX;
                                    locPoint.Y = tmpY;
                                    System.Console.WriteLine("lrb found (" + tmpX + ", " + tmpY + ")");
                                }
                            }
                        }
                    }
                    // /tiploc ?
                    if (args[i].ToLower().Equals("/tiploc"))
                    {
                         if (args.Length > (i + 1))
                        {
                            int tmpTiploc = 0;

                            // Any parsed integer, zero included, turns tiploc on; a bad or missing
                            // value leaves both fields as they were.
                            blRet = int.TryParse(args[i + 1], out tmpTiploc);
                            if (blRet)
                            {
                                tiplocValue  = tmpTiploc;
                                tiploc = true;
                            }
                        }
                   }
                }

                // With no accepted /soa switch the viewer falls back to SOA_SNDRCV, so the form
                // never receives SOA_NONE.
                if (soaType  == H2HAPI.eSoaType.SOA_NONE)
                {
                    soaType = H2HAPI.eSoaType.SOA_SNDRCV;
                 }
                // 画面接続位置設定   
                if (locSetting == eLocSetting.locLT)
                {
                    // The parsed point is passed unchanged in both location branches; only the
                    // boolean differs.
                    Application.Run(new H2HConnectFormEx(soaType, hostname, hostId, locPoint, false, tiploc, tiplocValue));
                }
                else if (locSetting == eLocSetting.locRB)
                {
                    Application.Run(new H2HConnectFormEx(soaType, hostname, hostId, locPoint, true, tiploc, tiplocValue));
                }
                else
                {
                    Application.Run(new H2HConnectFormEx(soaType, hostname, hostId));
                }
            }
        }
        /// <summary>
        /// Saves the thread's UI culture to CultureResources.CurrentOSCulture before replacing it,
        /// so the culture in effect at startup stays available. The new culture is whatever name
        /// CultureResources.GetCultureName returns for the registry value.
        /// </summary>
        private static void SetLanguage()
        {
            string tdlLang = GetTdlLanguageRegValue();
            string cultureCode = CultureResources.GetCultureName(tdlLang);

            ShurikenH2HViewer.CultureResources.CurrentOSCulture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureCode);
        }

        /// <summary>
        /// Opens a fixed key under HKEY_LOCAL_MACHINE read-only and returns its Language value. It
        /// returns an empty string when the key is absent or has no such value, and closes the key
        /// before returning.
        /// </summary>
        private static string GetTdlLanguageRegValue()
        {
            RegistryKey keyTDL = Registry.LocalMachine.OpenSubKey(
                "Software\\SHARP\\TouchDisplayLink", false);
            string retVal = "";
            if (keyTDL != null)
            {
                retVal = (string)keyTDL.GetValue("Language", "");
                keyTDL.Close();
            }
            return retVal; 
        }
    }
}
