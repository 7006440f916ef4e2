/*
 * Copies the model-wide "MultipleFiltersComboGenerateClearSelectionAction" flag from the general
 * settings as the default. A boxed bool is never null, so success is always reported.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
	public class MultipleFiltersComboGenerateClearSelectionAction : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			SELDAZOGeneralSettings multipleFiltersSettings = SELDAZOGeneralSettings.Get(ResolverHelper.GetModel(properties));

			value = multipleFiltersSettings.GetPropertyValue<bool>("MultipleFiltersComboGenerateClearSelectionAction");

			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
