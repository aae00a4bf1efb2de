/*
 * Checks what FileDetail reads from a PDF and how ParamInfo.Zoom is bounded. The first test covers
 * the first page's size, turned by its /Rotate and cut to its crop box, and the page count. The
 * second covers GetFilePageSize: later pages, page numbers past the end, and page 1, which is
 * taken from ParamInfo.PageSizeList by the file's place in ParamInfo.FileList. Every file is built
 * in a fresh folder, and the shared collection keeps these tests from running alongside
 * MainFormTests on the same static lists.
 */
using System.IO;
using BatchSignTool;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

namespace BTApps.Tests.BatchSignTool
{
    [Collection("BatchSignTool")]
    public class FileDetailTests
    {
        private readonly string dir = TestFiles.NewDir();

        /// <summary>An A4 file whose first page has the given rotation and, optionally, crop box.</summary>
        private string Page(string name, int rotate, float[] crop = null)
        {
            // Page 1 is A4 (595x842) and page 2 is 400x300. Page 2 is always turned 90, so
            // later-page lookups meet a rotated page.
            string path = MainFormTests.Pdf(dir, name, PageSize.A4, new Rectangle(400, 300));
            var reader = new PdfReader(path);
            reader.GetPageN(1).Put(PdfName.Rotate, new PdfNumber(rotate));
            reader.GetPageN(2).Put(PdfName.Rotate, new PdfNumber(90));
            if (crop != null)
                reader.GetPageN(1).Put(PdfName.Cropbox, new PdfArray(crop));
            // The stamped copy goes to memory and replaces the file only after the reader is
            // closed, so the file is never written while it is being read.
            var mem = new MemoryStream();
            new PdfStamper(reader, mem).Close();
            reader.Close();
            File.WriteAllBytes(path, mem.ToArray());
            return path;
        }

        [Fact]
        public void FirstPageSize_TurnsWithTheRotation_AndTakesTheCropBox()
        {
            float[] crop = { 50, 50, 350, 450 };
            Assert.Equal("595x842", new FileDetail(Page("r0.pdf", 0)).pageSize);
            Assert.Equal("842x595", new FileDetail(Page("r90.pdf", 90)).pageSize);
            // The crop box 50,50 to 350,450 is 300 wide and 400 tall; at 270 the sides swap to
            // 400x300, and at 180 they stay 300x400.
            Assert.Equal("300x400", new FileDetail(Page("c0.pdf", 0, crop)).pageSize);
            Assert.Equal("400x300", new FileDetail(Page("c270.pdf", 270, crop)).pageSize);
            Assert.Equal("300x400", new FileDetail(Page("c180.pdf", 180, crop)).pageSize);
            Assert.Equal(2, new FileDetail(Page("n.pdf", 0)).filePage);
            // An RTF file saved under a .pdf name gives no page size.
            Assert.Null(new FileDetail(TestFiles.Rtf(dir, "x.pdf", "no pdf")).pageSize);
        }

        [Fact]
        public void PageSize_IsClampedToTheLastPage_AndPageOneComesFromTheCacheByFileIndex()
        {
            string file = Page("p.pdf", 90);
            // later pages: the media box as it is, rotation ignored; past the end: the last page
            Assert.Equal(new[] { 400f, 300f }, FileDetail.GetFilePageSize(file, 2));
            Assert.Equal(new[] { 400f, 300f }, FileDetail.GetFilePageSize(file, 9));
            Assert.Null(FileDetail.GetFilePageSize(file, 0));

            // The file is listed at indexes 1 and 2. Page 1 comes from index 2's "5xh", so the
            // later entry wins and "h" reads as 0.
            ParamInfo.FileList.Clear();
            ParamInfo.FileList.AddRange(new[] { "x.pdf", file, file, "bad.pdf" });
            ParamInfo.PageSizeList.Clear();
            ParamInfo.PageSizeList.AddRange(new[] { "1x2", "3x4", "5xh", "7" });
            Assert.Equal(new[] { 5f, 0f }, FileDetail.GetFilePageSize(file, 1));
            // A file that is not listed gets entry 0, and "7", with no x, gives null.
            Assert.Equal(new[] { 1f, 2f }, FileDetail.GetFilePageSize("other.pdf", 1));
            Assert.Null(FileDetail.GetFilePageSize("bad.pdf", 1));
        }

        [Fact]
        public void Zoom_StaysBetweenAQuarterAndThree()
        {
            ParamInfo.Zoom = 5;
            Assert.Equal(3f, ParamInfo.Zoom);
            ParamInfo.Zoom = 0.1f;
            Assert.Equal(0.25f, ParamInfo.Zoom);
            ParamInfo.Zoom = 1.5f;
            Assert.Equal(1.5f, ParamInfo.Zoom);
        }
    }
}
