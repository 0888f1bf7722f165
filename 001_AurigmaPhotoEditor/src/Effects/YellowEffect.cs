/*
 * Tints a bitmap by first removing its color and then shifting its channel balance.
 * ButtonImageFileName gives the image path for the effect's button.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Transforms;
using System.Collections;

namespace Aurigma.PhotoEditor.Effects
{
  /// <summary>
  /// Set of effects for image &amp; bitmap color (channelset effects)
  /// </summary>

  public class YellowEffect : SimpleEffect
  {

    private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/Color/YellowEffect.png";
    public override string ButtonImageFileName
    {
      get { return _buttonImageFileName; }
    }

    public override void Apply(Bitmap bitmap, float resizeFactor, ArrayList options)
    {
      // Desaturation comes first, so the balance below tints a grey image and the result doesn't
      // depend on the source colors.
      bitmap.ColorAdjustment.Desaturate();

      float[] balance = { 0, 0.2F, 0.2F, 0 };
      bitmap.ColorAdjustment.ChannelBalance(balance);
    }
  }
}
