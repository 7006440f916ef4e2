/*
 * Resolves a default to a reference to the image named at construction, found in the model taken
 * from the property bag.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.Resolvers
{
	internal class ImageResolver : IDefaultResolver
	{
		private readonly string _ImageName;

		public ImageResolver(string imageName)
		{
			_ImageName = imageName;
		}

		/// <summary>
		/// Returns true with a null value when there is no model or no such image; GetDependencies
		/// reports none.
		/// </summary>
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
            Image Image1 = null;
            KBModel model = ResolverHelper.GetModel(properties);
            if (model != null)
            {
                Image1 = Image.Get(model, _ImageName);
                if (Image1!= null)
                {
                    value = new KBObjectReference(Image1.Key);
                    return true;
					
                }
            }

            value = null;
			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
