/*
 * Adds Gaussian noise with a fixed amount of 0.2 to the bitmap in place. Unlike the border
 * effects, the amount does not depend on the image size.
 */
using System.Collections;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Transforms;

namespace Aurigma.PhotoEditor.Effects
{
    public class GrainEffect : SimpleEffect 
    {
        string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/Artistic/GrainEffect.png";

        public override string ButtonImageFileName
        {
            get { return _buttonImageFileName; } 
        }

        public override void Apply(Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            bitmap.Transforms.AddNoise(0.2f, DistributionKind.Gaussian, false, 0);
        }        
    }
}
