// Stand-in for the iWebPDF add-in (ProgId KingGrid.iWebPDFFun; a COM add-in that is not to be had
// here): a PDF viewer on the PdfiumViewer stand-in that implements the add-in's interface
// IiWebPDFFun. It opens, shows, pages, zooms and closes a local file. Once its host adds or enables
// tools it shows them on a toolbar: its 扫码签章 readies an official seal (SealType 2) that the next
// click on a page places (stubs/AxHWTDPOSTILLib/SealPad.cs) and stamps into the file opened, and a
// tool the host added raises ToolClick with its index. The seals placed are its signatures.
// The program that uses it compiles this file: the interface is an embedded interop type of that
// program (TypeIdentifier), which no other assembly can implement, and Mono has no type
// equivalence between copies of it. Its ProgId lets a host that cannot name the class find it.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using PdfiumViewer;
using Stubs;

namespace iWebPDFAddinLib
{
    [ProgId("KingGrid.iWebPDFFun")]
    public class iWebPDFFun : PdfViewer, IiWebPDFFun
    {
        private readonly ToolStrip toolBar = new ToolStrip { Visible = false };
        private readonly SealPad seals;

        public iWebPDFFun()
        {
            ZoomMode = PdfViewerZoomMode.FitWidth;
            seals = new SealPad(this);
            seals.Placed += seal => seals.SaveTo(seals.File);
            toolBar.Items.Add("扫码签章", null, (s, e) => seals.Armed = new Seal { Image = SealImage.Draw("电子签章") });
            Controls.Add(toolBar);
        }

        /// <summary>A tool the host added was clicked: its index.</summary>
        public event Action<int> ToolClick;

        /// <summary>1 while a file is open.</summary>
        public int isOpen { get; set; }
        public bool ShowMenus { get; set; }
        public bool ShowPostil { get; set; }
        public bool ShowTitle { get; set; }
        public bool ShowTools { get; set; }
        public bool ShowTabBarVisible { get; set; }
        public int ShowDigitalSignature { get; set; }

        /// <summary>Zoom in percent.</summary>
        public int Zoom
        {
            get => (int)Math.Round(Renderer.Zoom * 100);
            set => Renderer.Zoom = value / 100.0;
        }

        /// <summary>The 1-based page shown.</summary>
        public int CurPage
        {
            get => Renderer.Page + 1;
            set => Renderer.Page = value - 1;
        }

        /// <summary>1 when the file opened, 0 when it could not be read.</summary>
        public int WebOpenLocalFile(string sFileName)
        {
            WebClose();
            return isOpen = seals.Open(sFileName) ? 1 : 0;
        }

        public int WebClose()
        {
            seals.Close();
            isOpen = 0;
            return 1;
        }

        /// <summary>The tools named (";" between the names): 0 disables them, 1 enables and shows them, 2 hides them.</summary>
        public int EnableTools(string sTools, int bEnable)
        {
            foreach (ToolStripItem tool in toolBar.Items.Cast<ToolStripItem>().Where(t => sTools.Split(';').Contains(t.Text)))
            {
                tool.Enabled = bEnable == 1;
                tool.Available = bEnable != 2;
                if (bEnable == 1)
                    toolBar.Visible = true;
            }
            return 1;
        }

        public void AppendTools(string strIndex, string Caption, int lIcon)
        {
            toolBar.Items.Add(new ToolStripButton(Caption, null, (s, e) => ToolClick?.Invoke(int.Parse(strIndex))) { Name = strIndex });
            toolBar.Visible = true;
        }

        public void EnableUserTools(string strIndex, bool blEnabled)
        {
            ToolStripItem tool = toolBar.Items[strIndex];
            if (tool != null)
                tool.Enabled = blEnabled;
        }

        /// <summary>The add-in's settings (its app secret) serve its signing only.</summary>
        public bool SetFieldByName(string Name, string Value) => true;

        public int SignatureCount() => seals.Seals.Count;

        /// <summary>The signature at the index (-1: all) as XML: SignatureInfo/Items/ItemList/Item with SealName and SealType.</summary>
        public string SignatureItem(int nIndex) =>
            new XElement("SignatureInfo", new XElement("Items", new XElement("ItemList", seals.Seals.Where((seal, i) => nIndex < 0 || i == nIndex)
                .Select(seal => new XElement("Item", new XElement("SealName", seal.Name), new XElement("SealType", "2")))))).ToString();

        /// <summary>1 while a seal is readied and not yet placed.</summary>
        public int HasPreSignature() => seals.Armed == null ? 0 : 1;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                WebClose();
            base.Dispose(disposing);
        }
    }
}
