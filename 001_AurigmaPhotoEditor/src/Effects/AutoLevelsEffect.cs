/*
 * Runs the graphics library's automatic levels correction on the whole bitmap in place. It takes
 * no settings and supplies a fixed button image path for the effect's button.
 */
using System.Collections;
using Aurigma.GraphicsMill;

namespace Aurigma.PhotoEditor.Effects
{
    public class AutoLevelsEffect : SimpleEffect
    {
        string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/Common/AutoLevelsEffect.png";

        public override string ButtonImageFileName
        {
            get { return _buttonImageFileName; }
        }

        public override void Apply(Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            bitmap.ColorAdjustment.AutoLevels();
        }
    }
}
