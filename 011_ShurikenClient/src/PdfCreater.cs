using System;
using System.IO;
using PDFjet.NET;

namespace ShurikenClient {
    /// <summary>
    /// Writes one A4 page per JPEG, in srcPaths order. Any exception returns false, and by then
    /// dstPath may already exist.
    /// </summary>
    public class PdfCreater {
        private const int MARGIN_LEFT = 20;
        private const int MARGIN_TOP = 20;
        private const int MARGIN_RIGHT = 20;
        private const int MARGIN_BOTTOM = 20;
        public static bool Create(string[] srcPaths, string dstPath) {
            try {
                PDF pdf = new PDF(new BufferedStream(new FileStream(dstPath, FileMode.Create)));
                foreach (var srcPath in srcPaths) {
                    Image image = new Image(
                        pdf,
                        new BufferedStream(new FileStream(srcPath, FileMode.Open, FileAccess.Read)),
                        ImageType.JPG);
                    float image_width = image.GetWidth();
                    float image_height = image.GetHeight();
                    Page page;
                    // Only an image wider than tall gets a landscape page. A square image gets a
                    // portrait page.
                    if (image_width > image_height)
                        page = new Page(pdf, A4.LANDSCAPE);
                    else
                        page = new Page(pdf, A4.PORTRAIT);
                    float area_width = page.GetWidth() - MARGIN_LEFT - MARGIN_RIGHT;
                    float area_height = page.GetHeight() - MARGIN_TOP - MARGIN_BOTTOM;
                    float area_ratio = area_width / image_width;
                    float height_ratio = area_height / image_height;
                    // The smaller ratio keeps the aspect ratio and fits both sides, and it
                    // enlarges small images. On a 595x842 page, the area is 555x802, and a
                    // 1000x2000 image gets a ratio of 0.401 with dx=97 and dy=20.
                    float ratio = System.Math.Min(area_ratio, height_ratio);
                    float dx = (area_width - image_width * ratio) / 2 + MARGIN_LEFT;
                    if (dx < 0) dx = 0;
                    float dy = (area_height - image_height * ratio) / 2 + MARGIN_TOP;
                    if (dy < 0) dy = 0;
                    image.ScaleBy(ratio);
                    image.SetLocation(dx, dy);
                    image.DrawOn(page);
                }
                pdf.Close();
            } catch {
                return false;
            }
            return true;
        }
    }
}
