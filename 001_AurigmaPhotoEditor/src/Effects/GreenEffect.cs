/*
 * Effect that tints the image green. It first desaturates to gray, then ChannelBalance adds 0.15
 * to the second entry, which is green in both RGB and BGR order; the other entries stay at zero.
 */
using System.Web.UI;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Transforms;

namespace Aurigma.PhotoEditor.Effects
{
    public class GreenEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/Color/GreenEffect.png";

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
            bitmap.ColorAdjustment.ChannelBalance(new float[] { 0, 0.15f, 0, 0 });
        }
    }
}
