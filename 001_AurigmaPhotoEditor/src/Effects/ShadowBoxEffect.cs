/*
 * Effect that adds a soft drop shadow along the bottom and right edges. It draws a black frame on
 * a separate white layer, blurs the layer, and copies only its bottom and right strips onto the
 * photo. White lines then cover the top and left edges.
 */
using System;
using System.Drawing;
using System.Web.UI;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Drawing;
using Aurigma.GraphicsMill.Transforms;
using Bitmap = Aurigma.GraphicsMill.Bitmap;
using Pen = Aurigma.GraphicsMill.Drawing.Pen;


namespace Aurigma.PhotoEditor.Effects
{
    public class ShadowBoxEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/FilterBorders/ShadowBoxEffect.png";

        public override string ButtonImageFileName
        {
            get
            {
                return _buttonImageFileName;
            }
        }

        public override void Apply(Aurigma.GraphicsMill.Bitmap bitmap, float resizeFactor, System.Collections.ArrayList options)
        {
            // The shadow width is 6% of the shorter side. Example: a 500 by 400 bitmap gives 24,
            // so the frame starts at (36, 36) and measures 452 by 352, and the copied strips are
            // 24 pixels deep at y 376 and x 476.
            float borderWidth = (float)(Math.Min(bitmap.Width, bitmap.Height) * 0.06);

            using (Bitmap layerTransforms = new Bitmap(RgbColor.White, bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb))
            {
                Pen p = new Pen(RgbColor.Black, borderWidth);
                using (GdiGraphics g = layerTransforms.GetGdiGraphics())
                {
                    p.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                    g.DrawRectangle(p, 1.5f * (borderWidth), 1.5f * (borderWidth), bitmap.Width - 2 * (borderWidth), bitmap.Height - 2 * (borderWidth));

                    layerTransforms.Transforms.Blur(borderWidth, BlurType.Gaussian);

                    Rectangle bottomRect = new Rectangle(0, (int)Math.Ceiling(bitmap.Height - borderWidth), bitmap.Width, (int)Math.Ceiling(borderWidth));
                    Rectangle rightRect = new Rectangle((int)Math.Ceiling(bitmap.Width - borderWidth), 0, (int)Math.Ceiling(borderWidth), bitmap.Height);

                    // Only these two strips are copied back, so the blurred frame's top and left
                    // sides never reach the photo.
                    layerTransforms.Draw(bitmap, bottomRect, bottomRect, CombineMode.Copy, 1.0F, InterpolationMode.Low);
                    layerTransforms.Draw(bitmap, rightRect, rightRect, CombineMode.Copy, 1.0F, InterpolationMode.Low);
                }

                using (GdiGraphics myGraphics = bitmap.GetGdiGraphics())
                {
                    p.Color = RgbColor.White;
                    myGraphics.DrawLine(p, 0, 0, bitmap.Width - 1, 0);
                    myGraphics.DrawLine(p, 0, 0, 0, bitmap.Height - 1);
                }
            }
        }
    }
}
