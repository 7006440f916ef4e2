/*
 * Finds the items of an image object that fit a style, language, density and option set, and
 * produces recolored copies, bitmaps or base64 data URLs from their data. Each overload chain
 * passes null for the filters it lacks, and null means that filter is not applied; the chains end
 * in GetImageItemsFor, a lazy iterator that the first-item and default-fallback variants build on.
 * Recoloring writes the changed SVG or PNG to a temp file and builds a new item from it. Rendering
 * and encoding tell SVG from raster by decoding the bytes as text, honoring any byte order mark,
 * and checking for an XML declaration.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Svg;
using Image = System.Drawing.Image;

namespace LanviRa.Utils.ImageHandling
{
    public static class ImageUtils
    {
        #region Attributes

        #region Constants

        /// <summary>
        /// Data is treated as SVG only if its decoded text starts with this declaration, so an SVG
        /// without one takes the raster path.
        /// </summary>
        public const string SVG_PREAMBLE = "<?xml version=\"1.0\"";
        /// <summary>
        /// Only GetImageUrlEncodingForPNG prepends this; ConvertBase64PNGImageColor returns bare
        /// base64.
        /// </summary>
        public const string IMAGE_SOURCE_BASE64_PREAMBLE = "data:image/png;base64,";
        #endregion

        #endregion

        #region Public Methods

        public static bool HasImagesFor(Artech.Genexus.Common.Objects.Image image) => HasImagesFor(image, null);

        public static bool HasImagesFor(Artech.Genexus.Common.Objects.Image image, EntityKey styleKey) => HasImagesFor(image, styleKey, null);

        public static bool HasImagesFor(Artech.Genexus.Common.Objects.Image image, EntityKey styleKey, EntityKey languageKey) => HasImagesFor(image, styleKey, languageKey, null);

        public static bool HasImagesFor(Artech.Genexus.Common.Objects.Image image, EntityKey styleKey, EntityKey languageKey, string density)=>
            HasImagesFor(image, styleKey, languageKey, density, null);
        public static bool HasImagesFor(Artech.Genexus.Common.Objects.Image image, EntityKey styleKey, EntityKey languageKey, string density, Dictionary<string, string> options)=>
            GetImageItemFor(image, styleKey, languageKey, density, options) != null;

        public static ImageItem GetImageItemFor(Artech.Genexus.Common.Objects.Image img)=>
            GetImageItemFor(img, null);

        public static ImageItem GetImageItemFor(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey)=>
            GetImageItemFor(img, styleKey, null);
            
        public static ImageItem GetImageItemFor(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey, EntityKey languageKey)=>
            GetImageItemFor(img, styleKey, languageKey, null);

        public static ImageItem GetImageItemFor(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey, EntityKey languageKey, string density) => 
            GetImageItemFor(img, styleKey, languageKey, density, null);

        /// <summary>
        /// Because GetImageItemsFor is lazy, taking the first item stops the scan at the first
        /// match.
        /// </summary>
        public static ImageItem GetImageItemFor(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey, EntityKey languageKey, string density, Dictionary<string, string> options)=>
            GetImageItemsFor(img, styleKey, languageKey, density, options).FirstOrDefault();

        public static ImageItem GetImageItemForWithDefault(Artech.Genexus.Common.Objects.Image img) =>
            GetImageItemForWithDefault(img, null);

        public static ImageItem GetImageItemForWithDefault(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey) =>
            GetImageItemForWithDefault(img, styleKey, null);

        public static ImageItem GetImageItemForWithDefault(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey, EntityKey languageKey)=>
            GetImageItemForWithDefault(img, styleKey, languageKey, null);

        public static ImageItem GetImageItemForWithDefault(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey, EntityKey languageKey, string density) => 
            GetImageItemForWithDefault(img, styleKey, languageKey, density, null);

        public static ImageItem GetImageItemForWithDefault(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey, EntityKey languageKey, string density, Dictionary<string, string> options)=>
            GetImageItemsForWithDefault(img, styleKey, languageKey, density, options).FirstOrDefault();

        public static IEnumerable<ImageItem> GetImageItemsFor(Artech.Genexus.Common.Objects.Image img) =>
            GetImageItemsFor(img, null);

        public static IEnumerable<ImageItem> GetImageItemsFor(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey) =>
            GetImageItemsFor(img, styleKey, null);

        public static IEnumerable<ImageItem> GetImageItemsFor(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey, EntityKey languageKey) =>
            GetImageItemsFor(img, styleKey, languageKey, null);

        public static IEnumerable<ImageItem> GetImageItemsFor(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey, EntityKey languageKey, string density) =>
            GetImageItemsFor(img, styleKey, languageKey, density, null);

        public static IEnumerable<ImageItem> GetImageItemsFor(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey, EntityKey languageKey, string density, Dictionary<string, string> options)
        {
            // With a style key, the candidate themes are the design systems it references directly
            // plus the key itself; without one the set is empty and disables theme filtering.
            var styleKeys = styleKey == null
                        ? Enumerable.Empty<EntityKey>()
                        : img.Model.GetReferencesFrom(styleKey, 1, new[] { ObjClass.DesignSystem }).Select(r => r.To)
                    .Append(styleKey);

            foreach (var ii in img.LocalizableImagePart.Images)
            {
                // An item with no theme reference passes only when no style key was given.
                if (!styleKeys.Any() || styleKeys.Any(s => ii.ThemeReference?.EntityKey == s))
                {
                    if (languageKey != null && ii.LanguageReference?.EntityKey != languageKey)
                        continue;

                    // Options must match exactly in both directions, so an item with extra options
                    // is rejected.
                    if (options == null || ii.EqualOptions(options))
                    {
                        // Density compares ignoring case, so "Hdpi" matches "hdpi".
                        if (density == null || string.Equals(density, ii.Density, StringComparison.InvariantCultureIgnoreCase))
                            yield return ii;
                    }
                }
            }
        }

        public static IEnumerable<ImageItem> GetImageItemsForWithDefault(Artech.Genexus.Common.Objects.Image img) =>
            GetImageItemsForWithDefault(img, null, null);

        public static IEnumerable<ImageItem> GetImageItemsForWithDefault(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey)=>
            GetImageItemsForWithDefault(img, styleKey, null);

        public static IEnumerable<ImageItem> GetImageItemsForWithDefault(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey, EntityKey languageKey)=>
            GetImageItemsForWithDefault(img, styleKey, languageKey, null);

        public static IEnumerable<ImageItem> GetImageItemsForWithDefault(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey, EntityKey languageKey, string density)=>
            GetImageItemsForWithDefault(img, styleKey, languageKey, density, null);

        public static IEnumerable<ImageItem> GetImageItemsForWithDefault(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey, EntityKey languageKey, string density, Dictionary<string, string> options)
        {
            // The flag records whether the filtered query yielded anything, so the fallback is
            // tried only after a full pass with no match.
            bool any = false;
            foreach (var ii in GetImageItemsFor(img, styleKey, languageKey, density, options))
            {
                any = true;
                yield return ii;
            }

            if (!any)
            {
                // The default reference wins over the first stored item; an image with no items
                // and no default yields nothing.
                if (img.DefaultImageReference != null)
                    yield return img.DefaultImageReference;
                else if (img.LocalizableImagePart.Images.Count > 0)
                    yield return img.LocalizableImagePart.Images.First();
            }
        }

        public static void ChangeImageColor(Artech.Genexus.Common.Objects.Image image, Color fromColor, Color toColor, KBObjectReference themeReference, KBModel model)
        {
            List<ImageItem> itemsToRemove = new List<ImageItem>();
            List<ImageItem> itemsToAdd = new List<ImageItem>();

            // Items are collected first and the collection changed only afterwards, because the
            // lazy query is still walking the image's item collection during this loop.
            foreach (var ii in GetImageItemsFor(image, themeReference?.EntityKey))
            {
                itemsToRemove.Add(ii);
                // Each replacement keeps the options of the item it replaces and is bound to the
                // given theme.
                itemsToAdd.Add(ChangeImageItemColor(ii, fromColor, toColor, themeReference, ii.GetOptions(), image.Name, model));
            }

            foreach (var i in itemsToRemove)
            {
                image.LocalizableImagePart.Images.Remove(i);
            }

            foreach (var i in itemsToAdd)
            {
                image.LocalizableImagePart.Images.Add(i);
            }
        }

        /// <summary>
        /// Each item is cloned before recoloring, and all results share the same theme and options
        /// rather than each keeping its own.
        /// </summary>
        public static List<ImageItem> ChangeImageItemsColor(List<ImageItem> imgItems, Color fromColor, Color toColor, string imgName, KBObjectReference themeReference, Dictionary<string, string> options, KBModel model)
        {
            List<ImageItem> itemsToAdd = new List<ImageItem>();

            foreach (var ii in imgItems)
            {
                itemsToAdd.Add(ChangeImageItemColor(ii.Clone(), fromColor, toColor, themeReference, options, imgName, model));
            }

            return itemsToAdd;
        }

        public static ImageItem ChangeImageItemColor(ImageItem imgItem, Color fromColor, Color toColor, KBObjectReference themeReference, Dictionary<string, string> options, string imageName, KBModel model)
        {
            // The temp file is named after the item's own image, or after imageName when that is
            // missing.
            string temp = Path.GetTempPath() + (imgItem.Image?.Name ?? imageName);
            string dataAsString = GetImageDataAsString(imgItem.Image.Data);

            if (dataAsString.StartsWith(SVG_PREAMBLE))
            {
                XmlDocument xd = new XmlDocument();
                xd.LoadXml(dataAsString);
                // The SVG branch uses only toColor, while the raster branch replaces fromColor
                // with toColor.
                ImageColorChanger.ChangeSVGImageColor(toColor, xd);
                xd.Save(temp);
            }
            else
            {
                var img = new Bitmap(imgItem.Image.GetImage().Image);
                img = ImageColorChanger.ChangePngImageColor(img, fromColor, toColor);
                img.Save(temp, ImageFormat.Png);

            }
            // The new item keeps the source language and density but takes the given theme instead
            // of the source's.
            var newItem = new ImageItem(model)
            {
                Image = SingleImage.FromFile(model, temp),
                ThemeReference = themeReference,
                LanguageReference = imgItem.LanguageReference,
                Density = imgItem.Density
            };
            
            // A null or empty options dictionary leaves the new item's options untouched.
            newItem.UpsertOptions(options);

            return newItem;
        }

        public static Image GetBitmapFromImage(Artech.Genexus.Common.Objects.Image img, int width, int height)
        {
            ImageItem imgItem = img.GetImage();
            return GetBitmapFromImageItem(width, height, imgItem);

        }

        public static Image GetBitmapFromImage(Artech.Genexus.Common.Objects.Image img, EntityKey styleKey, Dictionary<string, string> options, int width, int height)
        {
            // Without a style key no lookup is made; with one, the default fallback means null
            // comes back only when the image has no items.
            ImageItem imgItem = styleKey == null ? null : GetImageItemsForWithDefault(img, styleKey, null, null, options).FirstOrDefault();
            
            if (imgItem == null)
                return GetBitmapFromImage(img, width, height);

            return GetBitmapFromImageItem(width, height, imgItem);
        }

        /// <summary>
        /// Only SVG is scaled to width and height; raster data is decoded at its stored size and
        /// the size arguments are ignored.
        /// </summary>
        private static Image GetBitmapFromImageItem(int width, int height, ImageItem imgItem)
        {
            string dataAsString = ImageUtils.GetImageDataAsString(imgItem.Image.Data);

            if (dataAsString.StartsWith(ImageUtils.SVG_PREAMBLE))
            {
                return DrawSvgStringToBitmap(dataAsString, width, height);
            }
            else
            {
                return Image.FromStream(imgItem.Image.Data.GetStream(), true);
            }
        }

        /// <summary>
        /// The SVG is scaled to fit and centered: for 32×16 with a 100×100 view box, the scales are
        /// 0.32 and 0.16, the smaller 0.16 gives a 16×16 drawing, shifted by 8 on x and 0 on y.
        /// </summary>
        internal static Bitmap DrawSvgStringToBitmap(string svg, int width, int height)
        {
            var doc = SvgDocument.FromSvg<SvgDocument>(svg);

            //calulate scale value (smaller value from width or height)
            var widthScale = width / doc.ViewBox.Width;
            var heightScale = height / doc.ViewBox.Height;

            var scaleVal = Math.Min(widthScale, heightScale);

            //calulate adjusted width and height based on scaleValue
            var drawingWidth = doc.ViewBox.Width * scaleVal;
            var drawingHeight = doc.ViewBox.Height * scaleVal;

            // figure out how much to move the x/y so that the drawing is centered
            var transX = (width - drawingWidth) / 2;
            var transY = (height - drawingHeight) / 2;


            Image icon = new Bitmap(width, height);
            //render the svg onto a graphics object and draw it onto the image
            using (var gfx = Graphics.FromImage(icon))
            {
                // Areas outside the centered drawing stay transparent.
                gfx.Clear(System.Drawing.Color.Transparent); //make sure the backdrop is clear

                // Set the transformation for the image by translating and scaling
                gfx.TranslateTransform(transX, transY);
                gfx.ScaleTransform(scaleVal, scaleVal);

                doc.Draw(gfx);
            }

            return (Bitmap)icon;
        }

        /// <summary>
        /// Byte order marks are checked before falling back to the system default code page, and
        /// the mark is dropped, so a prefixed SVG still starts with SVG_PREAMBLE.
        /// </summary>
        internal static string GetImageDataAsString(BinaryStream stream)
        {
            byte[] b = stream.GetBytes();
            if ((b.Length >= 4) && (b[0] == 0x00) && (b[1] == 0x00) && (b[2] == 0xfe) && (b[3] == 0xff))
            {
                return System.Text.Encoding.GetEncoding("utf-32BE").GetString(b, 4, b.Length - 4);
            }

            // This four-byte check must come before the two-byte FF FE test below, since a
            // little-endian UTF-32 mark begins with those same bytes and would otherwise decode as
            // UTF-16.
            if ((b.Length >= 4) && (b[0] == 0xff) && (b[1] == 0xfe) && (b[2] == 0x00) && (b[3] == 0x00))
            {
                return System.Text.Encoding.UTF32.GetString(b, 4, b.Length - 4);
            }

            if ((b.Length >= 2) && (b[0] == 0xfe) && (b[1] == 0xff))
            {
                return System.Text.Encoding.BigEndianUnicode.GetString(b, 2, b.Length - 2);
            }

            if ((b.Length >= 2) && (b[0] == 0xff) && (b[1] == 0xfe))
            {
                return System.Text.Encoding.Unicode.GetString(b, 2, b.Length - 2);
            }

            if ((b.Length >= 3) && (b[0] == 0xef) && (b[1] == 0xbb) && (b[2] == 0xbf))
            {
                return System.Text.Encoding.UTF8.GetString(b, 3, b.Length - 3);
            }

            if ((b.Length >= 3) && (b[0] == 0x2b) && (b[1] == 0x2f) && (b[2] == 0x76))
            {
                return System.Text.Encoding.UTF7.GetString(b, 3, b.Length - 3);
            }

            // If all else fails,
            return System.Text.Encoding.Default.GetString(b);
        }

        /// <summary>
        /// The color state, when present, swaps its stored color for its selected color before the
        /// bitmap is encoded as PNG.
        /// </summary>
        public static string GetImageUrlEncodingForPNG(HtmlColorMap.ColorState colorState, Bitmap bm)
        {
            if (colorState != null)
                bm = ChangeBitmapColor(bm, colorState.StoredColor, colorState.SelectedColor);

            return IMAGE_SOURCE_BASE64_PREAMBLE + GetBase64StringForBitmap(bm);
        }

        private static string GetBase64StringForBitmap(Bitmap b_converted)
        {
            string imageDataString;
            // Data is saved to memory as PNG whatever the bitmap's source format was, then
            // base64-encoded.
            using (MemoryStream built_in_memory_for_PNG = new MemoryStream())
            {
                b_converted.Save(built_in_memory_for_PNG, ImageFormat.Png);
                imageDataString = Convert.ToBase64String(built_in_memory_for_PNG.ToArray());
            }

            return imageDataString;
        }

        /// <summary>
        /// The input must be bare base64 without a data: prefix, and the result is bare base64 too.
        /// </summary>
        public static string ConvertBase64PNGImageColor(string fromHtmlColorCode, string toHtmlColorCode, string imageBase64)
        {
            var fromColor = ColorTranslator.FromHtml(fromHtmlColorCode);
            var toColor = ColorTranslator.FromHtml(toHtmlColorCode);

            string imageDataString;
            var imageBytes = Convert.FromBase64String(imageBase64);
            using (var inMemoryImage = new MemoryStream(imageBytes, 0, imageBytes.Length))
            {
                var modifiedBitmap = ImageColorChanger.ChangePngImageColor(new Bitmap(Image.FromStream(inMemoryImage)), fromColor, toColor);
                imageDataString = GetBase64StringForBitmap(modifiedBitmap);
            }
            return imageDataString;
        }

        public static string GetImageUrlEncodingForSVG(HtmlColorMap.ColorState colorState, XmlDocument img)
        {
            // The passed document is recolored in place, so the caller's XmlDocument is changed.
            if (colorState != null)
                ImageColorChanger.ChangeSVGImageColor(colorState.SelectedColor, img);
            string svgImageText = "data:image/svg+xml;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(img.OuterXml));

            return svgImageText;
        }

        /// <summary>
        /// Only InvalidOperationException is caught and logged; the original bitmap then comes back
        /// unchanged, and other exceptions reach the caller.
        /// </summary>
        private static Bitmap ChangeBitmapColor(Bitmap bm, System.Drawing.Color fromColor, System.Drawing.Color toColor)
        {
            try
            {
                bm = ImageColorChanger.ChangePngImageColor(bm, fromColor, toColor);
            }
            catch (InvalidOperationException e)
            {
                ErrorHandler.ErrorToEventViewer(e, Context.Model);
            }
            return bm;
        }

        public static string GetImageItemUrlEncoding(ImageItem item) => GetImageItemUrlEncoding(null, item);
        public static string GetImageItemUrlEncoding(HtmlColorMap.ColorState colorState, ImageItem imgItem)
        {
            // A null item or null data makes the lifted comparison false, so these fall through to
            // null, as does data of 100000 bytes or more.
            if (imgItem?.Image.Data?.Length < 100000) //Don't get the data if too big to prevent outofmemoryexceptions
            {
                try {
                if (GetImageDataAsString(imgItem.Image.Data).StartsWith(ImageUtils.SVG_PREAMBLE))
                {
                        XmlDocument document = new XmlDocument();
                    document.LoadXml(GetImageDataAsString(imgItem.Image.Data));
                        return ImageUtils.GetImageUrlEncodingForSVG(colorState, document);
                }
                else
                {
                    // Empty raster data yields null instead of a bitmap.
                    if (imgItem.Image.Data.Length > 0)
                    {
                            Bitmap img = new Bitmap(imgItem.Image.Data.GetStream());
                            return ImageUtils.GetImageUrlEncodingForPNG(colorState, img);
                    }
                }
                }
                catch (Exception ex)
                {
                    // Any failure while parsing or encoding is logged and the method returns null.
                    ErrorHandler.ExceptionToAllLogs("Exception encoding image " + imgItem?.Image.Name + ".", ex, imgItem.Model);
                }
            }
            return null;
        }


        #endregion
    }
}
