/*
 * Web control for one tab. It holds a Caption string that the designer lists under Behavior with
 * an empty default, and it keeps its nested markup as child controls instead of parsing it into
 * properties.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Aurigma.PhotoEditor
{
    [ToolboxData("<{0}:TabControlElement runat=\"server\"></{0}:TabControlElement>")]
    [PersistChildren(true)]
    [ParseChildren(false)]
    public class TabControlElement : WebControl, INamingContainer
    {
        public TabControlElement()
        {
        }

        private string captionValue;

        [NotifyParentProperty(true)]
        [Category("Behavior"),
        DefaultValue(""),
        Description("Caption of tab")]
        public string Caption
        {
            get
            {
                return captionValue;
            }
            set
            {
                captionValue = value;
            }
        }
    }
}
