using System.Drawing;
using System.IO;

namespace CalbeDor
{
    internal static class ImageUtil
    {
        public static Image byteArrayToImage(byte[] data)
        {
            // The stream stays open: GDI+ reads from it for as long as the image lives.
            return Image.FromStream(new MemoryStream(data));
        }
    }
}
