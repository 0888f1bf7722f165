/*
 * Disk cache for Graphics Mill bitmaps, keyed by arbitrary strings. Each key is MD5-hashed into a
 * 32-hex-character file name under Config.CacheLocation, with the shared Extension appended, and
 * mapped to a physical path through the current HTTP request. SaveBitmap writes a file only when
 * none exists. LoadBitmap reads the file back and then sweeps the folder, deleting files whose
 * last access is older than Config.CacheLifeTime seconds. BitmapExists applies the same age test
 * with a ten-second margin, and all members are static, so Extension and the folder are shared by
 * every caller.
 */
using System;
using System.Text;
using System.IO;
using System.Web;
using System.Security.Cryptography;
using Aurigma.GraphicsMill;

namespace Aurigma.PhotoEditor
{
    public class Cache
    {
        /// <summary>
        /// Ten-second margin of 100,000,000 ticks that BitmapExists subtracts, so a file is
        /// reported only if the sweep will not delete it within the next ten seconds.
        /// </summary>
        private const long _removetimeout = 100000000; // in ticks (10 millions ticks = 1 sec)
        static string _extension = "";

        static string GetFileName(string key)
        {
            string HashkeyString = GetHashCode(key);
            string FilePath = HttpContext.Current.Server.MapPath(
                Config.CacheLocation + HashkeyString + Extension);
            return FilePath;
        }

        // Hashing
        static string GetHashCode(string key)
        {
            // The 16-byte digest becomes two lowercase hex digits per byte, high nibble first:
            // byte 0xA3 gives n = 10 and m = 3, so "a3". The result is always 32 characters, which
            // the ClearCache pattern relies on.
            MD5 md5 = MD5.Create();
            byte[] keyByte = System.Text.Encoding.Default.GetBytes(key);
            md5.ComputeHash(keyByte);
            byte[] result = md5.Hash;
            string strResult = "";
            string hexChars = "0123456789abcdef";
            foreach (byte b in result)
            {
                int n = b >> 4;
                int m = b & 0xF;
                strResult += hexChars[n];
                strResult += hexChars[m];
            }
            return strResult;
        }

        // Life Time
        static long GetLifeTime()
        {
            // Seconds to ticks: a CacheLifeTime of 1.5 gives 15,000,000 ticks.
            long result = Convert.ToInt64(Config.CacheLifeTime * 10000000);
            return result;
        }

        public static bool BitmapExists(string key)
        {
            bool result;
            if (File.Exists(GetFileName(key)))
            {
                DateTime TimeCheck = File.GetLastAccessTime(GetFileName(key));
                // Equivalent to lastAccess > now - lifetime + 10 s; with a 60 s lifetime, a file
                // accessed 45 s ago is reported and one accessed 55 s ago is not.
                result = (TimeCheck.Ticks - _removetimeout > DateTime.Now.Ticks - GetLifeTime());
            }
            else
            {
                result = false;
            }
            return result;
        }

        private static void ClearCache()
        {
            string DirFullPath = HttpContext.Current.Server.MapPath(Config.CacheLocation);
            // Thirty-two single-character wildcards mirror the hash-length names, keeping the
            // sweep to cache files with the current Extension.
            string[] FilesToCheck = Directory.GetFiles(DirFullPath, "????????????????????????????????" + Extension, SearchOption.TopDirectoryOnly);
            foreach (string FullFileName in FilesToCheck)
            {
                DateTime TimeNow = DateTime.Now;
                if (TimeNow.Ticks - File.GetLastAccessTime(FullFileName).Ticks > GetLifeTime())
                {
                    File.Delete(FullFileName);
                }
            }
        }

        public static string Extension
        {
            get
            {
                return _extension;
            }
            set
            {
                _extension = value;
            }
        }

        public static bool LoadBitmap(Bitmap bitmap, string key)
        {
            string fileName = GetFileName(key);
            if (File.Exists(fileName))
            {
                bitmap.Load(fileName);
                bitmap.ColorManagement.Convert(PixelFormat.Bgra32ColorBgraPre);
                // Both branches sweep the folder, so every load also expires old files; the sweep
                // runs after the read.
                ClearCache();
                return true;
            }
            ClearCache();
            return false;
        }

        public static void SaveBitmap(Bitmap bitmap, string key)
        {
            string fileName = GetFileName(key);
            // An existing file for the key is never overwritten.
            if (!File.Exists(fileName))
                bitmap.Save(fileName);
        }

    }
}
