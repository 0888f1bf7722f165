/*
 * Draws a raised bevel along the bitmap's edges in place, one concentric one-pixel ring per step
 * inward, darker on the right and bottom and lighter on the left and top.
 */
using System;
using System.Collections;

using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Drawing;
using C = Aurigma.GraphicsMill.Drawing;

namespace Aurigma.PhotoEditor.Effects
{
    public class OutsetBorderEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/SimpleBorders/OutsetBorderEffect.png";

        public override string ButtonImageFileName
        {
            get
            {
                return _buttonImageFileName;
            }
        }

        public override void Apply(Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            // Border thickness is 6% of the shorter side, floored; a 500x400 bitmap gives 24, and
            // the inclusive loop then draws 25 rings.
            int borderWidth = (int)Math.Floor(Math.Min(bitmap.Width, bitmap.Height) * 0.06);

            using (C.GdiGraphics g = bitmap.GetGdiGraphics())
            {
                Pen p = new Pen(Color.FromRgb(212, 208, 200), 1);
                Pen p1 = new Pen(Color.FromRgb(128, 128, 128), 1);
                // Right and bottom go first, so the lighter top and left lines drawn after them
                // win where they overlap at the corners.
                for (int i = 0; i <= borderWidth; i++)
                {
                    g.DrawLine(p1, bitmap.Width - i - 1, i, bitmap.Width - i - 1, bitmap.Height - i - 1);
                    g.DrawLine(p1, i, bitmap.Height - i - 1, bitmap.Width - i, bitmap.Height - i - 1);
                    g.DrawLine(p, i, i, i, bitmap.Height - i);
                    g.DrawLine(p, i, i, bitmap.Width - i + 1, i);
                }
            }
        }
    }
}
