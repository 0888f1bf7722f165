/*
 * Unit tests for the photo effects. Each test builds a small bitmap from a function of x and y,
 * runs one effect through BaseEffect.Apply with a resize factor and string options, and reads the
 * pixels back through a GDI+ copy. Each then checks exact colours, sizes, or only whether any
 * pixel changed. Pixel arrays are row-major, so a filter on index i recovers the position as x = i
 * % width and y = i / width.
 */
using System;
using System.Collections;
using System.Linq;
using Aurigma.PhotoEditor.Effects;
using Xunit;
using Bitmap = Aurigma.GraphicsMill.Bitmap;
using Color = System.Drawing.Color;

namespace PhotoEditor.Tests
{
    public class EffectTests
    {
        /// <summary>
        /// Paints the GDI+ bitmap with SetPixel, then builds the library bitmap from it inside the
        /// using block, before the GDI+ bitmap is disposed.
        /// </summary>
        static Bitmap Make(int width, int height, Func<int, int, Color> color)
        {
            using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(width, height))
            {
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                        b.SetPixel(x, y, color(x, y));
                return new Bitmap(b);
            }
        }

        static Bitmap Pattern(int width, int height)
        {
            // Gives each pixel a distinct mix of channels, so any pixel that moves shows up as a
            // change; for example, (3, 2) gives red 21, green 22 and blue 3 ^ 2 = 1. Alpha stays
            // opaque.
            return Make(width, height, (x, y) => Color.FromArgb(x * 7 % 256, y * 11 % 256, (x ^ y) % 256));
        }

        static int[] Pixels(Bitmap bitmap)
        {
            using (System.Drawing.Bitmap b = bitmap.ToGdiplusBitmap())
            {
                // Row-major order matches the index arithmetic used by the Where filters in the
                // tests below.
                int[] p = new int[b.Width * b.Height];
                for (int i = 0; i < p.Length; i++)
                    p[i] = b.GetPixel(i % b.Width, i / b.Width).ToArgb();
                return p;
            }
        }

        static Color At(Bitmap bitmap, int x, int y)
        {
            using (System.Drawing.Bitmap b = bitmap.ToGdiplusBitmap())
                return b.GetPixel(x, y);
        }

        static void Apply(BaseEffect effect, Bitmap bitmap, float resizeFactor, params object[] options)
        {
            // Options reach the effect as an ArrayList in the order they are passed; an empty
            // params array gives an empty list.
            effect.Apply(bitmap, resizeFactor, new ArrayList(options));
        }

        // Expected rise of red, green and blue on a grey pixel, in steps of 0.05 of the range.
        [Theory]
        [InlineData(typeof(SepiaEffect), 2, 1, 0)]
        [InlineData(typeof(RedEffect), 3, 0, 0)]
        [InlineData(typeof(GreenEffect), 0, 3, 0)]
        [InlineData(typeof(BlueEffect), 0, 0, 3)]
        [InlineData(typeof(CyanEffect), 0, 4, 4)]
        [InlineData(typeof(MagentaEffect), 4, 0, 4)]
        [InlineData(typeof(YellowEffect), 4, 4, 0)]
        public void TintShiftsGreyToItsColour(Type effect, int red, int green, int blue)
        {
            Bitmap bitmap = Make(4, 4, (x, y) => Color.FromArgb(100, 100, 100));
            Apply((BaseEffect)Activator.CreateInstance(effect), bitmap, 1);
            Color c = At(bitmap, 1, 1);
            // One step is 0.05 × 255 = 12.75 levels, with ±1 allowed for rounding; sepia's two red
            // steps require R between 124.5 and 126.5, that is 125 or 126.
            Assert.InRange(c.R, 99 + red * 12.75, 101 + red * 12.75);
            Assert.InRange(c.G, 99 + green * 12.75, 101 + green * 12.75);
            Assert.InRange(c.B, 99 + blue * 12.75, 101 + blue * 12.75);
        }

        // The band is a share of the shorter side: 4 and 6 pixels on a 200x100 bitmap.
        [Theory]
        [InlineData(typeof(BlackBorderEffect), 4, -16777216)]
        [InlineData(typeof(WhiteBorderEffect), 6, -1)]
        public void BorderPaintsItsBand(Type effect, int band, int colour)
        {
            Color grey = Color.FromArgb(128, 128, 128);
            Bitmap bitmap = Make(200, 100, (x, y) => grey);
            Apply((BaseEffect)Activator.CreateInstance(effect), bitmap, 1);
            // The colour is an ARGB int: -16777216 is opaque black and -1 is opaque white. For the
            // black band of 4, column 3 must be black and column 4 still grey.
            Assert.Equal(colour, At(bitmap, band - 1, 50).ToArgb());
            Assert.Equal(grey, At(bitmap, band, 50));
            // The same check on the bottom edge: for a band of 4, row 96 is painted and row 95 is
            // still grey.
            Assert.Equal(colour, At(bitmap, 100, 100 - band).ToArgb());
            Assert.Equal(grey, At(bitmap, 100, 99 - band));
        }

