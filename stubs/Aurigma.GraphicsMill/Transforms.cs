// Stand-in for the imaging library: geometric and filter transforms on the 32bpp ARGB pixels.
using System;
using System.Drawing;
using GdiInterpolation = System.Drawing.Drawing2D.InterpolationMode;

namespace Aurigma.GraphicsMill.Transforms
{
    public enum CombineMode { Normal, Copy, DrawIfBlack }
    public enum InterpolationMode { Low, Bicubic }
    public enum BlurType { Box, Gaussian }
    public enum DistributionKind { Uniform, Gaussian }
    public enum FadeType { Linear, Corners }
    public enum Direction { TopLeft, TopRight, BottomLeft, BottomRight }
    public enum Orientation { Horizontal, Vertical }
    public enum RedEyeRemovalMode { Auto, Manual }

    public class TransformsProvider
    {
        Bitmap _b;
        internal TransformsProvider(Bitmap b) { _b = b; }

        public void Resize(int width, int height) { Resize(width, height, InterpolationMode.Bicubic); }

        public void Resize(int width, int height, InterpolationMode mode)
        {
            _b.Replace(Scale(_b.Gdi, new Rectangle(0, 0, _b.Width, _b.Height), width, height, mode));
        }

        internal static System.Drawing.Bitmap Scale(System.Drawing.Bitmap source, Rectangle rect, int width, int height, InterpolationMode mode)
        {
            System.Drawing.Bitmap result = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = mode == InterpolationMode.Low ? GdiInterpolation.Bilinear : GdiInterpolation.HighQualityBicubic;
                g.DrawImage(source, new Rectangle(0, 0, width, height), rect, GraphicsUnit.Pixel);
            }
            return result;
        }

        public void Crop(RectangleF rect)
        {
            Rectangle r = Rectangle.Intersect(Rectangle.Round(rect), new Rectangle(0, 0, _b.Width, _b.Height));
            if (r.Width > 0 && r.Height > 0)
                _b.Replace(_b.Gdi.Clone(r, System.Drawing.Imaging.PixelFormat.Format32bppArgb));
        }

        public void RotateAndFlip(RotateFlipType type)
        {
            System.Drawing.Bitmap copy = _b.ToGdiplusBitmap();
            copy.RotateFlip(type);
            _b.Replace(copy);
        }

        /// <summary>Turns pixels round (x, y) by amount * (R - r) / 100 radians, R being half the longer side.</summary>
        public void Swirl(float x, float y, float amount)
        {
            float radius = Math.Max(_b.Width, _b.Height) / 2f;
            _b.Distort((px, py) =>
            {
                double dx = px - x, dy = py - y, r = Math.Sqrt(dx * dx + dy * dy);
                if (r >= radius) return new PointF(px, py);
                double a = amount * (radius - r) / 100, cos = Math.Cos(a), sin = Math.Sin(a);
                return new PointF((float)(x + dx * cos - dy * sin), (float)(y + dx * sin + dy * cos));
            });
        }

        /// <summary>Ripples of the given height and wave length round center, fading out at radius.</summary>
        public void WaterDrop(PointF center, float radius, float height, float waveLength)
        {
            _b.Distort((px, py) =>
            {
                double dx = px - center.X, dy = py - center.Y, r = Math.Sqrt(dx * dx + dy * dy);
                if (r >= radius || r == 0) return new PointF(px, py);
                double k = 1 + height * Math.Sin(2 * Math.PI * r / waveLength) * (1 - r / radius) / r;
                return new PointF((float)(center.X + dx * k), (float)(center.Y + dy * k));
            });
        }

