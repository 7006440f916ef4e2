/*
 * Supplies a grid's column-reorder default from the model's general settings, so each grid falls
 * back to the model-wide value.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class AllowRuntimeColumnReorderDefaultResolver : IDefaultResolver
	{
		public string[] GetDependencies()
		{
			// Declares no dependencies, so the default is not tied to other properties in the bag.
			return new string[]{};
		}

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(ResolverHelper.GetModel(properties));
			value = AllowRuntimeColumnReorderSettingsProperty.Instance.GetValue(settings);
			// Always reports that a default was supplied.
			return true;
		}
	}
}
