/*
 * Overlays a border picture named in the effect's Params on the photo. It picks the landscape
 * ("AlbumOrientationImage") or portrait file by the photo's shape.
 */
using System;
using System.Collections;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Transforms;
using System.Drawing;

namespace Aurigma.PhotoEditor.Effects
{
    public class ImageBorderEffect : SimpleEffect
    {
        public override void Apply(Aurigma.GraphicsMill.Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            string AlbumImage = (Params["AlbumOrientationImage"] != null) ? Params["AlbumOrientationImage"].ToString() : "";
            string PortraitImage = (Params["PortraitOrientationImage"] != null) ? Params["PortraitOrientationImage"].ToString() : "";

            // Either path stands in for the other when missing; if both are missing, the effect
            // does nothing.
            if (AlbumImage == "")
                AlbumImage = PortraitImage;

            if (PortraitImage == "")
                PortraitImage = AlbumImage;

            if (AlbumImage != "")
            {
                AlbumImage = Page.MapPath(AlbumImage);
                PortraitImage = Page.MapPath(PortraitImage);

                // Only width greater than height counts as landscape, so a square photo uses the
                // portrait image.
                String imagePath = bitmap.Width > bitmap.Height ? AlbumImage : PortraitImage;
                using (Aurigma.GraphicsMill.Bitmap borderBitmap = new Aurigma.GraphicsMill.Bitmap(imagePath))
                {
                    // Stretched to the photo's exact size before combining with DrawIfBlack.
                    borderBitmap.Transforms.Resize(bitmap.Width, bitmap.Height);
                    using (Combiner bitmapCombiner = new Combiner(
                        borderBitmap,
                        CombineMode.DrawIfBlack,
                        1,
                        InterpolationMode.Bicubic))
                    {
                        bitmapCombiner.ApplyTransform(bitmap);
                    }
                }
            }
        }
    }
}
