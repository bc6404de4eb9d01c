/*
 * A control that paints its Image at natural size over the parent's background color, leaving out
 * cyan pixels so that color shows through.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace solrilin.minicooper.ui
{
    /// <summary>
    /// Summary description for ImageControl.
    /// </summary>
    public class ImageControl : System.Windows.Forms.Control
    {
        private Image _image;
        public Image Image
        {
            get { return _image;  }
            set { _image = value; }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            // Both Parent and Image must be set before painting, since their values are read here
            // without checks.
            Brush backgroundBrush= new SolidBrush(this.Parent.BackColor);
            e.Graphics.FillRectangle(backgroundBrush, this.ClientRectangle);
            ImageAttributes imageAttributes= new ImageAttributes();

            // The low and high keys are the same, so only pure cyan is transparent.
            imageAttributes.SetColorKey(Color.Cyan, Color.Cyan);
            Rectangle rectangle = new Rectangle(0, 0, _image.Width, _image.Height);
            e.Graphics.DrawImage(_image, rectangle, 0, 0, _image.Width,_image.Height, GraphicsUnit.Pixel, imageAttributes);
            backgroundBrush.Dispose();
            imageAttributes.Dispose();
        }

        /// <summary>
        /// Left empty because OnPaint fills the whole client area itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // we do nothing here to avoid flicker and take care of
            // transparency in #OnPaint
        }
    }
}
