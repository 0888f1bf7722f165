// Stand-in for the imaging library: drawing on a bitmap through GDI+.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Aurigma.GraphicsMill.Drawing
{
    public class Pen
    {
        public Pen(Color color, float width) { Color = color; Width = width; }

        public Color Color { get; set; }
        public float Width { get; set; }
        public PenAlignment Alignment { get; set; }

        public static explicit operator Pen(System.Drawing.Pen pen)
        {
            return new Pen(new Color(pen.Color.ToArgb()), pen.Width) { Alignment = pen.Alignment };
        }

        internal System.Drawing.Pen Gdi() { return new System.Drawing.Pen(Color.Gdi, Width); }
    }

    public class SolidBrush
    {
        public SolidBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class UnitConverterObject
    {
        internal Bitmap Bitmap;

        /// <summary>The bitmap's resolution, which sizes the point-sized fonts drawn on it afterwards.</summary>
        public float HorizontalResolution
        {
            get { return Bitmap.Gdi.HorizontalResolution; }
            set { SetResolution(value, VerticalResolution); }
        }

        public float VerticalResolution
        {
            get { return Bitmap.Gdi.VerticalResolution; }
            set { SetResolution(HorizontalResolution, value); }
        }

        void SetResolution(float h, float v)
        {
            Bitmap.Gdi.SetResolution(h > 0 ? h : 96, v > 0 ? v : 96);
        }
    }

    public class GdiGraphics : UnitConverterObject, IDisposable
    {
        internal GdiGraphics(Bitmap bitmap) { Bitmap = bitmap; }

        /// <summary>An inset pen keeps the whole stroke inside the rectangle.</summary>
        public void DrawRectangle(Pen pen, float x, float y, float width, float height)
        {
            float d = pen.Alignment == PenAlignment.Inset ? pen.Width / 2 : 0;
            using (System.Drawing.Pen p = pen.Gdi())
            using (System.Drawing.Graphics g = Bitmap.GetGdiplusGraphics())
                g.DrawRectangle(p, x + d, y + d, width - 2 * d, height - 2 * d);
        }

        public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
        {
            using (System.Drawing.Pen p = pen.Gdi())
            using (System.Drawing.Graphics g = Bitmap.GetGdiplusGraphics())
                g.DrawLine(p, x1, y1, x2, y2);
        }

        public void DrawLine(Pen pen, Point point1, Point point2) { DrawLine(pen, point1.X, point1.Y, point2.X, point2.Y); }

        public void FillRectangle(SolidBrush brush, Rectangle rect)
        {
            using (System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(brush.Color.Gdi))
            using (System.Drawing.Graphics g = Bitmap.GetGdiplusGraphics())
                g.FillRectangle(b, rect);
        }

        /// <summary>Nothing to release: each call above draws through a graphics of its own.</summary>
        public void Dispose() { }
    }
}
