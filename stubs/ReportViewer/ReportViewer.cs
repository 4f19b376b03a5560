// Stand-in for Microsoft ReportViewer (Microsoft.Reporting.WinForms), which the NuGet mirror does
// not serve: the WinForms viewer control. RefreshReport lays out its LocalReport as plain pages
// (see LocalReport) and the control paints them, zoomed as ZoomMode says; a processing error is
// shown as text in the control instead of the pages.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public enum DisplayMode
    {
        /// <summary>Each page drawn as a sheet of paper on a grey background.</summary>
        PrintLayout
    }

    public enum ZoomMode
    {
        /// <summary>A whole page fits in the control.</summary>
        FullPage,

        /// <summary>The page width fits the control's width.</summary>
        PageWidth,

        /// <summary>ZoomPercent of the real size.</summary>
        Percent
    }

    public class ReportViewer : ScrollableControl
    {
        /// <summary>Space around the pages in PrintLayout, in points.</summary>
        private const float Gap = 10f;

        private ReportLayout layout;
        private string processingError;
        private DisplayMode? displayMode;
        private ZoomMode zoomMode = ZoomMode.Percent;
        private int zoomPercent = 100;

        public ReportViewer()
        {
            LocalReport = new LocalReport();
            AutoScroll = true;
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.White;
        }

        public LocalReport LocalReport { get; private set; }

        public ZoomMode ZoomMode
        {
            get { return zoomMode; }
            set
            {
                zoomMode = value;
                UpdateView();
            }
        }

        public int ZoomPercent
        {
            get { return zoomPercent; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", "ZoomPercent must be greater than 0.");
                }
                zoomPercent = value;
                UpdateView();
            }
        }

        public void SetDisplayMode(DisplayMode mode)
        {
            displayMode = mode;
            UpdateView();
        }

        /// <summary>
        /// Processes the report again with its current definition, parameters and data.
        /// </summary>
        public void RefreshReport()
        {
            ClearPages();
            try
            {
                layout = LocalReport.CreateLayout(new XElement("DeviceInfo"), new List<Warning>());
            }
            catch (Exception ex)
            {
                processingError = "An error occurred during local report processing." + Environment.NewLine + ex.Message;
            }
            UpdateView();
        }

        /// <summary>
        /// Drops the report and starts with a new, empty LocalReport.
        /// </summary>
        public void Reset()
        {
            ClearPages();
            LocalReport = new LocalReport();
            UpdateView();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;

            if (processingError != null)
            {
                TextRenderer.DrawText(g, processingError, Font, ClientRectangle, Color.DarkRed, TextFormatFlags.WordBreak | TextFormatFlags.Left | TextFormatFlags.Top);
                return;
            }
            if (layout == null)
            {
                return;
            }

            bool printLayout = displayMode == DisplayMode.PrintLayout;
            g.Clear(printLayout ? Color.Gray : Color.White);

            float zoom = Zoom(g.DpiX, g.DpiY);
            float gap = printLayout ? Gap : 0f;
            // Pages are drawn in points: scrolled in pixels, then scaled by zoom and the screen's
            // pixels per point.
            g.PageUnit = GraphicsUnit.Pixel;
            g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            g.ScaleTransform(zoom * g.DpiX / 72f, zoom * g.DpiY / 72f);

            float top = gap;
            for (int page = 0; page < layout.PageCount; page++)
            {
                var state = g.Save();
                g.TranslateTransform(gap, top);
                layout.DrawPage(g, page);
                if (printLayout)
                {
                    using (Pen edge = new Pen(Color.Black, 0))
                    {
                        g.DrawRectangle(edge, 0, 0, layout.PageWidth, layout.PageHeight);
                    }
                }
                g.Restore(state);
                top += layout.PageHeight + gap;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearPages();
            }
            base.Dispose(disposing);
        }

        private void ClearPages()
        {
            if (layout != null)
            {
                layout.Dispose();
                layout = null;
            }
            processingError = null;
        }

        /// <summary>
        /// Scale of the drawing in points: 1 = real size.
        /// </summary>
        private float Zoom(float dpiX, float dpiY)
        {
            float gap = displayMode == DisplayMode.PrintLayout ? Gap : 0f;
            float availableWidth = ClientSize.Width * 72f / dpiX;
            float availableHeight = ClientSize.Height * 72f / dpiY;
            float widthZoom = (availableWidth - 2 * gap) / layout.PageWidth;
            float heightZoom = (availableHeight - 2 * gap) / layout.PageHeight;
            float zoom;
            switch (zoomMode)
            {
                case ZoomMode.PageWidth:
                    zoom = widthZoom;
                    break;
                case ZoomMode.FullPage:
                    zoom = Math.Min(widthZoom, heightZoom);
                    break;
                default:
                    zoom = zoomPercent / 100f;
                    break;
            }
            return zoom > 0.01f ? zoom : 0.01f;
        }

        /// <summary>
        /// Sets the scrollable size for the pages at the current zoom and repaints.
        /// </summary>
        private void UpdateView()
        {
            if (layout == null)
            {
                AutoScrollMinSize = Size.Empty;
            }
            else
            {
                float dpiX = 96f;
                float dpiY = 96f;
                if (IsHandleCreated)
                {
                    using (Graphics g = CreateGraphics())
                    {
                        dpiX = g.DpiX;
                        dpiY = g.DpiY;
                    }
                }
                float zoom = Zoom(dpiX, dpiY);
                float gap = displayMode == DisplayMode.PrintLayout ? Gap : 0f;
                float width = (layout.PageWidth + 2 * gap) * zoom;
                float height = ((layout.PageHeight + gap) * layout.PageCount + gap) * zoom;
                AutoScrollMinSize = new Size((int)Math.Ceiling(width / 72f * dpiX), (int)Math.Ceiling(height / 72f * dpiY));
            }
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (zoomMode != ZoomMode.Percent)
            {
                UpdateView();
            }
        }
    }
}
