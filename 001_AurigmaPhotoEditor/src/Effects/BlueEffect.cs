/*
 * Simple effect that turns the image grey and then tints it by raising only the first of four
 * channel-balance entries to 0.15. Its button image path is built from Config.PhotoEditorLocation.
 */
using System.Collections;
using System.Drawing;
using Aurigma.GraphicsMill;

namespace Aurigma.PhotoEditor.Effects
{
    public class BlueEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/Color/BlueEffect.png";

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
            balance[0] = .15F;
            bitmap.ColorAdjustment.ChannelBalance(balance);
        }
    }
}
