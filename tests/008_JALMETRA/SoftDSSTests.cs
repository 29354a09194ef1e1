using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using PdfSharp.Pdf.IO;
using Sharp.JALMETRA.SoftDSS;
using Xunit;

namespace Tests.SoftDSSPart
{
    public sealed class SoftDSSTests : IDisposable
    {
        private const int OK = 0, INVALID_PARAMS = 2, INVALID_JOBID = 19, E_ADD = (int)SoftDSSErrorCodes.SoftDSS_E_ADD;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "softdss-" + Guid.NewGuid().ToString("N"));
        private readonly SoftDSS dss = new SoftDSS();
        private readonly ConcurrentDictionary<int, SoftDSSEventArgs> ended = new ConcurrentDictionary<int, SoftDSSEventArgs>();

        public SoftDSSTests()
        {
            Directory.CreateDirectory(folder);
            dss.ProgressEventHandler += (s, e) =>
            {
                if (e.Status == CoreStatus.reqFnxStatusEnd || e.Status == CoreStatus.reqFnxStatusError || e.Status == CoreStatus.reqFnxStatusCancel)
                    ended[e.jobHandler] = e;
            };
        }

        public void Dispose()
        {
            dss.Dispose();
        }

        /// <summary>A job on a copy of the two-page TIFF (red 100x50, blue 60x80), or on a one-page green 30x30 JPEG.</summary>
        private int Job(string output, bool twoPages = true)
        {
            string input = Path.Combine(folder, Guid.NewGuid().ToString("N") + (twoPages ? ".tif" : ".jpg"));
            if (twoPages)
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "008_JALMETRA", "two-pages.tif"), input);
            else
                using (var bitmap = new Bitmap(30, 30))
                {
                    bitmap.SetResolution(72, 72);
                    using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.Green);
                    bitmap.Save(input, ImageFormat.Jpeg);
                }
            int id = 0;
            Assert.Equal(OK, dss.Execute(input, Path.Combine(folder, output), folder, new InputParams(), ref id));
            return id;
        }

        /// <summary>Ends the job and gives the sizes of its PDF's pages (points: the 72-dpi pixels).</summary>
        private Size[] Finish(int id, string output)
        {
            Assert.Equal(OK, dss.Fin(id));
            for (int i = 0; i < 600 && !ended.ContainsKey(id); i++)
                Thread.Sleep(50);
            Assert.Equal(CoreStatus.reqFnxStatusEnd, ended[id].Status);
            using (var pdf = PdfReader.Open(Path.Combine(folder, output), PdfDocumentOpenMode.Import))
                return pdf.Pages.Cast<PdfSharp.Pdf.PdfPage>().Select(p => new Size((int)Math.Round(p.Width.Point), (int)Math.Round(p.Height.Point))).ToArray();
        }

        private static readonly Size Red = new Size(100, 50), Blue = new Size(60, 80), Green = new Size(30, 30);

        /// <summary>The preview images of the job's pages, in page order.</summary>
        private Size[] Previews()
        {
            string[] files = Directory.GetDirectories(folder).SelectMany(d => Directory.GetFiles(Path.Combine(d, "Preview"))).OrderBy(f => f).ToArray();
            return files.Select(f => { using (var b = new Bitmap(f)) return b.Size; }).ToArray();
        }

        [Fact]
        public void RemovePage_LeavesTheOtherPage()
        {
            int id = Job("a.pdf");
            Assert.Equal(OK, dss.RemovePage(id, 0));
            Assert.Equal(new[] { Blue }, Previews());
            Assert.Equal(new[] { Blue }, Finish(id, "a.pdf"));
        }

        [Fact]
        public void MovePage_SameJob()
        {
            int id = Job("a.pdf");
            Assert.Equal(OK, dss.MovePage(id, 0, id, 1));
            Assert.Equal(new[] { Blue, Red }, Previews());
            Assert.Equal(new[] { Blue, Red }, Finish(id, "a.pdf"));
        }

        [Fact]
        public void MovePage_BetweenJobs()
        {
            int a = Job("a.pdf"), b = Job("b.pdf", false);
            Assert.Equal(OK, dss.MovePage(a, 0, b, 1));
            Assert.Equal(new[] { Blue }, Finish(a, "a.pdf"));
            Assert.Equal(new[] { Green, Red }, Finish(b, "b.pdf"));
        }

        [Fact]
        public void CopyPage_SameJob_ForwardAndBack()
        {
            int id = Job("a.pdf");
            Assert.Equal(OK, dss.CopyPage(id, 0, id, 2));
            Assert.Equal(OK, dss.CopyPage(id, 1, id, 0));
            Assert.Equal(new[] { Blue, Red, Blue, Red }, Previews());
            Assert.Equal(new[] { Blue, Red, Blue, Red }, Finish(id, "a.pdf"));
        }

        [Fact]
        public void CopyPage_BetweenJobs_KeepsTheEventsPageTotal()
        {
            var events = new ConcurrentQueue<SoftDSSEventArgs>();
            dss.ProgressEventHandler += (s, e) => events.Enqueue(e);
            int a = Job("a.pdf"), b = Job("b.pdf", false);
            Assert.Equal(OK, dss.CopyPage(a, 1, b, 0));
            Assert.Equal(OK, dss.CopyPage(a, 0, b, 0));
            Assert.Equal(new[] { Red, Blue }, Finish(a, "a.pdf"));
            Assert.Equal(new[] { Red, Blue, Green }, Finish(b, "b.pdf"));
            Assert.All(events.Where(e => e.jobHandler == b), e => Assert.True(e.CurrentPageNumber <= e.TotalPageNumber && e.Progress <= 100, e.CurrentPageNumber + "/" + e.TotalPageNumber + " " + e.Progress));
            Assert.Contains(events, e => e.jobHandler == b && e.TotalPageNumber == 3);
        }

        [Fact]
        public void RotatePage_QuarterTurnsFromThePageAsRead()
        {
            int id = Job("a.pdf");
            Assert.Equal(OK, dss.RotatePage(id, 0, 9000));
            Assert.Equal(OK, dss.RotatePage(id, 1, 35000));
            Assert.Equal(new[] { new Size(50, 100), Blue }, Finish(id, "a.pdf"));
        }

        [Fact]
        public void PageEdits_RefuseUnknownJobBadAngleAndJpegDestination()
        {
            int id = Job("a.pdf"), jpeg = Job("c.jpg", false);
            Assert.Equal(INVALID_JOBID, dss.RemovePage(id + 1000, 0));
            Assert.Equal(INVALID_JOBID, dss.RotatePage(id + 1000, 0, 0));
            Assert.Equal(INVALID_PARAMS, dss.RotatePage(id, 0, 36000));
            Assert.Equal(INVALID_PARAMS, dss.RotatePage(id, 0, -1));
            Assert.Equal(E_ADD, dss.CopyPage(id, 0, jpeg, 0));
            Assert.Equal(E_ADD, dss.MovePage(id, 0, jpeg, 0));
            Assert.Equal(E_ADD, dss.CopyPage(jpeg, 0, jpeg, 1));
            Assert.Equal(new[] { Red, Blue }, Finish(id, "a.pdf"));
        }

        [Fact]
        public void Execute_ChecksParametersAndExtensions()
        {
            string input = Path.Combine(folder, "in.jpg");
            using (var bitmap = new Bitmap(10, 10)) bitmap.Save(input, ImageFormat.Jpeg);
            int id = 0;
            var bad = new InputParams { uiJobPriority = 5 };
            Assert.Equal(INVALID_PARAMS, dss.Execute(input, Path.Combine(folder, "o.pdf"), folder, bad, ref id));
            Assert.Equal(INVALID_PARAMS, dss.Execute(input, Path.Combine(folder, "o.pdf"), folder, new InputParams { Sbc = { iROITL_X = 10000001 } }, ref id));
            Assert.Equal(INVALID_PARAMS, dss.Execute(input, Path.Combine(folder, "o.pdf"), folder, new InputParams { Marker = { MaximumMarkerAreaNumber = 101 } }, ref id));
            Assert.Equal(INVALID_PARAMS, dss.Execute(Path.ChangeExtension(input, ".png"), Path.Combine(folder, "o.pdf"), folder, new InputParams(), ref id));
            Assert.Equal(INVALID_PARAMS, dss.Execute(input, Path.Combine(folder, "o.txt"), folder, new InputParams(), ref id));
            Assert.Equal((int)SoftDSSErrorCodes.SoftDSS_E_FILEIO, dss.Execute(input + ".missing.jpg", Path.Combine(folder, "o.pdf"), folder, new InputParams(), ref id));
            Assert.Equal(OK, dss.Execute(input, Path.Combine(folder, "o.TIFF"), null, new InputParams(), ref id));
            Assert.Equal(OK, dss.Cancel(id));
        }

        [Fact]
        public void Properties_CheckTheirRanges()
        {
            Assert.Throws<SoftDSSException>(() => dss.AppNumber = 0);
            Assert.Throws<SoftDSSException>(() => dss.AppNumber = 31);
            dss.AppNumber = 30;
            Assert.Throws<SoftDSSException>(() => dss.MaximumJobQueue = 0);
            Assert.Throws<SoftDSSException>(() => dss.MaximumJobQueue = 101);
            Assert.Throws<SoftDSSException>(() => dss.Language = "xx-XX");
            dss.Language = "ja-JP";
            Assert.Throws<SoftDSSException>(() => dss.Params = new CommonParams { ucModeCicComp = 14 });
            Assert.Throws<SoftDSSException>(() => dss.Params = new CommonParams { sValOverSizeLeftCrop = 65 });
            Assert.Throws<SoftDSSException>(() => dss.Params = new CommonParams { ucLevelSidMeaningIndicator = 0 });
            dss.Params = new CommonParams { ucModeCicComp = 75, ucModeCropping = 9, ucLevelSidMeaningIndicator = 12 };
            // as on a machine without .NET 4.0: only single-process mode is taken
            typeof(SoftDSS).GetField("m_NetFramework40Installed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(dss, false);
            Assert.Throws<SoftDSSException>(() => dss.UseManyProcess = 1);
            dss.UseManyProcess = 0;
            Assert.Equal(0, dss.UseManyProcess);
        }
    }
}
