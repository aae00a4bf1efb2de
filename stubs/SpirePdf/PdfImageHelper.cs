// Part of the Spire.PDF stand-in: the images of a page (see PdfPageBase.cs).
using System.Drawing;

namespace Spire.Pdf.Utilities
{
    public class PdfImageHelper
    {
        public PdfImageInfo[] GetImagesInfo(PdfPageBase page) => page.GetImagesInfo();
    }

    public class PdfImageInfo
    {
        internal PdfImageInfo(Image image)
        {
            Image = image;
        }

        /// <summary>The decoded image; the caller disposes it.</summary>
        public Image Image { get; }
    }
}
