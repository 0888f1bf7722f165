/*
 * Server control that hosts a single TabControl and exposes its Width, Height and the control
 * itself, so a page can place a command panel and fill its tabs. Adding the TabControl to Controls
 * in the constructor puts it in the page lifecycle, where it registers its own styles and scripts.
 * Rendering takes one of three paths: a design-time placeholder, an error box when
 * PhotoEditorModel reports expiry, or the normal rendering of the child TabControl.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Aurigma.PhotoEditor
{
    public class CommandPanel : Control
    {
        TabControl _tabControl = new TabControl();

        /// <summary>
        /// Forwarded straight to the child TabControl, which writes the value as an inline style
        /// only when it is set.
        /// </summary>
        [Category("Appearance")]
        [Browsable(true)]
        public Unit Width
        {
            get
            {
                return _tabControl.Width;
            }
            set
            {
                _tabControl.Width = value;
            }
        }

        [Category("Appearance")]
        [Browsable(true)]
        public Unit Height
        {
            get
            {
                return _tabControl.Height;
            }
            set
            {
                _tabControl.Height = value;
            }
        }

        [Browsable(false)]
        public TabControl TabControl
        {
            get
            {
                return _tabControl;
            }
        }

        public CommandPanel()
        {
            Controls.Add(_tabControl);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!DesignMode)
            {

                // The error box reuses the TabControlBorder1, TabControlBorder2 and TabControl CSS
                // classes of the Standard tab frame, so it fills the same space. The four end tags
                // match the four opened divs, and returning skips the child TabControl entirely.
                if (PhotoEditorModel.Expired)
                {
                    writer.WriteBeginTag("div");
                    writer.WriteAttribute("class", "TabControlBorder1");
                    writer.Write('>');
                    writer.WriteBeginTag("div");
                    writer.WriteAttribute("class", "TabControlBorder2");
                    writer.Write('>');
                    writer.WriteBeginTag("div");
                    writer.WriteAttribute("class", "TabControl");
                    writer.Write('>');
                    writer.WriteBeginTag("div");
                    writer.WriteAttribute("class", "ErrorMessage");
                    writer.Write('>');
                    writer.Write("CommandPanel: " + PhotoEditorModel.ExpiredMessage);
                    writer.WriteEndTag("div");
                    writer.WriteEndTag("div");
                    writer.WriteEndTag("div");
                    writer.WriteEndTag("div");
                    return;
                }

                base.Render(writer);
            }
            else
            {
                // Design-time placeholder: a bordered box showing the control's type name and ID,
                // for example "CommandPanel - Panel1".
                writer.WriteBeginTag("div");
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
            }
        }


    }

}
