// Stand-in for the native document image engine of SoftDSS (the main DLL, its input handler and its
// output generator), which can't be had here. It does none of the engine's image processing
// (cropping, correction, recognition): it reads the input image (jpg, or each frame of a tif as a
// page), turns it as asked, and writes the page images, a preview and the output file (jpg/tif by
// System.Drawing, pdf through PDFsharp).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace SoftDssEngine
{
    public static class Engine
    {
        public const int OK = 0, E_FILEIO = 4, E_FILE_ACCESS = 12;
        /// <summary>The page image and the page as read, in each page folder.</summary>
        public const string PAGE_FILE = "Page.png", ORIGINAL_FILE = "Original.png", PREVIEW_FILE = "PreviewImage.png";

        public static int ProcessMaxPage { get { return 999; } }
        public static string MainVersion { get { return "SoftDss stand-in main 1.0.0"; } }
        public static string InHandlerVersion { get { return "SoftDss stand-in input handler 1.0.0"; } }
        public static string OutGenVersion { get { return "SoftDss stand-in output generator 1.0.0"; } }

        public static string SupportedLanguages(string baseDir)
        {
            return "ja-JP\r\nen-US\r\nzh-CN\r\nzh-TW\r\nde-DE\r\nfr-FR\r\nes-ES\r\nit-IT\r\nnl-NL\r\npt-BR\r\nru-RU";
        }

        /// <summary>
        /// Makes page <paramref name="pageIndex"/> of the input: Original.png (as read) and Page.png
        /// (turned by quarter turns and the skew in hundredths of a degree) in the page folder, and
        /// PreviewImage.png in the temp folder. 0, or E_FILEIO when the input can't be read.
        /// </summary>
        public static int MakePage(string input, int pageIndex, int quarterTurns, short skew, string pageFolder, string tempFolder, out int totalPages)
        {
            totalPages = 0;
            Bitmap page;
            try
            {
                using (var stream = new MemoryStream(File.ReadAllBytes(input)))
                using (var image = Image.FromStream(stream))
                {
                    totalPages = image.GetFrameCount(FrameDimension.Page);
                    if (pageIndex >= totalPages)
                        return E_FILEIO;
                    image.SelectActiveFrame(FrameDimension.Page, pageIndex);
                    page = new Bitmap(image);
                }
            }
            catch (Exception)
            {
                return E_FILEIO;
            }
            try
            {
                using (page)
                {
                    Directory.CreateDirectory(pageFolder);
                    page.Save(Path.Combine(pageFolder, ORIGINAL_FILE), ImageFormat.Png);
                    using (Bitmap turned = Turn(page, quarterTurns, skew))
                    {
                        turned.Save(Path.Combine(pageFolder, PAGE_FILE), ImageFormat.Png);
                        float scale = Math.Min(1f, Math.Min(128f / turned.Width, 128f / turned.Height));
                        using (var preview = new Bitmap(turned, Math.Max(1, (int)(turned.Width * scale)), Math.Max(1, (int)(turned.Height * scale))))
                            preview.Save(Path.Combine(tempFolder, PREVIEW_FILE), ImageFormat.Png);
                    }
                }
            }
            catch (Exception)
            {
                return E_FILE_ACCESS;
            }
            return OK;
        }

        private static Bitmap Turn(Bitmap page, int quarterTurns, short skew)
        {
            var turned = new Bitmap(page);
            turned.RotateFlip(new[] { RotateFlipType.RotateNoneFlipNone, RotateFlipType.Rotate90FlipNone, RotateFlipType.Rotate180FlipNone, RotateFlipType.Rotate270FlipNone }[quarterTurns & 3]);
            if (skew == 0)
                return turned;
            var skewed = new Bitmap(turned.Width, turned.Height);
            using (var g = Graphics.FromImage(skewed))
            {
                g.Clear(Color.White);
                g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                g.TranslateTransform(turned.Width / 2f, turned.Height / 2f);
                g.RotateTransform(skew / 100f);
                g.DrawImage(turned, -turned.Width / 2f, -turned.Height / 2f);
            }
            turned.Dispose();
            return skewed;
        }

        /// <summary>
        /// Writes the output from the pages P0001, P0002, … under <paramref name="pagesRoot"/>, by the
        /// output's extension: pdf (one PDF page each), jpg or tif (the first page at the given name,
        /// page n after it as name_000n). 0, E_FILEIO when a page can't be read, E_FILE_ACCESS when
        /// the output can't be written.
        /// </summary>
        public static int WriteOutput(string pagesRoot, string output)
        {
            string[] pages = Directory.GetDirectories(pagesRoot, "P????").OrderBy(d => d, StringComparer.Ordinal)
                .Select(d => Path.Combine(d, PAGE_FILE)).ToArray();
            if (pages.Length == 0 || pages.Any(p => !File.Exists(p)))
                return E_FILEIO;
            string ext = Path.GetExtension(output).ToLowerInvariant();
            try
            {
                if (ext == ".pdf" || ext == ".pdfa")
                {
                    using (var document = new PdfDocument())
                    {
                        foreach (string file in pages)
                        {
                            PdfPage pdfPage = document.AddPage();
                            using (XImage image = XImage.FromFile(file))
                            {
                                pdfPage.Width = XUnit.FromPoint(image.PointWidth);
                                pdfPage.Height = XUnit.FromPoint(image.PointHeight);
                                using (XGraphics g = XGraphics.FromPdfPage(pdfPage))
                                    g.DrawImage(image, 0, 0, image.PointWidth, image.PointHeight);
                            }
                        }
                        document.Save(output);
                    }
                    return OK;
                }
                ImageFormat format = ext == ".jpg" || ext == ".jpeg" ? ImageFormat.Jpeg : ImageFormat.Tiff;
                for (int i = 0; i < pages.Length; i++)
                {
                    string target = i == 0 ? output
                        : Path.Combine(Path.GetDirectoryName(output), Path.GetFileNameWithoutExtension(output) + "_" + (i + 1).ToString("D4") + Path.GetExtension(output));
                    using (var image = Image.FromFile(pages[i]))
                        image.Save(target, format);
                }
                return OK;
            }
            catch (Exception)
            {
                return E_FILE_ACCESS;
            }
        }
    }
}
