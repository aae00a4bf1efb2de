using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUANETIX.BT.Common.mobileAuth.response.axb;
using QUANETIX.UI;

namespace QUANETIX.BT.App.forms2
{
    /// <summary>
    /// Picks the 安签宝 seal to place (AxbFrm): the seal, how it goes on (SignatureType 0 on the page
    /// clicked, 1 across the pages' edges (骑缝章), 2 on the pages from the current one to the end
    /// page, 3 on every page) and that end page. IsOK once confirmed with a seal chosen.
    /// </summary>
    public class SealFrm : UIEditForm
    {
        private readonly ComboBox cbSeal = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, 50), Width = 200 };
        private readonly ComboBox cbType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, 90), Width = 200 };
        private readonly NumericUpDown numEndPage = new NumericUpDown { Location = new Point(100, 130), Width = 200 };

        public SealFrm(List<Seal> seals, int startPage, int pageCount)
        {
            Text = "选择印章";
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(340, 230);
            cbSeal.Items.AddRange(seals.Select(s => (object)s.sealName).ToArray());
            cbType.Items.AddRange(new object[] { "盖章", "骑缝章", "区间盖章", "全文盖章" });
            cbType.SelectedIndex = 0;
            if (cbSeal.Items.Count > 0)
                cbSeal.SelectedIndex = 0;
            numEndPage.Maximum = pageCount;
            numEndPage.Minimum = System.Math.Min(startPage, pageCount);
            numEndPage.Value = pageCount;
            Controls.Add(new Label { Text = "印章", Location = new Point(20, 53), AutoSize = true });
            Controls.Add(new Label { Text = "签章样式", Location = new Point(20, 93), AutoSize = true });
            Controls.Add(new Label { Text = "结束页", Location = new Point(20, 133), AutoSize = true });
            Controls.AddRange(new Control[] { cbSeal, cbType, numEndPage });
        }

        public string SealName => cbSeal.SelectedItem as string;
        public int SignatureType => cbType.SelectedIndex;
        public int EndPage => (int)numEndPage.Value;

        protected override bool CheckData() => SealName != null;
    }
}
