/*
 * Web control that writes an empty StatusPanel div and attaches a PhotoEditor.StatusPanel client
 * control to it. It passes that control the client ID of the BitmapViewer inside the linked
 * ImagePanel. The link is the ImagePanel property, a control ID resolved through the parent's
 * FindControl when descriptors are built, so the panel must be findable from there. OnPreRender
 * registers the control with the ScriptManager before Render emits the descriptor. When the model
 * has expired, the div holds an error message and no client control is attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using Aurigma.GraphicsMill.AjaxControls;
using Aurigma.GraphicsMill;
using System.Web;

namespace Aurigma.PhotoEditor
{
    [        
        ToolboxData("<{0}:StatusPanel runat=server></{0}:StatusPanel>"),
        ParseChildren(false),
        PersistChildren(true)
    ]
    public class StatusPanel : Control, IScriptControl
    {
        // ASP.NET AJAX (Atlas) Script manager
        private ScriptManager _sm;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!DesignMode)
            {
                if (String.IsNullOrEmpty(Page.Theme))
                    PhotoEditorModel.RegisterCssStyle(Page, Config.PhotoEditorLocation + "Styles/PhotoEditor.css");

                // Obtain the instance of the ASP.NET AJAX ScriptManager control on the host page.
                _sm = ScriptManager.GetCurrent(Page);

                if (_sm == null)
                {
                    throw new HttpException("A ScriptManager control must exist on the current page.");
                }

                // Register our control as an ASP AJAX script control with Atlas.
                _sm.RegisterScriptControl<StatusPanel>(this);
            }
        }
       
        /// <summary>
        /// Holds the ID of the linked ImagePanel in ViewState, or null when unset. The attached
        /// converter admits only ImagePanel controls as values.
        /// </summary>
        [TypeConverter(typeof(ImagePanelConverter))]
        public string ImagePanel
        {
            get
            {
                object value = ViewState["ImagePanel"];
                if (value != null)
                {
                    return value as string;
                }
                return null;
            }
            set
            {
                ViewState["ImagePanel"] = value;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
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
            // The div's id is the ClientID, which the ScriptControlDescriptor below uses as the
            // client control's element.
            writer.WriteAttribute("id", this.ClientID);
            writer.WriteAttribute("class", "StatusPanel");
            writer.Write('>');

            if (PhotoEditorModel.Expired)
            {
                writer.WriteBeginTag("div");
                writer.WriteAttribute("class", "ErrorMessage");
                writer.Write("style=\"");                
                writer.Write("\"");
                writer.Write('>');
                writer.Write("StatusPanel: " + PhotoEditorModel.ExpiredMessage);
                writer.WriteEndTag("div");
            }
            writer.WriteEndTag("div");

            // Descriptors are skipped when the model has expired, so the ImagePanel lookup in
            // GetScriptDescriptors does not run in that case.
            if (!PhotoEditorModel.Expired && !DesignMode)
                _sm.RegisterScriptDescriptors(this); 
        }

        #region IScriptControl Members
        public IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            // Unlike the component descriptors of the other controls, this control descriptor
            // binds to the element whose id is this ClientID.
            ScriptControlDescriptor descriptor = new ScriptControlDescriptor("PhotoEditor.StatusPanel", this.ClientID);

            // FindControl searches the parent's naming container, so the ImagePanel must sit in
            // that same container. The lookup throws when the property is null or names no
            // control, and a found control that is not an ImagePanel makes the cast below throw.
            if (ImagePanel == null || Parent.FindControl(ImagePanel) == null)
                throw new Exception("StatusPanel: ImagePanel not found.");

            ImagePanel imagePanel = (ImagePanel)Parent.FindControl(ImagePanel);

            string bitmapViewerId = imagePanel.BitmapViewer.ClientID;

            descriptor.AddProperty("_bitmapViewerId", bitmapViewerId);

            return new ScriptDescriptor[] { descriptor };
        }

        public IEnumerable<ScriptReference> GetScriptReferences()
        {
            ScriptReference reference = new ScriptReference();
            reference.Path = ResolveClientUrl(Config.PhotoEditorLocation + "Scripts/PhotoEditor.js");
            return new ScriptReference[] { reference };
        }
        #endregion

        /// <summary>
        /// This filter backs the ImagePanel property's converter and accepts a control only when it
        /// is an ImagePanel.
        /// </summary>
        public class ImagePanelConverter : BaseControlConverter
        {
            protected override bool IsTypeCorrect(System.Web.UI.Control control)
            {
                return (control is ImagePanel);
            }
        }
    }
}
