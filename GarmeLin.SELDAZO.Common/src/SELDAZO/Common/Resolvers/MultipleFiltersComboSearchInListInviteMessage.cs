/*
 * Copies the model-wide "MultipleFiltersComboSearchInListInviteMessage" text from the general
 * settings as the default. It reports success only when that text is not null, and it declares no
 * dependencies.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
	public class MultipleFiltersComboSearchInListInviteMessage : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			SELDAZOGeneralSettings multipleFiltersSettings = SELDAZOGeneralSettings.Get(ResolverHelper.GetModel(properties));

			value = multipleFiltersSettings.GetPropertyValue<string>("MultipleFiltersComboSearchInListInviteMessage");

			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
