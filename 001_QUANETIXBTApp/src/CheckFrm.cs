using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using QUANETIX.UI;

namespace QUANETIX.BT.App
{
    /// <summary>The problems a check found, one row each; OK sets IsOK, Cancel leaves it false.</summary>
    public class CheckFrm : UIEditForm
    {
        public CheckFrm(List<CheckData> list)
        {
            Text = "检查结果";
            ClientSize = new Size(800, 500);
            RectColor = StyleHelper.FormTitleColor;
            var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, BackgroundColor = Color.White, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            grid.Columns.Add("ProjectName", "检查项");
            grid.Columns.Add("Name", "名称");
            grid.Columns.Add("Type", "问题");
            foreach (CheckData data in list)
                grid.Rows.Add(data.ProjectName, data.Name, data.Type);
            Controls.Add(grid);
            grid.BringToFront();
        }
    }
}
