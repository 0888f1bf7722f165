/*
 * Swirls the bitmap around its center, with a swirl amount inversely proportional to the longer
 * side.
 */
using System;
using System.Collections;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Transforms;
using System.Web;

namespace Aurigma.PhotoEditor.Effects
{
    public class SwirlEffect : SimpleEffect
    {
        string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/Artistic/SwirlEffect.png";

        public override string ButtonImageFileName
        {
            get { return _buttonImageFileName; }
        }

        public override void Apply(Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            // Dividing by 2.0 keeps the center fractional for odd sizes, such as 400.5 for width
            // 801. The expression 600 / longer side gives 0.5 for 1200x900 and 1.0 for 600x400.
            bitmap.Transforms.Swirl((float)(bitmap.Width / 2.0), (float)(bitmap.Height / 2.0), (float)(600.0 / Math.Max(bitmap.Width, bitmap.Height)));
        }
    }
}
