/*
 * Draws a sunken bevel border inside a bitmap's edges. ButtonImageFileName gives the image path
 * for the effect's button.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Aurigma.GraphicsMill;
using System.Collections;
using Aurigma.GraphicsMill.Drawing;
using System.Drawing;

namespace Aurigma.PhotoEditor.Effects
{
  /// <summary>
  /// Set of effects for image &amp; bitmap borders (inset border)
  /// </summary>
  public class InsetBorderEffect : SimpleEffect
  {

    private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/SimpleBorders/InsetBorderEffect.png";

    public override string ButtonImageFileName
    {
      get { return _buttonImageFileName; }
    }

    public override void Apply(Aurigma.GraphicsMill.Bitmap bitmap, float resizeFactor, ArrayList options)
    {
      // The border width is 6% of the shorter side, rounded down. A 500x400 bitmap gives floor(400
      // × 0.06) = 24.
      int insetWidth = Convert.ToInt32(Math.Floor(Math.Min(bitmap.Width, bitmap.Height) * 0.06));

      using (GdiGraphics bmpGraphics = bitmap.GetGdiGraphics())
      {
        Aurigma.GraphicsMill.Color lightColor = Aurigma.GraphicsMill.Color.FromRgb(212, 208, 200);
        Aurigma.GraphicsMill.Color drawingColor = Aurigma.GraphicsMill.Color.FromRgb(128, 128, 128); 

        Aurigma.GraphicsMill.Drawing.Pen pLight = new Aurigma.GraphicsMill.Drawing.Pen(lightColor, 1);
        Aurigma.GraphicsMill.Drawing.Pen pDark = new Aurigma.GraphicsMill.Drawing.Pen(drawingColor, 1);

        // The loop includes insetWidth, so 24 draws 25 nested one-pixel frames. Each frame uses
        // the light pen on the right and bottom edges and the dark pen on the left and top edges,
        // which makes the border look pressed in.
        for (int i = 0; i <= insetWidth; i++)
        {
          bmpGraphics.DrawLine(pLight, bitmap.Width - i - 1, i, bitmap.Width - i - 1, bitmap.Height - i - 1);
          bmpGraphics.DrawLine(pLight, i, bitmap.Height - i - 1, bitmap.Width - i, bitmap.Height - i - 1);
          bmpGraphics.DrawLine(pDark, i, i, i, bitmap.Height - i);
          bmpGraphics.DrawLine(pDark, i, i, bitmap.Width - i + 1, i);
        }
      }
    }
  }
}
