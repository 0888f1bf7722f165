/*
 * Simple effect that desaturates the image and then tints it by setting only the third of four
 * channel-balance entries to 0.15, where the blue effect uses the first.
 */
using Aurigma.GraphicsMill;
using System.Collections;

namespace Aurigma.PhotoEditor.Effects
{
    public class RedEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/Color/redEffect.png";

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
            balance[2] = .15F;
            bitmap.ColorAdjustment.ChannelBalance(balance);
        }
    }    
}
