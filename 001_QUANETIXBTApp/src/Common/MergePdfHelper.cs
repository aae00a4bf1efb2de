using System;
using System.IO;
using System.Linq;

namespace QUANETIX.BT.Common
{
    public static class MergePdfHelper
    {
        /// <summary>Merges the folder's PDFs, in the order of their names, into one file.</summary>
        public static void MergePdfFiles(string sourceDirectory, string outputPdfPath)
        {
            PDFHelperByITextSharp.MergePdf(Directory.GetFiles(sourceDirectory, "*.pdf").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => new Mark { Title = Path.GetFileNameWithoutExtension(f), FilePath = f }).ToList(), outputPdfPath);
        }
    }
}
