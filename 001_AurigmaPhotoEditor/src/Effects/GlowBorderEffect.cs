/*
 * Frames a photo with a blue glow border whose width is 6% of its shorter side. The photo's inner
 * area is composed onto a separately built border image, and the result is copied back into the
 * bitmap.
 */
using System;
using System.Text;
using System.Collections;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Transforms;
using System.Drawing;

namespace Aurigma.PhotoEditor.Effects
{
    public class GlowBorderEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/FilterBorders/GlowBorderEffect.png";

        public override string ButtonImageFileName
        {
            get
            {
                return _buttonImageFileName;
            }
        }

        public override void Apply(Aurigma.GraphicsMill.Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            // Dropped to 24-bit colour first, so the bitmap has no alpha channel before the
            // combined result is written back into it.
            bitmap.ColorManagement.Convert(PixelFormat.Bgr24ColorPre);
            // For an 800 x 600 photo the border is 600 * 0.06 = 36 pixels wide.
            float borderWidth = (float)(Math.Min(bitmap.Width, bitmap.Height) * 0.06);
            using (System.Drawing.Bitmap bmpBorder = new System.Drawing.Bitmap(bitmap.Width, bitmap.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bmpBorder))
                using (SolidBrush brush = new SolidBrush(System.Drawing.Color.FromArgb(255, 0, 0, 0)))
                {
                    // A new GDI+ ARGB bitmap starts fully transparent, and the opaque black
                    // rectangle inset by borderWidth becomes the shape the glow surrounds.
                    g.FillRectangle(brush, borderWidth, borderWidth, bmpBorder.Width - 2 * borderWidth, bmpBorder.Height - 2 * borderWidth);
                    using (Aurigma.GraphicsMill.Bitmap bitmapBorder = new Aurigma.GraphicsMill.Bitmap(bmpBorder))
                    {
                        bitmapBorder.Transforms.Glow(RgbColor.Blue, 5, borderWidth, false);

                        // Flattening onto white leaves a white frame with the blue glow around the
                        // black centre.
                        bitmapBorder.Channels.DiscardAlpha(RgbColor.White);

                        using (Combiner bitmapCombiner = new Combiner(bitmap, CombineMode.Normal, 1.0F))
                        {
                            // First pass copies the photo's inner rectangle over the black centre
                            // of the border image.
                            bitmapCombiner.DestinationRectangle = new RectangleF(borderWidth, borderWidth, bitmap.Width - borderWidth * 2, bitmap.Height - borderWidth * 2);
                            bitmapCombiner.SourceRectangle = new RectangleF(borderWidth, borderWidth, bitmap.Width - borderWidth * 2, bitmap.Height - borderWidth * 2);
                            bitmapCombiner.ApplyTransform(bitmapBorder);

                            bitmapBorder.ColorManagement.Convert(PixelFormat.Bgra32ColorBgraPre);
                            // Second pass copies the finished border image back over the photo,
                            // because the effect must change the bitmap passed in. The rectangles
                            // are cleared of the first-pass values.
                            bitmapCombiner.SourceBitmap = bitmapBorder;
                            bitmapCombiner.DestinationRectangle = new RectangleF();
                            bitmapCombiner.SourceRectangle = new RectangleF();
                            bitmapCombiner.ApplyTransform(bitmap);
                        }
                    }
                }
            }
        }
    }
}
