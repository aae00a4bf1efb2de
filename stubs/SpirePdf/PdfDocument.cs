// Stand-in for the Spire.PDF library (not served), with the members 001 calls, on
// iTextSharp.LGPLv2.Core: a PDF document loaded from a file, its document information, its pages
// (PdfPageBase.cs: their images re-compressed) and saving it whole or as an incremental update.
using System;
using System.IO;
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
            Pages = new PdfPageCollection(reader);
        }

        public PdfFileInfo FileInfo { get; } = new PdfFileInfo();

        /// <summary>The pages (null before a file is loaded).</summary>
        public PdfPageCollection Pages { get; private set; }

        /// <summary>Writes the document with its changes: appended to the file loaded as an update, or whole (FileInfo.IncrementalUpdate).</summary>
        public void SaveToFile(string fileName)
        {
            using (var stream = new FileStream(fileName, FileMode.Create))
                new PdfStamper(reader, stream, '\0', FileInfo.IncrementalUpdate).Close();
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

    public class PdfFileInfo
    {
        /// <summary>Saving appends the changes to the file loaded (the default) instead of writing it whole.</summary>
        public bool IncrementalUpdate { get; set; } = true;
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
