/*
 * Applies the library's Spray transform with corner fading and gray as its color, sized from the
 * bitmap's shorter side.
 */
using System;
using System.Collections;
using Aurigma.GraphicsMill.Drawing;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Transforms;

namespace Aurigma.PhotoEditor.Effects
{
    public class SprayBorderEffect : SimpleEffect
    {
        string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/FilterBorders/SprayBorderEffect.png";

        public override string ButtonImageFileName
        {
            get { return _buttonImageFileName; }
        }

        public override void Apply(Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            // depth is 4% of the shorter side. For 1000x800 it is 32, so both size arguments are
            // 128, with the first floored to an int.
            float depth = (float)(Math.Min(bitmap.Width, bitmap.Height) * 0.04);

            bitmap.Transforms.Spray((int)Math.Floor(depth * 4), depth * 4, FadeType.Corners, 0, RgbColor.Gray);
        }
    }
}
