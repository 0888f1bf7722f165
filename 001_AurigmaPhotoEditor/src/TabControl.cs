/*
 * Tabbed container control that renders its TabControlElement children either as a tab strip or as
 * a drop-down select. All element bodies are written into one Body block for a client script
 * component to switch between. Elements arrive through AddParsedSubObject from the page markup,
 * which fills both the ordered Tabs list and Controls. OnPreRender registers the stylesheet when
 * the page has no theme and registers the control with the ScriptManager. Render then writes the
 * markup and the script descriptors, passing the view type and SelectedIndex to the client, while
 * ViewType and SelectedIndex live in ViewState and Tabs is rebuilt from markup on each request.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace Aurigma.PhotoEditor
{
    [ToolboxData("<{0}:TabControl Width=150px Height=50px runat=server></{0}:TabControl>")]
    [PersistChildren(true)]
    [ParseChildren(false)]
    public class TabControl : WebControl, INamingContainer, IScriptControl
    {
        // For comfortable programming
        public enum TabControlViewType
        {
            /// <summary>
            /// Values start at 1; an unset ViewState entry falls back to Standard.
            /// </summary>
            Standard = 1,
            Select = 2
        }

        [Browsable(true)]
        [Category("Appearance")]
        public TabControlViewType ViewType
        {
            get
            {
                object o = ViewState["ViewType"];
                if (o != null)
                    return (TabControlViewType)o;
                else
                    return TabControlViewType.Standard;
            }
            set
            {
                ViewState["ViewType"] = value;
            }
        }

        /// <summary>
        /// Held only in memory, not in ViewState, so it holds the elements parsed from markup on
        /// each request.
        /// </summary>
        private List<TabControlElement> _tabs = new List<TabControlElement>();

        [Browsable(false)]
        public List<TabControlElement> Tabs
        {
            get
            {
                // A null assigned through the setter is replaced by an empty list on the next
                // read.
                if (_tabs == null)
                    _tabs = new List<TabControlElement>();
                return _tabs;
            }
            set
            {
                _tabs = value;
            }
        }

        [Description("Index of selected tab")]
        [DefaultSettingValue("-1")]
        [Category("Behavior")]
        [Browsable(true)]
        public int SelectedIndex
        {
            get
            {
                // Returns -1 until a value is set; GetScriptDescriptors sends the number to the
                // client as a string.
                object o = ViewState["SelectedIndex"];
                if (o != null)
                    return (int)o;
                else
                    return -1;
            }
            set
            {
                ViewState["SelectedIndex"] = value;
            }
        }

        public TabControl()
        {
            _tabs = new List<TabControlElement>();
        }

        private ScriptManager _sm;

        protected override void AddParsedSubObject(object obj)
        {
            // Only TabControlElement children are kept; other parsed content, such as literal text
            // between tags, is dropped. Each element goes into Tabs for its index and into
            // Controls, so it joins the lifecycle and gets its client ID prefixed through
            // INamingContainer.
            if (obj is TabControlElement)
            {
                Tabs.Add((TabControlElement)obj);
                Controls.Add((TabControlElement)obj);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // In design mode the method writes nothing.
            if (!DesignMode)
            {
                if (this.Visible == false)
                    return;
                
                // Standard opens three nested divs and Select opens one. The last tag is left open
                // so the id and style attributes below are added to it.
                switch (ViewType)
                {
                    case TabControlViewType.Standard:
                        writer.WriteBeginTag("div");
                        writer.WriteAttribute("class", "TabControlBorder1");
                        writer.Write('>');
                        writer.WriteBeginTag("div");
                        writer.WriteAttribute("class", "TabControlBorder2");
                        writer.Write('>');
                        writer.WriteBeginTag("div");
                        writer.WriteAttribute("class", "TabControl");
                        break;
                    case TabControlViewType.Select:
                        writer.WriteBeginTag("div");
                        writer.WriteAttribute("class", "TabControlSelect");
                        break;
                }
                
                writer.WriteAttribute("id", ClientID);
                writer.Write(" style=\"");
                // Width and height are written only when set, for example style="width:300px;".
                if (Width != Unit.Empty)
                    writer.WriteStyleAttribute("width", Width.ToString());
                if (Height != Unit.Empty)
                    writer.WriteStyleAttribute("height", Height.ToString());
                writer.Write("\"");
                writer.Write('>');

                switch (ViewType)
                {
                    case TabControlViewType.Standard:
                        writer.WriteBeginTag("div");
                        writer.WriteAttribute("class", "Header");
                        writer.Write('>');
                        // Each header entry gets the id ClientID + "_tab" + index, so with
                        // ClientID "Panel1_Tabs" the third tab is "Panel1_Tabs_tab2".
                        for (int i = 0; i < Tabs.Count; i++)
                        {
                            writer.WriteBeginTag("div");
                            writer.WriteAttribute("class", "Caption");
                            writer.WriteAttribute("id", ClientID + "_tab" + i.ToString());
                            writer.Write('>');
                            writer.WriteBeginTag("div");
                            writer.WriteAttribute("class", "LeftCorner");
                            writer.Write('>');
                            writer.WriteEndTag("div");
                            writer.WriteBeginTag("div");
                            writer.WriteAttribute("class", "RightCorner");
                            writer.Write('>');
                            writer.WriteEndTag("div");
                            writer.WriteBeginTag("a");
                            writer.WriteAttribute("href", "javascript:void(0);");
                            writer.WriteAttribute("class", "Text");
                            writer.Write('>');
                            writer.Write(Tabs[i].Caption);
                            writer.WriteEndTag("a");
                            writer.WriteEndTag("div");
                        }
                        writer.WriteEndTag("div");
                        break;
                    case TabControlViewType.Select:
                        writer.WriteBeginTag("select");
                        writer.WriteAttribute("class", "Header");
                        writer.Write('>');

                        // In Select view, each option's value is its tab index.
                        for (int i = 0; i < Tabs.Count; i++)
                        {
                            writer.WriteBeginTag("option");
                            writer.WriteAttribute("class", "Caption");
                            writer.WriteAttribute("value", i.ToString());
                            writer.WriteAttribute("id", ClientID + "_tab" + i.ToString());
                            writer.Write('>');
                            writer.Write(Tabs[i].Caption);
                            writer.WriteEndTag("option");
                        }
                        writer.WriteEndTag("select");
                        break;
                }

                writer.WriteBeginTag("div");
                writer.WriteAttribute("class", "Body");
                writer.Write('>');
                // Every element's CssClass is overwritten with "Element" here. Elements are
                // rendered directly rather than through base rendering, so each is written once.
                foreach (TabControlElement tabControlElement in Tabs)
                {
                    tabControlElement.CssClass = "Element";
                    tabControlElement.RenderControl(writer);
                }
                writer.WriteEndTag("div");

                // Closes the div that carries the id.
                writer.WriteEndTag("div");

                // The powered-by message sits inside the second border div, absolutely positioned
                // at its bottom-left. The two end tags close TabControlBorder2 and
                // TabControlBorder1, balancing the three divs opened for Standard.
                if (ViewType == TabControlViewType.Standard)
                {
                    writer.WriteBeginTag("div");
                    writer.WriteAttribute("class", "PoweredByMessage");
                    writer.Write(" style=\"");
                    writer.WriteStyleAttribute("border", "0px");
                    writer.WriteStyleAttribute("background-color", "transparent");
                    writer.WriteStyleAttribute("position", "absolute");
                    writer.WriteStyleAttribute("bottom", "0px");
                    writer.WriteStyleAttribute("left", "0px");
                    writer.WriteStyleAttribute("padding", "5px");
                    writer.Write("\"");
                    writer.Write('>');
                    writer.Write(PhotoEditorModel.PoweredByMessage);
                    writer.WriteEndTag("div");

                    writer.WriteEndTag("div");
                    writer.WriteEndTag("div");
                }

                if (!DesignMode)
                    _sm.RegisterScriptDescriptors(this);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // When the model is expired, no stylesheet or script control is registered;
            // CommandPanel then shows an error box instead of rendering its TabControl.
            if (PhotoEditorModel.Expired)
                return;

            if (!DesignMode)
            {
                // The bundled stylesheet is added only when the page has no theme; themed pages
                // get no stylesheet from here.
                if (String.IsNullOrEmpty(Page.Theme))
                    PhotoEditorModel.RegisterCssStyle(Page, Config.PhotoEditorLocation + "Styles/TabControl.css");

                // Throws when the page has no ScriptManager. Render uses the stored instance to
                // emit descriptors, so this must run first.
                _sm = ScriptManager.GetCurrent(Page);
                if (_sm == null)
                    throw new HttpException("A ScriptManager control must exist on the current page.");
                _sm.RegisterScriptControl(this);
            }
        }

        // Extender control should implement the IScriptControl to work with Ajax
        #region IScriptControl Members

        public IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            string typeName = "PhotoEditor.";
            // The client type name matches the view: "PhotoEditor.TabControl" or
            // "PhotoEditor.TabControlSelect".
            typeName += ViewType == TabControlViewType.Standard ? "TabControl" : "TabControlSelect";
            ScriptComponentDescriptor descriptor =
                new ScriptComponentDescriptor(typeName);

            // Adding popped up client properties
            descriptor.AddProperty("id", ClientID);
            descriptor.AddProperty("_tabControlId", ClientID);
            descriptor.AddProperty("_selectedIndex", SelectedIndex.ToString());

            return new ScriptDescriptor[] { descriptor };

        }

        public IEnumerable<ScriptReference> GetScriptReferences()
        {
            ScriptReference reference = new ScriptReference();
            // Both view types load the same script file from under Config.PhotoEditorLocation.
            reference.Path = ResolveClientUrl(Config.PhotoEditorLocation + "Scripts/TabControl.js");
            return new ScriptReference[] { reference };
        }
        #endregion
    }
}
