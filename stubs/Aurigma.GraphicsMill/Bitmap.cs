// Stand-in for the imaging library: a bitmap kept as a 32bpp ARGB System.Drawing.Bitmap.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Aurigma.GraphicsMill.Drawing;
using Aurigma.GraphicsMill.Transforms;

namespace Aurigma.GraphicsMill
{
    public enum PixelFormat { Format24bppRgb, Format32bppArgb, Bgr24ColorPre, Bgra32ColorBgraPre }

    public class TrialPeriodTimeException : Exception
    {
        public TrialPeriodTimeException(string message) : base(message) { }
    }

    public class Lut
    {
        internal int[] Values;
        public Lut(int[] values) { Values = values; }
    }

    public class Color
    {
        internal readonly int Argb;
        internal Color(int argb) { Argb = argb; }
        public static Color FromRgb(int r, int g, int b) { return new Color(unchecked((int)0xFF000000) | r << 16 | g << 8 | b); }
        internal System.Drawing.Color Gdi { get { return System.Drawing.Color.FromArgb(Argb); } }
    }

    public class RgbColor : Color
    {
        RgbColor(uint argb) : base((int)argb) { }
        public static readonly RgbColor White = new RgbColor(0xFFFFFFFF), Black = new RgbColor(0xFF000000),
            Blue = new RgbColor(0xFF0000FF), Gray = new RgbColor(0xFF808080);
    }

    public class Bitmap : IDisposable
    {
        internal System.Drawing.Bitmap Gdi;

        public Bitmap() { }
        public Bitmap(string fileName) { Load(fileName); }
        public Bitmap(System.Drawing.Bitmap bitmap) { Gdi = new System.Drawing.Bitmap(bitmap); }
        public Bitmap(Color color, int width, int height, PixelFormat format)
        {
            // The format argument is ignored in this stub, and the bitmap is always 32bpp ARGB.
            // Graphics Mill creates the bitmap in the requested pixel format.
            Gdi = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (System.Drawing.Graphics g = GetGdiplusGraphics())
                g.Clear(color.Gdi);
        }

        public int Width { get { return Gdi == null ? 0 : Gdi.Width; } }
        public int Height { get { return Gdi == null ? 0 : Gdi.Height; } }
        public ColorAdjustmentProvider ColorAdjustment { get { return new ColorAdjustmentProvider(this); } }
        public ColorManagementProvider ColorManagement { get { return new ColorManagementProvider(this); } }
        public ChannelsProvider Channels { get { return new ChannelsProvider(this); } }
        public TransformsProvider Transforms { get { return new TransformsProvider(this); } }

        public void Load(string fileName)
        {
            using (System.Drawing.Image image = System.Drawing.Image.FromFile(fileName))
                Replace(new System.Drawing.Bitmap(image));
        }

        /// <summary>The format follows the extension; any other extension, or none, gives PNG.</summary>
        public void Save(string fileName)
        {
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            Gdi.Save(fileName, ext == ".jpg" || ext == ".jpeg" ? ImageFormat.Jpeg : ext == ".bmp" ? ImageFormat.Bmp
                : ext == ".gif" ? ImageFormat.Gif : ImageFormat.Png);
        }

        public System.Drawing.Bitmap ToGdiplusBitmap() { return (System.Drawing.Bitmap)Gdi.Clone(); }

        public GdiGraphics GetGdiGraphics() { return new GdiGraphics(this); }

        /// <summary>A new graphics that draws on this bitmap; the caller disposes it.</summary>
        public System.Drawing.Graphics GetGdiplusGraphics()
        {
            return System.Drawing.Graphics.FromImage(Gdi);
        }

        public void Draw(Bitmap target, Rectangle destinationRectangle, Rectangle sourceRectangle, CombineMode mode, float opacity, InterpolationMode interpolationMode)
        {
            new Combiner(this, mode, opacity, interpolationMode) { DestinationRectangle = destinationRectangle, SourceRectangle = sourceRectangle }.ApplyTransform(target);
        }

        public void Dispose() { Replace(null); }

        internal void Replace(System.Drawing.Bitmap bitmap)
        {
            if (Gdi != null) Gdi.Dispose();
            Gdi = bitmap;
        }

        internal int[] Pixels() { return Pixels(Gdi); }

        internal static int[] Pixels(System.Drawing.Bitmap b)
        {
            BitmapData d = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            int[] p = new int[b.Width * b.Height];
            Marshal.Copy(d.Scan0, p, 0, p.Length);
            b.UnlockBits(d);
            return p;
        }

