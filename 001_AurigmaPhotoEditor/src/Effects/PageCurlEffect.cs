/*
 * Curls the bottom-right corner of the bitmap vertically in place, filling the revealed area with
 * white.
 */
using System;
using System.Collections;

using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Transforms;

namespace Aurigma.PhotoEditor.Effects
{
    public class PageCurlEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/FilterBorders/PageCurlEffect.png";

        public override string ButtonImageFileName
        {
            get
            {
                return _buttonImageFileName;
            }
        }

        public override void Apply(Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            // Curl width and height are each 15 times 3% of the shorter side, so 45% of it; a
            // shorter side of 400 gives n = 12 and a 180x180 curl.
            float n = (float)(Math.Min(bitmap.Width, bitmap.Height) * 0.03);

            bitmap.Transforms.PageCurl(n * 15, n * 15, Direction.BottomRight, Orientation.Vertical,
                Aurigma.GraphicsMill.Color.FromRgb(203, 200, 168), RgbColor.White);
        }
    }
}
