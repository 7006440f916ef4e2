/*
 * Resolves a default property value to a reference to the image named at construction, looked up
 * in the model taken from the property bag.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.Resolvers
{
	internal class DefaultImageResolver : IDefaultResolver
	{
		private readonly string[] _dependencies = new string[] { "Image", "Model" };
		private readonly string _imageName;

		 
        public DefaultImageResolver (string imageName)
		{
			_imageName = imageName;
		}

        /// <summary>
        /// True is returned even when there is no model or no such image; the value is then null.
        /// </summary>
        public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
            Image Image1 = null;
			KBModel model = ResolverHelper.GetModel(properties);
			if (model != null)
			{
				Image1 = Image.Get(model, _imageName);
			 	if (Image1 != null)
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
			return _dependencies;
		}
	}

}
