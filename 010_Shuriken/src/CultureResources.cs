/*
 * Keeps the fixed set of UI cultures, converts between short language codes, full culture names
 * and the Language enum, and switches the UI language at run time. ChangeCulture sets the culture
 * on Properties.Resources and then refreshes the ObjectDataProvider found in the application
 * resources under "ResourcesInstance", so bindings that go through that provider pick up strings
 * for the new culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Shuriken
{
    public class CultureResources
    {
        /// <summary>
        /// Eleven cultures, built once by the static constructor, in the order callers see through
        /// Cultures.
        /// </summary>
        private static readonly List<CultureInfo> cultures;
        static CultureResources()
        {
            // Culture情報の取得
            cultures = new List<CultureInfo>();

            cultures.Add(CultureInfo.GetCultureInfo("ja-JP"));
            cultures.Add(CultureInfo.GetCultureInfo("en-US"));
            cultures.Add(CultureInfo.GetCultureInfo("zh-CN"));
            cultures.Add(CultureInfo.GetCultureInfo("ru-RU"));
            cultures.Add(CultureInfo.GetCultureInfo("es-ES"));
            cultures.Add(CultureInfo.GetCultureInfo("fr-FR"));
            cultures.Add(CultureInfo.GetCultureInfo("de-DE"));
            cultures.Add(CultureInfo.GetCultureInfo("it-IT"));
            cultures.Add(CultureInfo.GetCultureInfo("nl-NL"));
            cultures.Add(CultureInfo.GetCultureInfo("pt-BR"));
            cultures.Add(CultureInfo.GetCultureInfo("zh-TW"));
        }

        /// <summary>
        /// Returns the shared list itself, not a copy, so changes made through it are seen by every
        /// later caller.
        /// </summary>
        public static IList<CultureInfo> Cultures
        {
            get { return cultures; }
        }

        public Properties.Resources GetResourceInstance()
        {
            return new Properties.Resources();
        }

        private static ObjectDataProvider provider;

        /// <summary>
        /// Looked up lazily: it returns null while there is no current Application, and once found
        /// the provider is cached for the rest of the process; FindResource throws if no
        /// "ResourcesInstance" resource exists.
        /// </summary>
        public static ObjectDataProvider ResourceProvider
        {
            get
            {
                if (provider == null && System.Windows.Application.Current != null)
                {
                    provider = (ObjectDataProvider)System.Windows.Application.Current.FindResource("ResourcesInstance");

                }
                return provider;
            }
        }

        /// <summary>
        /// Needs ResourceProvider to be non-null; the culture is set first so that the refresh
        /// reads strings for the new culture.
        /// </summary>
        public static void ChangeCulture(CultureInfo culture)
        {
            Properties.Resources.Culture = culture;
            ResourceProvider.Refresh();
        }

        public static String GetCultureName(string lang)
        {
            // Matching ignores case, so "JA" gives "ja-JP"; any other code, such as "ko" or an
            // empty string, falls back to "en-US", and null throws at ToLower.
            string fulllang = "en-US";

            switch (lang.ToLower())
            {
                case "ja": fulllang = "ja-JP"; break;
                case "en": fulllang = "en-US"; break;
                case "zh": fulllang = "zh-CN"; break;
                case "ru": fulllang = "ru-RU"; break;
                case "es": fulllang = "es-ES"; break;
                case "fr": fulllang = "fr-FR"; break;
                case "de": fulllang = "de-DE"; break;
                case "it": fulllang = "it-IT"; break;
                case "nl": fulllang = "nl-NL"; break;
                case "pt": fulllang = "pt-BR"; break;
                // "tw" maps to "zh-TW", while "zh" maps to "zh-CN".
                case "tw": fulllang = "zh-TW"; break;
                default: break;
            }

            return fulllang;
        }

        public static Language ConvertLangFromString(string lang)
        {

            // Unknown codes give Language.Unknown; for the eleven listed codes this is the inverse
            // of ConvertStringFromLanguage.
            Language ret = Language.Unknown;

            switch (lang.ToLower())
            {
                case "ja": ret = Language.Ja; break;
                case "en": ret = Language.En; break;
                case "zh": ret = Language.Zh; break;
                case "ru": ret = Language.Ru; break;
                case "es": ret = Language.Es; break;
                case "fr": ret = Language.Fr; break;
                case "de": ret = Language.De; break;
                case "it": ret = Language.It; break;
                case "nl": ret = Language.Nl; break;
                case "pt": ret = Language.Pt; break;
                case "tw": ret = Language.Tw; break;
                default: break;
            }

            return ret;
        }

        public static String ConvertStringFromLanguage(Language language)
        {
            // Language.Unknown and any value outside the eleven cases give an empty string.
            String ret = "";
            switch (language)
            {
                case Language.Ja: ret = "ja"; break;
                case Language.En: ret = "en"; break;
                case Language.Zh: ret = "zh"; break;
                case Language.Ru: ret = "ru"; break;
                case Language.Es: ret = "es"; break;
                case Language.Fr: ret = "fr"; break;
                case Language.De: ret = "de"; break;
                case Language.It: ret = "it"; break;
                case Language.Nl: ret = "nl"; break;
                case Language.Pt: ret = "pt"; break;
                case Language.Tw: ret = "tw"; break;
                default: break;
            }

            return ret;
        }


    }
}
