/*
 * Holds a language and a culture string, set only by the private CultureResources method; nothing
 * shown reads them.
 */
namespace ShurikenClient
{
    public class CultureData
    {
        #region プロパティ

        private string lang;
        private string culture;

        #endregion

        #region メソッド
        private void CultureResources(string lang, string culture)
        {
            this.lang = lang;
            this.culture = culture;
        }
        #endregion
    }
}
