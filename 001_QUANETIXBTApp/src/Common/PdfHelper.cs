/*
 * Turns a Word file into a PDF with Spire.Doc. On any exception it logs the error and answers
 * false instead of throwing, so callers only need to check the result.
 */
using System;

namespace QUANETIX.BT.Common
{
    public static class PdfHelper
    {
        /// <summary>Converts the Word file to PDF (Spire.Doc); false when that fails.</summary>
        public static bool WordToPDF(string wordPath, string pdfPath)
        {
            try
            {
                var document = new Spire.Doc.Document();
                document.LoadFromFile(wordPath);
                document.SaveToFile(pdfPath, Spire.Doc.FileFormat.PDF);
                document.Close();
                return true;
            }
            catch (Exception ex)
            {
                // The whole exception text, stack trace included, goes to the log.
                LogManager.Instance.Error("Word转PDF", ex.ToString());
                return false;
            }
        }
    }
}
