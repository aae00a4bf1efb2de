using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QUANETIX.BT.App.forms2
{
    /// <summary>
    /// The wizard's step bar: the Steps numbered in circles StepWidth wide, joined by lines
    /// LineWidth thick, each named under its circle. The steps up to StepIndex (1-based) are drawn
    /// in StepForeColor (those passed as ImgCompleted when one is set), the others in StepBackColor,
    /// the numbers in StepFontColor. A click on another step asks IndexChangeBefore and moves there
    /// only when it allows that. Setting StepIndex moves without asking and raises IndexChecked,
    /// also for the step already shown: the host shows the step's page then.
    /// </summary>
    public class StepControl : UserControl
    {
        public delegate bool IndexChangeBeforeHandle(object sender, EventArgs e, int currentStepIndex, int targetStepIndex);

        private string[] _steps = new string[0];
        private int _stepIndex = 1;

        public event EventHandler IndexChecked;
        public event IndexChangeBeforeHandle IndexChangeBefore;

        public StepControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public Image ImgCompleted { get; set; }
        public int LineWidth { get; set; } = 2;
        public int StepWidth { get; set; } = 35;
        public Color StepBackColor { get; set; } = Color.Silver;
        public Color StepForeColor { get; set; } = Color.Red;
        public Color StepFontColor { get; set; } = Color.White;

        public string[] Steps
        {
            get => _steps;
            set
            {
                _steps = value ?? new string[0];
                Invalidate();
            }
        }

        public int StepIndex
        {
            get => _stepIndex;
            set
            {
                _stepIndex = value;
                Invalidate();
                IndexChecked?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The centre of the circle of step i (0-based).</summary>
        private Point Centre(int i) => new Point(Width * (2 * i + 1) / (2 * _steps.Length), StepWidth / 2 + 2);

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int column = _steps.Length == 0 ? 0 : Width / _steps.Length;
            for (int i = 0; i < _steps.Length; i++)
            {
                Point c = Centre(i);
                Color color = i < _stepIndex ? StepForeColor : StepBackColor;
                var circle = new Rectangle(c.X - StepWidth / 2, c.Y - StepWidth / 2, StepWidth, StepWidth);
                if (i > 0)
                    using (var pen = new Pen(color, LineWidth))
                        g.DrawLine(pen, Centre(i - 1).X + StepWidth / 2, c.Y, circle.Left, c.Y);
                if (i < _stepIndex - 1 && ImgCompleted != null)
                    g.DrawImage(ImgCompleted, circle);
                else
                {
                    using (var brush = new SolidBrush(color))
                        g.FillEllipse(brush, circle);
                    TextRenderer.DrawText(g, (i + 1).ToString(), Font, circle, StepFontColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
                TextRenderer.DrawText(g, _steps[i], Font, new Rectangle(c.X - column / 2, circle.Bottom + 2, column, Height - circle.Bottom - 2), color, TextFormatFlags.HorizontalCenter);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (_steps.Length == 0 || Width <= 0)
                return;
            int target = Math.Min(_steps.Length, e.X * _steps.Length / Width + 1);
            if (target != _stepIndex && (IndexChangeBefore?.Invoke(this, e, _stepIndex, target) ?? true))
                StepIndex = target;
        }
    }
}
