// Part of the PdfiumViewer stand-in: a PDF file opened for rendering, its pages drawn by pdfium
// through Docnet.Core. Dispose releases the file.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Docnet.Core;
using Docnet.Core.Models;
using Docnet.Core.Readers;

namespace PdfiumViewer
{
    public class PdfDocument : IDisposable
    {
        private static readonly object pdfium = new object();
        private readonly string path;
        private IDocReader reader;
        private double readerScale;

        private PdfDocument(string path)
        {
            this.path = path;
            lock (pdfium)
            {
                reader = DocLib.Instance.GetDocReader(path, new PageDimensions(readerScale = 1));
                PageCount = reader.GetPageCount();
                using (IPageReader page = reader.GetPageReader(0))
                    PageSize = new SizeF(page.GetPageWidth(), page.GetPageHeight());
            }
        }

        /// <summary>Opens the file; a file pdfium cannot read throws.</summary>
        public static PdfDocument Load(IWin32Window owner, string path) => new PdfDocument(path);

        public int PageCount { get; }

        /// <summary>The first page's size in points; the viewer gives every page this slot.</summary>
        internal SizeF PageSize { get; }

        /// <summary>The page (0-based) at scale pixels per point, laid on white.</summary>
        internal Bitmap Render(int page, double scale)
        {
            lock (pdfium)
            {
                if (reader == null)
                    return null;
                if (scale != readerScale)
                {
                    reader.Dispose();
                    reader = DocLib.Instance.GetDocReader(path, new PageDimensions(readerScale = scale));
                }
                using (IPageReader pageReader = reader.GetPageReader(page))
                {
                    int w = pageReader.GetPageWidth(), h = pageReader.GetPageHeight();
                    byte[] bgra = pageReader.GetImage();
                    var bitmap = new Bitmap(w, h, PixelFormat.Format32bppArgb);
                    BitmapData data = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                    for (int y = 0; y < h; y++)
                        Marshal.Copy(bgra, y * w * 4, data.Scan0 + y * data.Stride, w * 4);
                    bitmap.UnlockBits(data);
                    return bitmap;
                }
            }
        }

        public void Dispose()
        {
            lock (pdfium)
            {
                reader?.Dispose();
                reader = null;
            }
        }
    }
}
