/*
 * Effect that paints a solid black frame around the image, with its width scaled to the picture's
 * size.
 */
using System;
using System.Web.UI;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Drawing;
using Aurigma.GraphicsMill.Transforms;
using System.Drawing.Drawing2D;

namespace Aurigma.PhotoEditor.Effects
{
    public class BlackBorderEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/SimpleBorders/BlackBorderEffect.png";

        public override string ButtonImageFileName
        {
            get
            {
                return _buttonImageFileName;
            }
        }

        public override void Apply(Aurigma.GraphicsMill.Bitmap bitmap, float resizeFactor, System.Collections.ArrayList options)
        {
            // The width is 4% of the shorter side: an 800 by 600 bitmap gets a 24 pixel frame.
            float borderWidth = (float)(Math.Min(bitmap.Height, bitmap.Width) * 0.04);
            using (GdiGraphics g = bitmap.GetGdiGraphics())
            {
                Pen p = new Pen(RgbColor.Black, borderWidth);
                // Inset alignment keeps the whole stroke inside the rectangle, so the frame covers
                // the edge pixels instead of half falling off the bitmap.
                p.Alignment = PenAlignment.Inset;
                g.DrawRectangle(p, 0, 0, bitmap.Width, bitmap.Height);
            }
        }
    }
}
