/*
 * Simple effect that desaturates the image and then warms it by setting the second and third of
 * four channel-balance entries to 0.05 and 0.1, leaving the first and fourth at zero.
 */
using Aurigma.GraphicsMill;
using System.Collections;
using System.Drawing;

namespace Aurigma.PhotoEditor.Effects
{
    public class SepiaEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/Color/SepiaEffect.png";

        public override string ButtonImageFileName
        {
            get
            {
                return _buttonImageFileName;
            }
        }

        public override void Apply(Aurigma.GraphicsMill.Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            bitmap.ColorAdjustment.Desaturate();
            float[] balance = new float[4];
            balance[1] = 0.05F;
            balance[2] = 0.1F;
            bitmap.ColorAdjustment.ChannelBalance(balance);
        }
    }
}
