/*
 * Copies the model-wide "MultipleFiltersComboAllowSearchInList" flag from the general settings as
 * the default. A boxed bool is never null, so this always reports success.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Resolvers;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
	public class MultipleFiltersAllowSearchInList : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			SELDAZOGeneralSettings multipleFiltersSettings = SELDAZOGeneralSettings.Get(ResolverHelper.GetModel(properties));

			value = multipleFiltersSettings.GetPropertyValue<bool>("MultipleFiltersComboAllowSearchInList");

			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
