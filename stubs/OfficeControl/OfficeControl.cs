// Stand-in for the embedded Office control (the 软航 driver) that 001's OfficeFrm hosts to edit a
// Word file and save it as PDF; the control can't be had here. The Word file is opened in
// LibreOffice Writer, a window of its own (a file that does not exist yet is first copied from the
// empty blank.doc); when the user closes Writer, DocumentClosed is raised, and SaveAsPdf converts
// the file with the Spire.Doc stand-in. Disposing the control ends a Writer still open.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace OfficeControlLib
{
    public class OfficeControl : UserControl
    {
        // Writer runs with a profile of its own, so its process lasts as long as its window
        private static readonly string profile = Path.Combine(Path.GetTempPath(), "officecontrol-profile-" + Process.GetCurrentProcess().Id);
        private readonly Timer timer = new Timer { Interval = 500 };
        private Process editor;
        private string file;

        public event EventHandler DocumentClosed;

        public OfficeControl()
        {
            Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = "文档已在 LibreOffice Writer 中打开：编辑、保存后关闭 Writer，即生成 PDF。" });
            timer.Tick += (sender, e) =>
            {
                if (!editor.HasExited)
                    return;
                timer.Stop();
                DocumentClosed?.Invoke(this, e);
            };
        }

        public void Open(string wordPath)
        {
            if (!File.Exists(wordPath))
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "blank.doc"), wordPath);
            file = wordPath;
            editor = Process.Start(new ProcessStartInfo("soffice", "--nologo --norestore \"-env:UserInstallation=file://" + profile + "\" --writer \"" + wordPath + "\"") { UseShellExecute = false });
            timer.Start();
        }

        public void SaveAsPdf(string pdfPath)
        {
            var document = new Spire.Doc.Document();
            document.LoadFromFile(file);
            document.SaveToFile(pdfPath, Spire.Doc.FileFormat.PDF);
            document.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
                if (editor != null && !editor.HasExited)
                {
                    // the launcher passes SIGTERM on to Writer (soffice.bin), which a kill would
                    // leave running; Writer ended so leaves its lock on the file behind
                    kill(editor.Id, 15);
                    editor.WaitForExit(10000);
                    File.Delete(Path.Combine(Path.GetDirectoryName(file), ".~lock." + Path.GetFileName(file) + "#"));
                }
            }
            base.Dispose(disposing);
        }

        [DllImport("libc")]
        private static extern int kill(int pid, int signal);
    }
}
