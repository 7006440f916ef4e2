/*
 * Wraps a named model Image for the current style of a LanviRaPreviewProvider. On first use it
 * finds or creates both the Image and its style-specific ImageItem, then caches them. OriginalPath
 * asks the provider for the file path once per style. The provider's OnStyleChanged event clears
 * the cached path and item but keeps the cached Image. Assigning FilePath or LocalizableImage
 * loads new content into the item, refreshes the provider's path cache and writes the file back.
 * Save then persists the Image, merging it into an existing same-named image when this one is new.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils.ImageHandling;

namespace LanviRa.Utils.Preview
{
    public class StaticImage
    {
        private LanviRaPreviewProvider m_previewProvider;
        public readonly string Name;
        public readonly string Description;
        /// <summary>
        /// Null means the path must be fetched from the provider again on the next OriginalPath
        /// read.
        /// </summary>
        private string m_originalPath;

        private KBObject StyleKBObject
        {
            get { return m_previewProvider.StyleObject.KBObject; }
        }

        private string ThemeQualifiedName
        {
            get { return m_previewProvider.StyleQualifiedName; }
        }

        private KBModel Model
        {
            get { return Context.Model; }
        }

        public StaticImage(LanviRaPreviewProvider previewProvider, string name, string description)
        {
            m_previewProvider = previewProvider;
            this.Name = name;
            this.Description = description;
            // On a style change the cached path and image item are cleared, so both are resolved
            // again for the new style. m_image is kept.
            m_previewProvider.OnStyleChanged += M_previewProvider_OnThemeChanged;
        }

        private void M_previewProvider_OnThemeChanged()
        {
            m_originalPath = null;
            m_imageItem = null;
        }

        public string OriginalPath
        {
            get
            {
                if (m_originalPath == null)
                {
                    m_originalPath = m_previewProvider.GetImagePath(Image, ThemeQualifiedName, Name);
                }
                return m_originalPath;
            }
        }

        public string FilePath
        {
            get { return OriginalPath; }
            set
            {
                // Assigning the current path does nothing, which skips a reload and a rewrite of
                // the file.
                if (OriginalPath != value)
                {
                    SetFilePath(value);
                }
            }
        }

        /// <summary>
        /// The order matters. The new file is loaded into the item and the Image is marked dirty.
        /// Only then is the provider's cached path cleared and fetched again, so the loaded content
        /// is saved to the refreshed path.
        /// </summary>
        private void SetFilePath(string value)
        {
            ImageItem.Image.LoadFile(value);
            this.Image.Dirty = true;
            m_previewProvider.ClearImagePathCache(ThemeQualifiedName, Name);
            m_originalPath = m_previewProvider.GetImagePath(Image, ThemeQualifiedName, Name);
            ImageItem.Image.SaveToFile(OriginalPath);
        }

        public LocalizableImageReference LocalizableImage
        {
            // Each read builds a new reference from the current Image's key.
            get { return new LocalizableImageReference(Image.Key); }
            set
            {
                if (value != LocalizableImageReference.None)
                {
                    Image image = Image.Get(Model, value.EntityKey);

                    if (image != null)
                    {
                        // Copies the chosen image's file for the current style, or its default,
                        // over OriginalPath. SetFilePath is then called directly, because the
                        // FilePath setter would skip an unchanged path.
                        // LocalizableImageReference.None and keys with no matching image are
                        // ignored.
                        ImageUtils.GetImageItemForWithDefault(image, this.StyleKBObject?.Key, null, null).Image.SaveToFile(OriginalPath);

                        SetFilePath(OriginalPath);
                    }
                }
            }
        }

        public Image Image
        {
            get { return ImageForStyle(StyleKBObject); }
        }

        private Image m_image;
        private Artech.Genexus.Common.ImageItem m_imageItem;

        /// <summary>
        /// The styleKbObject argument matters only on the first call, while m_image is still null.
        /// Later calls return the cached Image whatever style is passed. styleKbObject.Key is read
        /// directly here, unlike AddImageItem, which accepts a null style.
        /// </summary>
        public Image ImageForStyle(KBObject styleKbObject)
        {
            if (m_image == null)
            {
                this.m_image = Image.Get(Model, Name);

                //if image is not found in the model, create a new one.
                if (this.m_image == null)
                {
                    this.m_image = new Image(Model);
                    this.m_image.Name = this.Name;
                }

                //if image doesnt exist for current style, create default image
                if (!ImageUtils.HasImagesFor(this.m_image, styleKbObject.Key))
                {
                    AddImageItem(styleKbObject);
                }

            }

            return this.m_image;
        }

        /// <summary>
        /// Builds an ImageItem from the file at OriginalPath, names and describes it like this
        /// image, and links it to the style when one is given. It is then added to the Image's
        /// localizable images. Reading OriginalPath and Image here re-enters ImageForStyle, but
        /// m_image is already assigned at that point, so the re-entry returns the cached Image.
        /// </summary>
        private void AddImageItem(KBObject styleKbObject)
        {
            this.m_imageItem = new Artech.Genexus.Common.ImageItem(Model);
            m_imageItem.Image = SingleImage.FromFile(Model, OriginalPath);
            m_imageItem.Image.Name = this.Name;
            m_imageItem.Image.Description = this.Description;
            if (styleKbObject != null)
            {
                m_imageItem.ThemeReference = new KBObjectReference(styleKbObject);
            }
            Image.LocalizableImagePart.Images.Add(m_imageItem);
        }

        private Artech.Genexus.Common.ImageItem ImageItem
        {
            get
            {
                if (m_imageItem == null)
                {
                    // Looks up the item for the current style and adds one from OriginalPath when
                    // none exists. The theme reference is then set to the current style in both
                    // cases.
                    m_imageItem = ImageUtils.GetImageItemFor(this.Image, this.StyleKBObject?.Key);

                    if (m_imageItem == null)
                    {
                        AddImageItem(StyleKBObject);
                    }

                    if (StyleKBObject != null)
                    {
                        m_imageItem.ThemeReference = new KBObjectReference(StyleKBObject);
                    }
                }

                return m_imageItem;
            }
        }


        public void Save()
        {
            // A new Image whose qualified name already resolves in the model is not saved itself.
            // Its description, dirty flag and item list replace those of the stored image, and the
            // stored image is saved instead.
            if (Image.Mode == Artech.Common.Mode.New)
            {
                Image templateImage = Image.Get(Model, Image.QualifiedNameString);
                if (templateImage != null)
                {
                    templateImage.Description = Image.Description;
                    templateImage.Dirty = Image.Dirty;
                    templateImage.LocalizableImagePart.Images.RemoveAll(x => true);
                    foreach (var item in Image.LocalizableImagePart.Images)
                    {
                        templateImage.LocalizableImagePart.Images.Add(item);
                    }
                    templateImage.Save();
                    return;
                }
            }
            else if(Image.Dirty)
            {
                // An existing dirty Image also marks its localizable part dirty before Image.Save
                // runs.
                Image.LocalizableImagePart.Dirty = true;
            }
            Image.Save();
        }
    }
}
