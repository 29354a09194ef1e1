using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Tests.PrintPPTPart
{
    public class PrintPPTTests
    {
        private static string Here(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);

        private static int Run(params string[] args)
        {
            var start = new ProcessStartInfo("mono", "\"" + Here("PrintPPT.exe") + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false
            };
            using (var process = Process.Start(start))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void WrongInput_GivesItsExitCode()
        {
            string deck = Here(Path.Combine("007_PrintPPT", "deck.pptx"));
            Assert.Equal(1, Run());
            Assert.Equal(1, Run(deck, "CUPS-PDF", "extra"));
            Assert.Equal(2, Run(deck + ".missing", "CUPS-PDF"));
            Assert.Equal(3, Run(deck, "NoSuchPrinter"));
            string bad = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pptx");
            File.WriteAllText(bad, "not a presentation");
            Assert.Equal(4, Run(bad, "CUPS-PDF"));
        }

        /// <summary>Runs Main on a thread of this process, where the test holds the host's semaphore and mutex.</summary>
        private static int RunUnderHost(params string[] args)
        {
            MethodInfo main = Type.GetType("PrintPPT.Program, PrintPPT").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            int code = -100;
            var thread = new Thread(() => code = (int)main.Invoke(null, new object[] { args }));
            thread.Start();
            thread.Join();
            return code;
        }

        [Fact]
        public void UnderTheHost_TheCancelMutexIsGivenBack_AndAnAbandonedOneDoesNotStopTheJob()
        {
            string bad = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pptx");
            File.WriteAllText(bad, "not a presentation");
            using (var semaphore = new Semaphore(1, 1, "SHURIKEN{E5186F9F-D5EB-48E3-A645-D527A563C1CA}"))
            using (var mutex = new Mutex(false, "SHURIKEN{D937FDDA-05A9-4F74-A520-AF7F6B0EA181}"))
            {
                Assert.Equal(4, RunUnderHost(bad, "CUPS-PDF"));
                Assert.True(mutex.WaitOne(0));
                mutex.ReleaseMutex();
                var holder = new Thread(() => mutex.WaitOne());
                holder.Start();
                holder.Join();
                Assert.Equal(4, RunUnderHost(bad, "CUPS-PDF"));
                Assert.True(mutex.WaitOne(0));
                mutex.ReleaseMutex();
            }
        }

        [Fact]
        public void Deck_PrintsToPdfQueue()
        {
            string outDir = Environment.GetEnvironmentVariable("CUPS_PDF_OUT");
            Assert.False(string.IsNullOrEmpty(outDir), "start the scheduler first: source .ci/cups");
            string name = Guid.NewGuid().ToString("N");
            string deck = Path.Combine(Path.GetTempPath(), name + ".pptx");
            File.Copy(Here(Path.Combine("007_PrintPPT", "deck.pptx")), deck);
            Assert.Equal(0, Run(deck, "CUPS-PDF"));
            string pdf = null;
            for (int i = 0; i < 100 && pdf == null; i++)
            {
                Thread.Sleep(200);
                pdf = Directory.Exists(outDir) ? Directory.GetFiles(outDir, name + "*.pdf").FirstOrDefault() : null;
            }
            Assert.NotNull(pdf);
            byte[] bytes = File.ReadAllBytes(pdf);
            for (int i = 0; i < 100 && !System.Text.Encoding.ASCII.GetString(bytes).TrimEnd().EndsWith("%%EOF"); i++)
            {
                Thread.Sleep(200);
                bytes = File.ReadAllBytes(pdf);
            }
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(bytes, 0, 4));
            Assert.True(bytes.Length > 1000);
        }
    }
}
