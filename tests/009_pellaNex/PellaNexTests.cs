using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Tests.PellaNexPart
{
    [Collection("process environment")]
    public class PellaNexTests
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "pellanex-" + Guid.NewGuid().ToString("N"));

        public PellaNexTests()
        {
            Directory.CreateDirectory(folder);
        }

        private string Image(string name, int width, int height)
        {
            string path = Path.Combine(folder, name);
            using (var bitmap = new Bitmap(width, height))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(Color.SteelBlue);
                bitmap.Save(path, ImageFormat.Jpeg);
            }
            return path;
        }

        private int Run(params string[] args)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pellaNex.exe") + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false
            };
            start.EnvironmentVariables["TEMP"] = folder;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                if (!process.WaitForExit(60000))
                    process.Kill();
                return process.ExitCode;
            }
        }

        private string[] Log() => File.ReadAllLines(Path.Combine(folder, "pellaNex.log")).Where(l => l.Length > 0).ToArray();

        [Fact]
        public void CornersGiven_JpegToPdf()
        {
            string output = Path.Combine(folder, "out.pdf");
            Assert.Equal(0, Run(Image("in.jpg", 200, 100), output, "2", "0", "0", "100", "0", "0", "100", "100", "100", "Model", "1.0", "9999"));
            using (var pdf = PdfReader.Open(output, PdfDocumentOpenMode.Import))
                Assert.Equal(1, pdf.PageCount);
            // the last event's own lines may still come after Main's
            Assert.EndsWith("[SUCCESS][pellaNex]Main Success", Log().Last(l => l.Contains("[pellaNex]Main ")));
        }

        [Fact]
        public void CornersFound_JpegToJpeg()
        {
            string output = Path.Combine(folder, "out.jpg");
            Assert.Equal(0, Run(Image("in.jpg", 120, 90), output, "1", "Model", "1.0", "12"));
            using (var image = new Bitmap(output))
                Assert.Equal(new Size(120, 90), image.Size);
        }

        [Theory]
        [InlineData("0", 6)]
        [InlineData("4", 14)]
        [InlineData("x", 6)]
        [InlineData("1", 5)]
        public void BadArguments_ExitWith1(string contrast, int count)
        {
            string[] args = new[] { Image("in.jpg", 10, 10), Path.Combine(folder, "o.pdf"), contrast, "Model", "1.0", "1" }
                .Concat(Enumerable.Repeat("0", Math.Max(0, count - 6))).Take(count).ToArray();
            Assert.Equal(1, Run(args));
            Assert.Contains(Log(), l => l.Contains("[FAILED][pellaNex]"));
        }

        [Fact]
        public void NonNumberCorner_ExitWith1()
        {
            Assert.Equal(1, Run(Image("in.jpg", 10, 10), Path.Combine(folder, "o.pdf"), "1", "a", "0", "1", "0", "0", "1", "1", "1", "Model", "1.0", "1"));
        }

        [Fact]
        public void SecondRun_OnOneInstance_GivesItsOwnResult()
        {
            string saved = Environment.GetEnvironmentVariable("TEMP");
            Environment.SetEnvironmentVariable("TEMP", folder);
            try
            {
                string input = Path.Combine(folder, "again.jpg");
                File.WriteAllText(input, "not an image");
                // made off xunit's synchronization context, which would wait for the engine's worker to end
                var job = System.Threading.Tasks.Task.Run(() => new global::pellaNex.pellaNex(input, Path.Combine(folder, "again.pdf"), "1", "Model", "1.0", "1", "[test] ")).Result;
                Assert.NotEqual(0, job.pellaNex_Execute());
                Image("again.jpg", 40, 30);
                Assert.Equal(0, job.pellaNex_Execute());
                Assert.True(File.Exists(Path.Combine(folder, "again.pdf")));
            }
            finally { Environment.SetEnvironmentVariable("TEMP", saved); }
        }

        [Fact]
        public void LibraryRefusals_ExitWithItsCode()
        {
            Assert.Equal(4, Run(Path.Combine(folder, "missing.jpg"), Path.Combine(folder, "o.pdf"), "1", "Model", "1.0", "1"));
            Assert.Equal(2, Run(Image("in.jpg", 10, 10), Path.Combine(folder, "o.bmp"), "1", "Model", "1.0", "1"));
        }
    }
}
