/*
 * Renders a crop-format picker for the photo editor and crops a bitmap on the server. The formats
 * come from the "formats" parameter, which ParseFormats turns into CropParams. Render and
 * GetScriptDescriptors each parse that parameter again and build matching element ids from
 * ClientID and the format index, so the client script can find every button and caption.
 * OnPreRender stores the page's ScriptManager in _sm, and Render later uses it to register the
 * descriptors, so outside design mode OnPreRender must run first. Apply reads a rectangle from its
 * options, scales it by resizeFactor and crops to it.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Collections;
using Aurigma.GraphicsMill;
using System.Drawing;

namespace Aurigma.PhotoEditor.Effects
{
  /// <summary>
  /// Set of effects for image &amp; bitmap geometry (crop effects)
  /// </summary>
  public class CropParams
  {
    /// <summary>
    /// Holds Config.PhotoEditorLocation followed by the format's file field, and is used as the src
    /// of the format's button image.
    /// </summary>
    private string _fileName;
    public string FileName
    {
      get { return _fileName; }
      set { _fileName = value; }
    }

    /// <summary>
    /// Width and Height keep the parsed format values, which default to 10 and 15 when their fields
    /// are empty.
    /// </summary>
    private float _width;
    public float Width
    {
      get { return _width; }
      set { _width = value; }
    }
    
    private float _height;
    public float Height
    {
      get { return _height; }
      set { _height = value; }
    }

    /// <summary>
    /// When false, Render replaces this format's Caption with the shared NotProportionalCaption
    /// text.
    /// </summary>
    private bool _proportional;
    public bool Proportional
    {
      get { return _proportional; }
      set { _proportional = value; }
    }

    private string _caption;
    public string Caption
    {
      get { return _caption; }
      set { _caption = value; }
    }
  }

  public class CropEffect : BaseEffect, IScriptControl
  {
    private ScriptManager _sm;

    /// <summary>
    /// Needs at least four options, read in the order x, y, width, height. Each value is multiplied
    /// by resizeFactor, so x = 10 with resizeFactor 2.5 becomes 25 before the crop. With fewer than
    /// four options the bitmap is left unchanged.
    /// </summary>
    public override void Apply(Aurigma.GraphicsMill.Bitmap bitmap, float resizeFactor, ArrayList options)
    {
      if (options.Count > 3)
      {
        float x = Convert.ToSingle(options[0].ToString());
        float y = Convert.ToSingle(options[1].ToString());
        float width = Convert.ToSingle(options[2].ToString());
        float height = Convert.ToSingle(options[3].ToString());

        x *= resizeFactor;
        y *= resizeFactor;
        width *= resizeFactor;
        height *= resizeFactor;

        RectangleF rect = new RectangleF(x, y, width, height);
        bitmap.Transforms.Crop(rect);
      }
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);

      // _sm is set only here, and Render and GetScriptDescriptors depend on that later in the same
      // request.
      if (!DesignMode)
      {
        // Test for ScriptManager and register if it exists
        _sm = ScriptManager.GetCurrent(Page);

        if (_sm == null)
          throw new HttpException("A ScriptManager control must exist on the current page.");

        _sm.RegisterScriptControl<CropEffect>(this);
      }
    }

    /// <summary>
    /// Writes one button: an outer div with controlId, an inner div with buttonId that holds the
    /// image, and, when caption is not null, a link with captionId that the client script wires up.
    /// An empty caption still writes an empty link.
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

    /// <summary>
    /// Each ';'-separated segment must have at least five '|' fields, or the index lookups below
    /// throw. For example, "10|15|true|Images/a.png|10x15" gives Width 10, Height 15, Proportional
    /// true and Caption "10x15". An empty field keeps the default below, so "||||" gives 10, 15,
    /// true, no caption, and a FileName that is just the location prefix.
    /// </summary>
    private List<CropParams> ParseFormats()
    {
      List<CropParams> result = new List<CropParams>();
      string formatsString = Params["formats"].ToString();

      foreach (string formatString in formatsString.Split(';'))
      {
        string[] formatParams = formatString.Split('|');
        float width = 10;
        float height = 15;
        bool proportional = true;
        string fileName = "";
        string caption = "";

        if (formatParams[0] != "")
          width = Convert.ToSingle(formatParams[0].ToString());
        if (formatParams[1] != "")
          height = Convert.ToSingle(formatParams[1].ToString());
        if (formatParams[2] != "")
          proportional = Convert.ToBoolean(formatParams[2].ToString().ToLower());
        if (formatParams[3] != "")
          fileName = formatParams[3].ToString();
        if (formatParams[4] != "")
          caption = formatParams[4].ToString();

        CropParams currentCropParams = new CropParams();

        currentCropParams.Width = width;
        currentCropParams.Height = height;
        currentCropParams.Proportional = proportional;
        currentCropParams.FileName = Config.PhotoEditorLocation + fileName;
        currentCropParams.Caption = caption;

        result.Add(currentCropParams);
      }
      return result;
    }

    /// <summary>
    /// These paths are the images for the two fixed orientation buttons that Render writes after
    /// the format buttons.
    /// </summary>
    string _albumOrientationFileName = Config.PhotoEditorLocation + "Images/Effects/Crop/CropEffectAlbum.png";
    string _portraitOrientationFileName = Config.PhotoEditorLocation + "Images/Effects/Crop/CropEffectPortrait.png";

    protected override void Render(HtmlTextWriter writer)
    {
      List<CropParams> allParams = ParseFormats();

      writer.WriteBeginTag("div"); writer.WriteAttribute("class", "CropEffectFormatCaption"); writer.Write('>');
      writer.Write(Caption("FormatCaption"));
      writer.WriteEndTag("div");

      // A format that isn't proportional gets the same NotProportionalCaption text, whatever its
      // own caption field says.
      for (int i = 0; i < allParams.Count; i++)
      {
        string currentCaption = Caption("NotProportionalCaption");
        if (allParams[i].Proportional)
          currentCaption = allParams[i].Caption;

        // The suffix i must match the index that GetScriptDescriptors uses. Otherwise the client
        // lists buttonIds, widths and heights would point at the wrong elements.
        RenderSimpleElement(writer, ClientID + "_control" + i.ToString(), ClientID + "_button" + i.ToString(), ClientID + "_content" + i.ToString(), ClientID + "_caption" + i.ToString(), currentCaption, allParams[i].FileName);
      }

      writer.WriteBeginTag("div"); writer.WriteAttribute("class", "CropEffectOrientationCaption"); writer.Write('>');
      writer.Write(Caption("OrientationCaption"));
      writer.WriteEndTag("div");

      // The orientation buttons use fixed ids with no index, and GetScriptDescriptors sends the
      // same ids as _albumButtonId and _portraitButtonId.
      RenderSimpleElement(writer, ClientID + "_albumControl", ClientID + "_albumButton", ClientID + "_albumContent", ClientID + "_albumCaption", Caption("AlbumOrientationCaption"), _albumOrientationFileName);
      RenderSimpleElement(writer, ClientID + "_portraitControl", ClientID + "_portraitButton", ClientID + "_portraitContent", ClientID + "_portraitCaption", Caption("PortraitOrientationCaption"), _portraitOrientationFileName);

      writer.WriteBeginTag("div"); writer.WriteAttribute("class", "CropEffectFormatCaption"); writer.Write('>'); writer.Write("&nbsp");
      writer.WriteEndTag("div");

      // The base markup is written after the picker.
      base.Render(writer);

      if (!DesignMode)
      {
        _sm.RegisterScriptDescriptors(this);
      }
    }

    #region IScriptControl Members

    /// <summary>
    /// The lists are filled in format order, so buttonIds[i], captionIds[i], widths[i], heights[i]
    /// and proportionals[i] all describe the same format that Render wrote with suffix i.
    /// </summary>
    public IEnumerable<ScriptDescriptor> GetScriptDescriptors()
    {
      ScriptComponentDescriptor descriptor = new ScriptComponentDescriptor("PhotoEditor.Effects.CropEffect");
      List<CropParams> allParams = ParseFormats();

      List<string> buttonIds = new List<string>();
      List<string> captionIds = new List<string>();
      List<float> widths = new List<float>();
      List<float> heights = new List<float>();
      List<bool> proportionals = new List<bool>();
      for (int i = 0; i < allParams.Count; i++)
      {
        buttonIds.Add(ClientID + "_button" + i.ToString());
        captionIds.Add(ClientID + "_caption" + i.ToString());
        widths.Add(allParams[i].Width);
        heights.Add(allParams[i].Height);
        proportionals.Add(allParams[i].Proportional);
      }

      List<string> renderGroups = new List<string>();
      // Without a "rendergroups" parameter, the client receives an empty list.
      if (Params["rendergroups"] != null)
      {
        foreach (string currentRenderGroup in Params["rendergroups"].ToString().Split(';'))
          renderGroups.Add(currentRenderGroup);
      }

      string albumButtonId = ClientID + "_albumButton";
      string albumCaptionId = ClientID + "_albumCaption";
      string portraitButtonId = ClientID + "_portraitButton";
      string portraitCaptionId = ClientID + "_portraitCaption";

      // FindControl returns null when no child with this id exists, and reading ClientID then
      // throws.
      string applyButtonId = FindControl("divApplyButton").ClientID;
      string cancelButtonId = FindControl("divCancelButton").ClientID;

      descriptor.AddProperty("id", ClientID);
      descriptor.AddProperty("_controllerId", PhotoEditorControllerName);
      descriptor.AddProperty("buttonIds", buttonIds);

      descriptor.AddProperty("renderGroups", renderGroups);
      descriptor.AddProperty("captionIds", captionIds);
      descriptor.AddProperty("widths", widths);
      descriptor.AddProperty("heights", heights);
      descriptor.AddProperty("proportionals", proportionals);
      descriptor.AddProperty("_albumButtonId", albumButtonId);
      descriptor.AddProperty("_albumCaptionId", albumCaptionId);
      descriptor.AddProperty("_portraitButtonId", portraitButtonId);
      descriptor.AddProperty("_portraitCaptionId", portraitCaptionId);
      descriptor.AddProperty("_applyButtonId", applyButtonId);
      descriptor.AddProperty("_cancelButtonId", cancelButtonId);

      return new ScriptDescriptor[] { descriptor };
    }

    /// <summary>
    /// Points the client at the crop script, resolved from the configured editor location.
    /// </summary>
    public IEnumerable<ScriptReference> GetScriptReferences()
    {
      ScriptReference reference = new ScriptReference();

      reference.Path = ResolveClientUrl(Config.PhotoEditorLocation + "Scripts/Effects/CropEffect.js");

      return new[] { reference };
    }

    #endregion
  }
}
