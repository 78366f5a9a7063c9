// Stands in for the commercial Bunifu UI WinForms control library, which no package registry
// serves: each control is a standard Windows Forms control with the few members ZalneLin uses.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Bunifu.UI.WinForms
{
    /// <summary>Lets a borderless form be dragged by its background; dropped on the top edge of the screen it maximizes.</summary>
    public class BunifuFormDock : Component
    {
        private Form form;
        private Point dragStart;

        public BunifuFormDock() { }

        public BunifuFormDock(IContainer container) => container.Add(this);

        public Form ContainerControl
        {
            get => form;
            set
            {
                form = value;
                form.MouseDown += (s, e) => dragStart = e.Button == MouseButtons.Left ? e.Location : Point.Empty;
                form.MouseMove += (s, e) =>
                {
                    if (e.Button != MouseButtons.Left) return;
                    if (form.WindowState == FormWindowState.Maximized) form.WindowState = FormWindowState.Normal;
                    form.Location = new Point(form.Left + e.X - dragStart.X, form.Top + e.Y - dragStart.Y);
                };
                form.MouseUp += (s, e) =>
                {
                    if (e.Button == MouseButtons.Left && Cursor.Position.Y <= Screen.FromControl(form).WorkingArea.Top)
                        form.WindowState = FormWindowState.Maximized;
                };
            }
        }
    }

    public class BunifuGroupBox : GroupBox { }

    public class BunifuDropdown : ComboBox
    {
        public BunifuDropdown() => DropDownStyle = ComboBoxStyle.DropDownList;
    }

    public class BunifuProgressBar : ProgressBar { }

    public class BunifuLabel : Label
    {
        public BunifuLabel() => AutoSize = true;
    }

    public class BunifuPictureBox : PictureBox { }

    /// <summary>A spinning arc shown while the form is busy.</summary>
    public class BunifuLoader : Control
    {
        private readonly Timer timer = new Timer { Interval = 80 };
        private int angle;

        public BunifuLoader()
        {
            DoubleBuffered = true;
            ForeColor = Color.FromArgb(0, 123, 255);
            timer.Tick += (s, e) => { angle = (angle + 30) % 360; Invalidate(); };
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            timer.Enabled = Visible;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            using var pen = new Pen(ForeColor, 4);
            e.Graphics.DrawArc(pen, 4, 4, Width - 9, Height - 9, angle, 270);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) timer.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace Bunifu.UI.WinForms.BunifuButton
{
    /// <summary>A flat button painted with the fill, border and text colours of its current state.</summary>
    public class BunifuButton2 : Button
    {
        public class StateProperties
        {
            public Color FillColor { get; set; }
            public Color BorderColor { get; set; }
            public Color ForeColor { get; set; }
        }

        private bool hovered, pressed;

        public Color IdleFillColor { get; set; } = Color.FromArgb(40, 40, 40);
        public Color IdleBorderColor { get; set; } = Color.FromArgb(60, 60, 60);
        public StateProperties OnIdleState { get; } = new StateProperties();
        public StateProperties onHoverState { get; } = new StateProperties();
        public StateProperties OnPressedState { get; } = new StateProperties();

        public BunifuButton2()
        {
            ForeColor = Color.White;
            Cursor = Cursors.Hand;
        }

        protected override void OnMouseEnter(EventArgs e) { hovered = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hovered = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnMouseDown(MouseEventArgs e) { pressed = true; Invalidate(); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { pressed = false; Invalidate(); base.OnMouseUp(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            StateProperties state = pressed ? OnPressedState : hovered ? onHoverState : OnIdleState;
            Color fill = state.FillColor.IsEmpty ? IdleFillColor : state.FillColor;
            Color border = state.BorderColor.IsEmpty ? IdleBorderColor : state.BorderColor;
            Color text = state.ForeColor.IsEmpty ? ForeColor : state.ForeColor;
            if (!Enabled) fill = ControlPaint.Dark(fill);

            using (var brush = new SolidBrush(fill)) e.Graphics.FillRectangle(brush, ClientRectangle);
            using (var pen = new Pen(border)) e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, text, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
