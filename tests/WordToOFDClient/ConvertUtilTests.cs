/*
 * Checks the Word converter's helpers end to end. ConvertWord turns DOCX, RTF and HTML files into
 * PDF or OFD either locally or through a TrustReaderServer started in the test. The remaining
 * tests cover file-name filters, timestamped saving, folder walks, the per-file state table, the
 * base64 and JSON helpers and the exception logger. PDF output is checked by its first four bytes
 * and OFD output by two entries of its zip package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Docnet.Core;
using Docnet.Core.Models;
using WordToOFDClient;
using Xunit;

namespace BTApps.Tests.WordToOFDClient
{
    [Collection("TrustReader")]
    public class ConvertUtilTests
    {
        private static void AssertPdf(string file)
        {
            Assert.True(File.Exists(file), file);
            Assert.Equal("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 4));
        }

        private static void AssertOfd(string file)
        {
            using (var zip = ZipFile.OpenRead(file))
            {
                // An OFD file is a zip package; its root OFD.xml and the first page's content part
                // must both be present.
                Assert.NotNull(zip.GetEntry("OFD.xml"));
                Assert.NotNull(zip.GetEntry("Doc_0/Pages/Page_0/Content.xml"));
            }
        }

        [Fact]
        public void ConvertWord_Local_TurnsDocxAndRtfIntoPdfAndOfd_AndRefusesOtherTargets()
        {
            string dir = TestFiles.NewDir();
            string docx = TestFiles.Docx(dir, "标书.docx", "Hello docx");
            string rtf = TestFiles.Rtf(dir, "b.rtf", "Hello rtf");

            // The target is matched regardless of case, as PDF and ofd both convert; an unknown
            // target or a missing source gives an empty string rather than an exception.
            AssertPdf(ConvertUtil.ConvertWord(docx, "PDF", false));
            AssertOfd(ConvertUtil.ConvertWord(rtf, "ofd", false));
            Assert.Equal("", ConvertUtil.ConvertWord(rtf, "txt", false));
            Assert.Equal("", ConvertUtil.ConvertWord(Path.Combine(dir, "missing.doc"), "pdf", false));
        }

        [Fact]
        public void ConvertWord_Local_TurnsHtmlIntoPdf_WithItsFirstBlock_OnOnePage()
        {
            string html = Path.Combine(TestFiles.NewDir(), "a.html");
            File.WriteAllText(html, "<html><body><h1>First block</h1><p>Second block</p></body></html>");
            // Page dimensions only affect rendering; here only the page count and page text are
            // read.
            using (var pdf = DocLib.Instance.GetDocReader(ConvertUtil.ConvertWord(html, "pdf", false), new PageDimensions(1, 1)))
            using (var page = pdf.GetPageReader(0))
            {
                Assert.Equal(1, pdf.GetPageCount());
                Assert.Contains("First block", page.GetText());
            }
        }

        [Fact]
        public void ConvertWord_Web_ConvertsThroughTheLocalService()
        {
            string dir = TestFiles.NewDir();
            string docx = TestFiles.Docx(dir, "a.docx", "Hello web");
            var server = new TrustReaderService.TrustReaderServer();
            server.Start();
            try
            {
                string pdf = ConvertUtil.ConvertWord(docx, "pdf", true);
                // The web result is written beside the source, under the same name with the
                // target's extension.
                Assert.Equal(Path.Combine(dir, "a.pdf"), pdf);
                AssertPdf(pdf);
                AssertOfd(ConvertUtil.ConvertWord(docx, "ofd", true));
                Assert.Equal("", ConvertUtil.ConvertWord(docx, "txt", true));
            }
            finally
            {
                server.Stop();
            }
            // no service: the web path fails and ConvertWord gives ""
            Assert.Equal("", ConvertUtil.ConvertWord(docx, "pdf", true));
        }

        [Fact]
        public void FileHelpers_FilterNamesSaveWithStampAndWalkFolders()
        {
            Assert.True(ConvertUtil.IsAllowFile(@"C:\x\A.DOCX"));
            Assert.False(ConvertUtil.IsAllowFile("a.txt"));
            Assert.False(ConvertUtil.IsAllowFile("noext"));
            Assert.Equal("a.ofd", ConvertUtil.ReplaceExtName("a.doc", ".ofd"));

            string dir = TestFiles.NewDir();
            string dest = Path.Combine(dir, "out.pdf");
            File.WriteAllText(dest, "old");
            string src = Path.Combine(dir, "new.pdf");
            File.WriteAllText(src, "new");
            string saved = ConvertUtil.SaveFile(src, dest);
            // Because out.pdf already exists and overwriting is not asked for, the copy goes to
            // out_ plus a 14-digit stamp, and the old file stays as it was.
            Assert.Matches(@"out_\d{14}\.pdf$", saved);
            Assert.Equal("old", File.ReadAllText(dest));
            File.WriteAllText(src, "newer");
            // With the overwrite flag the destination itself is replaced; a source equal to the
            // destination is returned as is, and a missing source gives an empty string.
            Assert.Equal(dest, ConvertUtil.SaveFile(src, dest, true));
            Assert.Equal("newer", File.ReadAllText(dest));
            Assert.Equal(dest, ConvertUtil.SaveFile(dest, dest));
            Assert.Equal("", ConvertUtil.SaveFile(Path.Combine(dir, "gone.pdf"), Path.Combine(dir, "x.pdf")));

            File.WriteAllBytes(src, new byte[2047]);
            Assert.Equal(1, ConvertUtil.GetFileSize(src));
            Assert.False(ConvertUtil.IsFileOpen(src));

            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "sub", "c.doc"), "");
            var files = new List<string>();
            // The list is filled through ref across subfolders: out.pdf, new.pdf, the stamped copy
            // and sub/c.doc make 4, so the failed save to x.pdf created nothing.
            ConvertUtil.GetAllFilesFromDir(dir, ref files);
            Assert.Equal(4, files.Count);
            Assert.Contains(Path.Combine(dir, "sub", "c.doc"), files);
        }

        [Fact]
        public void FileStates_Base64AndJson()
        {
            ConvertUtil.ResetFileState();
            Assert.Equal("待转换", ConvertUtil.GetFileState("x.doc"));
            ConvertUtil.UpdateFileState("x.doc", "转换中");
            ConvertUtil.UpdateFileState("x.doc", "转换失败");
            Assert.Equal("转换失败", ConvertUtil.GetFileState("x.doc"));
            // ExistFileState matches part of a state, so 失败 finds 转换失败, and ResetFileState clears
            // every entry.
            Assert.True(ConvertUtil.ExistFileState("失败"));
            ConvertUtil.ResetFileState();
            Assert.False(ConvertUtil.ExistFileState("失败"));

            string b64 = ConvertUtil.StringToBase64String("路径/a.pdf");
            Assert.Equal("路径/a.pdf", ConvertUtil.Base64StringToString(b64));

            string json = ConvertUtil.JsonObject(new { filePath = "a", skip = (string)null });
            // Null properties are left out of the JSON, GetJObjectFromJson accepts the jsondata:
            // prefix before the object, and a JSON array is rejected with an InvalidCastException
            // or a subclass of it.
            Assert.DoesNotContain("skip", json);
            Assert.Equal("a", ConvertUtil.GetJObjectFromJson("jsondata:" + json)["filePath"].ToString());
            Assert.ThrowsAny<InvalidCastException>(() => ConvertUtil.GetJObjectFromJson("[1]"));
        }

        [Fact]
        public void LocalException_LogsItsCodeAndIssue()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TrustReader");
            Directory.CreateDirectory(dir);
            string log = Path.Combine(dir, "WordConvert_log.log");
            // The shared log is deleted first so the checks below see only lines written here.
            File.Delete(log);

            // An empty message falls back to the default text, and no message at all adds the code
            // to it; both show up in the log as code:message.
            Assert.Equal("未知错误", new LocalException(-5001, "").Message);
            Assert.Equal("未知错误：错误码（-7）", new LocalException(-7).Message);
            var full = new LocalException(-2, null, "reason", "solution");
            // Built with a null message plus a reason and a solution, it keeps Message null and
            // exposes the solution through Error.
            Assert.Null(full.Message);
            Assert.Equal("solution", full.Error.Solution);
            // Log writes the given name and the exception's message joined by a colon.
            SystemLogger.Log("SaveFile", new IOException("disk full"));

            string text = File.ReadAllText(log);
            Assert.Contains("-5001:未知错误", text);
            Assert.Contains("-7:未知错误：错误码（-7）", text);
            Assert.Contains("SaveFile:disk full", text);
            Assert.Equal("", SystemLogger.GetAppTitle());
        }
    }
}
