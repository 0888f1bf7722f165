/*
 * Base for image effects hosted as ASP.NET user controls. Each effect holds a settings table, an
 * EXIF dictionary and a controller name, and reads its display text from local resources.
 * Subclasses override Apply to change a Graphics Mill bitmap in place.
 */
using System.Collections;
using System.Web.UI;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Codecs;

namespace Aurigma.PhotoEditor.Effects
{
    [PersistChildren(true)]
    [ParseChildren(false)]
    [ToolboxData("<{0}:BaseEffect runat=server></{0}:BaseEffect>")]
    public abstract class BaseEffect : UserControl, INamingContainer
    { 
        /// <summary>
        /// Keyed settings that subclasses read, such as "Year" and "ButtonImageFileName". It starts
        /// as an empty table, and the setter replaces it whole.
        /// </summary>
        private Hashtable _params = new Hashtable();
        private string _photoEditorControllerName;
        private ExifDictionary _exif;

        #region Properties
        public ExifDictionary ExifDictionary
        {
            get { return _exif; }
            set { _exif = value;}
        }
        public Hashtable Params
        {
            get { return _params; }
            set { _params = value; }
        }

        public string PhotoEditorControllerName
		{
			get { return _photoEditorControllerName; }
			set { _photoEditorControllerName = value; }
		}

        public virtual bool Proportional
        {
            get { return true; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the local resource for key as text, or null when there is no such resource, so
        /// callers can check whether a caption exists.
        /// </summary>
        public virtual string Caption(string key)
        {
            object objResource = GetLocalResourceObject(key);
            if (objResource != null)
            {
                return objResource.ToString();
            }
            return null;
        }

        public virtual void Apply(Aurigma.GraphicsMill.Bitmap bitmap, float resizeFactor, ArrayList options) 
        {
        }
        #endregion
    }
}
