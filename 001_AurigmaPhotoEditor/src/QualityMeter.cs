/*
 * Web control that draws a resolution quality scale: a ruler, a slider, three quality bands and,
 * optionally, numeric labels derived from Resolution. OnPreRender registers it with the page's
 * ScriptManager and, when the page has no theme, also registers the shared stylesheet. Render then
 * writes the markup and the descriptor for a PhotoEditor.QualityMeter client component. That
 * component receives the ruler, slider and container element IDs plus MaximumResolution and
 * Resolution. Render and GetScriptDescriptors build these IDs the same way, and the two must stay
 * in step.
 */
using System;
using System.Collections.Generic;
using Aurigma.GraphicsMill.AjaxControls;
using System.Web;
using System.Web.UI;
using System.ComponentModel;

namespace Aurigma.PhotoEditor
{
    [
        ToolboxData("<{0}:QualityMeter runat=server></{0}:QualityMeter>"),
        ParseChildren(false),
        PersistChildren(true)
    ]

    public class QualityMeter : Control , IScriptControl
    {
        // ASP.NET AJAX (Atlas) Script manager
        private ScriptManager _sm;


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Registration happens only for visible controls outside design mode. Render depends
            // on this because it calls RegisterScriptDescriptors, which fails for an unregistered
            // control.
            if (Visible && !DesignMode)
            {
                // The stylesheet is added only when the page has no theme; otherwise styling is
                // left to the theme.
                if (String.IsNullOrEmpty(Page.Theme))
                    PhotoEditorModel.RegisterCssStyle(Page, Config.PhotoEditorLocation + "Styles/PhotoEditor.css");

                // Obtain the instance of the ASP.NET AJAX ScriptManager control on the host page.
                _sm = ScriptManager.GetCurrent(Page);

                if (_sm == null)
                {
                    throw new HttpException("A ScriptManager control must exist on the current page.");
                }

                // Register our control as an ASP AJAX script control with Atlas.
                _sm.RegisterScriptControl<QualityMeter>(this);
            }
        }

        /// <summary>
        /// Looks up text in the QualityMeter section of the model's localized names.
        /// </summary>
        string GetLocalizedText(string key)
        {
            return PhotoEditorModel.GetLocalizedName("QualityMeter", key);
        }

        /// <summary>
        /// Writes one div whose id is the ClientID, an underscore and the given suffix, and whose
        /// text is HTML-encoded. GetScriptDescriptors rebuilds the ruler and slider IDs from the
        /// same suffixes.
        /// </summary>
        protected void WriteDiv(HtmlTextWriter writer, string id, string className, string text)
        {
            writer.WriteBeginTag("div");
            writer.WriteAttribute("id", this.ClientID + "_" + id);
            writer.WriteAttribute("class", className);
            writer.Write('>');
            writer.Write(Page.Server.HtmlEncode((text)));
            writer.WriteEndTag("div");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // base.Render writes any child controls from nested markup first, so they come before
            // the meter's own markup.
            base.Render(writer);

            if (DesignMode)
            {
                writer.WriteBeginTag("div");
                writer.Write(" style=\"");
                writer.WriteStyleAttribute("background-color", "#FFFFFF");
                writer.WriteStyleAttribute("color", "#444444");
                writer.WriteStyleAttribute("font", "messagebox");
                writer.WriteStyleAttribute("border", "1px solid #CCCCCC");
                writer.WriteStyleAttribute("padding", "4px 4px 4px 4px");
                writer.Write("\"");
                writer.Write('>');
                writer.Write(@"&nbsp;<b>");
                writer.Write(this.GetType().Name);
                writer.Write(@"</b>&nbsp;-&nbsp;");
                writer.Write(this.ID);
                writer.WriteEndTag("div");

                return;
            }

            writer.WriteBeginTag("div");
            writer.WriteAttribute("id", this.ClientID + "_divQualityMeter");
            writer.WriteAttribute("class", "QualityMeter");
            writer.Write('>');

            // When the model has expired, the error message replaces the scale. The method returns
            // after closing the container, so no client descriptor is emitted.
            if (PhotoEditorModel.Expired)
            {
                writer.WriteBeginTag("div");
                writer.WriteAttribute("class", "ErrorMessage");
                writer.Write(">");
                writer.Write("QualityMeter: " + PhotoEditorModel.ExpiredMessage);
                writer.WriteEndTag("div");
                writer.WriteEndTag("div");
                return;
            }
            else
            {
                WriteDiv(writer, "divRuler", "Ruler", "");
                WriteDiv(writer, "divSlider", "SliderDisabled", "");
                WriteDiv(writer, "", "BadQuality", "");
                WriteDiv(writer, "", "NormalQuality", "");
                WriteDiv(writer, "", "GoodQuality", "");

                if (ShowResolutionNumbers)
                {
                    string resolutionType = GetLocalizedText("ResolutionType");

                    // Labels sit at one third, two thirds and the full Resolution, each followed
                    // by the localized ResolutionType text. A value of 300 gives 100, 200 and 300,
                    // and 250 gives 83, 167 and 250. Math.Round rounds halves to even.
                    WriteDiv(writer, "", "BadQualityNumber", Math.Round(Resolution / 3).ToString() + resolutionType);
                    WriteDiv(writer, "", "NormalQualityNumber", Math.Round(2 * Resolution / 3).ToString() + resolutionType);
                    WriteDiv(writer, "", "GoodQualityNumber", Math.Round(Resolution).ToString() + resolutionType);
                }
                writer.WriteEndTag("div");
            }
            
            if (!DesignMode)
                _sm.RegisterScriptDescriptors(this);

        }

