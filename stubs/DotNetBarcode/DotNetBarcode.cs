// Stand-in for the third-party barcode class System.DotNetBarcode, which no package registry serves.
// It holds only the members that LibQrafterQRCodeGenerator calls; ZXing.Net draws the QR code.
using System.Drawing;
using System.Drawing.Imaging;
using ZXing;
using ZXing.QrCode;

namespace System
{
    public class DotNetBarcode
    {
        public enum Types { QRCode }

        public enum SaveFileTypes { Png }

        private readonly Types type;

        public DotNetBarcode(Types type)
        {
            this.type = type;
        }

        public SaveFileTypes SaveFileType { get; set; }

        /// <summary>Writes <paramref name="code"/> as a QR code image of exactly width x height; throws on failure.</summary>
        public void Save(string code, string file, int width, int height)
        {
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new QrCodeEncodingOptions { Width = width, Height = height, CharacterSet = "UTF-8" }
            };
            using (Bitmap drawn = writer.Write(code))
            using (var image = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                    g.DrawImage(drawn, 0, 0, width, height);
                }
                image.Save(file, ImageFormat.Png);
            }
        }
    }
}
