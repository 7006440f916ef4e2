using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using System.Drawing;
using System.IO;
using Artech.Architecture.Common.Objects;
using Image = Artech.Genexus.Common.Objects.Image;

namespace LanviRa.Utils
{
    public static class ImageUtils
    {
        //Check if an image has image files for the reference style provided.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasImagesFor(Image image, EntityKey styleKey = null, EntityKey languageKey = null, string density = null, Dictionary<string, string> options = null)
        {
            return GetImageItemFor(image, styleKey, languageKey, density, options) != null;
        }

        //Gets an image item that has image files for the reference style provided.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageItem GetImageItemFor(Image img, EntityKey styleKey = null, EntityKey languageKey = null, string density = null, Dictionary<string, string> options = null)
        {
            return GetImageItemsFor(img, styleKey, languageKey, density, options).FirstOrDefault();
        }

        //Gets an image item that has image files for the reference style provided, it fallbacks to default image reference if not found.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageItem GetImageItemForWithDefault(Image img, EntityKey styleKey = null, EntityKey languageKey = null, string density = null, Dictionary<string, string> options = null)
        {
            // The options argument is passed on, so this lookup filters by options when given.
            return GetImageItemsForWithDefault(img, styleKey, languageKey, density, options).FirstOrDefault();
        }

        //Gets all image item that has image files for the reference style provided.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<ImageItem> GetImageItemsFor(Image img, EntityKey styleKey = null, EntityKey languageKey = null, string density = null, Dictionary<string, string> options = null)
        {
            // A null filter argument means that criterion is not checked; an item must pass every
            // non-null filter to be yielded.
            foreach (ImageItem item in img.LocalizableImagePart.Images)
            {
                if (styleKey != null)
                {
                    bool found = false;
                    EntityKey key = item.ThemeReference?.EntityKey;
                    if (key != null && key == styleKey)
                    {
                        found = true;
                    }

                    if (!found)
                        continue;
                }

                if (languageKey != null)
                {
                    EntityKey language = item.LanguageReference?.EntityKey;
                    // With a language key given, an item with no language reference is skipped.
                    if (!(language == languageKey))
                        continue;
                }

                if (options != null && !ImageItemMethods.EqualOptions(item, options))
                    continue;

                // Density is compared without regard to case.
                if (density != null && !string.Equals(density, item.Density, StringComparison.InvariantCultureIgnoreCase))
                    continue;

                yield return item;
            }
        }

        //Gets all image item that has image files for the reference style provided, it fallbacks to default image reference if none is found.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<ImageItem> GetImageItemsForWithDefault(Image img, EntityKey styleKey = null, EntityKey languageKey = null, string density = null, Dictionary<string, string> options = null)
        {
            bool found = false;
            foreach (ImageItem item in GetImageItemsFor(img, styleKey, languageKey, density, options))
            {
                found = true;
                yield return item;
            }

            // The fallback runs only when the filtered search yields nothing. It uses the default
            // image reference first, then the first item, and yields nothing when the image has no
            // items.
            if (!found)
            {
                ImageItem ii = img.DefaultImageReference;
                if (ii != null)
                    yield return ii;
                else
                {
                    if (img.LocalizableImagePart.Images.Count() > 0)
                        yield return img.LocalizableImagePart.Images.First();
                }
            }
        }

        //Change the color of each ImageItem in the passed Image, removes the old items and then adds the created items.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ChangeImageColor(Image image, Color fromColor, Color toColor, KBObjectReference themeReference, KBModel model)
        {
            // Matches are collected first and removed afterwards because GetImageItemsFor yields
            // lazily from the same Images collection, and changing that collection while
            // enumerating it would break the loop.
            List<ImageItem> toDelete = new List<ImageItem>();
            List<ImageItem> toAdd = new List<ImageItem>();
            // Only items for the given theme are recoloured. With a null theme reference every
            // item matches, so all items are replaced.
            foreach (ImageItem imgItem in GetImageItemsFor(image, themeReference?.EntityKey))
            {
                toAdd.Add(ChangeImageItemColor(imgItem, fromColor, toColor, themeReference,
                    imgItem.GetOptions(), image.Name, model));
                toDelete.Add(imgItem);
            }

            foreach (ImageItem item in toDelete)
            {
                image.LocalizableImagePart.Images.Remove(item);
            }

            // The new items are added only after all the old ones are removed.
            foreach (ImageItem item in toAdd)
            {
                image.LocalizableImagePart.Images.Add(item);
            }
        }