        [Theory]
        [InlineData(typeof(SwirlEffect), 300)]
        [InlineData(typeof(WaterDropEffect), 300)]
        [InlineData(typeof(WaddleEffect), 300)]
        [InlineData(typeof(WaddleEffect), 250)]
        public void DistortionMovesPixelsWaddleOnlyAbove250(Type effect, int width)
        {
            Bitmap bitmap = Pattern(width, 200);
            int[] before = Pixels(bitmap);
            Apply((BaseEffect)Activator.CreateInstance(effect), bitmap, 1);
            Assert.Equal(width, bitmap.Width);
            // The width never changes, and every case must alter some pixel except Waddle on a
            // 250-wide bitmap, which must leave every pixel as it was.
            Assert.Equal(effect != typeof(WaddleEffect) || width > 250, !before.SequenceEqual(Pixels(bitmap)));
        }

        [Fact]
        public void CropScalesItsRectangleByResizeFactor()
        {
            Bitmap bitmap = Pattern(200, 100);
            Color corner = At(bitmap, 20, 10);
            // At factor 2 the options 10, 5, 40, 30 become a rectangle at (20, 10) of 80 × 60, so
            // the new top-left pixel is the old (20, 10).
            Apply(new CropEffect(), bitmap, 2, "10", "5", "40", "30");
            Assert.Equal(80, bitmap.Width);
            Assert.Equal(60, bitmap.Height);
            Assert.Equal(corner, At(bitmap, 0, 0));
        }

        [Fact]
        public void RotateFlipRotate90SwapsSides()
        {
            Bitmap bitmap = Pattern(200, 100);
            // The option is the name of a System.Drawing.RotateFlipType member.
            Apply(new RotateFlipEffect(), bitmap, 1, "Rotate90FlipNone");
            Assert.Equal(100, bitmap.Width);
            Assert.Equal(200, bitmap.Height);
        }

        [Theory]
        [InlineData(false, new object[] { "50", "50" })]
        [InlineData(true, new object[] { "50", "0", "0" })]
        public void ColorCorrectionNeedsThreeOptions(bool changed, object[] options)
        {
            Bitmap bitmap = Pattern(40, 30);
            int[] before = Pixels(bitmap);
            // With two options the pixels must stay as they were; three options must change them.
            Apply(new ColorCorrectionEffect(), bitmap, 1, options);
            Assert.Equal(changed, !before.SequenceEqual(Pixels(bitmap)));
        }

        // Two red discs just inside the face rectangle of a 200x100 bitmap;
        // the fragment is in preview coordinates at resizeFactor 2.
        [Theory]
        [InlineData("Auto|26|17|48|16", false)]
        [InlineData("Manual|26|17|48|16|30|25", true)]
        public void RedEyeClearsTheDiscsInsideTheScaledFace(string fragment, bool secondStaysRed)
        {
            // A squared distance of at most 16 makes discs of radius 4 round (60, 50) and (140,
            // 50).
            Func<int, int, int, bool> inDisc = (x, y, cx) => (x - cx) * (x - cx) + (y - 50) * (y - 50) <= 16;
            Bitmap bitmap = Make(200, 100, (x, y) => inDisc(x, y, 60) || inDisc(x, y, 140) ? Color.FromArgb(200, 30, 30) : Color.FromArgb(120, 100, 90));
            // At factor 2 the face becomes x 52 to 148 and y 34 to 66, which holds both discs;
            // Manual's eye point (30, 25) becomes (60, 50), the centre of the first disc only.
            Apply(new RedEyeEffect(), bitmap, 2, fragment);
            int[] p = Pixels(bitmap);
            // Disc red 200 is more than 1.6 × 30 = 48, so it counts as red; the background's 120
            // is less than 1.6 × 100 = 160, so it does not.
            Func<int, bool> red = c => (c >> 16 & 255) > 1.6 * Math.Max(c >> 8 & 255, c & 255);
            Assert.DoesNotContain(p.Where((c, i) => inDisc(i % 200, i / 200, 60)), c => red(c));
            // Auto must clear both discs, while Manual must leave every pixel of the second disc
            // red.
            Assert.Equal(secondStaysRed, p.Where((c, i) => inDisc(i % 200, i / 200, 140)).All(c => red(c)));
        }

        [Theory]
        [InlineData(true, new object[] { "2026", "3", "14", "Blue" })]
        [InlineData(true, new object[] { "2026", "4", "31", "Blue" })]
        [InlineData(false, new object[] { "2026", "3", "14" })]
        public void TimeStampDrawsLowerRightWithFourOptions(bool drawn, object[] options)
        {
            int grey = Color.Gray.ToArgb();
            Bitmap bitmap = Make(300, 200, (x, y) => Color.Gray);
            Apply(new TimeStampEffect(), bitmap, 1, options);
            int[] p = Pixels(bitmap);
            // Only the stamp can pass this test, since grey has equal channels: it looks for a
            // pixel in the lower-right quarter whose blue exceeds its red by more than 100.
            Assert.Equal(drawn, p.Where((c, i) => i % 300 >= 150 && i / 300 >= 100).Any(c => (c & 255) > (c >> 16 & 255) + 100));
            // When a stamp is drawn, only the top-left quarter must stay grey; when none is drawn,
            // every pixel must.
            Assert.All(p.Where((c, i) => !drawn || (i % 300 < 150 && i / 300 < 100)), c => Assert.Equal(grey, c));
        }
    }
}
