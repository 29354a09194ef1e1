/*
 * Prints a file through PowerPoint's COM automation. It starts an application instance, opens the
 * file without a window, sets the print options and prints to the named printer. It then closes
 * and releases each COM object it obtained, in reverse order. A failure to start the application
 * becomes RuntimeException; later errors pass through unchanged once cleanup has run.
 */
using System;

using PP = Microsoft.Office.Interop.PowerPoint;
using MSO = Microsoft.Office.Core;


namespace PrintPPT
{
    static class PowerPointPrint
    {
        public static void PrintOut(string filePath, string printerName)
        {
            // These start null so that the finally block can tell which objects were actually
            // obtained before a failure.
            PP.Application pptApplication = null;
            PP.Presentations pptPresentations = null;
            PP.Presentation pptPresentation = null;

            try
            {
                // Failure to create the COM server is reported as RuntimeException, so Main maps
                // it to exit code 4 instead of -1.
                // Application is a CoClass interface: new starts the COM server on Windows.
                pptApplication = new PP.Application();
            }
            catch
            {
                throw new RuntimeException("Can't run application.");
            }

            try
            {
                // The collection is held in its own variable so that its wrapper can be released
                // explicitly in finally, instead of being left to the garbage collector.
                pptPresentations = pptApplication.Presentations;

                // The three flags are ReadOnly, Untitled and WithWindow, all false: the file opens
                // editable, keeps its name and shows no window.
                pptPresentation =
                    pptPresentations.Open(filePath,
                                          MSO.MsoTriState.msoFalse,
                                          MSO.MsoTriState.msoFalse,
                                          MSO.MsoTriState.msoFalse);
                if (pptPresentation == null)
                    throw new RuntimeException("Can't open file.");

                // 両側フィットさせます
                pptPresentation.PrintOptions.FitToPage = MSO.MsoTriState.msoTrue;

                // Foreground printing makes PrintOut return only after the job is handed over, so
                // Close and Quit in finally do not run while it is still printing.
                pptPresentation.PrintOptions.PrintInBackground = MSO.MsoTriState.msoFalse;
                // The name has already been matched exactly against the installed printers by
                // Main.
                pptPresentation.PrintOptions.ActivePrinter = printerName;
                // Arguments are From, To, PrintToFile, Copies and Collate: -1 for both bounds
                // keeps the defaults, the empty file name sends output to the printer, and one
                // collated copy is printed.
                pptPresentation.PrintOut(-1, -1, "", 1, MSO.MsoTriState.msoTrue);
            }
            finally
            {
                if (pptPresentation != null)
                {
                    // Close comes before release, because ReleaseComObject only drops this
                    // process's reference and does not close the document.
                    pptPresentation.Close();
                    if (System.Runtime.InteropServices.Marshal.IsComObject(pptPresentation))
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(pptPresentation);
                    pptPresentation = null;
                }

                if (pptPresentations != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(pptPresentations))
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(pptPresentations);
                    pptPresentations = null;
                }

                if (pptApplication != null)
                {
                    // Quit ends the application instance created above, so it does not keep
                    // running after this call.
                    pptApplication.Quit();
                    if (System.Runtime.InteropServices.Marshal.IsComObject(pptApplication))
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(pptApplication);
                    pptApplication = null;
                }
            }
        }
    }
}
