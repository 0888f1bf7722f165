// Stand-in for the imaging library's web controls: the rubberband and the navigators, client
// components that render no markup of their own.
using System;
using System.Collections.Generic;
using System.Web.UI;

namespace Aurigma.GraphicsMill.AjaxControls
{
    public abstract class ScriptComponent : Control, IScriptControl
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ScriptManager.GetCurrent(Page).RegisterScriptControl(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            ScriptManager.GetCurrent(Page).RegisterScriptDescriptors(this);
        }

        public IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            ScriptComponentDescriptor descriptor = new ScriptComponentDescriptor(GetType().FullName);
            descriptor.AddProperty("id", ClientID);
            Describe(descriptor);
            return new ScriptDescriptor[] { descriptor };
        }

        protected virtual void Describe(ScriptComponentDescriptor descriptor)
        {
        }

        public virtual IEnumerable<ScriptReference> GetScriptReferences()
        {
            return new ScriptReference[] { BitmapViewer.Script("BitmapViewer") };
        }
    }

    public class PanNavigator : ScriptComponent
    {
    }

    public class ZoomInNavigator : ScriptComponent
    {
    }

    public class ZoomOutNavigator : ScriptComponent
    {
    }

    public class ZoomRectangleNavigator : ScriptComponent
    {
    }

    /// <summary>
    /// Bound to the BitmapViewer of its naming container.
    /// </summary>
    public class RectangleRubberband : ScriptComponent
    {
        public int GripSize { get; set; } = 8;

        protected override void Describe(ScriptComponentDescriptor descriptor)
        {
            descriptor.AddProperty("gripSize", GripSize);
            foreach (Control control in NamingContainer.Controls)
                if (control is BitmapViewer)
                    descriptor.AddProperty("viewerId", control.ClientID);
        }

        public override IEnumerable<ScriptReference> GetScriptReferences()
        {
            return new ScriptReference[] { BitmapViewer.Script("BitmapViewer"), BitmapViewer.Script("RectangleRubberband") };
        }
    }
}
