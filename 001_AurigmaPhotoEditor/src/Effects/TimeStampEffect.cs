/*
 * Stamps a date onto a bitmap and renders the selects used to pick that date and its color. Render
 * fills year, month, day and color selects, defaulting the date to the Exif date-time value when
 * it parses and to the current date otherwise. GetScriptDescriptors passes the select and checkbox
 * ids to the client script. Apply receives year, month, day and color back as options and draws
 * the date in the bitmap's bottom-right corner. OnPreRender stores the ScriptManager in _sm, and
 * Render needs that reference, so OnPreRender must run before Render outside design mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;
using Aurigma.GraphicsMill;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using Aurigma.GraphicsMill.Codecs;
using Aurigma.GraphicsMill.Drawing;
using System.Globalization;

namespace Aurigma.PhotoEditor.Effects
{
  public class TimeStampEffect : BaseEffect, IScriptControl
  {
    private ScriptManager _sm;
    private const string _caption = "";
    /// <summary>
    /// This is the Exif tag id that Render reads from ExifDictionary to preselect the date.
    /// </summary>
    private const long ExifDateTimeTag = 4026532146L;

    /// <summary>
    /// Swaps double quotes for single quotes, so the text can sit inside a double-quoted script
    /// string.
    /// </summary>
    private string ConvertToJavaScriptString(string str)
    {
      str = str.Replace('"', '\'');
      return str;
    }

    /// <summary>
    /// Setting both Alignment and LineAlignment to alignText aligns the text on both axes. With
    /// Far, that puts it at the bottom-right of target.
    /// </summary>
    private void DrawText(Aurigma.GraphicsMill.Bitmap bitmap, string text, System.Drawing.Color color, System.Drawing.Font font, RectangleF target, StringAlignment alignText)
    {
      using (System.Drawing.Brush brush = new System.Drawing.SolidBrush(color))
      {
        using (System.Drawing.StringFormat sf = new System.Drawing.StringFormat(StringFormatFlags.NoClip))
        {
          sf.Trimming = StringTrimming.Character;
          sf.Alignment = alignText;
          sf.LineAlignment = alignText;

          using (System.Drawing.Graphics gr = bitmap.GetGdiplusGraphics())
          {
            gr.TextRenderingHint = TextRenderingHint.AntiAlias;
            gr.DrawString(text, font, brush, target, sf);
          }
        }
      }
    }

    public override void Apply(Aurigma.GraphicsMill.Bitmap bitmap, float resizeFactor, ArrayList options)
    {
      // Apply needs exactly four options: year, month, day and color name. Any other count leaves
      // the bitmap unchanged.
      if (options.Count == 4)
      {

        int year = Convert.ToInt32(options[0]);
        int month = Convert.ToInt32(options[1]);
        int day = Convert.ToInt32(options[2]);
        string color = options[3].ToString().ToLower();    

        System.Drawing.Color drawingColor = System.Drawing.Color.White;

        // The color is matched after lower-casing, so "White" from the select matches "white". A
        // name not listed keeps the white default.
        switch (color)
        {
          case "red":
            drawingColor = System.Drawing.Color.Red;
            break;
          case "green":
            drawingColor = System.Drawing.Color.Green;
            break;
          case "blue":
            drawingColor = System.Drawing.Color.Blue;
            break;
          case "white":
            drawingColor = System.Drawing.Color.White;
            break;
          case "black":
            drawingColor = System.Drawing.Color.Black;
            break;
        }

        // The day list always offers 1 to 31, so a day that the month lacks, such as 31 for a
        // 30-day month, gives the month's last day.
        DateTime date = new DateTime(year, month, Math.Min(day, DateTime.DaysInMonth(year, month)));
        // The font size and margin scale with the shorter side. For a 600x450 bitmap, fontSize =
        // 450 / 15 = 30, so the margin is 30 pixels and the font is drawn at 45.
        float fontSize = (float)Math.Min(bitmap.Width, bitmap.Height) / 15;
        int inflateSize = Convert.ToInt32(fontSize);

        using (GdiGraphics graphics = bitmap.GetGdiGraphics())
        {
          ((UnitConverterObject)graphics).VerticalResolution = 28f;
          ((UnitConverterObject)graphics).HorizontalResolution = 28f;
        }

        // The text box is the bitmap inset by inflateSize on every side, which keeps the stamp off
        // the edges.
        RectangleF target = new RectangleF(inflateSize, inflateSize, bitmap.Width - 2 * inflateSize, bitmap.Height - 2 * inflateSize);

        using (System.Drawing.Font arial = new System.Drawing.Font(_caption, fontSize * 1.5F, System.Drawing.FontStyle.Bold))
          DrawText(bitmap, date.ToShortDateString(), drawingColor, arial, target, StringAlignment.Far);
      }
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

        _sm.RegisterScriptControl<TimeStampEffect>(this);
      }
    }

    /// <summary>
    /// Writes a caption and a select. texts and values are read in parallel, so they must have the
    /// same length. The option whose value equals defaultValue is marked selected, and if no value
    /// matches, none is.
    /// </summary>
    private void RenderParam(HtmlTextWriter writer, string paramCaption, List<string> texts, List<string> values, string defaultValue, string selectId)
    {
      writer.WriteBeginTag("div"); writer.WriteAttribute("class", "TimeStampParameter"); writer.Write('>');
        
        writer.WriteBeginTag("div"); writer.WriteAttribute("class", "TimeStampCaption"); writer.Write('>');
        writer.Write(Page.Server.HtmlEncode(paramCaption));
        writer.WriteEndTag("div");

        writer.WriteBeginTag("select"); writer.WriteAttribute("class", "TimeStampSelect");
        writer.WriteAttribute("id", selectId); writer.Write('>');
        for (int i = 0; i < texts.Count; i++)
        {
          writer.WriteBeginTag("option");
          writer.WriteAttribute("value", values[i]);
          if (values[i] == defaultValue)
            writer.Write(" selected ");
          writer.Write('>');
          writer.Write(Page.Server.HtmlEncode(texts[i]));
          writer.WriteEndTag("option");
        }
        writer.WriteEndTag("select");

      writer.WriteEndTag("div");
    }

    protected override void Render(HtmlTextWriter writer)
    {
      string yearSelectId = ClientID + "_yearSelect";
      string monthSelectId = ClientID + "_monthSelect";
      string daySelectId = ClientID + "_daySelect";
      string colorSelectId = ClientID + "_colorSelect";

      // This is the fallback default when there's no Exif dictionary, no date string, or the
      // string doesn't fit the pattern. A parse failure is caught and leaves the current date in
      // place.
      DateTime dateNow = DateTime.Now;

      writer.WriteBeginTag("div"); writer.WriteAttribute("class", "TimeStampParagraphBorder"); writer.Write('>');
        writer.WriteBeginTag("div"); writer.WriteAttribute("class", "TimeStampParagraph"); writer.Write('>');
        writer.Write(Page.Server.HtmlEncode(Caption("Message")));
        writer.WriteEndTag("div");
      writer.WriteEndTag("div");
      
      if (ExifDictionary != null)
      {
        DateTimeFormatInfo dateTimeFormatProvider = new DateTimeFormatInfo();
        dateTimeFormatProvider.FullDateTimePattern = "yyyy:MM:dd HH:mm:ss";
        string dateTimeString = ExifDictionary.GetItemString(ExifDateTimeTag);
        if ((dateTimeString != null) && (dateTimeString != ""))
        {
          try
          {
            dateNow = DateTime.ParseExact(dateTimeString, "yyyy:MM:dd HH:mm:ss", null);
          }
          catch { }
        }
      }

      List<string> texts = new List<string>();
      List<string> values = new List<string>();

      // The years offered run from the current year back four years, such as 2024 down to 2020. An
      // Exif year outside that range matches no option, so nothing is preselected.
      for (int i = 0; i < 5; i++)
      {
        texts.Add((DateTime.Now.Year - i).ToString());
        values.Add((DateTime.Now.Year - i).ToString());
      }
      RenderParam(writer, Caption("YearCaption"), texts, values, dateNow.Year.ToString(), yearSelectId);

      texts.Clear();
      values.Clear();

      string[] monthText = { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };

      // Month values are the numbers 1 to 12 as text, which is the form Apply reads with
      // Convert.ToInt32. The shown names come from localized captions.
      for (int i = 1; i <= 12; i++)
      {
        values.Add((i).ToString());
        texts.Add(Caption(monthText[i - 1]));
      }

      RenderParam(writer, Caption("MonthCaption"), texts, values, dateNow.Month.ToString(), monthSelectId);
      texts.Clear();
      values.Clear();

      // Days 1 to 31 are always offered, and Apply clamps a day the month doesn't have.
      for (int i = 1; i <= 31; i++)
      {
        texts.Add((i).ToString());
        values.Add((i).ToString());
      }
      RenderParam(writer, Caption("DayCaption"), texts, values, dateNow.Day.ToString(), daySelectId);

      writer.WriteBeginTag("div"); writer.WriteAttribute("class", "TimeStampParagraphBorder"); writer.Write('>');
      writer.WriteBeginTag("div"); writer.WriteAttribute("class", "TimeStampParagraph"); writer.Write('>');
      writer.Write(Page.Server.HtmlEncode(Caption("ColorMessage")));
      writer.WriteEndTag("div");
      writer.WriteEndTag("div");
      
      texts.Clear();
      values.Clear();

      // The values stay as the English names that Apply's switch matches after lower-casing. Only
      // the displayed text is localized.
      string[] colorText = { "White", "Black", "Red", "Green", "Blue" };

      for (int i = 0; i < 5; i++)
      {
        texts.Add(Caption(colorText[i]));
        values.Add(colorText[i]);
      }

      // The color select defaults to values[0], which is "White".
      RenderParam(writer, Caption("ColorCaption"), texts, values, values[0], colorSelectId);

      string controlId = ClientID + "_control";
      string buttonId = ClientID + "_button";
      string captionId = ClientID + "_caption";
      string caption = Caption("Caption");
      // The checkbox id is the _button id that GetScriptDescriptors sends to the client.
      writer.WriteBeginTag("div"); writer.WriteAttribute("class", "TimeStampParameter"); writer.WriteAttribute("id", controlId); writer.Write('>');
      writer.WriteBeginTag("input"); writer.WriteAttribute("type", "checkbox"); writer.WriteAttribute("class", "TimeStampCheckBox"); writer.WriteAttribute("id", buttonId); writer.Write(" />");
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

      if (!DesignMode)
      {
        _sm.RegisterScriptDescriptors(this);
      }

    }

    string _timeStampButtonFileName = Config.PhotoEditorLocation + "Images/Effects/TimeStamp/TimeStampEffect.png";

    #region IScriptControl Members

    /// <summary>
    /// The select and checkbox ids must match the ones Render builds from the same ClientID
    /// suffixes.
    /// </summary>
    public IEnumerable<ScriptDescriptor> GetScriptDescriptors()
    {
      ScriptComponentDescriptor descriptor = new ScriptComponentDescriptor("PhotoEditor.Effects.TimeStampEffect");

      descriptor.AddProperty("id", ClientID);
      descriptor.AddProperty("_controllerId", PhotoEditorControllerName);
      descriptor.AddProperty("_buttonId", ClientID + "_button");
      descriptor.AddProperty("_captionId", ClientID + "_caption");
      descriptor.AddProperty("_yearId", ClientID + "_yearSelect");
      descriptor.AddProperty("_monthId", ClientID + "_monthSelect");
      descriptor.AddProperty("_dayId", ClientID + "_daySelect");
      descriptor.AddProperty("_colorId", ClientID + "_colorSelect");
      return new ScriptDescriptor[] { descriptor };
    }

    /// <summary>
    /// Points the client at the time stamp script, resolved from the configured editor location.
    /// </summary>
    public IEnumerable<ScriptReference> GetScriptReferences()
    {
      ScriptReference reference = new ScriptReference();

      reference.Path = ResolveClientUrl(Config.PhotoEditorLocation + "Scripts/Effects/TimeStampEffect.js");

      return new[] { reference };
    }

    #endregion
  }
}