        /// <summary>
        /// Defaults to 300 when unset and is passed to the client as _maximumResolution. The stored
        /// value is unboxed as double, so only double values may be put in ViewState here.
        /// </summary>
        [Category("Appearance"), Browsable(true)]
        public double MaximumResolution
        {
            get
            {
                object value = ViewState["MaximumResolution"];
                if (value != null)
                {
                    return (double)value;
                }
                return 300;
            }
            set
            {
                ViewState["MaximumResolution"] = value;
            }
        }

        /// <summary>
        /// Defaults to 300 and drives both the numeric labels and the client's _resolution.
        /// </summary>
        [Category("Appearance"), Browsable(true)]
        public double Resolution
        {
            get
            {
                object value = ViewState["Resolution"];
                if (value != null)
                {
                    return (double)value;
                }
                return 300;
            }
            set
            {
                ViewState["Resolution"] = value;
            }
        }

        /// <summary>
        /// Defaults to true when unset.
        /// </summary>
        [Category("Appearance"), Browsable(true)]
        public bool ShowResolutionNumbers
        {
            get
            {
                object value = ViewState["ShowResolutionNumbers"];
                return value == null ? true : (bool)value;
            }
            set
            {
                ViewState["ShowResolutionNumbers"] = value;
            }
        }

        #region IScriptControl Members
        /// <summary>
        /// These suffixes must match the ones Render writes through WriteDiv and for the container
        /// div, or the IDs handed to the client will point at nothing.
        /// </summary>
        public IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            string rulerId = this.ClientID + "_divRuler";
            string sliderId = this.ClientID + "_divSlider";
            string qualityMeterId = this.ClientID + "_divQualityMeter";

            ScriptComponentDescriptor descriptor = new ScriptComponentDescriptor("PhotoEditor.QualityMeter");

            descriptor.AddProperty("id", this.ClientID);
            descriptor.AddProperty("_qualityMeterElementId", qualityMeterId);
            descriptor.AddProperty("_rulerId", rulerId);
            descriptor.AddProperty("_sliderId", sliderId);
            descriptor.AddProperty("_maximumResolution", MaximumResolution);
            descriptor.AddProperty("_resolution", Resolution);

            return new ScriptDescriptor[] { descriptor };
        }

        /// <summary>
        /// Uses the same PhotoEditor.js script as the status panel.
        /// </summary>
        public IEnumerable<ScriptReference> GetScriptReferences()
        {
            ScriptReference reference = new ScriptReference();
            reference.Path = ResolveClientUrl(Config.PhotoEditorLocation + "Scripts/PhotoEditor.js");
            return new ScriptReference[] { reference };
        }
        #endregion
    }
}
