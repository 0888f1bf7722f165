/*
 * Applies a Waddle transform to the bitmap in place, with its parameter scaled to the bitmap's
 * width.
 */
using System.Collections;

using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Transforms;

namespace Aurigma.PhotoEditor.Effects
{
    public class WaddleEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/Artistic/WaddleEffect.png";

        public override string ButtonImageFileName
        {
            get
            {
                return _buttonImageFileName;
            }
        }

        public override void Apply(Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            float k = bitmap.Width / 100f;
            // Float division makes k one hundredth of the width, and only widths above 250 pixels
            // are transformed; 800 gives k = 8, while 250 or less leaves the bitmap unchanged.
            if (k > 2.5f)
            {
                Aurigma.GraphicsMill.Transforms.Waddle filter = new Aurigma.GraphicsMill.Transforms.Waddle(k);
                filter.ApplyTransform(bitmap);
            }
        }
    }
}
