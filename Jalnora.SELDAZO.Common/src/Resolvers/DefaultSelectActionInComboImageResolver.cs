/*
 * Resolves a default to a reference to the SELDAZOActionAddAll image of the current model, or to
 * null when the model or the image is missing.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.Resolvers
{
	internal class DefaultSelectActionInComboImageResolver : IDefaultResolver
	{
		private readonly string[] _dependencies = new string[] { "Image", "Model" };

		/// <summary>
		/// Both outcomes return true, so a missing image leaves the default empty.
		/// </summary>
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
		    Image Image1 = null;
			KBModel model = ResolverHelper.GetModel(properties);
			if (model != null)
			{
			    Image1 = Image.Get(model, "SELDAZOActionAddAll");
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
