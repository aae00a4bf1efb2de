using System;
using System.Drawing;
using System.Windows.Forms;
using QUANETIX.UI;

namespace QUANETIX.BT.App.controls
{
    /// <summary>
    /// One import section of the upload page: its title, an import button and, for an imported
    /// file, a row with the file's label and its preview and delete buttons (tableLayoutPanel); the
    /// page shows the button or the row. The buttons raise ImportEvent, PreviewEvent and DeleteEvent.
    /// </summary>
    public class UploadControl : UserControl
    {
        public UILabel titleLabel;
        public UILabel label3;
        public UIButton btnImport;
        public TableLayoutPanel tableLayoutPanel;

        public event EventHandler ImportEvent;
        public event EventHandler PreviewEvent;
        public event EventHandler DeleteEvent;

        public UploadControl()
        {
            Font = new Font("微软雅黑", 10F);
            Height = 118;
            Padding = new Padding(10, 4, 10, 4);
            titleLabel = new UILabel { Dock = DockStyle.Top, Height = 34, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("微软雅黑", 11F, FontStyle.Bold) };
            btnImport = new UIButton { Dock = DockStyle.Top, Height = 36, Cursor = Cursors.Hand };
            label3 = new UILabel { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
            var btnPreview = new UIButton { Text = "预览", Dock = DockStyle.Fill, Cursor = Cursors.Hand };
            var btnDelete = new UIButton { Text = "删除", Dock = DockStyle.Fill, Cursor = Cursors.Hand };
            tableLayoutPanel = new TableLayoutPanel { Dock = DockStyle.Top, Height = 36, ColumnCount = 3, RowCount = 1, Visible = false };
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            tableLayoutPanel.Controls.Add(label3, 0, 0);
            tableLayoutPanel.Controls.Add(btnPreview, 1, 0);
            tableLayoutPanel.Controls.Add(btnDelete, 2, 0);
            btnImport.Click += (sender, e) => ImportEvent?.Invoke(this, e);
            btnPreview.Click += (sender, e) => PreviewEvent?.Invoke(this, e);
            btnDelete.Click += (sender, e) => DeleteEvent?.Invoke(this, e);
            Controls.Add(tableLayoutPanel);
            Controls.Add(btnImport);
            Controls.Add(titleLabel);
        }
    }
}
