/*
 * Defaults the "no results" label to the NoResultsLabel string from the model's general settings.
 * No default is reported when that setting is null, and no dependencies are declared.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Resolvers;

namespace GarmeLin.RaltaVio.Editor
{
	internal class NoResultsLabelResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			var settings = SELDAZOGeneralSettings.Get(ResolverHelper.GetModel(properties));
			value = settings.GetPropertyValue<string>("NoResultsLabel");
			return value != null;
		}

		public string[] GetDependencies()
		{
			return new string[0];
		}

	}
}
