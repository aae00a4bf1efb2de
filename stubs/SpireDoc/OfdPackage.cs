// Part of the Spire.Doc stand-in: the plainest OFD package (GB/T 33190) made from a PDF,
// one page per PDF page, each page an image of that page at its own size.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using Docnet.Core;
using Docnet.Core.Models;

namespace Spire.Doc
{
    internal static class OfdPackage
    {
        private const string Ns = "xmlns:ofd=\"http://www.ofdspec.org/2016\"";
        private const double Scale = 2.0; // 144 DPI images
        private static readonly object pdfium = new object();

        public static byte[] FromPdf(byte[] pdf)
        {
            using (var mem = new MemoryStream())
            {
                using (var zip = new ZipArchive(mem, ZipArchiveMode.Create, true))
                {
                    var pages = new StringBuilder();
                    var media = new StringBuilder();
                    int count;
                    double firstW = 210, firstH = 297;
                    lock (pdfium)
                    using (var reader = DocLib.Instance.GetDocReader(pdf, new PageDimensions(Scale)))
                    {
                        count = reader.GetPageCount();
                        for (int i = 0; i < count; i++)
                        {
                            using (var page = reader.GetPageReader(i))
                            {
                                int pw = page.GetPageWidth(), ph = page.GetPageHeight();
                                double w = Math.Round(pw / Scale * 25.4 / 72, 2), h = Math.Round(ph / Scale * 25.4 / 72, 2);
                                if (i == 0) { firstW = w; firstH = h; }
                                Put(zip, "Doc_0/Res/page" + i + ".png", Png(page.GetImage(), pw, ph));
                                int mediaId = 1000 + i * 3, layerId = mediaId + 1, imageId = mediaId + 2;
                                media.Append("<ofd:MultiMedia ID=\"" + mediaId + "\" Type=\"Image\" Format=\"PNG\"><ofd:MediaFile>page" + i + ".png</ofd:MediaFile></ofd:MultiMedia>");
                                pages.Append("<ofd:Page ID=\"" + (i + 1) + "\" BaseLoc=\"Pages/Page_" + i + "/Content.xml\"/>");
                                string box = "0 0 " + w + " " + h;
                                Put(zip, "Doc_0/Pages/Page_" + i + "/Content.xml", Xml("<ofd:Page " + Ns + "><ofd:Area><ofd:PhysicalBox>" + box
                                    + "</ofd:PhysicalBox></ofd:Area><ofd:Content><ofd:Layer ID=\"" + layerId + "\"><ofd:ImageObject ID=\"" + imageId
                                    + "\" Boundary=\"" + box + "\" CTM=\"" + w + " 0 0 " + h + " 0 0\" ResourceID=\"" + mediaId + "\"/></ofd:Layer></ofd:Content></ofd:Page>"));
                            }
                        }
                    }
                    Put(zip, "OFD.xml", Xml("<ofd:OFD " + Ns + " Version=\"1.0\" DocType=\"OFD\"><ofd:DocBody><ofd:DocInfo><ofd:DocID>" + Guid.NewGuid().ToString("N")
                        + "</ofd:DocID><ofd:CreationDate>" + DateTime.Now.ToString("yyyy-MM-dd") + "</ofd:CreationDate></ofd:DocInfo><ofd:DocRoot>Doc_0/Document.xml</ofd:DocRoot></ofd:DocBody></ofd:OFD>"));
                    Put(zip, "Doc_0/Document.xml", Xml("<ofd:Document " + Ns + "><ofd:CommonData><ofd:MaxUnitID>" + (1000 + count * 3) + "</ofd:MaxUnitID><ofd:PageArea><ofd:PhysicalBox>0 0 "
                        + firstW + " " + firstH + "</ofd:PhysicalBox></ofd:PageArea><ofd:DocumentRes>DocumentRes.xml</ofd:DocumentRes></ofd:CommonData><ofd:Pages>" + pages + "</ofd:Pages></ofd:Document>"));
                    Put(zip, "Doc_0/DocumentRes.xml", Xml("<ofd:Res " + Ns + " BaseLoc=\"Res\"><ofd:MultiMedias>" + media + "</ofd:MultiMedias></ofd:Res>"));
                }
                return mem.ToArray();
            }
        }

        private static string Xml(string body)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + body;
        }

        private static void Put(ZipArchive zip, string name, string text)
        {
            Put(zip, name, new UTF8Encoding(false).GetBytes(text));
        }

        private static void Put(ZipArchive zip, string name, byte[] data)
        {
            using (var s = zip.CreateEntry(name).Open()) s.Write(data, 0, data.Length);
        }

        // pdfium gives BGRA rows with a transparent background: lay them on white
        private static byte[] Png(byte[] bgra, int width, int height)
        {
            using (var src = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            using (var dst = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            using (var mem = new MemoryStream())
            {
                var data = src.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < height; y++)
                    Marshal.Copy(bgra, y * width * 4, data.Scan0 + y * data.Stride, width * 4);
                src.UnlockBits(data);
                using (var g = Graphics.FromImage(dst))
                {
                    g.Clear(Color.White);
                    g.DrawImage(src, 0, 0, width, height);
                }
                dst.Save(mem, ImageFormat.Png);
                return mem.ToArray();
            }
        }
    }
}
