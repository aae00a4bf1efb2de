/*
 * Builds the priced bill's two report PDFs with iTextSharp. XmlToPdf clears the report folder,
 * then calls Write once for each file with a callback that fills a fresh A4 document. The numeric
 * prefixes in the file names keep the cover ahead of the item table when the folder is listed by
 * name. Both documents use the Chinese base font so their Chinese labels can be drawn.
 */
using System;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using QUANETIX.BT.Framework;

namespace QUANETIX.BT.Common
{
    /// <summary>The priced bill's report PDFs.</summary>
    public static class XmlBillHelper
    {
        /// <summary>
        /// Empties PathHelper.AppTempCopeDirByReport and writes the bill's reports into it, named in
        /// their order: the cover with the total price, then the priced items.
        /// </summary>
        public static void XmlToPdf(JingJiBiao bill)
        {
            string dir = PathHelper.AppTempCopeDirByReport;
            // Old reports are deleted first, so the folder ends up holding only this bill's two
            // files.
            foreach (string old in Directory.GetFiles(dir))
                File.Delete(old);
            BaseFont baseFont = PDFHelperByITextSharp.ChineseFont();
            Font title = new Font(baseFont, 22), text = new Font(baseFont, 10);
            Write(Path.Combine(dir, "01封面.pdf"), document =>
            {
                document.Add(new Paragraph("投标总价", title) { Alignment = Element.ALIGN_CENTER, SpacingAfter = 40 });
                foreach (string line in new[] { "工程名称：" + bill.Xmmc, "投 标 人：" + bill.Tbr, "投标总价（元）：" + bill.Zj })
                    document.Add(new Paragraph(line, new Font(baseFont, 14)) { SpacingAfter = 16 });
            });
            Write(Path.Combine(dir, "02已标价工程量清单.pdf"), document =>
            {
                document.Add(new Paragraph("分部分项工程量清单与计价表", title) { Alignment = Element.ALIGN_CENTER, SpacingAfter = 10 });
                document.Add(new Paragraph("工程名称：" + bill.Xmmc, text) { SpacingAfter = 10 });
                // The widths are relative and sum to 16, so the name column (4) gets a quarter of
                // the page width. HeaderRows = 1 repeats the heading row on each page the table
                // runs onto.
                var table = new PdfPTable(new[] { 1f, 3f, 4f, 1.5f, 2f, 2f, 2.5f }) { WidthPercentage = 100, HeaderRows = 1 };
                foreach (string head in new[] { "序号", "项目编码", "项目名称", "单位", "工程量", "综合单价", "合价" })
                    table.AddCell(new Phrase(head, text));
                // The serial number is the item's 1-based position in QdxmList, not a field of the
                // item. An empty list gives a table with only its heading row.
                for (int i = 0; i < bill.QdxmList.Count; i++)
                {
                    Qdxm item = bill.QdxmList[i];
                    // Each row has seven values, matching the seven column widths. A null value is
                    // written as an empty string.
                    foreach (string cell in new[] { (i + 1).ToString(), item.Xmbm, item.Xmmc, item.Dw, item.Gcl, item.Zhdj, item.Hj })
                        table.AddCell(new Phrase(cell ?? string.Empty, text));
                }
                document.Add(table);
            });
        }

        private static void Write(string path, Action<Document> content)
        {
            var document = new Document(PageSize.A4);
            using (var stream = new FileStream(path, FileMode.Create))
            {
                // The writer has to be tied to the document and stream before Open. Calling Close
                // on the document writes out the PDF.
                PdfWriter.GetInstance(document, stream);
                document.Open();
                content(document);
                document.Close();
            }
        }
    }
}
