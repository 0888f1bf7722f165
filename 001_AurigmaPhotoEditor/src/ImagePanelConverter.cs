/*
 * Overrides the type test of BaseControlConverter so that it returns true only for ImagePanel
 * controls.
 */
using System.Web.UI;
using Aurigma.GraphicsMill.AjaxControls;

namespace Aurigma.PhotoEditor
{
    public class ImagePanelConverter : BaseControlConverter
    {
        protected override bool IsTypeCorrect(Control control)
        {
            return control is ImagePanel;
        }
    }
}
