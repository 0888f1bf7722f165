/*
 * Reduces each channel to five levels through a 256-entry lookup table applied with ApplyLut.
 */
using System.Collections;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Transforms;

namespace Aurigma.PhotoEditor.Effects
{
    public class PosterizeEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/Artistic/PosterizeEffect.png";

        public override string ButtonImageFileName
        {
            get
            {
                return _buttonImageFileName;
            }
        }

        public override void Apply(Aurigma.GraphicsMill.Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            int[] posterLut = new int[256];
            // Bands of 64 map to their midpoints: 0-63 to 32, 64-127 to 96, 128-191 to 160 and
            // 192-254 to 224, while only 255 keeps its value. An input of 100 becomes 96.
            for (int i = 0; i < 256; i++)
            {
                if (i < 64)
                    posterLut[i] = 32;
                if (i >= 64 && i < 128)
                    posterLut[i] = 96;
                if (i >= 128 && i < 192)
                    posterLut[i] = 160;
                if (i >= 192 && i < 255)
                    posterLut[i] = 224;
                if (i == 255)
                    posterLut[i] = 255;
            }

            bitmap.ColorAdjustment.ApplyLut(new Lut(posterLut));
        }
    }
}
