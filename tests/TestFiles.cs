/*
 * Builds the scratch input the tests use: a fresh empty folder under the temp path, a minimal RTF
 * file, a minimal DOCX package, and a cleanup of Mono's dialog settings when the folder they
 * remember is gone. The document writers take a folder from NewDir plus a file name and return the
 * full path they wrote, so a test can pass it straight on.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace BTApps.Tests
{
    /// <summary>Scratch folders and small documents made by the tests.</summary>
    internal static class TestFiles
    {
        /// <summary>
        /// Each call makes a new folder named from a GUID in its 32-digit form without hyphens, so
        /// tests do not share one; nothing here deletes it.
        /// </summary>
        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "btapps-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Mono's file dialog opens the folder it showed last (LastFolder in ~/.mono/mwf_config) and
        /// can't be answered once that folder is gone (an earlier checkout's test folder): forget
        /// such a folder before a test opens a dialog.
        /// </summary>
        public static void ForgetGoneDialogFolder()
        {
            string config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "mwf_config");
            if (!File.Exists(config))
                return;
            XDocument doc = XDocument.Load(config);
            // Only the first value element whose name attribute is LastFolder is checked, and the
            // file is rewritten only when that folder is missing; with no config file nothing
            // happens.
            XElement last = doc.Descendants("value").FirstOrDefault(v => (string)v.Attribute("name") == "LastFolder");
            if (last != null && !Directory.Exists(last.Value))
            {
                last.Remove();
                doc.Save(config);
            }
        }

        public static string Rtf(string dir, string name, string text)
        {
            string path = Path.Combine(dir, name);
            // Callers pass plain text: it is inserted unescaped, so braces or backslashes in it
            // would become RTF syntax.
            File.WriteAllText(path, @"{\rtf1\ansi{\fonttbl\f0\fswiss Helvetica;}\f0\pard " + text + @" \par}");
            return path;
        }

        public static string Docx(string dir, string name, string text)
        {
            string path = Path.Combine(dir, name);
            // Create mode makes a new file and throws if one already exists at the path, so each
            // name can be used once per folder.
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // Three parts form the package: the content types, the root relationship pointing
                // at word/document.xml, and one paragraph holding the text, which is inserted
                // unescaped.
                Put(zip, "[Content_Types].xml", "<?xml version=\"1.0\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>");
                Put(zip, "_rels/.rels", "<?xml version=\"1.0\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>");
                Put(zip, "word/document.xml", "<?xml version=\"1.0\"?><w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>" + text + "</w:t></w:r></w:p></w:body></w:document>");
            }
            return path;
        }

        private static void Put(ZipArchive zip, string name, string text)
        {
            // UTF8Encoding(false) writes no byte order mark ahead of the XML declaration.
            using (var w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false))) w.Write(text);
        }
    }
}