        //Change the color of each ImageItem in the List provided and returns a new List with the created items.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ImageItem> ChangeImageItemsColor(List<ImageItem> imgItems,
                                                            Color fromColor,
                                                            Color toColor,
                                                            string imgName,
                                                            KBObjectReference themeReference,
                                                            Dictionary<string, string> options,
                                                            KBModel model)

        {
            List<ImageItem> toReturn = new List<ImageItem>();
            foreach (ImageItem imgItem in imgItems)
            {
                // The colour change runs on a clone; the items in the passed list are left as they
                // were.
                toReturn.Add(ChangeImageItemColor(imgItem.Clone(), fromColor, toColor, themeReference, options,
                   imgName, model));
            }
            return toReturn;
        }

        //Change the color of an ImageItem, returns a new ImageItem with the new Image.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageItem ChangeImageItemColor(ImageItem imgItem,
                                                            Color fromColor,
                                                            Color toColor,
                                                            KBObjectReference themeReference,
                                                            Dictionary<string, string> options,
                                                            string imageName,
                                                            KBModel model)
        {
            // The file name comes only from the image name, so each call for the same image writes
            // to the same temporary file and overwrites what an earlier call saved.
            string newImagePath = System.IO.Path.GetTempPath() + imageName + ".png";
            // The pixel loop edits this Bitmap copy in place, not the bitmap returned by the
            // item's image.
            ChangeImageColor(new Bitmap(imgItem.Image.GetImage().Image), fromColor, toColor)
                .Save(newImagePath, System.Drawing.Imaging.ImageFormat.Png);

            // The image, theme and options are set on the new item; language and density are
            // carried over from the source item.
            ImageItem newImgItem = new ImageItem(model)
            {
                Image = SingleImage.FromFile(model, newImagePath),
                ThemeReference = themeReference,
                LanguageReference = imgItem.LanguageReference,
                Density = imgItem.Density
            };
            newImgItem.UpsertOptions(options);

            return newImgItem;
        }

        //Change the color of each pixel of a Bitmap.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Bitmap ChangeImageColor(Bitmap bm, Color from, Color to)
        {
            for (int x = 0; x < bm.Width; x++)
            {
                for (int y = 0; y < bm.Height; y++)
                {
                    Color c = bm.GetPixel(x, y);
                    // The reference conversions and ratios do not depend on the pixel, so every
                    // pixel gets the same three factors.
                    HSLColor hsl = (HSLColor)from;
                    HSLColor hslto = (HSLColor)to;
                    // Each channel is scaled by the ratio between the target and reference
                    // colours, e.g. reference hue 100 and target hue 150 give 1.5, so a pixel with
                    // hue 40 becomes 60. A reference channel of zero makes the ratio infinite or
                    // NaN.
                    double hueProportion = hslto.Hue / hsl.Hue;
                    double satProportion = hslto.Saturation / hsl.Saturation;
                    double lumProportion = hslto.Luminosity / hsl.Luminosity;

                    var hslC = (HSLColor)c;
                    hslC.Hue = hslC.Hue * hueProportion;
                    hslC.Saturation = hslC.Saturation * satProportion;
                    hslC.Luminosity = hslC.Luminosity * lumProportion;
                    var clrC = (Color)hslC;

                    // Keeps the source pixel's alpha; the HSL round trip is used only for the
                    // colour channels, so transparent areas stay transparent.
                    bm.SetPixel(x, y, Color.FromArgb(c.A, clrC));
                }
            }
            return bm;
        }
    }
}
