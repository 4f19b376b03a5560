using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using Microsoft.Reporting.WinForms;

namespace SolleRia
{
    /// <summary>
    /// Prints a LocalReport without preview: the report is rendered to EMF pages in memory and
    /// each page is drawn on a PrintDocument. One instance prints one report.
    /// </summary>
    public class PrintReport
    {
        private List<Stream> pageStreams = new List<Stream>();
        private int currentPageIndex;

        /// <summary>
        /// Sends the report to the named printer, or to the default printer when printerName is
        /// empty. The page size is the report's own. A printer that does not exist throws.
        /// </summary>
        public void PrintToPrinter(LocalReport report, string printerName)
        {
            try
            {
                Export(report);
                if (pageStreams.Count == 0)
                {
                    return;
                }

                using (PrintDocument printDocument = new PrintDocument())
                {
                    if (!string.IsNullOrEmpty(printerName))
                    {
                        printDocument.PrinterSettings.PrinterName = printerName;
                    }
                    if (!printDocument.PrinterSettings.IsValid)
                    {
                        throw new InvalidOperationException("Printer not found: " + (string.IsNullOrEmpty(printerName) ? "(default printer)" : printerName));
                    }

                    currentPageIndex = 0;
                    printDocument.PrintPage += PrintPage;
                    printDocument.Print();
                }
            }
            finally
            {
                DisposeStreams();
            }
        }

        /// <summary>
        /// Renders every page of the report as an EMF image into its own memory stream.
        /// </summary>
        private void Export(LocalReport report)
        {
            string deviceInfo = "<DeviceInfo><OutputFormat>EMF</OutputFormat></DeviceInfo>";
            Warning[] warnings;

            pageStreams = new List<Stream>();
            report.Render("Image", deviceInfo, CreateStream, out warnings);

            foreach (Stream stream in pageStreams)
            {
                stream.Position = 0;
            }
        }

        private Stream CreateStream(string name, string fileNameExtension, Encoding encoding, string mimeType, bool willSeek)
        {
            Stream stream = new MemoryStream();
            pageStreams.Add(stream);
            return stream;
        }

        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            using (Metafile pageImage = new Metafile(pageStreams[currentPageIndex]))
            {
                // The page is drawn at its own size from the physical corner of the sheet, so the
                // printer's hard margins are taken back; a receipt is not stretched to a longer
                // paper length.
                e.Graphics.DrawImage(pageImage, e.PageBounds.Left - e.PageSettings.HardMarginX, e.PageBounds.Top - e.PageSettings.HardMarginY);
            }

            currentPageIndex++;
            e.HasMorePages = currentPageIndex < pageStreams.Count;
        }

        private void DisposeStreams()
        {
            foreach (Stream stream in pageStreams)
            {
                stream.Dispose();
            }
            pageStreams.Clear();
        }
    }
}
