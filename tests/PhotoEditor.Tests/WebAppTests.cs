/*
 * Integration tests that drive the running web application over HTTP. They scrape the hidden
 * fields of Default.aspx and post them back, either as a client callback that runs ApplyEffects or
 * as a form post pressing Save or Restore. The effect list, web.config, the saved image and the
 * preview cache are read straight from the source tree, so the tests must share a file system with
 * the server. One HttpClient, one serializer and one Random are shared by all tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Xml.Linq;
using Xunit;

namespace PhotoEditor.Tests
{
    /// <summary>
    /// Talks over HTTP to the web application that test.sh starts (PHOTOEDITOR_URL).
    /// </summary>
    public class WebAppTests
    {
        /// <summary>
        /// Falls back to a local address when the environment variable is unset.
        /// </summary>
        static readonly string Url = Environment.GetEnvironmentVariable("PHOTOEDITOR_URL") ?? "http://127.0.0.1:8081/";
        static readonly HttpClient Client = new HttpClient();
        static readonly JavaScriptSerializer Json = new JavaScriptSerializer();

        static string Web
        {
            get
            {
                // Climbs from the test binaries until it finds the folder holding PhotoEditor.sln.
                // TrimEnd('/') ensures that GetDirectoryName drops a whole folder rather than only
                // a trailing slash.
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "PhotoEditor.sln")))
                    dir = Path.GetDirectoryName(dir.TrimEnd('/'));
                return Path.Combine(dir, "001_AurigmaPhotoEditor", "web");
            }
        }

        static List<string> EffectIds()
        {
            // Ids come in document order, and that order fixes each effect's position in the
            // arguments built by Params.
            return XDocument.Load(Path.Combine(Web, "PhotoEditor", "EffectList.xml")).Descendants("Effect")
                .Select(e => (string)e.Attribute("Id")).ToList();
        }

        static List<string> Params(string onId)
        {
            // Layout is width and height, then a flag and "0" per effect; with effects A and B and
            // onId B this gives 640, 480, false, 0, true, 0.
            List<string> args = new List<string> { "640", "480" };
            foreach (string id in EffectIds())
                args.AddRange(new[] { id == onId ? "true" : "false", "0" });
            return args;
        }

        static Dictionary<string, string> HiddenFields(string page)
        {
            // Only matches inputs whose attributes appear in the order type, name, id, value.
            // Values are HTML-decoded so they post back as the browser would send them.
            return Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        }

        static string Post(Dictionary<string, string> fields)
        {
            string body = String.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)));
            HttpResponseMessage response = Client.PostAsync(Url + "Default.aspx",
                new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
            string text = response.Content.ReadAsStringAsync().Result;
            // On failure the response body becomes the assertion message.
            Assert.True(response.IsSuccessStatusCode, text);
            return text;
        }

        static string Get(string path)
        {
            return Client.GetStringAsync(new Uri(new Uri(Url), path)).Result;
        }

        static Bitmap GetImage(string path)
        {
            // The MemoryStream is left open, since GDI+ reads from it for the bitmap's lifetime.
            return new Bitmap(new MemoryStream(Client.GetByteArrayAsync(new Uri(new Uri(Url), path)).Result));
        }

        static Dictionary<string, object> ApplyEffects(Dictionary<string, string> fields, List<string> args)
        {
            // Copying keeps the caller's fields unchanged, so one page's fields can serve several
            // calls.
            fields = new Dictionary<string, string>(fields);
            fields["__CALLBACKID"] = "ImagePanel1$BitmapViewer1";
            // The argument list is wrapped as the single argument of the method, giving
            // "args":[[...]].
            fields["__CALLBACKPARAM"] = Json.Serialize(new { method = "ApplyEffects", args = new object[] { args } });
            string response = Post(fields);
            // The callback reply has a prefix before the JSON object, so parsing starts at the
            // first '{'.
            return Json.Deserialize<Dictionary<string, object>>(response.Substring(response.IndexOf('{')));
        }

        static readonly Random Heights = new Random();

        // Invert alone, with a height of its own: the height entry is not read by the render,
        // but it is part of the cache key.
        static List<string> InvertWithNewKey()
        {
            List<string> args = Params("Invert");
            // Next's upper bound is exclusive, so heights run from 100000 to 999998; a new height
            // gives a new cache key.
            args[1] = Heights.Next(100000, 999999).ToString();
            return args;
        }

        // Renders args and returns the files that the render added to the preview cache.
        static List<FileInfo> CachedBy(Dictionary<string, string> fields, List<string> args)
        {
            DirectoryInfo cache = new DirectoryInfo(Path.Combine(Web, "App_Data", "PhotoEditor", "Cache"));
            List<string> before = cache.GetFiles().Select(f => f.Name).ToList();
            ApplyEffects(fields, args);
            // Only 32-character names count as cache entries, and names that existed before the
            // render are excluded.
            return cache.GetFiles().Where(f => f.Name.Length == 32 && !before.Contains(f.Name)).ToList();
        }

        static void AssertSepia(Bitmap bitmap)
        {
            // Samples about seven columns at mid-height, stepping by a seventh of the width from x
            // = 10.
            for (int x = 10; x < bitmap.Width; x += bitmap.Width / 7)
            {
                Color c = bitmap.GetPixel(x, bitmap.Height / 2);
                // Sepia means red above blue by more than 10, and red ≥ green ≥ blue, each with 2
                // levels of slack.
                Assert.True(c.R > c.B + 10 && c.R >= c.G - 2 && c.G >= c.B - 2, c.ToString());
            }
        }

        static string Save(Dictionary<string, string> fields, string paramsJson)
        {
            fields = new Dictionary<string, string>(fields);
            // This field carries the editing parameters as JSON; the Save entry presses the Save
            // button.
            fields["PhotoEditorController1_params"] = paramsJson;
            fields["Save"] = "Save";
            return Post(fields);
        }

        [Fact]
        public void PageShowsTheEditorWithTheFittedSample()
        {
            string page = Get("Default.aspx");
            Assert.DoesNotContain("Server Error", page);
            foreach (string part in new[] { "PhotoEditorControlPanel", "StatusPanel", "QualityMeter", "TabControlSelect" })
                Assert.Contains(part, page);
            // Distinct is needed because several effects share a tab caption.
            foreach (string caption in XDocument.Load(Path.Combine(Web, "PhotoEditor", "EffectList.xml")).Descendants("Effect")
                .Select(e => (string)e.Attribute("TabCaption")).Distinct())
                Assert.Contains(">" + caption + "</a>", page);
            // The time stamp's selects are preselected from the sample photo's EXIF date.
            foreach (var select in new[] { ("year", "2026"), ("month", "3"), ("day", "14") })
                Assert.Matches("_" + select.Item1 + "Select\">(<option value=\"\\d+\">[^<]*</option>)*<option value=\"" + select.Item2 + "\" selected >", page);
            // The preview image is served from the public cache and must be fitted to 640 × 480.
            string src = Regex.Match(page, "<img src=\"(/GraphicsMill/PublicCache/[^\"]+)\"").Groups[1].Value;
            using (Bitmap preview = GetImage(src))
                Assert.Equal(new Size(640, 480), preview.Size);
        }

        [Fact]
        public void SepiaRendersThroughApplyEffectsSavesFullSizeAndRestores()
        {
            Dictionary<string, string> fields = HiddenFields(Get("Default.aspx"));
            // A Save without the params field must report the picture as unchanged.
            Dictionary<string, string> unposted = new Dictionary<string, string>(fields) { ["Save"] = "Save" };
            Assert.True(unposted.Remove("PhotoEditorController1_params"));
            Assert.Contains("Changed: False", Post(unposted));
            Dictionary<string, object> result = ApplyEffects(fields, Params("Sepia"));
            // Success shows as an empty result entry, plus a url to the rendered preview.
            Assert.Equal("", result["result"]);
            using (Bitmap preview = GetImage((string)result["url"]))
                AssertSepia(preview);

            string saved = Save(fields, Json.Serialize(Params("Sepia")));
            // The saved image is full size, 1600 × 1200, unlike the 640 × 480 preview.
            Assert.Contains("Size: 1600x1200, Changed: True", saved);
            string options = WebUtility.HtmlDecode(Regex.Match(saved, "<textarea[^>]*>\\s*([^<]*)</textarea>").Groups[1].Value);
            List<string> editingOptions = Json.Deserialize<List<string>>(options);
            // Saved options hold two leading entries, then three per effect with the id second;
            // effect 1's id sits at 2 + 3 + 1 = 6.
            Assert.Equal(EffectIds(), Enumerable.Range(0, EffectIds().Count).Select(i => editingOptions[2 + i * 3 + 1]).ToList());
            string edited = Path.Combine(Web, "App_Data", "PhotoEditor", "Edited.jpg");
            byte[] first = File.ReadAllBytes(edited);
            using (Bitmap full = new Bitmap(new MemoryStream(first)))
                AssertSepia(full);

            Dictionary<string, string> restoreFields = HiddenFields(saved);
            // Restore posts the saved options back, and the page emits them as the JSON string
            // _editingParams.
            restoreFields["Options"] = options;
            restoreFields["Restore"] = "Restore";
            string restored = Post(restoreFields);
            // The pattern takes the quoted string with its escapes, and Regex.Unescape turns the
            // escapes back into characters.
            string editingParams = Regex.Unescape(Regex.Match(restored, "\"_editingParams\":\"((?:[^\"\\\\]|\\\\.)*)\"").Groups[1].Value);
            Save(HiddenFields(restored), editingParams);
            // Saving the restored parameters must reproduce the first file byte for byte.
            Assert.Equal(first, File.ReadAllBytes(edited));
        }

        [Fact]
        public void RenderedPreviewIsCachedAndLoadedByKey()
        {
            Dictionary<string, string> fields = HiddenFields(Get("Default.aspx"));
            List<string> args = InvertWithNewKey();
            List<FileInfo> saved = CachedBy(fields, args);
            Assert.NotEmpty(saved);
            // Overwrites the fresh cache entries with a 20 × 10 PNG marker; a second render with
            // the same key returning width 20 shows the preview was loaded from the cache rather
            // than rendered again.
            using (Bitmap marker = new Bitmap(20, 10))
                foreach (FileInfo file in saved)
                    marker.Save(file.FullName, System.Drawing.Imaging.ImageFormat.Png);
            Dictionary<string, object> result = ApplyEffects(fields, args);
            Assert.Equal(20, Convert.ToInt32(result["width"]));
            saved.ForEach(f => f.Delete());
        }

        [Fact]
        public void ExpiredPreviewIsDeletedByTheNextRender()
        {
            Dictionary<string, string> fields = HiddenFields(Get("Default.aspx"));
            // Three renders with new keys: the first one's files are aged, the second's stay
            // fresh, and the third render must delete only the aged ones.
            List<FileInfo> expired = CachedBy(fields, InvertWithNewKey()), fresh = CachedBy(fields, InvertWithNewKey());
            Assert.NotEmpty(expired);
            Assert.NotEmpty(fresh);
            // CacheLifeTime is read in seconds, matching the AddSeconds below.
            double lifeTime = Double.Parse(XDocument.Load(Path.Combine(Web, "web.config")).Descendants("add")
                .First(e => (string)e.Attribute("key") == "CacheLifeTime").Attribute("value").Value);
            // Sets the last access time 60 seconds beyond the lifetime, so these entries are
            // surely expired.
            expired.ForEach(f => File.SetLastAccessTime(f.FullName, DateTime.Now.AddSeconds(-lifeTime - 60)));
            List<FileInfo> last = CachedBy(fields, InvertWithNewKey());
            Assert.All(expired, f => Assert.False(File.Exists(f.FullName)));
            Assert.All(fresh, f => Assert.True(File.Exists(f.FullName)));
            // Removes this test's remaining cache entries.
            fresh.Concat(last).ToList().ForEach(f => f.Delete());
        }
    }
}
