// Part of the Spire.PDF stand-in: a document's pages and their images. An image is decoded when it
// is a JPEG, or 8-bit grey or RGB pixels (plain or Flate-compressed); re-compressing writes it
// again as a JPEG of lower quality when that is smaller.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using iTextSharp.text.pdf;
using Spire.Pdf.Utilities;

namespace Spire.Pdf
{
    /// <summary>
    /// The pages are read once, when the file is loaded, and here they can only be counted, indexed
    /// and listed, unlike Spire.PDF's page collection, which can also add, insert and remove pages.
    /// </summary>
    public class PdfPageCollection : IEnumerable<PdfPageBase>
    {
        private readonly List<PdfPageBase> pages;

        internal PdfPageCollection(PdfReader reader)
        {
            pages = Enumerable.Range(1, reader.NumberOfPages).Select(n => new PdfPageBase(reader.GetPageN(n))).ToList();
        }

        public int Count => pages.Count;

        public PdfPageBase this[int index] => pages[index];

        public int IndexOf(PdfPageBase page) => pages.IndexOf(page);

        public IEnumerator<PdfPageBase> GetEnumerator() => pages.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PdfPageBase
    {
        private const long JpegQuality = 50;
        private readonly PdfDictionary page;
        private List<PrStream> images;

        internal PdfPageBase(PdfDictionary page)
        {
            this.page = page;
        }

        /// <summary>The page's images that can be decoded, in the order of its resources (forms included).</summary>
        internal PdfImageInfo[] GetImagesInfo()
        {
            var infos = new List<PdfImageInfo>();
            images = new List<PrStream>();
            foreach (PrStream stream in ImageStreams(page, new HashSet<PrStream>()))
            {
                Bitmap image = Decode(stream);
                if (image == null)
                    continue;
                images.Add(stream);
                infos.Add(new PdfImageInfo(image));
            }
            return infos.ToArray();
        }

        /// <summary>Writes the image (its index among GetImagesInfo's) again as a lower-quality JPEG; false when that is not smaller.</summary>
        public bool TryCompressImage(int index)
        {
            if (images == null)
                GetImagesInfo().ToList().ForEach(i => i.Image.Dispose());
            PrStream stream = images[index];
            byte[] jpeg;
            using (Bitmap image = Decode(stream))
            using (var mem = new MemoryStream())
            {
                var parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, JpegQuality);
                image.Save(mem, ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid), parameters);
                jpeg = mem.ToArray();
            }
            if (jpeg.Length >= stream.Length)
                return false;
            stream.SetData(jpeg, false);
            stream.Put(PdfName.Filter, PdfName.Dctdecode);
            stream.Remove(PdfName.Decodeparms);
            stream.Put(PdfName.Colorspace, PdfName.Devicergb);
            stream.Put(PdfName.Bitspercomponent, new PdfNumber(8));
            return true;
        }

        private static IEnumerable<PrStream> ImageStreams(PdfDictionary holder, HashSet<PrStream> seen)
        {
            var xObjects = PdfReader.GetPdfObject(PdfReader.GetPdfObject(holder.Get(PdfName.Resources)) is PdfDictionary resources ? resources.Get(PdfName.Xobject) : null) as PdfDictionary;
            if (xObjects == null)
                yield break;
            foreach (PdfName name in xObjects.Keys)
            {
                if (!(PdfReader.GetPdfObject(xObjects.Get(name)) is PrStream stream) || !seen.Add(stream))
                    continue;
                if (PdfName.Image.Equals(stream.Get(PdfName.Subtype)))
                    yield return stream;
                else if (PdfName.Form.Equals(stream.Get(PdfName.Subtype)))
                    foreach (PrStream inner in ImageStreams(stream, seen))
                        yield return inner;
            }
        }

        /// <summary>The image's pixels, or null when it is of a kind not decoded here.</summary>
        private static Bitmap Decode(PrStream stream)
        {
            PdfObject filter = PdfReader.GetPdfObject(stream.Get(PdfName.Filter));
            if (filter is PdfArray filters && filters.Size == 1)
                filter = PdfReader.GetPdfObject(filters[0]);
            int width = stream.GetAsNumber(PdfName.Width)?.IntValue ?? 0, height = stream.GetAsNumber(PdfName.Height)?.IntValue ?? 0;
            int components = Components(PdfReader.GetPdfObject(stream.Get(PdfName.Colorspace)));
            if (stream.Get(PdfName.Decode) != null || stream.GetAsNumber(PdfName.Bitspercomponent)?.IntValue != 8 || components == 0 || width <= 0 || height <= 0)
                return null;
            if (PdfName.Dctdecode.Equals(filter))
                using (var mem = new MemoryStream(PdfReader.GetStreamBytesRaw(stream)))
                using (Image jpeg = Image.FromStream(mem))
                    return new Bitmap(jpeg);
            if (filter != null && !PdfName.Flatedecode.Equals(filter))
                return null;
            byte[] pixels = PdfReader.GetStreamBytes(stream);
            if (pixels.Length < width * height * components)
                return null;
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            var row = new byte[width * 3];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int at = (y * width + x) * components;
                    row[x * 3] = pixels[at + components - 1];
                    row[x * 3 + 1] = pixels[at + components / 2];
                    row[x * 3 + 2] = pixels[at];
                }
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
            }
            bitmap.UnlockBits(data);
            return bitmap;
        }

        /// <summary>3 for RGB, 1 for grey (device or ICC based), 0 for any other colour space.</summary>
        private static int Components(PdfObject colorSpace)
        {
            if (PdfName.Devicergb.Equals(colorSpace))
                return 3;
            if (PdfName.Devicegray.Equals(colorSpace))
                return 1;
            if (colorSpace is PdfArray array && array.Size == 2 && PdfName.Iccbased.Equals(array[0]) && PdfReader.GetPdfObject(array[1]) is PdfDictionary icc)
            {
                int n = icc.GetAsNumber(PdfName.N)?.IntValue ?? 0;
                return n == 3 || n == 1 ? n : 0;
            }
            return 0;
        }
    }
}
