/*
 * Renders an effect as a clickable button in the page and links it to a client-side script
 * component. OnPreRender must run before Render: it finds the page's ScriptManager and registers
 * the control, and Render reuses that manager to register the descriptors. Render builds its
 * element IDs from ClientID, and the same IDs are passed to the script component, so the two must
 * change together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Drawing;
using Aurigma.GraphicsMill.Transforms;

namespace Aurigma.PhotoEditor.Effects
{
    [ToolboxData("<{0}:SimpleEffect runat=server></{0}:SimpleEffect>")]
    [PersistChildren(true)]
    [ParseChildren(false)]
    public class SimpleEffect : BaseEffect, IScriptControl
    {
        private ScriptManager _sm;
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/SimpleEffect.png";

        public virtual string ButtonImageFileName
        {
            get
            {
                // A ButtonImageFileName parameter, taken relative to the photo editor location,
                // replaces the default image. Subclasses that override this property return their
                // own fixed path instead.
                if (Params["ButtonImageFileName"] != null)
                {
                    return Config.PhotoEditorLocation + Params["ButtonImageFileName"].ToString();
                }
                return _buttonImageFileName;
            }
        }

        public override void Apply(Aurigma.GraphicsMill.Bitmap bitmap, float resizeFactor, System.Collections.ArrayList options) 
        {
        }

        #region ScriptControl

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!DesignMode)
            {
                // If the page has no ScriptManager, nothing can register the script control, so
                // the request fails here rather than in Render.
                _sm = ScriptManager.GetCurrent(Page);
                if (_sm == null)
                    throw new HttpException("A ScriptManager control must exist on the current page.");
                _sm.RegisterScriptControl<SimpleEffect>(this);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "SimpleEffectControl");
            writer.WriteAttribute("id", ClientID + "_control");
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "SimpleEffectButton");
            writer.WriteAttribute("id", ClientID + "_button");
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.WriteBeginTag("img");
            writer.WriteAttribute("class", "Content");
            writer.WriteAttribute("src", ButtonImageFileName);
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.WriteEndTag("img");
            writer.WriteEndTag("div");
            // The caption link is written only when a "Caption" local resource exists.
            if (Caption("Caption") != null)
            {
                writer.WriteBeginTag("a");
                writer.WriteAttribute("id", this.ClientID + "_caption");
                writer.WriteAttribute("href", "javascript:void(0);");
                writer.Write(HtmlTextWriter.TagRightChar);
                writer.Write(Caption("Caption"));
                writer.WriteEndTag("a");
            }
            writer.WriteEndTag("div");

            // Skipped in design mode, where OnPreRender leaves _sm unset.
            if (!DesignMode)
                _sm.RegisterScriptDescriptors(this);
        }

        public IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            ScriptComponentDescriptor d = new ScriptComponentDescriptor("PhotoEditor.Effects.SimpleEffect");
            d.AddProperty("id", ClientID);
            d.AddProperty("_controllerId", PhotoEditorControllerName);
            d.AddProperty("_containerId", ClientID + "_control");
            d.AddProperty("_buttonId", ClientID + "_button");
            // The caption ID is passed even when Render wrote no caption link.
            d.AddProperty("_captionId", ClientID + "_caption");
            return new ScriptDescriptor[] { d };
        }

        public IEnumerable<ScriptReference> GetScriptReferences()
        {
            ScriptReference r = new ScriptReference();
            // Resolves the path against the page so the browser loads PhotoEditor.js from the
            // editor's folder.
            r.Path = ResolveClientUrl(Config.PhotoEditorLocation + "Scripts/PhotoEditor.js");
            return new ScriptReference[] { r };
        }

        #endregion
    }
}
