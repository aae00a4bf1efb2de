// Stand-in for the PdfiumViewer library (not served), with the members 001 calls: the viewer
// control, its renderer (zoom, page) and the document (PdfDocument.cs). The renderer shows the
// pages one under another, each in a slot of the first page's size fitted by the zoom mode.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PdfiumViewer
{
    public enum PdfViewerZoomMode
    {
        FitHeight,
        FitWidth,
        FitBest
    }

    public class PdfViewer : UserControl
    {
        private PdfDocument document;

        public PdfViewer()
        {
            Renderer = new PdfRenderer { Dock = DockStyle.Fill };
            Controls.Add(Renderer);
        }

        public PdfRenderer Renderer { get; }

        /// <summary>The document shown (null: none). Setting it does not dispose the one before.</summary>
        public PdfDocument Document
        {
            get => document;
            set
            {
                document = value;
                Renderer.Load(value);
            }
        }

        public PdfViewerZoomMode ZoomMode
        {
            get => Renderer.ZoomMode;
            set => Renderer.ZoomMode = value;
        }

        /// <summary>This viewer has no toolbar.</summary>
        public bool ShowToolbar { get; set; }
    }

    /// <summary>
    /// Draws the pages under each other, scrolled by its own scroll bars: moving a window's contents
    /// (AutoScrollPosition) hung under Mono when the viewer was not on the program's first thread.
    /// </summary>
    public class PdfRenderer : Control
    {
        private const int Gap = 8;
        private readonly Dictionary<int, Bitmap> shown = new Dictionary<int, Bitmap>();
        private readonly VScrollBar vertical = new VScrollBar { Dock = DockStyle.Right, SmallChange = 40 };
        private readonly HScrollBar horizontal = new HScrollBar { Dock = DockStyle.Bottom, SmallChange = 40, Visible = false };
        private PdfDocument document;
        private PdfViewerZoomMode zoomMode = PdfViewerZoomMode.FitHeight;
        private double zoom = 1, scale;
        private int page;
        private Size slot;

        public PdfRenderer()
        {
            DoubleBuffered = true;
            BackColor = Color.FromArgb(230, 230, 230);
            vertical.ValueChanged += (sender, e) =>
            {
                page = vertical.Value / Stride;
                Invalidate();
            };
            horizontal.ValueChanged += (sender, e) => Invalidate();
            Controls.Add(vertical);
            Controls.Add(horizontal);
        }

        private int Stride => slot.Height + Gap;

        /// <summary>Times the zoom mode's fit.</summary>
        public double Zoom
        {
            get => zoom;
            set
            {
                zoom = value;
                Relayout();
            }
        }

        public PdfViewerZoomMode ZoomMode
        {
            get => zoomMode;
            set
            {
                zoomMode = value;
                Relayout();
            }
        }

        /// <summary>The page (0-based) at the top of the view; setting it scrolls there.</summary>
        public int Page
        {
            get => page;
            set
            {
                int wanted = document == null ? 0 : Math.Max(0, Math.Min(value, document.PageCount - 1));
                vertical.Value = Math.Min(wanted * Stride, Math.Max(0, vertical.Maximum - vertical.LargeChange + 1));
                page = wanted;
                Invalidate();
            }
        }

        /// <summary>The page (0-based) under a point of this control and that point on it, in points from its top left; false off the pages.</summary>
        public bool PageAt(Point at, out int page, out PointF point)
        {
            int stride = Stride, x = at.X - (horizontal.Visible ? Gap - horizontal.Value : Math.Max(Gap, (Width - vertical.Width - slot.Width) / 2)), y = at.Y + vertical.Value - Gap;
            page = Math.Max(0, y) / stride;
            point = new PointF((float)(x / scale), (float)((y - page * stride) / scale));
            return document != null && slot.Height > 0 && page < document.PageCount && x >= 0 && x < slot.Width && y >= 0 && y - page * stride < slot.Height;
        }

        internal void Load(PdfDocument value)
        {
            document = value;
            page = 0;
            Relayout();
        }

        private void Relayout()
        {
            Forget(shown.Keys.ToList());
            if (document == null)
            {
                vertical.Maximum = 0;
                horizontal.Visible = false;
                Invalidate();
                return;
            }
            SizeF size = document.PageSize;
            int viewWidth = Math.Max(1, Width - vertical.Width), viewHeight = Math.Max(1, Height);
            double width = Math.Max(1, viewWidth - 2 * Gap) / size.Width, height = Math.Max(1, viewHeight - 2 * Gap) / size.Height;
            scale = Math.Max(0.05, zoom * (zoomMode == PdfViewerZoomMode.FitWidth ? width : zoomMode == PdfViewerZoomMode.FitHeight ? height : Math.Min(width, height)));
            slot = new Size((int)(size.Width * scale), (int)(size.Height * scale));
            horizontal.Visible = slot.Width + 2 * Gap > viewWidth;
            horizontal.Maximum = slot.Width + 2 * Gap;
            horizontal.LargeChange = viewWidth;
            vertical.Maximum = document.PageCount * Stride + Gap;
            vertical.LargeChange = Math.Max(1, viewHeight - (horizontal.Visible ? horizontal.Height : 0));
            Page = page;
        }

        private void Forget(IEnumerable<int> pages)
        {
            foreach (int i in pages)
            {
                shown[i].Dispose();
                shown.Remove(i);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Relayout();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            vertical.Value = Math.Max(0, Math.Min(vertical.Value - e.Delta, vertical.Maximum - vertical.LargeChange + 1));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (document == null || slot.Height <= 0)
                return;
            int top = vertical.Value, first = top / Stride, last = Math.Min(document.PageCount - 1, (top + Height) / Stride);
            Forget(shown.Keys.Where(i => i < first || i > last).ToList());
            int x = horizontal.Visible ? Gap - horizontal.Value : Math.Max(Gap, (Width - vertical.Width - slot.Width) / 2);
            for (int i = first; i <= last; i++)
            {
                var rect = new Rectangle(x, Gap + i * Stride - top, slot.Width, slot.Height);
                e.Graphics.FillRectangle(Brushes.White, rect);
                if (!shown.TryGetValue(i, out Bitmap bitmap) && (bitmap = document.Render(i, scale)) != null)
                    shown[i] = bitmap;
                if (bitmap == null)
                    continue;
                // a page of another size than the first is fitted into the slot
                float fit = Math.Min(1f, Math.Min((float)slot.Width / bitmap.Width, (float)slot.Height / bitmap.Height));
                e.Graphics.DrawImage(bitmap, rect.X, rect.Y, bitmap.Width * fit, bitmap.Height * fit);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Forget(shown.Keys.ToList());
            base.Dispose(disposing);
        }
    }
}
