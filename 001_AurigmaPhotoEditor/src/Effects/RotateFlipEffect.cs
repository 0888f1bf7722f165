/*
 * Rotates or flips a bitmap on the server and renders four buttons for the client: rotate
 * counter-clockwise, rotate clockwise, flip vertically and flip horizontally. OnPreRender
 * registers the control with the page's ScriptManager and keeps it in _sm, and Render uses that
 * reference to register the descriptors, so OnPreRender has to come first outside design mode. The
 * ids written in Render and the ids sent by GetScriptDescriptors are built from the same ClientID
 * suffixes, which is how the client script finds each button and caption.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Aurigma.GraphicsMill;
using System.Collections;
using System.Web;

namespace Aurigma.PhotoEditor.Effects
{
  /// <summary>
  /// Set of effects for image &amp; bitmap (rotate &amp; flip transform)
  /// </summary>

  public class RotateFlipEffect : BaseEffect, IScriptControl
  {
    private ScriptManager _sm;

    /// <summary>
    /// options[0] must be the name of a System.Drawing.RotateFlipType member, such as
    /// "Rotate90FlipNone". Enum.Parse throws on a name that doesn't match, and resizeFactor plays
    /// no part.
    /// </summary>
    public override void Apply(Bitmap bitmap, float resizeFactor, ArrayList options)
    {
      System.Drawing.RotateFlipType rotatefliptype = (System.Drawing.RotateFlipType)Enum.Parse(typeof(System.Drawing.RotateFlipType), options[0].ToString());
      bitmap.Transforms.RotateAndFlip(rotatefliptype);
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);

      if (!DesignMode)
      {
        // Test for ScriptManager and register if it exists
        _sm = ScriptManager.GetCurrent(Page);

        if (_sm == null)
          throw new HttpException("A ScriptManager control must exist on the current page.");

        _sm.RegisterScriptControl<RotateFlipEffect>(this);
      }
    }

    /// <summary>
    /// Writes an outer div with controlId and an inner div with buttonId that holds the image. When
    /// caption is not null, it also writes a link with captionId.
    /// </summary>
    private void RenderSimpleElement(HtmlTextWriter writer, string controlId, string buttonId, string contentId, string captionId, string caption, string imageFileName)
    {
      writer.WriteBeginTag("div"); writer.WriteAttribute("class", "SimpleEffectControl"); writer.WriteAttribute("id", controlId); writer.Write('>');
      writer.WriteBeginTag("div"); writer.WriteAttribute("class", "SimpleEffectButton"); writer.WriteAttribute("id", buttonId); writer.Write('>');
      writer.WriteBeginTag("img"); writer.WriteAttribute("class", "Content"); writer.WriteAttribute("src", imageFileName); writer.Write('>'); writer.WriteEndTag("img");
      writer.WriteEndTag("div");
      if (caption != null)
      {
        writer.WriteBeginTag("a");
        writer.WriteAttribute("href", "javascript:void(0);");
        writer.WriteAttribute("id", captionId);
        writer.Write('>');
        writer.Write(caption);
        writer.WriteEndTag("a");
      }
      writer.WriteEndTag("div");
    }

    protected override void Render(HtmlTextWriter writer)
    {
      // Unlike in the crop effect, the base markup comes before the buttons here.
      base.Render(writer);

      // The NoClockwise ids are the ones GetScriptDescriptors sends as the rotate-left button and
      // caption, and the Clockwise ids are sent as rotate-right.
      RenderSimpleElement(writer, ClientID + "_NoClockwiseControl", ClientID + "_NoClockwiseButton", ClientID + "_NoClockwiseContent", ClientID + "_NoClockwiseCaption", Caption("NoClockwiseCaption"), _buttonRotateNoClockwiseFileName);
      RenderSimpleElement(writer, ClientID + "_ClockwiseControl", ClientID + "_ClockwiseButton", ClientID + "_ClockwiseContent", ClientID + "_ClockwiseCaption", Caption("ClockwiseCaption"), _buttonRotateClockwiseFileName);
      RenderSimpleElement(writer, ClientID + "_FlipVerticalControl", ClientID + "_FlipVerticalButton", ClientID + "_FlipVerticalContent", ClientID + "_FlipVerticalCaption", Caption("FlipVerticalCaption"), _buttonFlipVerticalFileName);
      RenderSimpleElement(writer, ClientID + "_FlipHorizontalControl", ClientID + "_FlipHorizontalButton", ClientID + "_FlipHorizontalContent", ClientID + "_FlipHorizontalCaption", Caption("FlipHorizontalCaption"), _buttonFlipHorizontalFileName);


      // _sm is only set in OnPreRender, so this relies on that method having run during the same
      // request.
      if (!DesignMode)
      {
        _sm.RegisterScriptDescriptors(this);
      }
    }

    private string _buttonRotateClockwiseFileName = Config.PhotoEditorLocation + "Images/Effects/Common/RotateClockwise.png";
    private string _buttonRotateNoClockwiseFileName = Config.PhotoEditorLocation + "Images/Effects/Common/RotateNoClockwise.png";
    private string _buttonFlipVerticalFileName = Config.PhotoEditorLocation + "Images/Effects/Common/FlipVertical.png";
    private string _buttonFlipHorizontalFileName = Config.PhotoEditorLocation + "Images/Effects/Common/FlipHorizontal.png";
    #region IScriptControl Members

    /// <summary>
    /// Every id here must equal the id that Render builds from the same suffix, or the client can't
    /// attach to that button.
    /// </summary>
    public IEnumerable<ScriptDescriptor> GetScriptDescriptors()
    {
      ScriptComponentDescriptor descriptor = new ScriptComponentDescriptor("PhotoEditor.Effects.RotateFlipEffect");

      descriptor.AddProperty("id", ClientID);
      descriptor.AddProperty("_controllerId", PhotoEditorControllerName);
      descriptor.AddProperty("_rotateLeftButtonId", ClientID + "_NoClockwiseButton");
      descriptor.AddProperty("_rotateLeftCaptionId", ClientID + "_NoClockwiseCaption");
      descriptor.AddProperty("_rotateRightButtonId", ClientID + "_ClockwiseButton");
      descriptor.AddProperty("_rotateRightCaptionId", ClientID + "_ClockwiseCaption");
      descriptor.AddProperty("_flipVerticalButtonId", ClientID + "_FlipVerticalButton");
      descriptor.AddProperty("_flipVerticalCaptionId", ClientID + "_FlipVerticalCaption");
      descriptor.AddProperty("_flipHorizontalButtonId", ClientID + "_FlipHorizontalButton");
      descriptor.AddProperty("_flipHorizontalCaptionId", ClientID + "_FlipHorizontalCaption");
      return new ScriptDescriptor[] { descriptor };
    }

    /// <summary>
    /// Points the client at the rotate and flip script, resolved from the configured editor
    /// location.
    /// </summary>
    public IEnumerable<ScriptReference> GetScriptReferences()
    {
      ScriptReference reference = new ScriptReference();

      reference.Path = ResolveClientUrl(Config.PhotoEditorLocation + "Scripts/Effects/RotateFlipEffect.js");

      return new[] { reference };
    }

    #endregion
  }
}
