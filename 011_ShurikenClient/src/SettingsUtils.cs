using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace ShurikenClient
{
    /// <summary>
    /// The client's settings, the host settings and the last login, each kept as an XML file in
    /// the user's settings folder (ApplicationData/ShurikenClient); defaults when a file is absent.
    /// </summary>
    public static class SettingsUtils
    {
        private static readonly object s_lock = new object();

        public static string GetSettingFolderPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ShurikenClient");
        }

        private static T Read<T>(string name, Func<T> defaults) where T : class
        {
            string path = Path.Combine(GetSettingFolderPath(), name);
            lock (s_lock)
            {
                try
                {
                    if (File.Exists(path))
                        using (var file = File.OpenRead(path))
                            return (T)new XmlSerializer(typeof(T)).Deserialize(file);
                }
                catch (InvalidOperationException)
                {
                    // an unreadable file gives the defaults
                }
                catch (IOException)
                {
                }
            }
            return defaults();
        }

        private static void Write<T>(string name, T value)
        {
            lock (s_lock)
            {
                Directory.CreateDirectory(GetSettingFolderPath());
                using (var file = File.Create(Path.Combine(GetSettingFolderPath(), name)))
                    new XmlSerializer(typeof(T)).Serialize(file, value);
            }
        }

        private static string UserFolder(string name)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), name);
        }

        public static Settings GetRegValues()
        {
            return Read("Settings.xml", () => new Settings
            {
                IsSoundEffect = true,
                IsMenuSizeLarge = true,
                IsAcceptFileReceive = true,
                IsAcceptScreenShare = true,
                IsAutoSelectPortNumber = true,
                HistoryExportFolderName = UserFolder("Documents"),
                TransmitLastOpenDir = UserFolder("Documents"),
                ScreenShareRatio = 100,
                _LogLevel = 2,
            });
        }

        public static void SetRegValues(Settings settings)
        {
            Write("Settings.xml", settings);
        }

        public static HostSettings.Settings GetHostRegValues()
        {
            return Read("HostSettings.xml", () => new HostSettings.Settings
            {
                IsAutoSelectPortNumber = true,
                IsSoundEffect = true,
                IsAcceptFileReceive = true,
                SaveFolderName = UserFolder("Downloads"),
                TransmitLastOpenDir = UserFolder("Documents"),
                HostIpAddrList = new System.Collections.Generic.List<HostIpAddr>(),
                ScreenShareRatio = 100,
                _LogLevel = 2,
            });
        }

        public static void SetHostRegValues(HostSettings.Settings settings)
        {
            Write("HostSettings.xml", settings);
        }

        public static LastLoginInfo GetLastLoginInfoRegValue()
        {
            return Read("LastLoginInfo.xml", () => new LastLoginInfo { UserName = Environment.UserName, PresetThumbnailID = 1 });
        }

        public static void SetLastLoginInfoRegValue(LastLoginInfo info)
        {
            Write("LastLoginInfo.xml", info);
        }

        /// <summary>The preset avatar image thumbnail_userNN.png of the image folder; null when there is none.</summary>
        public static ImageSource GetAvatarImage(int presetThumbnailId)
        {
            string path = Path.Combine(ShurikenClientApp.ImageResourceDirecotry, string.Format("thumbnail_user{0:D2}.png", presetThumbnailId));
            if (!File.Exists(path))
                return null;
            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = new Uri(path);
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
