// Stand-in for the imaging library's web controls: design-time list of matching control IDs.
using System.Collections;
using System.ComponentModel;
using System.Web.UI;

namespace Aurigma.GraphicsMill.AjaxControls
{
    public abstract class BaseControlConverter : StringConverter
    {
        protected abstract bool IsTypeCorrect(Control control);

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ArrayList ids = new ArrayList();
            if (context != null && context.Container != null)
                foreach (IComponent component in context.Container.Components)
                {
                    Control control = component as Control;
                    if (control != null && control.ID != null && IsTypeCorrect(control))
                        ids.Add(control.ID);
                }
            return new StandardValuesCollection(ids);
        }
    }
}
