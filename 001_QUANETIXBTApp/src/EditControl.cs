/*
 * Shows one summary item as a labelled text box, with its visibility, read-only state, hint text
 * and required marker taken from the item's "1"-valued flags, and passes text changes on to the
 * owner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QUANETIX.BT.Framework;
using QUANETIX.UI;

namespace QUANETIX.BT.App
{
    public class EditControl : UserControl
    {
        private TableLayoutPanel tableLayoutPanel1;
        public UITextBox uiTextBox;
        public UISymbolLabel uISymbolLabel;
        private System.ComponentModel.IContainer components = null;

        public EditControl(SummaryItem item)
        {
            InitializeComponent();
            this.uISymbolLabel.Text = item.Text + ":";
            this.uiTextBox.Name = item.Token;
            this.uiTextBox.Text = item.Value;
            // Any flag value other than "1", null included, counts as false; a hidden field still
            // shows its label.
            this.uiTextBox.Visible = item.Visible == "1";
            this.uiTextBox.ReadOnly = item.IsReadOnly == "1";
            this.uiTextBox.Watermark = item.Tips;
            // The item is kept on the text box so handlers can get the source item back.
            this.uiTextBox.Tag = item;

            // The designer already sets the symbol, so a required item keeps it and any other item
            // hides it by setting its size to zero.
            if (item.Required == "1")
                this.uISymbolLabel.Symbol = 61545;
            else
                this.uISymbolLabel.SymbolSize = 0;
        }

        /// <summary>
        /// The sender is the control, not the text box; the initial Text set in the constructor
        /// comes before anyone can subscribe.
        /// </summary>
        public event EventHandler TextChangedEvent;

        private void uiTextBox_TextChanged(object sender, EventArgs e)
        {
            TextChangedEvent?.Invoke(this, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The text box starts read-only; the constructor replaces this from the item.
        /// </summary>
        private void InitializeComponent()
        {
            this.uiTextBox = new UITextBox();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.uISymbolLabel = new UISymbolLabel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // uiTextBox
            // 
            this.uiTextBox.Cursor = Cursors.IBeam;
            this.uiTextBox.Dock = DockStyle.Fill;
            this.uiTextBox.EnterAsTab = true;
            this.uiTextBox.FillColor = Color.White;
            this.uiTextBox.Font = new Font("微软雅黑", 10F);
            this.uiTextBox.Location = new Point(134, 5);
            this.uiTextBox.Margin = new Padding(4, 5, 24, 5);
            this.uiTextBox.Maximum = 2147483647D;
            this.uiTextBox.Minimum = -2147483648D;
            this.uiTextBox.MinimumSize = new Size(1, 1);
            this.uiTextBox.Name = "uiTextBox";
            this.uiTextBox.Padding = new Padding(5);
            this.uiTextBox.RadiusSides = UICornerRadiusSides.None;
            this.uiTextBox.ReadOnly = true;
            this.uiTextBox.RectColor = Color.FromArgb(200, 200, 200);
            this.uiTextBox.Size = new Size(550, 25);
            this.uiTextBox.Style = UIStyle.Custom;
            this.uiTextBox.StyleCustomMode = true;
            this.uiTextBox.TabIndex = 0;
            this.uiTextBox.TextChanged += new EventHandler(this.uiTextBox_TextChanged);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.uiTextBox, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.uISymbolLabel, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(708, 27);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // uISymbolLabel
            // 
            this.uISymbolLabel.Dock = DockStyle.Fill;
            this.uISymbolLabel.Font = new Font("微软雅黑", 10F);
            this.uISymbolLabel.Location = new Point(20, 0);
            this.uISymbolLabel.Margin = new Padding(20, 0, 0, 0);
            this.uISymbolLabel.MinimumSize = new Size(1, 1);
            this.uISymbolLabel.Name = "uISymbolLabel";
            this.uISymbolLabel.Padding = new Padding(19, 0, 0, 0);
            this.uISymbolLabel.RadiusSides = UICornerRadiusSides.None;
            this.uISymbolLabel.RectSides = ToolStripStatusLabelBorderSides.None;
            this.uISymbolLabel.Size = new Size(110, 27);
            this.uISymbolLabel.Style = UIStyle.Custom;
            this.uISymbolLabel.StyleCustomMode = true;
            this.uISymbolLabel.Symbol = 61545;
            this.uISymbolLabel.SymbolColor = Color.Red;
            this.uISymbolLabel.SymbolSize = 15;
            this.uISymbolLabel.TabIndex = 1;
            this.uISymbolLabel.Text = "uiSymbolLabel1";
            this.uISymbolLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // EditControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "EditControl";
            this.Size = new Size(708, 27);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
