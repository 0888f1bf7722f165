/*
 * Simple effect that applies a water-drop distortion centred on the image.
 */
using System.Collections;
using Aurigma.GraphicsMill;
using System.Drawing;

namespace Aurigma.PhotoEditor.Effects
{
    public class WaterDropEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/Artistic/WaterDropEffect.png";

        public override string ButtonImageFileName
        {
            get
            {
                return _buttonImageFileName;
            }
        }

        public override void Apply(Aurigma.GraphicsMill.Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            PointF center = new PointF(bitmap.Width / 2, bitmap.Height / 2);
            // The parameters scale with width: a 1000-pixel-wide photo passes 1000, 10 and 100.
            // The centre uses integer division, so an 801 x 601 photo is centred at (400, 300).
            bitmap.Transforms.WaterDrop(center, bitmap.Width, bitmap.Width / 100f, bitmap.Width / 10f);
        }
    }
}