        /// <summary>Folds the corner of the given size over along its diagonal: the flap shows curlColor shaded
        /// along the orientation, the uncovered corner shows backColor.</summary>
        public void PageCurl(float width, float height, Direction direction, Orientation orientation, Color curlColor, Color backColor)
        {
            int w = _b.Width, h = _b.Height;
            bool left = direction == Direction.TopLeft || direction == Direction.BottomLeft;
            bool top = direction == Direction.TopLeft || direction == Direction.TopRight;
            double len = Math.Sqrt(width * width + height * height), nu = height / len, nv = width / len, fold = width * height / len;
            int[] p = _b.Pixels();
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    double u = left ? x : w - 1 - x, v = top ? y : h - 1 - y, s = u * nu + v * nv - fold;
                    double ru = u - 2 * s * nu, rv = v - 2 * s * nv;
                    if (s < 0)
                        p[y * w + x] = backColor.Argb;
                    else if (ru >= 0 && rv >= 0)
                        p[y * w + x] = Bitmap.Lerp(curlColor.Argb, unchecked((int)0xFF000000),
                            0.4 * (orientation == Orientation.Vertical ? rv / height : ru / width));
                }
            _b.SetPixels(p);
        }

        /// <summary>Scatters pixels within width of the edges by up to amount pixels, more and more replaced by
        /// color towards the edge; Corners rounds the band at the corners. seed starts the random numbers.</summary>
        public void Spray(int amount, float width, FadeType fade, int seed, Color color)
        {
            int w = _b.Width, h = _b.Height;
            int[] s = _b.Pixels(), d = (int[])s.Clone();
            Random random = new Random(seed);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    double ex = Math.Min(x, w - 1 - x), ey = Math.Min(y, h - 1 - y), e = Math.Min(ex, ey);
                    if (fade == FadeType.Corners)
                        e = width - Math.Sqrt(Math.Pow(Math.Max(0, width - ex), 2) + Math.Pow(Math.Max(0, width - ey), 2));
                    double t = 1 - e / width;
                    if (t <= 0) continue;
                    if (random.NextDouble() < t * t)
                        d[y * w + x] = color.Argb;
                    else
                    {
                        int sx = x + (int)((random.NextDouble() * 2 - 1) * amount * t), sy = y + (int)((random.NextDouble() * 2 - 1) * amount * t);
                        d[y * w + x] = s[Math.Max(0, Math.Min(h - 1, sy)) * w + Math.Max(0, Math.Min(w - 1, sx))];
                    }
                }
            _b.SetPixels(d);
        }

        /// <summary>A halo of color round the opaque parts, spreading radius pixels, its alpha the blurred alpha
        /// times intensity; glowOnly drops the source and keeps the halo alone.</summary>
        public void Glow(Color color, int intensity, float radius, bool glowOnly)
        {
            int[] p = _b.Pixels();
            float[] a = Bitmap.Channel(p, 24);
            Bitmap.Blur(a, _b.Width, _b.Height, Math.Max(1, (int)radius));
            for (int i = 0; i < p.Length; i++)
            {
                int halo = Bitmap.Clamp(a[i] * intensity) << 24 | color.Argb & 0xFFFFFF;
                p[i] = glowOnly ? halo : Bitmap.Over(p[i], halo, (p[i] >> 24 & 255) / 255.0);
            }
            _b.SetPixels(p);
        }

        /// <summary>Box blur of every channel; Gaussian is approximated by three box passes.</summary>
        public void Blur(float radius, BlurType type)
        {
            int[] p = _b.Pixels(), q = new int[p.Length];
            int passes = type == BlurType.Gaussian ? 3 : 1, r = Math.Max(1, (int)Math.Round(radius / Math.Sqrt(passes)));
            for (int shift = 0; shift < 32; shift += 8)
            {
                float[] v = Bitmap.Channel(p, shift);
                for (int i = 0; i < passes; i++) Bitmap.Blur(v, _b.Width, _b.Height, r);
                for (int i = 0; i < p.Length; i++) q[i] |= Bitmap.Clamp(v[i]) << shift;
            }
            _b.SetPixels(q);
        }

        /// <summary>Raised-button edges: within amount pixels of the edge, top and left lighten, bottom and right darken.</summary>
        public void Buttonize(float amount)
        {
            int w = _b.Width, h = _b.Height;
            int[] p = _b.Pixels();
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int lt = Math.Min(x, y), rb = Math.Min(w - 1 - x, h - 1 - y), m = Math.Min(lt, rb);
                    if (m < amount)
                        p[y * w + x] = Bitmap.Lerp(p[y * w + x], lt <= rb ? -1 : unchecked((int)0xFF000000), 0.6 * (1 - m / amount));
                }
            _b.SetPixels(p);
        }

        /// <summary>Grey relief lit from angle (degrees): the brightness difference across depth pixels, scaled by amount percent.</summary>
        public void Emboss(float angle, int depth, int amount)
        {
            int w = _b.Width, h = _b.Height;
            int[] p = _b.Pixels(), q = new int[p.Length];
            int dx = (int)Math.Round(Math.Cos(angle * Math.PI / 180) * depth), dy = -(int)Math.Round(Math.Sin(angle * Math.PI / 180) * depth);
            Func<int, int, int> lum = (x, y) =>
            {
                int c = p[Math.Max(0, Math.Min(h - 1, y)) * w + Math.Max(0, Math.Min(w - 1, x))];
                return ((c >> 16 & 255) * 299 + (c >> 8 & 255) * 587 + (c & 255) * 114) / 1000;
            };
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    byte l = Bitmap.Clamp(128 + (lum(x + dx, y + dy) - lum(x - dx, y - dy)) * amount / 100.0);
                    q[y * w + x] = p[y * w + x] & unchecked((int)0xFF000000) | l << 16 | l << 8 | l;
                }
            _b.SetPixels(q);
        }

        /// <summary>Adds noise up to amount * 128 levels (Gaussian: standard deviation), the same for the three
        /// channels when monochrome; seed starts the random numbers.</summary>
        public void AddNoise(float amount, DistributionKind distribution, bool monochrome, int seed)
        {
            Random random = new Random(seed);
            Func<double> noise = () => amount * 128 * (distribution == DistributionKind.Gaussian
                ? Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble())
                : random.NextDouble() * 2 - 1);
            _b.Map(c =>
            {
                double n = noise();
                return Bitmap.Argb(c >> 24 & 255, (c >> 16 & 255) + n, (c >> 8 & 255) + (monochrome ? n : noise()), (c & 255) + (monochrome ? n : noise()));
            });
        }
    }

    public abstract class BitmapTransform : IDisposable
    {
        public abstract void ApplyTransform(Bitmap bitmap);
        public void Dispose() { }
    }

    public class Invert : BitmapTransform
    {
        public override void ApplyTransform(Bitmap bitmap) { bitmap.Map(c => c ^ 0xFFFFFF); }
    }

    /// <summary>Waves of amplitude k pixels and wave length 10k across both axes.</summary>
    public class Waddle : BitmapTransform
    {
        float _k;
        public Waddle(float k) { _k = k; }

        public override void ApplyTransform(Bitmap bitmap)
        {
            double f = 2 * Math.PI / (10 * _k);
            bitmap.Distort((x, y) => new PointF((float)(x + _k * Math.Sin(y * f)), (float)(y + _k * Math.Sin(x * f))));
        }
    }

    /// <summary>Pixels whose red clearly dominates lose their red cast: Auto in the whole face region, Manual
    /// within an eighth of the region's shorter side round EyePoint.</summary>
    public class RedEyeRemoval : BitmapTransform
    {
        public RedEyeRemovalMode Mode { get; set; }
        public RectangleF FaceRegion { get; set; }
        public PointF EyePoint { get; set; }

        public override void ApplyTransform(Bitmap bitmap)
        {
            int w = bitmap.Width;
            Rectangle r = Rectangle.Intersect(Rectangle.Round(FaceRegion), new Rectangle(0, 0, w, bitmap.Height));
            float radius = Math.Min(r.Width, r.Height) / 8f;
            int[] p = bitmap.Pixels();
            for (int y = r.Top; y < r.Bottom; y++)
                for (int x = r.Left; x < r.Right; x++)
                {
                    if (Mode == RedEyeRemovalMode.Manual && Math.Pow(x - EyePoint.X, 2) + Math.Pow(y - EyePoint.Y, 2) > radius * radius)
                        continue;
                    int c = p[y * w + x], red = c >> 16 & 255, g = c >> 8 & 255, b = c & 255;
                    if (red > 60 && red > 1.6 * Math.Max(g, b))
                        p[y * w + x] = c & ~0xFF0000 | (g + b) / 2 << 16;
                }
            bitmap.SetPixels(p);
        }
    }

    /// <summary>Draws SourceRectangle of SourceBitmap scaled into DestinationRectangle of the target (empty
    /// rectangles mean the whole bitmap): Normal blends with opacity, Copy replaces, DrawIfBlack draws only
    /// the source's black pixels.</summary>
    public class Combiner : BitmapTransform
    {
        CombineMode _mode;
        float _opacity;
        InterpolationMode _interpolation;

        public Combiner(Bitmap sourceBitmap, CombineMode mode, float opacity) : this(sourceBitmap, mode, opacity, InterpolationMode.Bicubic) { }

        public Combiner(Bitmap sourceBitmap, CombineMode mode, float opacity, InterpolationMode interpolationMode)
        {
            SourceBitmap = sourceBitmap;
            _mode = mode;
            _opacity = opacity;
            _interpolation = interpolationMode;
        }

        public Bitmap SourceBitmap { get; set; }
        public RectangleF SourceRectangle { get; set; }
        public RectangleF DestinationRectangle { get; set; }

        public override void ApplyTransform(Bitmap target)
        {
            Rectangle s = Rectangle.Intersect(Rectangle.Round(SourceRectangle.IsEmpty ? new RectangleF(0, 0, SourceBitmap.Width, SourceBitmap.Height) : SourceRectangle),
                new Rectangle(0, 0, SourceBitmap.Width, SourceBitmap.Height));
            Rectangle d = Rectangle.Round(DestinationRectangle.IsEmpty ? new RectangleF(0, 0, target.Width, target.Height) : DestinationRectangle);
            int[] src;
            using (System.Drawing.Bitmap part = s.Size == d.Size ? SourceBitmap.Gdi.Clone(s, System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                : TransformsProvider.Scale(SourceBitmap.Gdi, s, d.Width, d.Height, _interpolation))
                src = Bitmap.Pixels(part);
            int w = target.Width;
            int[] p = target.Pixels();
            Rectangle r = Rectangle.Intersect(d, new Rectangle(0, 0, w, target.Height));
            for (int y = r.Top; y < r.Bottom; y++)
                for (int x = r.Left; x < r.Right; x++)
                {
                    int c = src[(y - d.Y) * d.Width + x - d.X], i = y * w + x;
                    if (_mode == CombineMode.Copy)
                        p[i] = Bitmap.Lerp(p[i], c, _opacity);
                    else if (_mode == CombineMode.Normal || (c >> 16 & 255) + (c >> 8 & 255) + (c & 255) < 24)
                        p[i] = Bitmap.Over(c, p[i], (c >> 24 & 255) / 255.0 * _opacity);
                }
            target.SetPixels(p);
        }
    }
}
