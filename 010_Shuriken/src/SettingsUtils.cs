using System;
using System.Configuration;
using System.IO;
using System.Xml.Serialization;

namespace Shuriken
{
    /// <summary>The host settings, kept as HostSettings.xml in the user's settings folder (ApplicationData/Shuriken).</summary>
    public static class SettingsUtils
    {
        private static readonly object s_lock = new object();
        private static Settings s_cache;

        public static string GetSettingFolderPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Shuriken");
        }

        private static string FilePath
        {
            get { return Path.Combine(GetSettingFolderPath(), "HostSettings.xml"); }
        }

        public static Settings GetRegValues()
        {
            return GetRegValues(false);
        }

        /// <summary>The settings; <paramref name="reload"/> reads them again from the file instead of the copy read before.</summary>
        public static Settings GetRegValues(bool reload)
        {
            lock (s_lock)
            {
                if (s_cache != null && !reload)
                    return s_cache;
                Settings settings = null;
                try
                {
                    if (File.Exists(FilePath))
                        using (var file = File.OpenRead(FilePath))
                            settings = (Settings)new XmlSerializer(typeof(Settings)).Deserialize(file);
                }
                catch (InvalidOperationException)
                {
                    settings = null;
                }
                return s_cache = settings ?? new Settings
                {
                    IsAutoRun = true,
                    IsAcceptFileReceive = true,
                    IsEnabledFileDeleteAutomatically = true,
                    SaveFolderName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"),
                    TransmitLastOpenDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    HostIpAddrList = new System.Collections.Generic.List<HostIpAddr>(),
                    _LogLevel = 2,
                    ScreenShareRatio = 100,
                };
            }
        }

        public static void SetRegValues(Settings settings)
        {
            lock (s_lock)
            {
                Directory.CreateDirectory(GetSettingFolderPath());
                using (var file = File.Create(FilePath))
                    new XmlSerializer(typeof(Settings)).Serialize(file, settings);
                s_cache = settings;
            }
        }

        /// <summary>The host's windows go without a title bar when the program's configuration says HideTitleBar=true.</summary>
        public static bool IsHideTitleBar()
        {
            return string.Equals(ConfigurationManager.AppSettings["HideTitleBar"], "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
