using System.Globalization;

namespace ShurikenH2HViewer
{
    public static class CultureResources
    {
        /// <summary>The OS UI culture from before the program set its own.</summary>
        public static CultureInfo CurrentOSCulture { get; set; }

        /// <summary>The culture of a language code as the registry stores it ("ja", "tw", …); "en-US" for others.</summary>
        public static string GetCultureName(string lang)
        {
            switch (lang.ToLower())
            {
                case "ja": return "ja-JP";
                case "zh": return "zh-CN";
                case "ru": return "ru-RU";
                case "es": return "es-ES";
                case "fr": return "fr-FR";
                case "de": return "de-DE";
                case "it": return "it-IT";
                case "nl": return "nl-NL";
                case "pt": return "pt-BR";
                case "tw": return "zh-TW";
                default: return "en-US";
            }
        }
    }
}
