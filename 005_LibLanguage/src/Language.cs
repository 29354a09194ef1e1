/*
 * Chooses the application's UI language. LoadCurrentCulture reads a machine-wide registry value
 * and falls back to the operating system's UI culture. It maps anything outside a fixed list of
 * eleven codes to "en-us". OmitLanguageCode shortens one of those same codes to its two-letter
 * language part. The methods share only the registry location fields and can be called in any
 * order.
 */
using System;
using Microsoft.Win32;
using System.Globalization;

namespace LibLanguage
{
    /// <summary>
    /// 言語クラス
    /// このレジストリキー値から言語を読み込む
    /// </summary>
    public class Language
    {
        /// <summary>
        /// 現在設定されている言語を取得する
        /// </summary>
        /// <returns>言語</returns>
        public static string LoadCurrentCulture()
        {
            string culture = null;

            // A missing subkey leaves rk null, so the read throws; a non-string value fails the
            // cast. Both are swallowed here and leave culture null.
            try
            {
                // 言語をレジストリから読み込む
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(LANGUAGE_PATH, false))
                {
                    culture = (string)rk.GetValue(LANGUAGE_KEY);
                }
            }
            catch (Exception)
            {
                // 何もしない
            }

            // もし言語の値がNULLならOSの言語を取得
            if (culture == null)
            {
                // Only null triggers this fallback. An empty registry string skips it and becomes
                // "en-us" below.
                culture = CultureInfo.CurrentUICulture.Name.ToLower();
            }

            // 対応している言語なら返却
            // これ以外は英語を返す
            switch (culture.ToLower())
            {
                    // ドイツ
                    case "de-de":
                    // 英語
                    case "en-us":
                    // スペイン
                    case "es-es":
                    // フランス
                    case "fr-fr":
                    // イタリア
                    case "it-it":
                    // 日本
                    case "ja-jp":
                    // オランダ
                    case "nl-nl":
                    // ポルトガル
                    case "pt-br":
                    // ロシア
                    case "ru-ru":
                    // 簡体字中国語
                    case "zh-cn":
                    // 繁体字中国語
                    case "zh-tw":
                    // Matching ignores case, but the returned value keeps its original casing, so
                    // "JA-JP" from the registry comes back as "JA-JP".
                    break;
                default:
                    culture = "en-us";
                    break;
            }

            return culture;
        }


        /// <summary>
        /// カルチャコードを取得する
        /// </summary>
        /// <param name="code">ローカルサポートする言語コード</param>
        /// <returns>ローカルサポートする言語コードの言語部分</returns>
        public static string OmitLanguageCode(string code)
        {
            // 対応している言語なら返却
            // これ以外は英語を返す

            string culture = "en";

            // A null code throws here, since this call is outside any try.
            switch (code.ToLower())
            {
                // ドイツ
                case "de-de":
                // 英語
                case "en-us":
                // スペイン
                case "es-es":
                // フランス
                case "fr-fr":
                // イタリア
                case "it-it":
                // 日本
                case "ja-jp":
                // オランダ
                case "nl-nl":
                // ポルトガル
                case "pt-br":
                // ロシア
                case "ru-ru":
                // 簡体字中国語
                case "zh-cn":
                // 繁体字中国語
                case "zh-tw":
                    // Takes the first two characters of the caller's string, e.g. "pt-BR" gives
                    // "pt" and "zh-tw" gives "zh"; unlisted codes keep the "en" default.
                    culture = code.Substring(0, 2);
                    break;
            }

            return culture;
        }


        /// <summary>
        /// 言語のレジストリパス
        /// </summary>
        private static string LANGUAGE_PATH = @"SOFTWARE\ExampleVendor\LauncherX";

        /// <summary>
        /// 言語のレジストリキー
        /// </summary>
        private static string LANGUAGE_KEY = "Language";
    }
}
