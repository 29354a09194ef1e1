using System;
using System.Drawing;
using System.IO;
using LibQrafterQRCodeGenerator;
using Xunit;
using ZXing;

namespace Tests.QrCodePart
{
    public class GeneratorTests
    {
        private static string Decode(string png, int width, int height)
        {
            using (var bitmap = new Bitmap(png))
            {
                Assert.Equal(width, bitmap.Width);
                Assert.Equal(height, bitmap.Height);
                var result = new BarcodeReader().Decode(bitmap);
                return result?.Text;
            }
        }

        [Fact]
        public void UrlCode_DecodesToUrl_96Square()
        {
            string png = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            Assert.True(Generator.QRaterQRCodeGererate(png, "http://example.test/page"));
            Assert.Equal("http://example.test/page", Decode(png, 96, 96));
        }

        [Theory]
        [InlineData(Generator.NetworkType.eNetTypeNoEncryption, "WIFI:S:home;T:nopass;;")]
        [InlineData(Generator.NetworkType.eNetTypeWep, "WIFI:S:home;T:WEP;P:pw;;")]
        [InlineData(Generator.NetworkType.eNetTypeWPAWPA2, "WIFI:S:home;T:WPA;P:pw;;")]
        [InlineData((Generator.NetworkType)7, "WIFI:S:home;")]
        public void WifiCode_PayloadPerNetworkType(Generator.NetworkType type, string payload)
        {
            string png = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            Assert.True(Generator.QRaterQRCodeGererate(png, "home", type, "pw"));
            Assert.Equal(payload, Decode(png, 148, 148));
        }

        [Fact]
        public void WifiCode_EscapesSpecialCharacters()
        {
            string png = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            Assert.True(Generator.QRaterQRCodeGererate(png, "my;net", Generator.NetworkType.eNetTypeWPAWPA2, @"a:b,c\d""e"));
            Assert.Equal(@"WIFI:S:my\;net;T:WPA;P:a\:b\,c\\d\""e;;", Decode(png, 148, 148));
        }

        [Fact]
        public void QRCodeGenerate_UnwritablePath_GivesFalse()
        {
            Assert.False(Generator.QRCodeGenerate(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "x.png"), "text", 100));
        }
    }
}
