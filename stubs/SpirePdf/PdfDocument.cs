// Stand-in for the Spire.PDF library (not served), with the members 001 calls, on
// iTextSharp.LGPLv2.Core: a PDF document loaded from a file, and its document information.
using System;
using iTextSharp.text.pdf;

namespace Spire.Pdf
{
    public class PdfDocument : IDisposable
    {
        private PdfReader reader;

        public void LoadFromFile(string fileName)
        {
            reader?.Close();
            reader = new PdfReader(fileName);
        }

        /// <summary>The document's information dictionary (null before a file is loaded).</summary>
        public PdfDocumentInformation DocumentInformation => reader == null ? null : new PdfDocumentInformation(reader);

        public void Close() => Dispose();

        public void Dispose()
        {
            reader?.Close();
            reader = null;
        }
    }

    public class PdfDocumentInformation
    {
        private readonly PdfReader reader;

        internal PdfDocumentInformation(PdfReader reader)
        {
            this.reader = reader;
        }

        /// <summary>The Author entry; "" when the document has none.</summary>
        public string Author => reader.Info.TryGetValue("Author", out string author) ? author : string.Empty;
    }
}
