/*
 * Stand-in for the outside CustomFormStyle control library, which no package registry serves.
 * The sign-in dialogs are borderless and put one transparent CustomForm behind their controls:
 * dragging it with the left mouse button moves the form, and ShowSizeGrid draws a size grip in
 * the lower right corner. Only the members that the dialogs use are here.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CustomFormStyle
{
    public class CustomForm : Control
    {
        private Point dragStart;

        public CustomForm()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        public bool ShowSizeGrid { get; set; }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
                dragStart = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Form form = FindForm();
            if (e.Button == MouseButtons.Left && form != null)
                form.Location = new Point(form.Left + e.X - dragStart.X, form.Top + e.Y - dragStart.Y);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ShowSizeGrid)
                ControlPaint.DrawSizeGrip(e.Graphics, BackColor, ClientSize.Width - 16, ClientSize.Height - 16, 16, 16);
        }
    }
}
