/*
 * Simple effect that applies the Graphics Mill Solarize colour adjustment to the whole bitmap with
 * default settings, ignoring resizeFactor and options.
 */
using System.Collections;
using Aurigma.GraphicsMill;

namespace Aurigma.PhotoEditor.Effects
{
    public class SolarizeEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/Artistic/SolarizeEffect.png";
        public override string ButtonImageFileName
        {
            get
            {
                return _buttonImageFileName;
            }
        }

        public override void Apply(Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            bitmap.ColorAdjustment.Solarize();
        }
    }
}
