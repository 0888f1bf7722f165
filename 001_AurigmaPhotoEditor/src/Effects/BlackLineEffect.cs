/*
 * Draws a white frame inside the bitmap's edges, then a thin black rectangle just inside that
 * frame. Both are sized from the bitmap's shorter side.
 */
using System;
using System.Collections;
using Aurigma.GraphicsMill;
using System.Drawing.Drawing2D;
using Aurigma.GraphicsMill.Drawing;

namespace Aurigma.PhotoEditor.Effects
{
    public class BlackLineEffect : SimpleEffect
    {
        string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/SimpleBorders/BlackLineEffect.png";

        public override string ButtonImageFileName
        {
            get { return _buttonImageFileName; }
        }

        public override void Apply(Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            // The frame width is 6% of the shorter side. For 1000x800 it is 48 px, the black line
            // is 48/6 = 8 px wide, and the black rectangle starts at (47, 47) with size 905x705.
            float penWidth = (float)(Math.Min(bitmap.Width, bitmap.Height) * 0.06);

            using (GdiGraphics gdiGraphics = bitmap.GetGdiGraphics())
            {
                Pen pen = new Pen(RgbColor.White, penWidth);
                pen.Alignment = PenAlignment.Inset;
                gdiGraphics.DrawRectangle(pen, 0, 0, bitmap.Width, bitmap.Height);
                gdiGraphics.DrawRectangle(new Pen(RgbColor.Black, penWidth / 6),
                    penWidth - 1, penWidth - 1, bitmap.Width - 2 * penWidth + 1, bitmap.Height - 2 * penWidth + 1);
            }
        }
    }
}
