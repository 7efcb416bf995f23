/*
 * Paints a horizontal gradient title strip with an optional 16-pixel image and a bold,
 * ellipsis-cut title, and places each child below it. Setting Image or TitleText invalidates, so
 * the strip repaints.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GVM.DebugWindow {
    /// <summary>
    /// A panel with an 18-pixel title strip, holding an image and a text, over its child, which it
    /// lays out under the strip with a one-pixel border around it.
    /// </summary>
    public class TitledControl : Control {

        private const int TitleHeight = 18;

        private Image image;
        private string titleText = "";

        public TitledControl() {
            // Double buffering and ResizeRedraw repaint the whole strip at each size, so the
            // gradient and ellipsis follow the width.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            // This colour shows in the one-pixel margin left around the child, forming its border.
            BackColor = SystemColors.ControlDark;
        }

        public Image Image {
            get { return image; }
            set { image = value; Invalidate(); }
        }

        public string TitleText {
            get { return titleText; }
            set { titleText = value ?? ""; Invalidate(); }
        }

        protected override void OnLayout(LayoutEventArgs e) {
            base.OnLayout(e);
            foreach (Control child in Controls) {
                // Each child gets the same bounds, so several would overlap; a 200x100 control
                // puts it at (1,18) sized 198x81, and Math.Max keeps sizes from going negative.
                child.SetBounds(1, TitleHeight,
                    Math.Max(0, Width - 2), Math.Max(0, Height - TitleHeight - 1));
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            // A zero-width rectangle cannot make a LinearGradientBrush.
            if (Width <= 0)
                return;

            Rectangle strip = new Rectangle(0, 0, Width, TitleHeight);
            using (Brush back = new LinearGradientBrush(strip, SystemColors.ActiveCaption,
                SystemColors.Control, LinearGradientMode.Horizontal)) {
                e.Graphics.FillRectangle(back, strip);
            }

            int x = 2;
            if (image != null) {
                e.Graphics.DrawImage(image, x, 1, 16, 16);
                // The text starts 2 pixels in, or at 20 after the image.
                x += 18;
            }
            using (Font bold = new Font(Font, FontStyle.Bold)) {
                TextRenderer.DrawText(e.Graphics, titleText, bold,
                    new Rectangle(x, 0, Width - x, TitleHeight), SystemColors.ActiveCaptionText,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }
    }
}
