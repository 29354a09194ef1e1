using System.Globalization;
using System.Threading;
using LibLanguage;
using Xunit;

namespace Tests.LibLanguagePart
{
    public class LanguageTests
    {
        private static string LoadWithUiCulture(string name)
        {
            var before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);
                return Language.LoadCurrentCulture();
            }
            finally { Thread.CurrentThread.CurrentUICulture = before; }
        }

        [Fact]
        public void LoadCurrentCulture_WithoutRegistryValue_MapsOsCulture()
        {
            Assert.Equal("fr-fr", LoadWithUiCulture("fr-FR"));
            Assert.Equal("en-us", LoadWithUiCulture("en-GB"));
        }

        [Fact]
        public void OmitLanguageCode_KeepsLanguagePartOfSupportedCodesOnly()
        {
            Assert.Equal("ZH", Language.OmitLanguageCode("ZH-TW"));
            Assert.Equal("pt", Language.OmitLanguageCode("pt-br"));
            Assert.Equal("en", Language.OmitLanguageCode("pt-pt"));
            Assert.Throws<System.NullReferenceException>(() => Language.OmitLanguageCode(null));
        }
    }
}
