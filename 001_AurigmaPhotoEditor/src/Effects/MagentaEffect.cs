/*
 * Effect that tints the image magenta. After desaturating, ChannelBalance adds 0.2 to the first
 * and third entries, which are red and blue in either channel order; green and the fourth entry
 * stay unchanged.
 */
using System.Web.UI;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Transforms;

namespace Aurigma.PhotoEditor.Effects
{
    public class MagentaEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/Color/MagentaEffect.png";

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
            bitmap.ColorAdjustment.ChannelBalance(new float[] { 0.2f, 0, 0.2f, 0 });
        }       
    }
}
