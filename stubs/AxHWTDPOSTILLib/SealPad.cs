// Part of the seal-control stand-ins (AxHWTDPOSTILLib, AxHWTHRPOSTILLib, AxTrustStmapPdfLib and the
// iWebPDF add-in compile it as a linked file): the seals placed on a PDF that a viewer of the
// PdfiumViewer stand-in shows. Armed holds the seal readied; the next click on a page places it
// there (or on the pages it spans), and the viewer then shows a copy of the file as it was opened
// with the seals stamped in (iTextSharp); SaveTo writes the same into a PDF.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using iTextSharp.text.pdf;
using PdfDocument = PdfiumViewer.PdfDocument;
using PdfiumViewer;

namespace Stubs
{
    internal sealed class Seal
    {
        /// <summary>The note's name, given when it is placed.</summary>
        public string Name;
        public string Owner;
        public byte[] Image;
        /// <summary>The pages (1-based) it goes on; left 0, the page clicked.</summary>
        public int FirstPage, LastPage;
        /// <summary>Cut across the pages' right edges (骑缝章), a slice on each.</summary>
        public bool Riding;
        /// <summary>Its centre, in points from the top left of the page clicked.</summary>
        public PointF At;
        /// <summary>The SHA-256 of the file and the seal's place (Base64): what a signature of it signs.</summary>
        public string Digest;
        public string Signature, Certificate;
    }

    internal sealed class SealPad
    {
        private const float Width = 120;
        private readonly PdfViewer viewer;
        private string shown;
        /// <summary>The file as opened, read when the first seal is placed.</summary>
        private byte[] original;

        public SealPad(PdfViewer viewer)
        {
            this.viewer = viewer;
            viewer.Renderer.MouseClick += (s, e) => Place(e.Location);
        }

        /// <summary>The file opened (null: none).</summary>
        public string File { get; private set; }
        public Seal Armed { get; set; }
        public List<Seal> Seals { get; } = new List<Seal>();
        public event Action<Seal> Placed;

        public int PageCount => viewer.Document?.PageCount ?? 0;

        public Seal this[string name] => Seals.Find(s => s.Name == name);

        /// <summary>Shows the file; false when it can't be read.</summary>
        public bool Open(string path)
        {
            Close();
            try
            {
                viewer.Document = PdfDocument.Load(viewer, path);
            }
            catch (Exception)
            {
                return false;
            }
            File = path;
            return true;
        }

        public void Close()
        {
            viewer.Document?.Dispose();
            viewer.Document = null;
            File = null;
            original = null;
            Armed = null;
            Seals.Clear();
            Forget();
        }

        /// <summary>The name of the owner's seal after the one named ("": the first), "" after the last.</summary>
        public string Next(string owner, string name)
        {
            List<Seal> own = Seals.Where(s => s.Owner == owner).ToList();
            int i = own.FindIndex(s => s.Name == name) + 1;
            return i < own.Count ? own[i].Name : "";
        }

        /// <summary>A property of the seal named, as the HW seal controls tell their notes: 12 its type ("251", a seal), 38 its state ("2", signed).</summary>
        public string NoteValue(string name, int type)
        {
            Seal seal = this[name];
            return seal == null ? "" : type == 12 ? "251" : type == 38 && seal.Signature != null ? "2" : "";
        }

        /// <summary>Writes the file as opened with the seals stamped in to path (which may be the file itself); false when that fails.</summary>
        public bool SaveTo(string path)
        {
            try
            {
                string made = Stamped();
                System.IO.File.Delete(path);
                System.IO.File.Move(made, path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Place(Point at)
        {
            Seal seal = Armed;
            if (seal == null || File == null || !viewer.Renderer.PageAt(at, out int page, out PointF point))
                return;
            Armed = null;
            seal.At = point;
            if (seal.FirstPage == 0)
                seal.FirstPage = seal.LastPage = page + 1;
            seal.Name = $"Page{seal.FirstPage}.Seal{Seals.Count + 1}";
            original = original ?? System.IO.File.ReadAllBytes(File);
            using (var sha = SHA256.Create())
                seal.Digest = Convert.ToBase64String(sha.ComputeHash(original.Concat(Encoding.UTF8.GetBytes($"{seal.Name}:{seal.LastPage}:{point}")).ToArray()));
            Seals.Add(seal);
            string next = Stamped();
            viewer.Document.Dispose();
            viewer.Document = PdfDocument.Load(viewer, next);
            viewer.Renderer.Page = page;
            Forget();
            shown = next;
            Placed?.Invoke(seal);
        }

        private void Forget()
        {
            if (shown != null)
                System.IO.File.Delete(shown);
            shown = null;
        }

        /// <summary>A new file in the temp folder: the file as opened with the seals stamped in.</summary>
        private string Stamped()
        {
            string made = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            var reader = new PdfReader(original ?? System.IO.File.ReadAllBytes(File));
            using (var stream = new FileStream(made, FileMode.Create))
            {
                var stamper = new PdfStamper(reader, stream);
                foreach (Seal seal in Seals)
                {
                    var image = iTextSharp.text.Image.GetInstance(seal.Image);
                    float height = Width * image.Height / image.Width, slice = Width / (seal.LastPage - seal.FirstPage + 1);
                    image.ScaleAbsolute(Width, height);
                    for (int p = seal.FirstPage; p <= seal.LastPage; p++)
                    {
                        iTextSharp.text.Rectangle size = reader.GetPageSize(p);
                        PdfContentByte over = stamper.GetOverContent(p);
                        float y = size.Top - seal.At.Y - height / 2;
                        over.SaveState();
                        if (seal.Riding)
                        {
                            // slice k of the image on the k-th page, at its right edge
                            over.Rectangle(size.Right - slice, y, slice, height);
                            over.Clip();
                            over.NewPath();
                        }
                        image.SetAbsolutePosition(seal.Riding ? size.Right - slice * (p - seal.FirstPage + 1) : size.Left + seal.At.X - Width / 2, y);
                        over.AddImage(image);
                        over.RestoreState();
                    }
                }
                stamper.Close();
            }
            reader.Close();
            return made;
        }
    }
}
