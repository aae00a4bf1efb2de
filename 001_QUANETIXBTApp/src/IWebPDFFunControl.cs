using System;
using System.Windows.Forms;
using iWebPDFAddinLib;

namespace QUANETIX.BT.App
{
    /// <summary>
    /// The viewer for big PDFs (5000 pages or 200 MB and more): the iWebPDF add-in's view, driven
    /// through its interface IiWebPDFFun. Disposing it closes the file.
    /// </summary>
    public class IWebPDFFunControl : UserControl
    {
        private readonly IiWebPDFFun iWebPDFFun = new iWebPDFFun { Dock = DockStyle.Fill };

        public IWebPDFFunControl()
        {
            Controls.Add((Control)iWebPDFFun);
        }

        /// <summary>The 1-based page shown.</summary>
        public int CurPage
        {
            set => iWebPDFFun.CurPage = value;
        }

        public void OpenLocalFile(string path)
        {
            if (iWebPDFFun.WebOpenLocalFile(path) == 0)
                throw new Exception("打开失败！");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && iWebPDFFun.isOpen == 1)
                iWebPDFFun.WebClose();
            base.Dispose(disposing);
        }
    }
}
