/*
 * Manages the UI culture for resource lookup. A static constructor fills a fixed list of eleven
 * cultures, and Cultures exposes that list. ResourceProvider lazily fetches the ObjectDataProvider
 * stored under the application resource key "ResourcesInstance" and caches it. ChangeCulture sets
 * the culture used by the generated Resources class and then refreshes that provider so its
 * bindings pick up the new strings. GetCultureName turns a short language code into one of the
 * listed culture names.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace ShurikenClient
{
    public class CultureResources
    {
        #region プロパティ

        private static readonly List<CultureInfo> cultures = new List<CultureInfo>();

        public static IList<CultureInfo> Cultures
        {
            get
            {
                return cultures;
            }
        }

        private static ObjectDataProvider provider;

        #endregion

        #region コンストラクタ

        static CultureResources()
        {
            // The order of these calls fixes the order of entries in Cultures.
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

        #endregion

        #region メソッド
        public ShurikenClient.Properties.Resources GetResourceInstance()
        {
            return new ShurikenClient.Properties.Resources();
        }

        public static ObjectDataProvider ResourceProvider
        {
            get
            {
                // The lookup waits for Application.Current and is retried on later reads while it
                // fails, because provider stays null. FindResource throws if the key is missing.
                if (provider == null && Application.Current != null)
                    provider = (ObjectDataProvider)Application.Current.FindResource("ResourcesInstance");
                return provider;
            }
        }
        public static void ChangeCulture(CultureInfo culture)
        {
            Properties.Resources.Culture = culture;
            // The culture must be set before Refresh, or the provider would re-read strings in the
            // old culture. Without a running Application, ResourceProvider is null here.
            ResourceProvider.Refresh();
        }

        public static string GetCultureName(string lang)
        {
            string ret = "en-US";

            // Matching is case-insensitive. For example, "TW" becomes "tw", which gives "zh-TW",
            // and an unlisted code such as "ko" keeps the "en-US" default.
            switch (lang.ToLower())
            {
                case "ja": ret = "ja-JP"; break;
                case "en": ret = "en-US"; break;
                case "zh": ret = "zh-CN"; break;
                case "ru": ret = "ru-RU"; break;
                case "es": ret = "es-ES"; break;
                case "fr": ret = "fr-FR"; break;
                case "de": ret = "de-DE"; break;
                case "it": ret = "it-IT"; break;
                case "nl": ret = "nl-NL"; break;
                case "pt": ret = "pt-BR"; break;
                case "tw": ret = "zh-TW"; break;
                default: break;
            }
            
            return ret;
        }
        #endregion
    }
}
