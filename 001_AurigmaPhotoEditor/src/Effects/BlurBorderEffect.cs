/*
 * Applies the library's Buttonize transform with a strength scaled from the image, so the effect
 * grows with the bitmap's size.
 */
using System;
using System.Collections;
using Aurigma.GraphicsMill;

namespace Aurigma.PhotoEditor.Effects
{
    public class BlurBorderEffect : SimpleEffect
    {
        string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/FilterBorders/BlurBorderEffect.png";

        public override string ButtonImageFileName
        {
            get { return _buttonImageFileName; }
        }

        public override void Apply(Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            // This is 4% of the shorter side and is doubled in the call. A 1000x800 bitmap gives
            // 32, so 64 is passed.
            float amount = Math.Min(bitmap.Width, bitmap.Height) * 0.04f;

            bitmap.Transforms.Buttonize(2 * amount);
        }
    }
}
