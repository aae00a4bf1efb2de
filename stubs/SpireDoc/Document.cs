// Stand-in for Spire.Doc's Document and FileFormat (the library is not served).
// Loading hands the Word/RTF/HTML/WPS file to LibreOffice (soffice --headless --convert-to pdf;
// HTML with the Writer import filter);
// saving writes that PDF, or an OFD package built from the PDF's pages.
using System;
using System.Diagnostics;
using System.IO;

namespace Spire.Doc
{
    public enum FileFormat
    {
        PDF,
        OFD
    }

    public class Document
    {
        private static readonly object soffice = new object();
        private static readonly string profile = Path.Combine(Path.GetTempPath(), "spiredoc-profile-" + Process.GetCurrentProcess().Id);

        private byte[] pdf;

        public void LoadFromFile(string fileName)
        {
            if (!File.Exists(fileName)) throw new FileNotFoundException("File not found", fileName);
            string outDir = Path.Combine(Path.GetTempPath(), "spiredoc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(outDir);
            try
            {
                // a copy with a plain name, so LibreOffice's output name is known
                string input = Path.Combine(outDir, "in" + Path.GetExtension(fileName));
                File.Copy(fileName, input);
                // HTML is opened in Writer itself (its default, Writer/Web, loses the first block)
                string filter = Path.GetExtension(input).StartsWith(".htm", StringComparison.OrdinalIgnoreCase) ? "--infilter=\"HTML (StarWriter)\" " : "";
                var psi = new ProcessStartInfo("soffice",
                    "--headless --norestore \"-env:UserInstallation=file://" + profile + "\" " + filter + "--convert-to pdf --outdir \"" + outDir + "\" \"" + input + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                lock (soffice)
                {
                    using (var p = Process.Start(psi))
                    {
                        p.StandardOutput.ReadToEnd();
                        p.StandardError.ReadToEnd();
                        if (!p.WaitForExit(180000)) { p.Kill(); throw new IOException("Conversion timed out: " + fileName); }
                    }
                }
                string output = Path.Combine(outDir, "in.pdf");
                if (!File.Exists(output) || new FileInfo(output).Length == 0) throw new IOException("Cannot read document: " + fileName);
                pdf = File.ReadAllBytes(output);
            }
            finally
            {
                try { Directory.Delete(outDir, true); } catch { }
            }
        }

        public void SaveToFile(string fileName, FileFormat fileFormat)
        {
            File.WriteAllBytes(fileName, Render(fileFormat));
        }

        public void SaveToStream(Stream stream, FileFormat fileFormat)
        {
            byte[] data = Render(fileFormat);
            stream.Write(data, 0, data.Length);
        }

        public void Close()
        {
            pdf = null;
        }

        private byte[] Render(FileFormat fileFormat)
        {
            if (pdf == null) throw new InvalidOperationException("No document loaded");
            return fileFormat == FileFormat.PDF ? pdf : OfdPackage.FromPdf(pdf);
        }
    }
}
