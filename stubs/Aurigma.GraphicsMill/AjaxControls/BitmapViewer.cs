// Stand-in for the imaging library's bitmap viewer: shows the bitmap as an image file in a
// scrolling box and runs [RemoteScriptingMethod] methods for its client through ASP.NET callbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

[assembly: WebResource("Aurigma.GraphicsMill.AjaxControls.Scripts.BitmapViewer.js", "text/javascript")]
[assembly: WebResource("Aurigma.GraphicsMill.AjaxControls.Scripts.RectangleRubberband.js", "text/javascript")]

namespace Aurigma.GraphicsMill.AjaxControls
{
    public class BitmapViewer : WebControl, IScriptControl, ICallbackEventHandler
    {
        private string _callbackResult;

        public BitmapViewer() : base(HtmlTextWriterTag.Div)
        {
        }

        public Bitmap Bitmap { get; set; }

        public ZoomMode ZoomMode { get; set; }

        public ScrollBarsStyle ScrollBarsStyle { get; set; } = ScrollBarsStyle.Automatic;

        public ViewportAlignment ViewportAlignment { get; set; } = ViewportAlignment.CenterCenter;

        internal static ScriptReference Script(string name)
        {
            return new ScriptReference("Aurigma.GraphicsMill.AjaxControls.Scripts." + name + ".js", "Aurigma.GraphicsMill");
        }

        /// <summary>
        /// Saves the bitmap under a new name in the public cache and returns its URL ("" without
        /// pixels, e.g. after a failed remote call).
        /// </summary>
        private string SaveBitmap()
        {
            if (Bitmap == null || Bitmap.Width == 0)
                return "";
            NameValueCollection section = (NameValueCollection)ConfigurationManager.GetSection("Aurigma.GraphicsMill.AjaxControls");
            string url = section["RelativePublicCachePath"] + Guid.NewGuid().ToString("N") + ".png";
            Bitmap.Save(Context.Server.MapPath(url));
            return url;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ScriptManager.GetCurrent(Page).RegisterScriptControl(this);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddStyleAttribute("position", "relative");
            writer.AddStyleAttribute("overflow", ScrollBarsStyle == ScrollBarsStyle.None ? "hidden" : "auto");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute("src", SaveBitmap());
            writer.AddAttribute("alt", "");
            writer.AddStyleAttribute("position", "absolute");
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Puts the WebForm callback script on the page.
            Page.ClientScript.GetCallbackEventReference(this, "null", "null", "null", true);
            base.Render(writer);
            ScriptManager.GetCurrent(Page).RegisterScriptDescriptors(this);
        }

        public IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            ScriptControlDescriptor descriptor = new ScriptControlDescriptor(GetType().FullName, ClientID);
            descriptor.AddProperty("bitmapWidth", Bitmap == null ? 0 : Bitmap.Width);
            descriptor.AddProperty("bitmapHeight", Bitmap == null ? 0 : Bitmap.Height);
            descriptor.AddProperty("viewportAlignment", ViewportAlignment);
            descriptor.AddProperty("zoomMode", ZoomMode);
            descriptor.AddProperty("callbackId", UniqueID);
            return new ScriptDescriptor[] { descriptor };
        }

        public IEnumerable<ScriptReference> GetScriptReferences()
        {
            return new ScriptReference[] { Script("BitmapViewer") };
        }

        /// <summary>
        /// Calls the [RemoteScriptingMethod] named by the JSON {"method": name, "args": [...]} on the
        /// nearest naming container (up to the page) that has it.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            IDictionary call = (IDictionary)serializer.DeserializeObject(eventArgument);
            string name = (string)call["method"];
            IList args = (IList)call["args"];
            for (Control container = NamingContainer; container != null; container = container.NamingContainer)
            {
                MethodInfo method = container.GetType().GetMethod(name);
                if (method == null || !method.IsDefined(typeof(RemoteScriptingMethodAttribute), true))
                    continue;
                ParameterInfo[] parameters = method.GetParameters();
                object[] values = new object[parameters.Length];
                for (int i = 0; i < values.Length; i++)
                    values[i] = ConvertArgument(args[i], parameters[i].ParameterType);
                Dictionary<string, object> result = new Dictionary<string, object>();
                result["result"] = method.Invoke(container, values);
                result["url"] = SaveBitmap();
                result["width"] = Bitmap == null ? 0 : Bitmap.Width;
                result["height"] = Bitmap == null ? 0 : Bitmap.Height;
                _callbackResult = serializer.Serialize(result);
                return;
            }
            throw new MissingMethodException(name);
        }

        public string GetCallbackResult()
        {
            return _callbackResult;
        }

        private static object ConvertArgument(object value, Type type)
        {
            if (!type.IsArray)
                return value == null ? null : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            IList list = (IList)value;
            Array array = Array.CreateInstance(type.GetElementType(), list.Count);
            for (int i = 0; i < list.Count; i++)
                array.SetValue(ConvertArgument(list[i], type.GetElementType()), i);
            return array;
        }
    }
}
