/*
 * Resolves a model image and a style to the path of a cached file holding that style's image data,
 * and strips @font-face blocks from CSS text. GetImageSource checks the style, the image, the
 * resolved item, its image, that image's name and its data, in that order. The first missing piece
 * is reported and the unchanged initial path is returned. When all are present, the cache builds
 * the path and the file is written only when the cache says it is out of date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Themes;
using Artech.Udm.Framework;
using LanviRa.Utils.ImageHandling;

namespace LanviRa.Utils.Preview
{
    /// <summary>
    /// Writes model images to a file cache so the preview can point to them by path.
    /// </summary>
    public static class ThemeCSSCache
    {
        /// <summary>
        /// Returns the cached file path, or an empty string after reporting the reason when
        /// something is missing.
        /// </summary>
        public static string GetImageSource(Image image, KBObject style, Dictionary<string,string> options)
        {
            // This stays unchanged unless every check passes, so callers get it back after any
            // reported failure.
            string fullImageFile = "";
            if (style == null)
            {
                SELDAZOOutput.InternalError("Style cannot be null");
            }
            else if (image == null)
            {
                SELDAZOOutput.InternalError("Image item is null.");
            }
            else
            {
                // The item is looked up by the style's Key, and options are passed on unchanged.
                Artech.Genexus.Common.ImageItem itemImage =
                    ImageUtils.GetImageItemForWithDefault(image, style.Key, null, null, options);

                // Each check guards the next dereference, so only the first missing piece is
                // reported.
                if (itemImage == null)
                {
                   ErrorHandler.ErrorToEventViewer("Image item is null. Image name = "+image.Name+" - Style: "+style.Name+" - Image count: "+image.LocalizableImagePart.Images.Count, null, image.Model);
                }
                else if (itemImage.Image == null)
                {
                   ErrorHandler.ErrorToEventViewer("Image item image is null. Image name = "+image.Name+" - Style: "+style.Name, null, image.Model);
                }
                else if (itemImage.Image.Name == null)
                {
                   ErrorHandler.ErrorToEventViewer("Item image name is null. Image name = " + image.Name + " - Style: " + style.Name, null, image.Model);
                }
                else if (itemImage.Image.Data == null)
                {
                   ErrorHandler.ErrorToEventViewer("Item image DATA is null. Image name = " + image.Name + " - Style: " + style.Name, null, image.Model);
                }
                else
                {
                    // The path is built from the image, the style's qualified name and the item
                    // image's name.
                    fullImageFile = CacheToFile.FilePath(image, style.QualifiedNameString, itemImage.Image.Name);

                    // Rewrites the file only when the cache reports it as not up to date.
                    if (!CacheToFile.IsUpdated(image, fullImageFile))
                    {
                        CacheToFile.SetValue(image, fullImageFile, itemImage.Image.Data.GetStream());
                    }
                }
            }
            return fullImageFile;
        }


        public static string RemoveFontReferences(string styleCSS)
        {
            //Remove font-face
            return Regex.Replace(styleCSS, "@font-face\\s+{[^}]+}", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }


    }
}
