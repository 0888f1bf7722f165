/*
 * Draws a white frame along the bitmap's edges, with a width of 6% of the shorter side. It is the
 * same as the first step of the black line effect, without the inner black line.
 */
using System;
using System.Collections;
using Aurigma.GraphicsMill;
using System.Drawing.Drawing2D;
using Aurigma.GraphicsMill.Drawing;

namespace Aurigma.PhotoEditor.Effects
{
    public class WhiteBorderEffect : SimpleEffect
    {
        string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/SimpleBorders/WhiteBorderEffect.png";

        public override string ButtonImageFileName
        {
            get { return _buttonImageFileName; }
        }

        public override void Apply(Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            float penWidth = (float)(Math.Min(bitmap.Width, bitmap.Height) * 0.06);

            using (GdiGraphics gdiGraphics = bitmap.GetGdiGraphics())
            {
                Pen pen = new Pen(RgbColor.White, penWidth);
                // Inset alignment keeps the stroke inside the rectangle. For 1000x800, the 48 px
                // band therefore lies wholly within the image instead of half outside the edge.
                pen.Alignment = PenAlignment.Inset;
                gdiGraphics.DrawRectangle(pen, 0, 0, bitmap.Width, bitmap.Height);
            }
        }
    }
}
