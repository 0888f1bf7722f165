/*
 * Read-only accessors for the photo editor settings. Each one looks up the "Aurigma.PhotoEditor"
 * configuration section as a NameValueCollection on every call, with no caching. If the section or
 * a key is absent, the null result makes ToString throw a NullReferenceException.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Web;

namespace Aurigma.PhotoEditor
{
    public class Config
    {
        public static string EffectListFileName
        {
            get
            {
                NameValueCollection section = (NameValueCollection)
                  ConfigurationManager.GetSection("Aurigma.PhotoEditor");

                string effectListFileName = section["EffectListFileName"].ToString();

                return effectListFileName;
            }
        }

        public static string CacheLocation
        {
            get
            {
                NameValueCollection section = (NameValueCollection)
                    ConfigurationManager.GetSection("Aurigma.PhotoEditor");

                string cacheLocation = section["CacheLocation"].ToString();

                return cacheLocation;
            }
        }

        public static float CacheLifeTime
        {
            get
            {
                NameValueCollection section = (NameValueCollection)
                    ConfigurationManager.GetSection("Aurigma.PhotoEditor");

                // Parsed with the current culture; Cache treats the value as seconds.
                float cacheLifeTime = Convert.ToSingle(section["CacheLifeTime"].ToString());

                return cacheLifeTime;
            }
        }

        // This tag is just used to tell the mach't where is root of the PhotoEditorDll dir
        public static string PhotoEditorLocation
        {
            get
            {
                NameValueCollection section = (NameValueCollection)
                    ConfigurationManager.GetSection("Aurigma.PhotoEditor");

                // Joined directly to relative paths such as "Images/..." and "Scripts/...", so the
                // value needs a trailing slash.
                string photoEditorLocation = section["PhotoEditorLocation"].ToString();

                return photoEditorLocation;
            }
        }
    }
}
