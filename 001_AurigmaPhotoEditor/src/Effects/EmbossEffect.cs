/*
 * Embosses the bitmap at a 135 degree angle, with a depth that grows with the image's size.
 */
using System;
using Aurigma.GraphicsMill;
using System.Collections;

namespace Aurigma.PhotoEditor.Effects
{
    public class EmbossEffect : SimpleEffect
    {
        private string _buttonImageFileName = Aurigma.PhotoEditor.Config.PhotoEditorLocation + "Images/Effects/Artistic/EmbossEffect.png";

        public override string ButtonImageFileName
        {
            get
            {
                return _buttonImageFileName;
            }
        }

        public override void Apply(Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            // Gives one depth unit per 150 pixels of the shorter side, rounded to even: 300x450
            // gives 2, 100 gives 0.67 and so 1, 225 gives 1.5 and so 2, and 75 gives 0.5 and so 0.
            float depth = Math.Min(bitmap.Height, bitmap.Width) / 150.0f;
            int resultDepth = Convert.ToInt32(Math.Round(depth));
            bitmap.Transforms.Emboss(135.0f, resultDepth, 100);
        }
    }
}
