/*
 * Paints a stored image at the control's top-left corner over the parent's background colour,
 * treating cyan pixels as transparent. Background erasing is suppressed, and OnPaint fills the
 * whole client area itself.
 */
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Imaging;

namespace solrilin.minicooper.ui
{
    public class ImageControl : Control
    {
        private Image _image;

        public Image Image
        {
            get { return _image; }
            set { _image = value; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Brush b = new SolidBrush(Parent.BackColor);
            e.Graphics.FillRectangle(b, ClientRectangle);

            ImageAttributes imageAttributes = new ImageAttributes();
            // Pixels that are exactly cyan are skipped, so the parent-colour fill shows through
            // them.
            imageAttributes.SetColorKey(Color.Cyan, Color.Cyan);

            // Drawn at natural size from the origin, without scaling to the control's bounds.
            Rectangle r = new Rectangle(0, 0, _image.Width, _image.Height);
            e.Graphics.DrawImage(
                _image,
                r,
                0, 0,
                _image.Width, _image.Height,
                GraphicsUnit.Pixel,
                imageAttributes);
            b.Dispose();
            imageAttributes.Dispose();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // do nothing to avoid flicker
        }
    }
}
