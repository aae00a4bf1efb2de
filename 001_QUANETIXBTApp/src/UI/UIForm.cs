using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QUANETIX.UI
{
    /// <summary>
    /// A borderless form that draws its own 35 px title bar (filled with RectColor: icon, Text in
    /// TitleForeColor, close / maximise / minimise boxes; dragging it moves the form) and, with
    /// ShowRect, a border in RectColor (else on RectSides). ShowDragStretch lets the bottom-right
    /// corner resize it; ShowShadow asks for a drop shadow. ShowRadius draws nothing: the corners
    /// are square, as a plain form draws them.
    /// </summary>
    public class UIForm : Form
    {
        private const int TitleHeight = 35;
        private const int CS_DROPSHADOW = 0x20000;
        private Point _mouseFrom;
        private Size _sizeFrom;
        private bool _moving, _stretching;

        public UIForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            Font = new Font("微软雅黑", 12F);
            StartPosition = FormStartPosition.CenterScreen;
            Padding = new Padding(1, TitleHeight, 1, 1);
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public UIStyle Style { get; set; }
        public bool StyleCustomMode { get; set; }
        public Color RectColor { get; set; } = Color.FromArgb(80, 160, 255);
        public ToolStripStatusLabelBorderSides RectSides { get; set; }
        public Color TitleForeColor { get; set; } = Color.White;
        public bool ShowTitle { get; set; } = true;
        public bool ShowRect { get; set; } = true;
        public bool ShowShadow { get; set; }
        public bool ShowRadius { get; set; }
        public bool ShowDragStretch { get; set; }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                if (ShowShadow)
                    cp.ClassStyle |= CS_DROPSHADOW;
                return cp;
            }
        }

        /// <summary>The title bar's boxes from the right: close, then maximise and minimise when allowed.</summary>
        private List<KeyValuePair<string, Action>> TitleBoxes()
        {
            var boxes = new List<KeyValuePair<string, Action>> { new KeyValuePair<string, Action>("✕", Close) };
            if (MaximizeBox)
                boxes.Add(new KeyValuePair<string, Action>("□", () => WindowState = WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized));
            if (MinimizeBox)
                boxes.Add(new KeyValuePair<string, Action>("—", () => WindowState = FormWindowState.Minimized));
            return boxes;
        }

        private Rectangle TitleBox(int index) => new Rectangle(Width - (index + 1) * TitleHeight, 0, TitleHeight, TitleHeight);

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            if (ShowTitle)
            {
                using (var brush = new SolidBrush(RectColor))
                    g.FillRectangle(brush, 0, 0, Width, TitleHeight);
                int x = 8;
                if (ShowIcon && Icon != null)
                {
                    g.DrawIcon(Icon, new Rectangle(x, 8, 20, 20));
                    x += 26;
                }
                var boxes = TitleBoxes();
                TextRenderer.DrawText(g, Text, Font, new Rectangle(x, 0, Width - x - boxes.Count * TitleHeight, TitleHeight), TitleForeColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                for (int i = 0; i < boxes.Count; i++)
                    TextRenderer.DrawText(g, boxes[i].Key, Font, TitleBox(i), TitleForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            UIDraw.Rect(g, ClientRectangle, RectColor, ShowRect ? ToolStripStatusLabelBorderSides.All : RectSides);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _stretching = ShowDragStretch && e.X >= Width - 8 && e.Y >= Height - 8;
            _moving = !_stretching && ShowTitle && e.Y < TitleHeight && WindowState == FormWindowState.Normal;
            _mouseFrom = e.Location;
            _sizeFrom = Size;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_stretching)
                Size = new Size(_sizeFrom.Width + e.X - _mouseFrom.X, _sizeFrom.Height + e.Y - _mouseFrom.Y);
            else if (_moving)
                Location = new Point(Location.X + e.X - _mouseFrom.X, Location.Y + e.Y - _mouseFrom.Y);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _moving = _stretching = false;
            if (!ShowTitle)
                return;
            var boxes = TitleBoxes();
            for (int i = 0; i < boxes.Count; i++)
                if (TitleBox(i).Contains(e.Location) && TitleBox(i).Contains(_mouseFrom))
                    boxes[i].Value();
        }
    }

    /// <summary>
    /// A form shown inside another control (TopLevel false), without title bar, bordered on
    /// RectSides. Symbol names the page's icon for a host that shows one; PageIndex is its index
    /// among a host's pages.
    /// </summary>
    public class UIPage : UIForm
    {
        public UIPage()
        {
            TopLevel = false;
            ShowTitle = false;
            ShowRect = false;
            Padding = new Padding(0);
        }

        public int Symbol { get; set; }
        public int PageIndex { get; set; }
    }
}
