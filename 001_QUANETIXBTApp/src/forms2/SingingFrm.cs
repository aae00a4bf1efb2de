/*
 * Builds the prompt from one label that fills the dialog, with its three steps and the closing
 * question split into lines by \n.
 */
using System.Drawing;
using System.Windows.Forms;
using QUANETIX.UI;

namespace QUANETIX.BT.App.forms2
{
    /// <summary>The prompt before the bid is signed: what will happen; 确定 goes on (IsOK), 取消 stops.</summary>
    public class SingingFrm : UIEditForm
    {
        public SingingFrm()
        {
            Text = "签章提示";
            ClientSize = new Size(560, 270);
            StartPosition = FormStartPosition.CenterParent;
            var label = new Label
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(20, 15, 20, 0),
                Font = new Font("微软雅黑", 11F),
                Text = "即将生成投标文件：\n1. 投标文件加上项目名称水印后，在签章窗口中打开，请加盖电子签章；\n" +
                    "2. 签章后投标文件被加密，生成已加密（.JMTBWJ）和未加密（.WJMTBWJ）的投标文件，由您选择保存位置；\n" +
                    "3. 生成过程中请勿拔出CA锁或关闭程序。\n\n是否继续？"
            };
            Controls.Add(label);
            // Brought to the front so that, among docked controls, it is laid out last and fills
            // only the space the others leave.
            label.BringToFront();
        }
    }
}
