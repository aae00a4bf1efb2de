using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.util;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace QUANETIX.BT.Common
{
    /// <summary>PDF page counts, merging and watermarks, with iTextSharp.</summary>
    public static class PDFHelperByITextSharp
    {
        /// <summary>A font with Chinese glyphs: SimSun on Windows, else WenQuanYi Zen Hei (fonts-wqy-zenhei).</summary>
        internal static BaseFont ChineseFont()
        {
            string file = new[] { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Fonts", "simsun.ttc"), "/usr/share/fonts/truetype/wqy/wqy-zenhei.ttc" }.First(File.Exists);
            return BaseFont.CreateFont(file + ",0", BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
        }

        /// <summary>The file's page count; a file that is no PDF throws.</summary>
        public static int GetPageCount(string pdfPath)
        {
            var reader = new PdfReader(new RandomAccessFileOrArray(pdfPath), null);
            try
            {
                return reader.NumberOfPages;
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Writes the files' pages one after another, in the list's order, into a new file; each
        /// file's first page gets a bookmark with its title.
        /// </summary>
        public static void MergePdf(List<Mark> marks, string outputPdfPath)
        {
            var document = new Document();
            using (var stream = new FileStream(outputPdfPath, FileMode.Create))
            {
                var copy = new PdfCopy(document, stream);
                document.Open();
                var outlines = new List<INullValueDictionary<string, object>>();
                int first = 1;
                foreach (Mark mark in marks)
                {
                    var reader = new PdfReader(mark.FilePath);
                    outlines.Add(new NullValueDictionary<string, object> { ["Title"] = mark.Title, ["Action"] = "GoTo", ["Page"] = first + " Fit" });
                    for (int i = 1; i <= reader.NumberOfPages; i++)
                        copy.AddPage(copy.GetImportedPage(reader, i));
                    first += reader.NumberOfPages;
                    copy.FreeReader(reader);
                    reader.Close();
                }
                copy.Outlines = outlines;
                document.Close();
            }
        }

        /// <summary>Stamps the text across the middle of every page of the file, in place; (false, why) when that fails.</summary>
        public static Tuple<bool, string> SetWaterMark(string pdfPath, string watermarkText)
        {
            try
            {
                var reader = new PdfReader(File.ReadAllBytes(pdfPath));
                using (var stream = new MemoryStream())
                {
                    var stamper = new PdfStamper(reader, stream);
                    BaseFont font = ChineseFont();
                    var gState = new PdfGState { FillOpacity = 0.2f };
                    for (int i = 1; i <= reader.NumberOfPages; i++)
                    {
                        Rectangle size = reader.GetPageSizeWithRotation(i);
                        PdfContentByte over = stamper.GetOverContent(i);
                        over.SaveState();
                        over.SetGState(gState);
                        over.BeginText();
                        over.SetFontAndSize(font, 48);
                        over.SetColorFill(BaseColor.Gray);
                        over.ShowTextAligned(Element.ALIGN_CENTER, watermarkText, size.Width / 2, size.Height / 2, 45);
                        over.EndText();
                        over.RestoreState();
                    }
                    stamper.Close();
                    reader.Close();
                    File.WriteAllBytes(pdfPath, stream.ToArray());
                }
                return Tuple.Create(true, string.Empty);
            }
            catch (Exception ex)
            {
                LogManager.Instance.Error("添加水印", ex.ToString());
                return Tuple.Create(false, "添加水印失败：" + ex.Message);
            }
        }
    }
}