        internal void SetPixels(int[] p, int width, int height)
        {
            if (width != Width || height != Height)
                Replace(new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb));
            BitmapData d = Gdi.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Marshal.Copy(p, 0, d.Scan0, p.Length);
            Gdi.UnlockBits(d);
        }

        internal void SetPixels(int[] p) { SetPixels(p, Width, Height); }

        internal void Map(Func<int, int> f)
        {
            int[] p = Pixels();
            for (int i = 0; i < p.Length; i++) p[i] = f(p[i]);
            SetPixels(p);
        }

        /// <summary>Maps each channel through its table (index 0 blue, 1 green, 2 red, 3 alpha); a null table keeps the channel.</summary>
        internal void Lut(params byte[][] t)
        {
            Map(c =>
            {
                int r = 0;
                for (int i = 0; i < 4; i++)
                {
                    int v = c >> 8 * i & 255;
                    r |= (i < t.Length && t[i] != null ? t[i][v] : v) << 8 * i;
                }
                return r;
            });
        }

        internal static byte[] Table(Func<int, double> f)
        {
            byte[] t = new byte[256];
            for (int i = 0; i < 256; i++) t[i] = Clamp(f(i));
            return t;
        }

        internal static byte Clamp(double v) { return (byte)(v < 0 ? 0 : v > 255 ? 255 : v + 0.5); }

        internal static int Argb(double a, double r, double g, double b) { return Clamp(a) << 24 | Clamp(r) << 16 | Clamp(g) << 8 | Clamp(b); }

        /// <summary>Moves every channel of c towards to by t (0..1).</summary>
        internal static int Lerp(int c, int to, double t)
        {
            int r = 0;
            for (int i = 0; i < 32; i += 8)
                r |= Clamp((c >> i & 255) * (1 - t) + (to >> i & 255) * t) << i;
            return r;
        }

        /// <summary>Source s with opacity a (0..1, its own alpha included) over d.</summary>
        internal static int Over(int s, int d, double a)
        {
            double da = (d >> 24 & 255) / 255.0, oa = a + da * (1 - a);
            if (oa <= 0) return 0;
            int r = Clamp(oa * 255) << 24;
            for (int i = 0; i < 24; i += 8)
                r |= Clamp(((s >> i & 255) * a + (d >> i & 255) * da * (1 - a)) / oa) << i;
            return r;
        }

