/*
 * Web control that shows brightness, contrast and saturation sliders and also applies those three
 * values to a bitmap. On the client side, it registers a PhotoEditor.Effects.ColorCorrectionEffect
 * component with the ScriptManager during PreRender. It then emits that component's descriptor
 * during Render, in that order, passing the client IDs of its child slider and cancel elements. On
 * the server side, Apply reads the three slider values from the options list and scales them to
 * the library's color adjustment ranges.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Aurigma.GraphicsMill.AjaxControls;
using System.Web;
using System.Collections;
using Aurigma.GraphicsMill;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Aurigma.PhotoEditor.Effects
{
    /// <summary>
    /// ParseChildren(false) turns nested markup into child controls, which Render and
    /// GetScriptDescriptors look up by ID. If one of those children is missing from the markup,
    /// their FindControl lookups fail.
    /// </summary>
    [PersistChildren(true),
    ToolboxData("<{0}:ColorCorrectionEffect runat=server></{0}:ColorCorrectionEffect>"),
    ParseChildren(false)
    ]
    public class ColorCorrectionEffect : BaseEffect, IScriptControl
    {
        /// <summary>
        /// The image paths are built once per instance from Config.PhotoEditorLocation and assigned
        /// to the child images at render time.
        /// </summary>
        string _brightnessImageLocation = Config.PhotoEditorLocation + "Images/Effects/ColorAdjustment/Brightness.gif";
        string _contrastImageLocation = Config.PhotoEditorLocation + "Images/Effects/ColorAdjustment/Contrast.gif";
        string _saturationImageLocation = Config.PhotoEditorLocation + "Images/Effects/ColorAdjustment/Saturation.gif";

        string _sliderLocation = Config.PhotoEditorLocation + "Images/Effects/ColorAdjustment/Slider.gif";

        // ASP.NET AJAX (Atlas) Script manager
        private ScriptManager _sm;

        public override void Apply(Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            // With fewer than three options the bitmap is left unchanged. Values are read by
            // position as brightness, contrast and saturation, and a non-numeric entry makes
            // Convert.ToInt32 throw.
            if (options.Count >= 3)
            {
                int brightness = 0;
                int contrast = 0;
                int saturation = 0;

                brightness = Convert.ToInt32(options[0]);
                contrast = Convert.ToInt32(options[1]);
                // Saturation is scaled the same way, by 1/200, as the HSL saturation delta, with
                // hue and lightness left at 0. For example, 60 becomes 0.3.
                saturation = Convert.ToInt32(options[2]);

                // Brightness and contrast are each divided by 200, so brightness 40 and contrast
                // -50 become 0.2 and -0.25. The call is skipped when both are zero.
                if (brightness != 0 || contrast != 0)                                
                    bitmap.ColorAdjustment.BrightnessContrast(0.5f * brightness / 100.0f, contrast / 200.0f);

                //hue, saturation, lightness
                if (saturation != 0)
                    bitmap.ColorAdjustment.AdjustHsl(0.0f, 0.5f * saturation / 100.0f, 0.0f);                
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // In design mode registration is skipped and _sm stays null, which is why Render
            // checks the same flag before using it.
            if (!this.DesignMode)
            {
                // Obtain the instance of the ASP.NET AJAX ScriptManager control on the host page.
                _sm = ScriptManager.GetCurrent(Page);

                if (_sm == null)
                {
                    throw new HttpException("A ScriptManager control must exist on the current page.");
                }

                // Register our control as an ASP AJAX script control with Atlas.
                _sm.RegisterScriptControl<ColorCorrectionEffect>(this);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            ((HtmlImage)this.FindControl("imgBrightness")).Src = _brightnessImageLocation;
            ((HtmlImage)this.FindControl("imgSaturation")).Src = _saturationImageLocation;
            ((HtmlImage)this.FindControl("imgContrast")).Src = _contrastImageLocation;
            
            // RegisterScriptDescriptors needs the RegisterScriptControl call made in OnPreRender.
            // It also uses _sm, which is set only outside design mode.
            base.Render(writer);

            if (!this.DesignMode)
                _sm.RegisterScriptDescriptors(this);
        }

        #region IScriptControl Members
        public IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            ScriptComponentDescriptor descriptor = new ScriptComponentDescriptor("PhotoEditor.Effects.ColorCorrectionEffect");

            string brightnessId = this.FindControl("txtBrightnessSlider").ClientID;
            string contrastId = this.FindControl("txtContrastSlider").ClientID;
            string saturationId = this.FindControl("txtSaturationSlider").ClientID;
            string resetButtonId = this.FindControl("inputBrightness").ClientID;
            string resetButtonId1 = this.FindControl("inputContrast").ClientID;
            string resetButtonId2 = this.FindControl("inputSaturation").ClientID;
            string cancelButtonId = this.FindControl("divNoCorrection").ClientID;

            // These names become properties set on the client component, so renaming one here
            // requires the same change in the script file.
            descriptor.AddProperty("id", this.ClientID);
            descriptor.AddProperty("_controllerId", PhotoEditorControllerName);
            descriptor.AddProperty("_brightnessTrackId", brightnessId);
            descriptor.AddProperty("_contrastTrackId", contrastId);
            descriptor.AddProperty("_saturationTrackId", saturationId);
            descriptor.AddProperty("_cancelButtonId", cancelButtonId);

            return new ScriptDescriptor[] { descriptor };
        }

        public IEnumerable<ScriptReference> GetScriptReferences()
        {
            ScriptReference reference = new ScriptReference();
            // ResolveClientUrl turns the configured location into a URL relative to the current
            // page.
            reference.Path = ResolveClientUrl(Config.PhotoEditorLocation + "Scripts/Effects/ColorCorrectionEffect.js");
            return new ScriptReference[] { reference };
        }
        #endregion
    }
}
