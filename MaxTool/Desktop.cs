/*
 * Captures a rectangle of the screen into a bitmap, scales it to fit a target size while keeping
 * its aspect ratio, and can stamp a text watermark onto the result. CaptureImage stores the
 * watermark text in a static field before calling ResizeImage, which reads that field instead of
 * taking a parameter. The two calls must therefore run in that order, and the value is shared by
 * every instance. The full-size capture and all Graphics, Font and Brush objects are disposed, and
 * the caller owns the returned bitmap.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace MaxTool
{
    public class Desktop
    {
        static string watermark="";

        public Bitmap CaptureImage(Rectangle SelectionRectangle, Size Sz, string watermarkText)
        {
            // ResizeImage draws from this static field, so it must be set first; an empty string
            // means no watermark is drawn.
            watermark = watermarkText;
            Bitmap bmp = new Bitmap(SelectionRectangle.Width, SelectionRectangle.Height);
            Graphics graphics = Graphics.FromImage(bmp);
            // Copies the selected rectangle of the screen, from its position, to the bitmap's origin.
            graphics.CopyFromScreen(SelectionRectangle.Location, Point.Empty, SelectionRectangle.Size);
            graphics.Dispose();
            
            bmp.SetResolution(20,20);
            Bitmap resized = ResizeImage(bmp, Sz);
            bmp.Dispose();
            return resized;
        }

        private static Bitmap ResizeImage(Bitmap image, Size newSize)
        {
            double ratio = 0;
            double width = 0;
            double height = 0;
            Bitmap bitMap;
            Size objSize;
            Graphics objGraphic;
            Rectangle objRectangle;

            // Uses the larger of the two scale factors so both sides fit inside newSize. For
            // example, 800x600 into 400x400 gives 2 against 1.5, so ratio is 2 and the result is
            // 400x300.
            if ((image.Width / Convert.ToDouble(newSize.Width) > image.Height / Convert.ToDouble(newSize.Height)))
                ratio = Convert.ToDouble(image.Width) / Convert.ToDouble(newSize.Width);
            else
                ratio = Convert.ToDouble(image.Height) / Convert.ToDouble(newSize.Height);

            // Rounding up keeps a fractional side from being cut short: 601 / 2 = 300.5 becomes
            // 301.
            height = Math.Ceiling(image.Height / ratio);
            width = Math.Ceiling(image.Width / ratio);

            objSize = new Size((int)width, (int)height);
            bitMap = new Bitmap(objSize.Width, objSize.Height);
            objGraphic = System.Drawing.Graphics.FromImage(bitMap);
            objGraphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            objGraphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
            objGraphic.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
            objRectangle = new Rectangle(0, 0, objSize.Width, objSize.Height);
            objGraphic.DrawImage(image, objRectangle, 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel);


            if (watermark != "")
            {
                Font sansFont = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Italic);
                Brush semiTransparentBrush = new SolidBrush(Color.FromArgb(127, Color.Black));
                SizeF watermarkSize = objGraphic.MeasureString(watermark, sansFont);
                // The same text is drawn five times: at the top-left and top-right, 20 pixels in
                // from the edges, then near the centre, then at the bottom-left and bottom-right.
                // The right-hand and bottom copies are offset by the measured text size so the
                // text ends at the 20-pixel margin.
                objGraphic.DrawString(watermark, sansFont, semiTransparentBrush, new Point(20, 20));
                // Convert.ToInt16 limits these sizes to the Int16 range; a larger width, height or
                // text size throws OverflowException.
                objGraphic.DrawString(watermark, sansFont, semiTransparentBrush, new Point(Convert.ToInt16(width) - 20 - Convert.ToInt16(watermarkSize.Width), 20));
                // Subtracting the full text size from half the image size puts the text's
                // bottom-right corner at the image centre.
                objGraphic.DrawString(watermark, sansFont, semiTransparentBrush, new Point(Convert.ToInt16(width) / 2 - Convert.ToInt16(watermarkSize.Width), Convert.ToInt16(height) / 2 - Convert.ToInt16(watermarkSize.Height)));
                objGraphic.DrawString(watermark, sansFont, semiTransparentBrush, new Point(20, Convert.ToInt16(height) - 20 - Convert.ToInt16(watermarkSize.Height)));
                objGraphic.DrawString(watermark, sansFont, semiTransparentBrush, new Point(Convert.ToInt16(width) - 20 - Convert.ToInt16(watermarkSize.Width), Convert.ToInt16(height) - 20 - Convert.ToInt16(watermarkSize.Height)));
                sansFont.Dispose();
                semiTransparentBrush.Dispose();
            }             
            objGraphic.Dispose();
            return bitMap;
        }

    }
}
