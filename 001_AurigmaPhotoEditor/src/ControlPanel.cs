/*
 * Draws a toolbar of viewer navigation buttons (pointer, pan, zoom in, zoom out, zoom rectangle)
 * for an ImagePanel named by ID, and hooks the toolbar to the client component
 * PhotoEditor.ControlPanel. The constructor adds four navigator children. OnPreRender registers
 * the stylesheet and registers the control with the page's ScriptManager, keeping that manager in
 * _sm so Render can register the script descriptors. Each feature flag lives in ViewState and
 * defaults to true. When PhotoEditorModel.Expired is set, PreRender registers nothing and Render
 * writes an error message in place of the buttons, so _sm is never needed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using Aurigma.GraphicsMill.AjaxControls;
using System.Collections.Generic;
using System.Configuration;
using Aurigma.GraphicsMill;

namespace Aurigma.PhotoEditor
{
    [
    ToolboxData("<{0}:ControlPanel runat=server></{0}:ControlPanel>"),
    PersistChildren(true),
    ParseChildren(false)
    ]
    public class ControlPanel : Control, INamingContainer, IScriptControl
    {
        /// <summary>
        /// Nested converter with the same test as the top-level ImagePanelConverter. Inside
        /// ControlPanel, the name ImagePanelConverter in the attribute below binds to this nested
        /// type, because nested types are found before namespace members.
        /// </summary>
        public class ImagePanelConverter : BaseControlConverter
        {
            protected override bool IsTypeCorrect(Control control)
            {
                return control is ImagePanel;
            }
        }

        /// <summary>
        /// The navigators are built once per instance and added as children in the constructor, so
        /// their ClientIDs exist for both Render and GetScriptDescriptors.
        /// </summary>
        private PanNavigator _panNavigator = new PanNavigator();
        private ZoomInNavigator _zoomInNavigator = new ZoomInNavigator();
        private ZoomOutNavigator _zoomOutNavigator = new ZoomOutNavigator();
        private ZoomRectangleNavigator _zoomRectangleNavigator = new ZoomRectangleNavigator();
        private ScriptManager _sm = null;

        public ControlPanel()
        {
            // These fixed IDs only need to be unique inside this panel, which is a naming
            // container, so two ControlPanels on one page still get distinct ClientIDs.
            _panNavigator.ID = "PanNavigator1";
            _zoomInNavigator.ID = "ZoomInNavigator1";
            _zoomOutNavigator.ID = "ZoomOutNavigator1";
            _zoomRectangleNavigator.ID = "ZoomRectangleNavigator1";
            Controls.Add(_panNavigator);
            Controls.Add(_zoomInNavigator);
            Controls.Add(_zoomOutNavigator);
            Controls.Add(_zoomRectangleNavigator);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // With the model expired nothing is registered and _sm stays null. Render then takes
            // its error branch and never touches _sm.
            if (PhotoEditorModel.Expired)
                return;

            if (!DesignMode)
            {
                // The stylesheet is added only when the page has no theme set.
                if (String.IsNullOrEmpty(Page.Theme))
                    PhotoEditorModel.RegisterCssStyle(Page, Config.PhotoEditorLocation + "Styles/PhotoEditor.css");
                _sm = ScriptManager.GetCurrent(Page);
                // Without a ScriptManager, neither the registration below nor the descriptor
                // registration in Render could run, so the request fails here with a clear
                // message.
                if (_sm == null)
                    throw new HttpException("A ScriptManager control must exist on the current page.");

                // The control must be registered here, in PreRender, before Render may call
                // RegisterScriptDescriptors for it.
                _sm.RegisterScriptControl(this);
            }
        }

        /// <summary>
        /// Holds the ID of the ImagePanel, not the control itself. Render and GetScriptDescriptors
        /// resolve it through Parent.FindControl on every call, and an unset value reads as null.
        /// </summary>
        [TypeConverter(typeof(ImagePanelConverter))]
        public string ImagePanel
        {
            get
            {
                object value = ViewState["ImagePanel"];

                if (value != null)
                    return value as string;
                return null;
            }
            set
            {
                ViewState["ImagePanel"] = value;
            }
        }

        [
        Browsable(true),
        DefaultSettingValue("true"),
        Category("Behavior"),
        Description("Enable pointer.")
        ]
        public bool PointerEnabled
        {
            get
            {
                // A missing entry means the property was never set, so the default of true
                // applies. The same pattern backs the other four flags.
                object value = ViewState["PointerEnabled"];
                if (value == null)
                    return true;
                else
                    return (bool)value;
            }
            set
            {
                ViewState["PointerEnabled"] = value;
            }
        }

        [
        Browsable(true),
        DefaultSettingValue("true"),
        Category("Behavior"),
        Description("Enable pan navigator.")
        ]
        public bool PanEnabled
        {
            get
            {
                object value = ViewState["PanEnabled"];
                if (value == null)
                    return true;
                else
                    return (bool)value;
            }
            set
            {
                ViewState["PanEnabled"] = value;
            }
        }

        [
        Browsable(true),
        DefaultSettingValue("true"),
        Category("Behavior"),
        Description("Enable zoom in navigator.")
        ]
        public bool ZoomInEnabled
        {
            get
            {
                object value = ViewState["ZoomInEnabled"];
                if (value == null)
                    return true;
                else
                    return (bool)value;
            }
            set
            {
                ViewState["ZoomInEnabled"] = value;
            }
        }

        [
        Browsable(true),
        DefaultSettingValue("true"),
        Category("Behavior"),
        Description("Enable zoom out navigator.")
        ]
        public bool ZoomOutEnabled
        {
            get
            {
                object value = ViewState["ZoomOutEnabled"];
                if (value == null)
                    return true;
                else
                    return (bool)value;
            }
            set
            {
                ViewState["ZoomOutEnabled"] = value;
            }
        }

        [
        Browsable(true),
        DefaultSettingValue("true"),
        Category("Behavior"),
        Description("Enable zoom rechangle navigator.")
        ]
        public bool ZoomRectangleEnabled
        {
            get
            {
                object value = ViewState["ZoomRectangleEnabled"];
                if (value == null)
                    return true;
                else
                    return (bool)value;
            }
            set
            {
                ViewState["ZoomRectangleEnabled"] = value;
            }
        }

        /// <summary>
        /// Writes one button as an outer div carrying the given id, which matches the id sent in
        /// GetScriptDescriptors. Inside it are left and right edge divs, an icon div styled by
        /// imgClass, and the encoded caption.
        /// </summary>
        private void RenderButton(HtmlTextWriter writer, string buttonId, string imgClass, string alt, string text)
        {
            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "PhotoEditorControlButton");
            writer.WriteAttribute("id", buttonId);
            writer.Write('>');

            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "ButtonLeft");
            writer.Write('>');
            writer.WriteEndTag("div");

            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "ButtonRight");
            writer.Write('>');
            writer.WriteEndTag("div");

            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", imgClass);
            writer.Write('>');
            writer.WriteEndTag("div");

            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "PhotoEditorControlText");
            writer.Write('>');
            // HtmlEncode keeps a localized caption that contains characters such as < or & from
            // being read as markup.
            writer.Write(Page.Server.HtmlEncode(text));
            writer.WriteEndTag("div");

            writer.WriteEndTag("div");
        }

        /// <summary>
        /// Looks the key up in the ControlPanel section of the model's localized names; for
        /// example, "PointerCaption" gives the pointer button's label.
        /// </summary>
        private string GetLocalizedText(String text)
        {
            return PhotoEditorModel.GetLocalizedName("ControlPanel", text);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The designer gets a plain placeholder showing the type name and ID. The method
            // returns before touching the model, FindControl or _sm.
            if (DesignMode)
            {
                writer.WriteBeginTag("div");

                                // The style attribute is opened and closed by hand, and
                                // WriteStyleAttribute writes each name: value pair between the
                                // quotes.
                                writer.Write(" style=\"");

                                writer.WriteStyleAttribute("background-color", "#FFFFFF");
                                writer.WriteStyleAttribute("color", "#444444");
                                writer.WriteStyleAttribute("font", "messagebox");
                                writer.WriteStyleAttribute("border", "1px solid #CCCCCC");
                                writer.WriteStyleAttribute("padding", "4px 4px 4px 4px");

                                writer.Write("\"");

                writer.Write('>');

                writer.Write("&nbsp;<b>");
                writer.Write(GetType().Name);
                writer.Write("</b>&nbsp;-&nbsp;");
                writer.Write(ID);

                writer.WriteEndTag("div");
                return;
            }

            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "PhotoEditorControlPanel");
            writer.Write('>');

            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "ToolBarLeft");
            writer.Write('>');
            writer.WriteEndTag("div");

            // The outer panel div and its edge divs are still written when the model is expired,
            // so the message keeps the toolbar's frame around it.
            if (PhotoEditorModel.Expired)
            {
                writer.WriteBeginTag("div");

                writer.WriteAttribute("class", "ErrorMessage");

                writer.Write("style=\"");

                writer.Write("\"");

                writer.Write('>');

                writer.Write("ControlPanel: " + PhotoEditorModel.ExpiredMessage);

                writer.WriteEndTag("div");
            }
            else
            {
                ImagePanel imagePanel = null;

                // If ImagePanel is unset or not found under Parent, no buttons are written and no
                // descriptors are registered. That also keeps GetScriptDescriptors from throwing.
                if (ImagePanel != null && Parent.FindControl(ImagePanel) != null)
                    imagePanel = (ImagePanel)Parent.FindControl(ImagePanel);

                if (imagePanel != null)
                {
                    // These IDs must match the ones built in GetScriptDescriptors. With ClientID
                    // "ControlPanel1", for example, the pan button becomes
                    // "ControlPanel1_panNavigatorButton".
                    string pointerButtonId = ClientID + "_pointerButton";
                    string panNavigatorButtonId = ClientID + "_panNavigatorButton";
                    string zoomInNavigatorButtonId = ClientID + "_zoomInNavigatorButton";
                    string zoomOutNavigatorButtonId = ClientID + "_zoomOutNavigatorButton";
                    string zoomRectangleNavigatorButtonId = ClientID + "_zoomRectangleNavigatorButton";

                    RenderButton(writer, pointerButtonId, "PointerImage", GetLocalizedText("PointerAlt"), GetLocalizedText("PointerCaption"));
                    if (PanEnabled)
                    {
                        // Each enabled navigator is rendered right before its button, and a
                        // disabled one is left out of the markup entirely.
                        _panNavigator.RenderControl(writer);
                        RenderButton(writer, panNavigatorButtonId, "PanNavigatorImage", GetLocalizedText("PanNavigatorAlt"), GetLocalizedText("PanNavigatorCaption"));
                    }
                    if (ZoomInEnabled)
                    {
                        _zoomInNavigator.RenderControl(writer);
                        RenderButton(writer, zoomInNavigatorButtonId, "ZoomInNavigatorImage", GetLocalizedText("ZoomInNavigatorAlt"), GetLocalizedText("ZoomInNavigatorCaption"));
                    }
                    if (ZoomOutEnabled)
                    {
                        _zoomOutNavigator.RenderControl(writer);
                        RenderButton(writer, zoomOutNavigatorButtonId, "ZoomOutNavigatorImage", GetLocalizedText("ZoomOutNavigatorAlt"), GetLocalizedText("ZoomOutNavigatorCaption"));
                    }
                    if (ZoomRectangleEnabled)
                    {
                        _zoomRectangleNavigator.RenderControl(writer);
                        RenderButton(writer, zoomRectangleNavigatorButtonId, "ZoomRectangleNavigatorImage", GetLocalizedText("ZoomRectangleNavigatorAlt"), GetLocalizedText("ZoomRectangleNavigatorCaption"));
                    }

                    // Descriptors are registered only after the buttons exist in the markup, and
                    // only when the image panel was found, the same condition GetScriptDescriptors
                    // enforces.
                    if (!DesignMode)
                        _sm.RegisterScriptDescriptors(this);
                }
            }

            // The right edge and the closing tag are written on every non-design path, so the
            // panel div is always closed.
            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "ToolBarRight");
            writer.Write('>');
            writer.WriteEndTag("div");

            writer.WriteEndTag("div");
        }

        #region IScriptControl Members

        /// <summary>
        /// Builds the single descriptor for PhotoEditor.ControlPanel, carrying this control's
        /// ClientID, the viewer's ClientID, and the button and navigator IDs. A disabled feature
        /// sends an empty string for both its IDs; for example, PanEnabled false gives "" for both
        /// _panButtonId and _panNavigatorId.
        /// </summary>
        public IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            ScriptComponentDescriptor descriptor = new ScriptComponentDescriptor("PhotoEditor.ControlPanel");
            // Fails hard when the image panel is missing. Render checks the same condition before
            // it registers descriptors.
            if (ImagePanel == null || Parent.FindControl(ImagePanel) == null)
                throw new Exception("ControlPanel: ImagePanel not found");
            ImagePanel imagePanel = (ImagePanel)Parent.FindControl(ImagePanel);

            string pointerButtonId = ClientID + "_pointerButton";
            string panNavigatorButtonId = ClientID + "_panNavigatorButton";
            string zoomInNavigatorButtonId = ClientID + "_zoomInNavigatorButton";
            string zoomOutNavigatorButtonId = ClientID + "_zoomOutNavigatorButton";
            string zoomRectangleNavigatorButtonId = ClientID + "_zoomRectangleNavigatorButton";

            descriptor.AddProperty("id", ClientID);
            // The client gets the ClientID of the panel's BitmapViewer rather than the panel's own
            // ClientID.
            descriptor.AddProperty("_bitmapViewerId", imagePanel.BitmapViewer.ClientID);
            descriptor.AddProperty("_pointerButtonId", PointerEnabled ? pointerButtonId : "");
            descriptor.AddProperty("_panButtonId", PanEnabled ? panNavigatorButtonId : "");
            descriptor.AddProperty("_panNavigatorId", PanEnabled ? _panNavigator.ClientID : "");
            descriptor.AddProperty("_zoomInButtonId", ZoomInEnabled ? zoomInNavigatorButtonId : "");
            descriptor.AddProperty("_zoomInNavigatorId", ZoomInEnabled ? _zoomInNavigator.ClientID : "");
            descriptor.AddProperty("_zoomOutButtonId", ZoomOutEnabled ? zoomOutNavigatorButtonId : "");
            descriptor.AddProperty("_zoomOutNavigatorId", ZoomOutEnabled ? _zoomOutNavigator.ClientID : "");
            descriptor.AddProperty("_zoomRectangleButtonId", ZoomRectangleEnabled ? zoomRectangleNavigatorButtonId : "");
            descriptor.AddProperty("_zoomRectangleNavigatorId", ZoomRectangleEnabled ? _zoomRectangleNavigator.ClientID : "");

            return new ScriptDescriptor[] { descriptor };
        }

        /// <summary>
        /// Points at Scripts/PhotoEditor.js under Config.PhotoEditorLocation, and ResolveClientUrl
        /// turns that app path into a URL relative to the current page.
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
