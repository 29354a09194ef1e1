// Stand-in for the PDFjet.NET library, which no package registry serves: only the members that
// 011's PdfCreater calls. PDFsharp does the work. Sizes are in points, one image pixel a point.
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace PDFjet.NET
{
    public enum ImageType { JPG, PNG }

    /// <summary>Page sizes as { width, height } in points.</summary>
    public static class A4
    {
        public static readonly float[] PORTRAIT = { 595f, 842f };
        public static readonly float[] LANDSCAPE = { 842f, 595f };
    }

    public class PDF
    {
        internal readonly PdfDocument Document = new PdfDocument();
        private readonly Stream m_stream;

        public PDF(Stream stream)
        {
            m_stream = stream;
        }

        /// <summary>Writes the document to the stream and closes it.</summary>
        public void Close()
        {
            Document.Save(m_stream, true);
        }
    }

    public class Page
    {
        internal readonly PdfPage PdfPage;

        public Page(PDF pdf, float[] size)
        {
            PdfPage = pdf.Document.AddPage();
            PdfPage.Width = XUnit.FromPoint(size[0]);
            PdfPage.Height = XUnit.FromPoint(size[1]);
        }

        public float GetWidth()
        {
            return (float)PdfPage.Width.Point;
        }

        public float GetHeight()
        {
            return (float)PdfPage.Height.Point;
        }
    }

    public class Image
    {
        private readonly XImage m_image;
        private float m_scale = 1f, m_x, m_y;

        /// <summary>Reads the whole image from the stream and closes it.</summary>
        public Image(PDF pdf, Stream stream, ImageType type)
        {
            var copy = new MemoryStream();
            using (stream)
                stream.CopyTo(copy);
            copy.Position = 0;
            m_image = XImage.FromStream(copy);
        }

        public float GetWidth()
        {
            return m_image.PixelWidth * m_scale;
        }

        public float GetHeight()
        {
            return m_image.PixelHeight * m_scale;
        }

        public void ScaleBy(float factor)
        {
            m_scale *= factor;
        }

        /// <summary>The top-left corner on the page.</summary>
        public void SetLocation(float x, float y)
        {
            m_x = x;
            m_y = y;
        }

        public void DrawOn(Page page)
        {
            using (XGraphics g = XGraphics.FromPdfPage(page.PdfPage))
                g.DrawImage(m_image, m_x, m_y, GetWidth(), GetHeight());
        }
    }
}
