/*
 * Gives the tags invite message from the general settings only to filters whose filterType is
 * "Multiple" and whose multipleFilterType is "TagsCollection". Any other filter gets null and a
 * failed result. Both checked properties are listed as dependencies.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
	public class MultipleFiltersTagsCollectionInviteMessage : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			if (properties.GetPropertyValue<string>("filterType") == "Multiple"
				&& properties.GetPropertyValue<string>("multipleFilterType") == "TagsCollection")
			{
				SELDAZOGeneralSettings multipleFiltersSettings = SELDAZOGeneralSettings.Get(ResolverHelper.GetModel(properties));

				value = multipleFiltersSettings.GetPropertyValue<string>("MultipleFiltersTagsInviteMessage");
			}

			return value != null;
		}

		public string[] GetDependencies()
		{
			return new string[] { "filterType", "multipleFilterType" };
		}
	}
}
