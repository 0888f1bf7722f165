/*
 * Loads the effect descriptions from the configured XML list and renders an image with the effects
 * the client picked. ApplyEffects builds a cache key from all of its inputs and returns early on a
 * cache hit. Otherwise it loads the file, converts its pixel format and shrinks it to fit. It then
 * walks the parameter array in step with GetEffects, so the nth flag group belongs to the nth
 * listed effect. The chosen effects run as user controls, loaded from their ControlLocation, in
 * ascending Order. The other helpers read EXIF data, add a stylesheet link at most once per header
 * and fetch localized strings from the global resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Codecs;
using Aurigma.PhotoEditor.Effects;

namespace Aurigma.PhotoEditor
{
    /// <summary>
    /// Reads the effect list and renders the source image with the effects chosen on the client.
    /// Parameter arrays hold the preview width and height, then for each effect of GetEffects:
    /// flag, count N, then N values.
    /// </summary>
    public static class PhotoEditorModel
    {
        public static List<EffectElement> GetEffects()
        {
            List<EffectElement> result = new List<EffectElement>();
            XmlDocument doc = new XmlDocument();
            // The list is read from disk on every call, so each ApplyEffects run that has effects
            // parses it again.
            doc.Load(HttpContext.Current.Server.MapPath(Config.EffectListFileName));
            // Effect elements are found at any depth, in document order, and that order is what
            // matches them to the parameter groups in ApplyEffects.
            foreach (XmlElement node in doc.DocumentElement.GetElementsByTagName("Effect"))
            {
                EffectElement element = new EffectElement();
                element.Id = node.GetAttribute("Id");
                element.TabCaption = node.GetAttribute("TabCaption");
                element.SelectCaption = node.GetAttribute("SelectCaption");
                element.ControlLocation = node.GetAttribute("ControlLocation");
                // A missing Order attribute gives an empty string, which Convert.ToInt32 rejects
                // with a FormatException.
                element.Order = Convert.ToInt32(node.GetAttribute("Order"));
                element.RenderGroup = node.GetAttribute("RenderGroup");
                // A later Param with the same Name overwrites the earlier one.
                foreach (XmlElement param in node.GetElementsByTagName("Param"))
                    element.Params[param.GetAttribute("Name")] = param.GetAttribute("Value");
                result.Add(element);
            }
            return result;
        }

        public static void ApplyEffects(Page page, Bitmap bitmap, string fileName, string[] args, int fitWidth, int fitHeight,
            bool cachingEnabled, bool resizingEnabled, bool originalSize)
        {
            // Every input that changes the output is part of the key. For example, a.jpg fitted to
            // 640x480 with resizing on, original size off and args {640, 480, false, 0} gives
            // "a.jpg|640|480|True|False|640|480|false|0".
            string key = String.Join("|", new string[] { fileName, fitWidth.ToString(), fitHeight.ToString(),
                resizingEnabled.ToString(), originalSize.ToString(), args == null ? "" : String.Join("|", args) });
            // A true result from Cache.LoadBitmap ends the method before the file is read.
            if (cachingEnabled && Cache.LoadBitmap(bitmap, key))
                return;

            bitmap.Load(fileName);
            ConvertColor(bitmap);
            // The image only ever shrinks. One that already fits, or any image when originalSize
            // is set, keeps its size.
            if (!originalSize && resizingEnabled && (bitmap.Width > fitWidth || bitmap.Height > fitHeight))
            {
                // The smaller ratio keeps the aspect and fits both sides: 2000x1000 into 800x600
                // gives min(0.4, 0.6) = 0.4, so 800x400. Math.Max keeps each side at least one
                // pixel.
                float scale = Math.Min((float)fitWidth / bitmap.Width, (float)fitHeight / bitmap.Height);
                bitmap.Transforms.Resize(Math.Max(1, (int)Math.Round(bitmap.Width * scale)), Math.Max(1, (int)Math.Round(bitmap.Height * scale)));
            }

            if (args != null && args.Length > 2)
            {
                // This is the ratio of this bitmap's width to the preview width in args[0]. For
                // example, 1600 over 800 gives 2.
                float resizeFactor = (float)bitmap.Width / Convert.ToSingle(args[0]);
                List<EffectElement> elements = GetEffects();
                List<KeyValuePair<EffectElement, ArrayList>> chosen = new List<KeyValuePair<EffectElement, ArrayList>>();
                // i steps through the groups and n through the effects, and the loop stops at
                // whichever runs out first. For args {800, 600, true, 2, a, b, false, 0, true, 1,
                // c}, i goes 2, 6, 8, 11, and effects 0 and 2 are chosen with {a, b} and {c}.
                for (int i = 2, n = 0; i < args.Length && n < elements.Count; n++)
                {
                    int size = Convert.ToInt32(args[i + 1]);
                    // Only the exact text "true" selects an effect; "True" does not.
                    if (args[i] == "true")
                        chosen.Add(new KeyValuePair<EffectElement, ArrayList>(elements[n], new ArrayList(args.Skip(i + 2).Take(size).ToArray())));
                    // The step skips the flag, the count and the values even for effects that were
                    // not chosen, so the following groups stay aligned.
                    i += size + 2;
                }
                // OrderBy is stable: effects with the same Order keep their list order.
                foreach (KeyValuePair<EffectElement, ArrayList> item in chosen.OrderBy(c => c.Key.Order))
                {
                    // The direct cast throws InvalidCastException when the loaded control is not a
                    // BaseEffect.
                    BaseEffect effect = (BaseEffect)page.LoadControl(Config.PhotoEditorLocation + item.Key.ControlLocation);
                    effect.Params = item.Key.Params;
                    // All effects work on the same bitmap, so each one sees the result of the ones
                    // before it.
                    effect.Apply(bitmap, resizeFactor, item.Value);
                }
            }

            if (cachingEnabled)
                Cache.SaveBitmap(bitmap, key);
        }

        public static bool GetChanged(Page page, string[] args)
        {
            // The groups are stepped as in ApplyEffects, but without a limit on the number of
            // effects. The condition i + 1 < args.Length makes sure each count exists before it is
            // read.
            for (int i = 2; i + 1 < args.Length; i += Convert.ToInt32(args[i + 1]) + 2)
                if (args[i] == "true")
                    return true;
            return false;
        }

        public static void ConvertColor(Bitmap bitmap)
        {
            // ApplyEffects calls this right after loading, so resizing and all effects work on
            // this one format.
            bitmap.ColorManagement.Convert(PixelFormat.Bgra32ColorBgraPre);
        }

        public static ExifDictionary GetExifDictionary(string fileName)
        {
            try
            {
                // Any exception while opening or reading the file gives null, just as a file
                // without EXIF items does.
                using (FormatReader reader = (FormatReader)FormatManager.CreateFormatReader(fileName))
                    return reader.ExifDictionary;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void RegisterCssStyle(Page page, string url)
        {
            // A page without a server-side head has a null Header, and then no link is added.
            if (page.Header == null)
                return;
            // An existing link with exactly the same Href stops the call, so repeated
            // registrations add one link.
            foreach (Control control in page.Header.Controls)
                if (control is HtmlLink && ((HtmlLink)control).Href == url)
                    return;
            HtmlLink link = new HtmlLink();
            link.Href = url;
            link.Attributes["rel"] = "stylesheet";
            link.Attributes["type"] = "text/css";
            page.Header.Controls.Add(link);
        }

        public static string GetLocalizedName(string group, string name)
        {
            // A resource that is not a string comes back as null through the as cast.
            return HttpContext.GetGlobalResourceObject(group, name) as string;
        }

        public static bool Expired
        {
            get { return false; }
        }

        public static string ExpiredMessage
        {
            get { return GetLocalizedName("Common", "ExpiredMessage"); }
        }

        public static string PoweredByMessage
        {
            get { return GetLocalizedName("Common", "PoweredByMessage"); }
        }
    }
}
