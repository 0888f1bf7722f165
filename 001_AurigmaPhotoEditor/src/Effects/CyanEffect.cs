/*
 * Turns the bitmap gray with Desaturate, then shifts its channel balance so the gray result takes
 * on a tint.
 */
using System.Collections;
using Aurigma.GraphicsMill;

namespace Aurigma.PhotoEditor.Effects
{
    public class CyanEffect : SimpleEffect
    {
        string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/Color/CyanEffect.png";

        public override string ButtonImageFileName
        {
            get { return _buttonImageFileName; }
        }

        public override void Apply(Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            bitmap.ColorAdjustment.Desaturate();
            // The array holds one value per channel: the first two get 0.2 and the remaining two
            // stay at 0.
            float[] channelBalance = new float[]{0.2f, 0.2f, 0.0f, 0.0f};
            bitmap.ColorAdjustment.ChannelBalance(channelBalance);
        }
    }
}
