/*
 * Base for resolvers whose default is a reference to an image whose name each subclass supplies
 * through GetDefaultImageName.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.Resolvers
{
	public abstract class ImageFromBasicObjectsDefaultResolver : IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            value = GetDefaultImageIfItExists(properties, GetDefaultImageName());

            // Returns false when the image does not exist in the model.
            return value != null;
        }

        public static KBObjectReference GetDefaultImageIfItExists(IPropertyBag properties, string imageName)
        {
            // Expects the bag to be a PropertyManager owned by pattern instance element
            // attributes, from which the model is reached through the element's instance.
            Image image = Image.Get(((properties as PropertyManager).
                Owner as Artech.Packages.Patterns.Objects.PatternInstanceElementAttributes).Element.
                Instance.Model, imageName);

            return image != null? new KBObjectReference(image.Key) : null;
        }

        public virtual string[] GetDependencies()
        {
            return null;
        }


        protected abstract string GetDefaultImageName();
    }
}
