/*
 * Lists a check's findings in a read-only grid that fills the form, one row per CheckData in list
 * order under the three columns; an empty list leaves the grid empty.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QUANETIX.BT.Framework;
using QUANETIX.UI;

namespace QUANETIX.BT.App
{
    /// <summary>The problems a check found, one row each (项目 / 名称 / 问题); OK closes it with IsOK.</summary>
    public class CheckFrm : UIEditForm
    {
        public readonly DataGridView grid;

        public CheckFrm(List<CheckData> list)
        {
            Text = "校验结果";
            ClientSize = new Size(800, 450);
            StartPosition = FormStartPosition.CenterParent;
            grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                RowHeadersVisible = false,
                BackgroundColor = Color.White,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            grid.Columns.Add("ProjectName", "项目");
            grid.Columns.Add("Name", "名称");
            grid.Columns.Add("Type", "问题");
            list.ForEach(d => grid.Rows.Add(d.ProjectName, d.Name, d.Type));
            Controls.Add(grid);
            // Bringing the filled grid to the front makes WinForms dock it last, so it takes only
            // the space the form's other docked controls leave.
            grid.BringToFront();
        }
    }
}
