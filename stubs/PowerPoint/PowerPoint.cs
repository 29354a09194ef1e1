// Stand-in for the presentation application's COM interop (Microsoft.Office.Interop.PowerPoint and
// Microsoft.Office.Core), which no package registry serves and which drives a host program that is
// not rebuilt here. It holds only the members PrintPPT calls; printing is handed to LibreOffice
// Impress (`soffice --headless --pt <printer> <file>`).
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    using Microsoft.Office.Core;

    public class Application
    {
        /// <summary>Fails as the COM server's start does when the application isn't installed: soffice not on the PATH.</summary>
        public Application()
        {
            if (!(Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator).Any(dir => dir.Length > 0 && File.Exists(Path.Combine(dir, "soffice"))))
                throw new InvalidOperationException("soffice is not installed.");
        }

        public Presentations Presentations { get; } = new Presentations();

        public void Quit()
        {
        }
    }

    public class Presentations
    {
        /// <summary>Opens a presentation file (.pptx/.ppsx/.odp archive or .ppt compound file); null when it is none.</summary>
        public Presentation Open(string fileName, MsoTriState readOnly, MsoTriState untitled, MsoTriState withWindow)
        {
            byte[] head = new byte[4];
            using (var file = File.OpenRead(fileName))
            {
                if (file.Read(head, 0, 4) < 4)
                    return null;
                if (head.SequenceEqual(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }))
                    return new Presentation(fileName);
            }
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(fileName))
                {
                    if (zip.GetEntry("ppt/presentation.xml") != null || zip.GetEntry("content.xml") != null)
                        return new Presentation(fileName);
                }
            }
            catch (InvalidDataException)
            {
            }
            return null;
        }
    }

    public class Presentation
    {
        private readonly string fileName;

        internal Presentation(string fileName)
        {
            this.fileName = fileName;
        }

        public PrintOptions PrintOptions { get; } = new PrintOptions();

        /// <summary>Prints the whole file on PrintOptions.ActivePrinter and waits until it is spooled.</summary>
        public void PrintOut(int from, int to, string printToFile, int copies, MsoTriState collate)
        {
            var start = new ProcessStartInfo("soffice",
                "--headless --norestore --pt \"" + PrintOptions.ActivePrinter + "\" \"" + Path.GetFullPath(fileName) + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process soffice = Process.Start(start))
            {
                string output = soffice.StandardOutput.ReadToEnd();
                string error = soffice.StandardError.ReadToEnd();
                soffice.WaitForExit();
                // soffice exits 0 even when it can't load the file; it says so with "Error:"
                if (soffice.ExitCode != 0 || (output + error).Contains("Error:"))
                    throw new InvalidOperationException("Printing failed: " + output + error);
            }
        }

        public void Close()
        {
        }
    }

    public class PrintOptions
    {
        public MsoTriState FitToPage { get; set; }

        public MsoTriState PrintInBackground { get; set; }

        public string ActivePrinter { get; set; }
    }
}
