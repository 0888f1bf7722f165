/*
 * Simple effect that inverts the bitmap's colours with a Graphics Mill Invert transform, and
 * points its button at an image under Config.PhotoEditorLocation.
 */
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Transforms;
using System.Collections;

namespace Aurigma.PhotoEditor.Effects
{
    public class InvertEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/Artistic/InvertEffect.png";

        public override string ButtonImageFileName
        {
            get
            {
                return _buttonImageFileName;
            }
        }

        public override void Apply(Aurigma.GraphicsMill.Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            using (Invert invert = new Invert())
            {
                invert.ApplyTransform(bitmap);
            }
        }
    }
}
