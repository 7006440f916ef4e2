// Stand-in for the host IDE SDK: an image object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects.Themes;

namespace Artech.Genexus.Common.Objects
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000017")]
    public partial class Image : KBObject
    {
        public Image(KBModel model) : base(model) { }

        public static Image Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<Image>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static Image Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static Image Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as Image;

        public static Image Get(KBModel model, int id) => model?.Objects.GetAll<Image>().FirstOrDefault(o => o.Id == id);

        public static Image Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<Image>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<Image> GetAll(KBModel model) => model.Objects.GetAll<Image>();

        protected override void CreateParts() => new LocalizableImagePart(this);

        public LocalizableImagePart LocalizableImagePart => Parts.Get<LocalizableImagePart>();

        /// <summary>The picture used when none matches a theme or language: the one without theme and language.</summary>
        public ImageItem DefaultImageReference => LocalizableImagePart.Images.FirstOrDefault(i => i.ThemeReference == null && i.LanguageReference == null);

        public ImageItem GetImage() => DefaultImageReference ?? LocalizableImagePart.Images.FirstOrDefault();

        /// <summary>A new image whose picture is read from the file.</summary>
        public static Image CreateFromFile(KBModel model, string path)
        {
            var image = new Image(model);
            image.LocalizableImagePart.Images.Add(new ImageItem(model) { Image = SingleImage.FromFile(model, path) });
            return image;
        }

        /// <summary>A new image whose picture stays outside the knowledge base, at that location.</summary>
        public static Image CreateExternal(KBModel model, string location)
        {
            var image = new Image(model);
            image.LocalizableImagePart.Images.Add(new ImageItem(model) { Image = new SingleImage(model, new byte[0]) { FileName = location } });
            return image;
        }
    }
}
