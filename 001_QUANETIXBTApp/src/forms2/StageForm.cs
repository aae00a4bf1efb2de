using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUANETIX.BT.Framework;
using QUANETIX.UI;

namespace QUANETIX.BT.App.forms2
{
    /// <summary>
    /// Shown after a stage of a multi-stage bid is signed: the tender's stage items (StageInfo.xml)
    /// and the encrypted bids built in the project's folder. 确定 packs the project back into its
    /// file, so the next stage opens with this one's bid, and closes it with OK.
    /// </summary>
    public class StageForm : UIEditForm
    {
        private readonly MainFrm _mainFrm;

        public StageForm(MainFrm mainFrm, string projectFolder)
        {
            _mainFrm = mainFrm;
            Text = "分阶段投标";
            ClientSize = new Size(640, 400);
            StartPosition = FormStartPosition.CenterParent;
            var lines = (GlobalHelper.StageInfo?.GetSummaryItems("zb") ?? new List<SummaryItem>()).Select(i => i.Text + "：" + i.Value)
                .Concat(Directory.GetFiles(projectFolder, "*.JMTBWJ").Select(f => "已生成投标文件：" + Path.GetFileName(f)));
            var label = new Label { Dock = DockStyle.Fill, Padding = new Padding(20, 15, 20, 0), Font = new Font("微软雅黑", 11F), Text = string.Join("\n", lines) };
            Controls.Add(label);
            label.BringToFront();
        }

        protected override bool CheckData()
        {
            _mainFrm?.SaveProject();
            return true;
        }
    }
}