        /// <summary>Inverse mapping: each target pixel takes the source at f(x, y), bilinearly sampled.</summary>
        internal void Distort(Func<int, int, PointF> f)
        {
            int w = Width, h = Height;
            int[] s = Pixels(), d = new int[s.Length];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    PointF p = f(x, y);
                    float fx = Math.Max(0, Math.Min(w - 1, p.X)), fy = Math.Max(0, Math.Min(h - 1, p.Y));
                    int x0 = (int)fx, y0 = (int)fy, x1 = Math.Min(x0 + 1, w - 1), y1 = Math.Min(y0 + 1, h - 1);
                    fx -= x0; fy -= y0;
                    d[y * w + x] = Lerp(Lerp(s[y0 * w + x0], s[y0 * w + x1], fx), Lerp(s[y1 * w + x0], s[y1 * w + x1], fx), fy);
                }
            SetPixels(d);
        }

        /// <summary>Box blur of one channel in place, radius r, edges clamped.</summary>
        internal static void Blur(float[] v, int w, int h, int r)
        {
            float[] t = new float[v.Length];
            BlurPass(v, t, w, h, 1, w, r);
            BlurPass(t, v, h, w, w, 1, r);
        }

        static void BlurPass(float[] s, float[] d, int n, int lines, int step, int stride, int r)
        {
            for (int l = 0; l < lines; l++)
            {
                int o = l * stride;
                float sum = 0;
                for (int i = -r; i <= r; i++) sum += s[o + Math.Max(0, Math.Min(n - 1, i)) * step];
                for (int i = 0; i < n; i++)
                {
                    d[o + i * step] = sum / (2 * r + 1);
                    sum += s[o + Math.Min(n - 1, i + r + 1) * step] - s[o + Math.Max(0, i - r) * step];
                }
            }
        }

        internal static float[] Channel(int[] p, int shift)
        {
            float[] v = new float[p.Length];
            for (int i = 0; i < p.Length; i++) v[i] = p[i] >> shift & 255;
            return v;
        }
    }

    public class ColorManagementProvider
    {
        Bitmap _b;
        internal ColorManagementProvider(Bitmap b) { _b = b; }

        /// <summary>Pixels stay 32bpp ARGB; formats without alpha make every pixel opaque.</summary>
        public void Convert(PixelFormat format)
        {
            // In this stub only the formats without alpha change anything, and the pixels always
            // stay 32bpp ARGB. Graphics Mill converts the bitmap to the requested pixel format.
            if (format == PixelFormat.Bgr24ColorPre || format == PixelFormat.Format24bppRgb)
                _b.Map(c => c | unchecked((int)0xFF000000));
        }
    }

    public class ChannelsProvider
    {
        Bitmap _b;
        internal ChannelsProvider(Bitmap b) { _b = b; }

        public void DiscardAlpha(Color background)
        {
            _b.Map(c => Bitmap.Over(c, background.Argb | unchecked((int)0xFF000000), (c >> 24 & 255) / 255.0));
        }
    }

    public class ColorAdjustmentProvider
    {
        Bitmap _b;
        internal ColorAdjustmentProvider(Bitmap b) { _b = b; }

        public void Desaturate()
        {
            _b.Map(c =>
            {
                int l = ((c >> 16 & 255) * 299 + (c >> 8 & 255) * 587 + (c & 255) * 114 + 500) / 1000;
                return c & unchecked((int)0xFF000000) | l << 16 | l << 8 | l;
            });
        }

        /// <summary>Adds offset * 255 to each channel: index 0 blue, 1 green, 2 red, 3 alpha.</summary>
        public void ChannelBalance(float[] offsets)
        {
            byte[][] t = new byte[4][];
            for (int i = 0; i < 4; i++)
            {
                float o = offsets[i] * 255;
                t[i] = Bitmap.Table(v => v + o);
            }
            _b.Lut(t);
        }

        /// <summary>Both in -1..1: brightness shifts by up to 255 levels, contrast scales around the middle.</summary>
        public void BrightnessContrast(float brightness, float contrast)
        {
            double k = contrast >= 0 ? 1 / (1 - Math.Min(contrast, 0.99)) : 1 + contrast;
            byte[] t = Bitmap.Table(v => (v - 127.5) * k + 127.5 + brightness * 255);
            _b.Lut(t, t, t);
        }

        /// <summary>All in -1..1: hue turns round the grey axis by hue * 360 degrees, saturation scales the
        /// distance from grey, lightness moves towards white or black.</summary>
        public void AdjustHsl(float hue, float saturation, float lightness)
        {
            double cos = Math.Cos(hue * 2 * Math.PI), sin = Math.Sin(hue * 2 * Math.PI) / Math.Sqrt(3);
            _b.Map(c =>
            {
                double r = c >> 16 & 255, g = c >> 8 & 255, b = c & 255, m = (r + g + b) / 3;
                double[] v = { r * cos + (b - g) * sin + m * (1 - cos), g * cos + (r - b) * sin + m * (1 - cos), b * cos + (g - r) * sin + m * (1 - cos) };
                for (int i = 0; i < 3; i++)
                {
                    v[i] = m + (v[i] - m) * (1 + saturation);
                    v[i] = lightness > 0 ? v[i] + (255 - v[i]) * lightness : v[i] * (1 + lightness);
                }
                return Bitmap.Argb(c >> 24 & 255, v[0], v[1], v[2]);
            });
        }

        /// <summary>Stretches each colour channel so its darkest and brightest 0.5% reach 0 and 255.</summary>
        public void AutoLevels()
        {
            int[] p = _b.Pixels();
            byte[][] t = new byte[3][];
            for (int ch = 0; ch < 3; ch++)
            {
                int[] hist = new int[256];
                foreach (int c in p) hist[c >> 8 * ch & 255]++;
                int lo = 0, hi = 255, n = p.Length / 200, s = 0;
                while (lo < 255 && (s += hist[lo]) <= n) lo++;
                s = 0;
                while (hi > 0 && (s += hist[hi]) <= n) hi--;
                if (hi <= lo) { lo = 0; hi = 255; }
                t[ch] = Bitmap.Table(v => (v - lo) * 255.0 / (hi - lo));
            }
            _b.Lut(t);
        }

        /// <summary>Inverts the tones above the middle.</summary>
        public void Solarize()
        {
            byte[] t = Bitmap.Table(v => v > 127 ? 255 - v : v);
            _b.Lut(t, t, t);
        }

        public void ApplyLut(Lut lut)
        {
            byte[] t = Bitmap.Table(v => lut.Values[v]);
            _b.Lut(t, t, t);
        }
    }
}
