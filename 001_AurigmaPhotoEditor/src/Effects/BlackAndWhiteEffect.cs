/*
 * Effect that turns the image gray by desaturating the bitmap in place. Its button uses a fixed
 * image under the photo editor location, so it ignores any ButtonImageFileName parameter.
 */
using System.Web.UI;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Transforms;


namespace Aurigma.PhotoEditor.Effects
{
    public class BlackAndWhiteEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/Color/BlackAndWhiteEffect.png";

        public override string ButtonImageFileName
        {
            get
            {
                return _buttonImageFileName;
            }
        }

        public override void Apply(Aurigma.GraphicsMill.Bitmap bitmap, float resizeFactor, System.Collections.ArrayList options)
        {
            bitmap.ColorAdjustment.Desaturate();
        }
    }
}
