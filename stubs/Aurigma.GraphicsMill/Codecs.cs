// Stand-in for the imaging library: reading image files and their EXIF items.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;

namespace Aurigma.GraphicsMill.Codecs
{
    public static class FormatManager
    {
        public static FormatReader CreateFormatReader(string fileName) { return new FormatReader(fileName); }
    }

    public interface IFrame : IDisposable
    {
        int Width { get; }
        int Height { get; }
    }

    public class FormatReader : IDisposable
    {
        Image _image;
        internal FormatReader(string fileName) { _image = Image.FromFile(fileName); }

        public IFrame LoadFrame(int index)
        {
            _image.SelectActiveFrame(FrameDimension.Page, index);
            return new Frame { Width = _image.Width, Height = _image.Height };
        }

        /// <summary>Null when the file has no EXIF items.</summary>
        public ExifDictionary ExifDictionary
        {
            get { return _image.PropertyIdList.Length == 0 ? null : new ExifDictionary(_image.PropertyItems); }
        }

        public void Dispose() { _image.Dispose(); }

        class Frame : IFrame
        {
            public int Width { get; set; }
            public int Height { get; set; }
            public void Dispose() { }
        }
    }

    public class ExifDictionary
    {
        Dictionary<int, byte[]> _items = new Dictionary<int, byte[]>();

        internal ExifDictionary(PropertyItem[] items)
        {
            foreach (PropertyItem item in items) _items[item.Id] = item.Value;
        }

        /// <summary>The item tag &amp; 0xFFFF as ASCII text, or null.</summary>
        public string GetItemString(long tag)
        {
            byte[] value;
            return _items.TryGetValue((int)(tag & 0xFFFF), out value) ? Encoding.ASCII.GetString(value).TrimEnd('\0') : null;
        }
    }
}
