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

    public class PdfRenderer : Panel
    {
        private const int Gap = 8;
        private readonly Dictionary<int, Bitmap> shown = new Dictionary<int, Bitmap>();
        private PdfDocument document;
        private PdfViewerZoomMode zoomMode = PdfViewerZoomMode.FitHeight;
        private double zoom = 1, scale;
        private int page;
        private Size slot;

        public PdfRenderer()
        {
            AutoScroll = true;
            DoubleBuffered = true;
            BackColor = Color.FromArgb(230, 230, 230);
        }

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
                page = document == null ? 0 : Math.Max(0, Math.Min(value, document.PageCount - 1));
                AutoScrollPosition = new Point(-AutoScrollPosition.X, page * (slot.Height + Gap));
                Invalidate();
            }
        }

        /// <summary>The page (0-based) under a point of this control and that point on it, in points from its top left; false off the pages.</summary>
        public bool PageAt(Point at, out int page, out PointF point)
        {
            int stride = slot.Height + Gap, x = at.X - AutoScrollPosition.X - Math.Max(Gap, (ClientSize.Width - slot.Width) / 2), y = at.Y - AutoScrollPosition.Y - Gap;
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
                AutoScrollMinSize = Size.Empty;
                Invalidate();
                return;
            }
            SizeF size = document.PageSize;
            double width = Math.Max(1, Width - SystemInformation.VerticalScrollBarWidth - 2 * Gap) / size.Width,
                height = Math.Max(1, Height - 2 * Gap) / size.Height;
            scale = Math.Max(0.05, zoom * (zoomMode == PdfViewerZoomMode.FitWidth ? width : zoomMode == PdfViewerZoomMode.FitHeight ? height : Math.Min(width, height)));
            slot = new Size((int)(size.Width * scale), (int)(size.Height * scale));
            AutoScrollMinSize = new Size(slot.Width + 2 * Gap, document.PageCount * (slot.Height + Gap) + Gap);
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

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            if (se.ScrollOrientation == ScrollOrientation.VerticalScroll && document != null)
                page = Math.Min(se.NewValue / (slot.Height + Gap), document.PageCount - 1);
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            Page -= Math.Sign(e.Delta);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (document == null || slot.Height <= 0)
                return;
            int stride = slot.Height + Gap, first = -AutoScrollPosition.Y / stride, last = Math.Min(document.PageCount - 1, (-AutoScrollPosition.Y + Height) / stride);
            Forget(shown.Keys.Where(i => i < first || i > last).ToList());
            int x = AutoScrollPosition.X + Math.Max(Gap, (ClientSize.Width - slot.Width) / 2);
            for (int i = first; i <= last; i++)
            {
                var rect = new Rectangle(x, AutoScrollPosition.Y + Gap + i * stride, slot.Width, slot.Height);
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
