// Stand-in for Microsoft ReportViewer (Microsoft.Reporting.WinForms), which the NuGet mirror does
// not serve: the plain page layout of a local report (external images, then text lines wrapped to
// the page width), drawn on any Graphics whose world unit is the point: EMF or raster pages and the
// viewer control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Microsoft.Reporting.WinForms
{
    internal sealed class ReportLayout : IDisposable
    {
        private sealed class Item
        {
            public string Text;
            public bool Bold;
            public Image Image;
            public float Width;
            public float Height;
        }

        /// <summary>
        /// Text is always 8-point Arial and each picture is at most one inch high in this stub,
        /// whatever the report definition says; the real ReportViewer lays out each report item
        /// with the position, size, font and sizing that the definition gives it.
        /// </summary>
        private const float FontSize = 8f;
        private const float ImageMaxHeight = 72f;

        private readonly float marginLeft;
        private readonly float marginTop;
        private readonly float contentWidth;
        private readonly float contentHeight;
        // Fonts are sized in world units, so that the drawing's transform alone maps points to
        // device pixels.
        private readonly Font regularFont = new Font("Arial", FontSize, FontStyle.Regular, GraphicsUnit.World);
        private readonly Font boldFont = new Font("Arial", FontSize, FontStyle.Bold, GraphicsUnit.World);
        private readonly Bitmap measureBitmap = new Bitmap(1, 1);
        private readonly Graphics measure;
        private readonly List<List<Item>> pages = new List<List<Item>> { new List<Item>() };
        private float filledHeight;

        /// <summary>
        /// All sizes in points.
        /// </summary>
        public ReportLayout(float pageWidth, float pageHeight, float marginLeft, float marginTop, float marginRight, float marginBottom)
        {
            // A page size of zero or less falls back to 8.5 by 11 inches, which is the default
            // page size of the report definition language.
            PageWidth = pageWidth > 0 ? pageWidth : 8.5f * 72f;
            PageHeight = pageHeight > 0 ? pageHeight : 11f * 72f;
            this.marginLeft = marginLeft;
            this.marginTop = marginTop;
            contentWidth = PageWidth - marginLeft - marginRight > 0 ? PageWidth - marginLeft - marginRight : PageWidth;
            contentHeight = PageHeight - marginTop - marginBottom > 0 ? PageHeight - marginTop - marginBottom : PageHeight;
            measure = Graphics.FromImage(measureBitmap);
            measure.PageUnit = GraphicsUnit.Pixel;
        }

        public float PageWidth { get; private set; }

        public float PageHeight { get; private set; }

        public int PageCount
        {
            get { return pages.Count; }
        }

        /// <summary>
        /// Adds the text, wrapped to the page width; line breaks in it start new lines.
        /// </summary>
        public void AddText(string text, bool bold)
        {
            Font font = bold ? boldFont : regularFont;
            float lineHeight = font.Size * font.FontFamily.GetLineSpacing(font.Style) / font.FontFamily.GetEmHeight(font.Style);
            foreach (string line in Wrap(text ?? "", font))
            {
                Add(new Item { Text = line, Bold = bold, Height = lineHeight });
            }
        }

        /// <summary>
        /// Adds the picture of a file path or file URI, scaled down to the page width and to one
        /// inch of height. A missing or unreadable file only adds a warning.
        /// </summary>
        public void AddImage(string location, List<Warning> warnings)
        {
            Image image;
            try
            {
                Uri uri;
                string path = Uri.TryCreate(location, UriKind.Absolute, out uri) && uri.IsFile ? uri.LocalPath : location;
                image = Image.FromFile(path);
            }
            catch (Exception ex) when (ex is IOException || ex is OutOfMemoryException || ex is ArgumentException || ex is UnauthorizedAccessException || ex is NotSupportedException)
            {
                warnings.Add(new Warning()); // the external image could not be loaded
                return;
            }

            float width = image.Width / image.HorizontalResolution * 72f;
            float height = image.Height / image.VerticalResolution * 72f;
            float scale = Math.Min(1f, Math.Min(contentWidth / width, ImageMaxHeight / height));
            Add(new Item { Image = image, Width = width * scale, Height = height * scale });
        }

        /// <summary>
        /// Draws one page with its top-left corner at the origin; g's world unit must be the point.
        /// </summary>
        public void DrawPage(Graphics g, int pageIndex)
        {
            g.FillRectangle(Brushes.White, 0, 0, PageWidth, PageHeight);
            float y = marginTop;
            foreach (Item item in pages[pageIndex])
            {
                if (item.Image != null)
                {
                    g.DrawImage(item.Image, marginLeft, y, item.Width, item.Height);
                }
                else
                {
                    g.DrawString(item.Text, item.Bold ? boldFont : regularFont, Brushes.Black, marginLeft, y, StringFormat.GenericTypographic);
                }
                y += item.Height;
            }
        }

        /// <summary>
        /// Writes one page in the given format (EMF, PNG, BMP, JPEG, GIF or TIFF) into the stream
        /// that getStream(extension, mimeType) returns.
        /// </summary>
        public void WritePage(int pageIndex, string outputFormat, float dpiX, float dpiY, Func<string, string, Stream> getStream)
        {
            if (outputFormat == "EMF")
            {
                Stream emfStream = getStream("emf", "image/x-emf");
                long startLength = emfStream.CanSeek ? emfStream.Length : -1;
                using (Bitmap reference = new Bitmap(1, 1))
                using (Graphics referenceGraphics = Graphics.FromImage(reference))
                {
                    // The reference graphics is busy while its HDC is out, so its resolution is read first.
                    float referenceDpiX = referenceGraphics.DpiX;
                    float referenceDpiY = referenceGraphics.DpiY;
                    IntPtr hdc = referenceGraphics.GetHdc();
                    try
                    {
                        using (Metafile metafile = new Metafile(emfStream, hdc, new RectangleF(0, 0, PageWidth, PageHeight), MetafileFrameUnit.Point, EmfType.EmfPlusDual))
                        using (Graphics g = Graphics.FromImage(metafile))
                        {
                            g.PageUnit = GraphicsUnit.Pixel;
                            g.ScaleTransform(referenceDpiX / 72f, referenceDpiY / 72f);
                            DrawPage(g, pageIndex);
                        }
                    }
                    finally
                    {
                        referenceGraphics.ReleaseHdc(hdc);
                    }
                }
                if (emfStream.CanSeek && emfStream.Length == startLength)
                {
                    // GDI+ without metafile recording (e.g. libgdiplus under Mono) writes nothing.
                    throw new NotSupportedException("EMF pages cannot be recorded on this system; render the Image format with OutputFormat PNG instead.");
                }
                return;
            }

            ImageFormat format;
            string extension;
            string mimeType;
            switch (outputFormat)
            {
                case "PNG": format = ImageFormat.Png; extension = "png"; mimeType = "image/png"; break;
                case "BMP": format = ImageFormat.Bmp; extension = "bmp"; mimeType = "image/bmp"; break;
                case "JPEG": format = ImageFormat.Jpeg; extension = "jpg"; mimeType = "image/jpeg"; break;
                case "GIF": format = ImageFormat.Gif; extension = "gif"; mimeType = "image/gif"; break;
                case "TIFF": format = ImageFormat.Tiff; extension = "tif"; mimeType = "image/tiff"; break;
                default: throw new ArgumentException("Image output format '" + outputFormat + "' is not supported.");
            }

            Stream stream = getStream(extension, mimeType);
            int pixelWidth = Math.Max(1, (int)Math.Ceiling(PageWidth / 72f * dpiX));
            int pixelHeight = Math.Max(1, (int)Math.Ceiling(PageHeight / 72f * dpiY));
            using (Bitmap bitmap = new Bitmap(pixelWidth, pixelHeight))
            {
                bitmap.SetResolution(dpiX, dpiY);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    g.PageUnit = GraphicsUnit.Pixel;
                    g.ScaleTransform(dpiX / 72f, dpiY / 72f);
                    DrawPage(g, pageIndex);
                }
                bitmap.Save(stream, format);
            }
        }

        public void Dispose()
        {
            foreach (Item item in pages.SelectMany(p => p))
            {
                if (item.Image != null)
                {
                    item.Image.Dispose();
                }
            }
            measure.Dispose();
            measureBitmap.Dispose();
            regularFont.Dispose();
            boldFont.Dispose();
        }

        private void Add(Item item)
        {
            if (filledHeight + item.Height > contentHeight && pages[pages.Count - 1].Count > 0)
            {
                pages.Add(new List<Item>());
                filledHeight = 0;
            }
            pages[pages.Count - 1].Add(item);
            filledHeight += item.Height;
        }

        private IEnumerable<string> Wrap(string text, Font font)
        {
            foreach (string paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                string line = "";
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (Fits(candidate, font))
                    {
                        line = candidate;
                        continue;
                    }
                    if (line.Length > 0)
                    {
                        yield return line;
                    }

                    // A word wider than the page is cut where it stops fitting.
                    string rest = word;
                    while (rest.Length > 1 && !Fits(rest, font))
                    {
                        int length = rest.Length - 1;
                        while (length > 1 && !Fits(rest.Substring(0, length), font))
                        {
                            length--;
                        }
                        yield return rest.Substring(0, length);
                        rest = rest.Substring(length);
                    }
                    line = rest;
                }
                yield return line;
            }
        }

        private bool Fits(string text, Font font)
        {
            return measure.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic).Width <= contentWidth;
        }
    }

    /// <summary>
    /// Turns a data source value into text columns and rows.
    /// </summary>
    internal static class DataRows
    {
        public static List<string[]> Read(object value, out string[] columns)
        {
            List<string[]> rows = new List<string[]>();
            DataTable table = value as DataTable;
            if (table != null)
            {
                columns = table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState != DataRowState.Deleted)
                    {
                        rows.Add(row.ItemArray.Select(Text).ToArray());
                    }
                }
                return rows;
            }

            if (value == null)
            {
                columns = new string[0];
                return rows;
            }

            IEnumerable list = value as IEnumerable;
            if (list == null || value is string)
            {
                throw new ArgumentException("The value of a report data source must be a DataTable or a list of objects.");
            }

            List<object> items = list.Cast<object>().ToList();
            object first = items.FirstOrDefault(i => i != null);
            PropertyInfo[] properties = first == null
                ? new PropertyInfo[0]
                : first.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToArray();
            columns = properties.Select(p => p.Name).ToArray();
            foreach (object item in items)
            {
                rows.Add(properties.Select(p => p.DeclaringType.IsInstanceOfType(item) ? Text(p.GetValue(item, null)) : "").ToArray());
            }
            return rows;
        }

        private static string Text(object value)
        {
            return value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }
}
