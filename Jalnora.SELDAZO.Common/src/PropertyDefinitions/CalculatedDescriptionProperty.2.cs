/*
 * Two nested resolvers tie a calculated description property to another string property whose name
 * is given at construction. The visibility resolver shows the property only when that description,
 * trimmed, matches DynamicDescriptionResolver.DynamicDescriptionRegexp. The default resolver
 * computes the value by passing the same description and the bag's model to
 * DynamicDescriptionResolver.GetDescriptionValue. Both report that one property as their only
 * dependency.
 */
using Jalnora.Common.Properties;
using LanviRa.Utils;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class CalculatedDescriptionProperty : Property<string>
	{
		private partial class LocalVisibleResolver : Jalnora.Common.Properties.IVisibleResolver
		{
			public LocalVisibleResolver(string descriptionPropertyName)
			{
				this.descriptionPropertyName = descriptionPropertyName;
				dependencies = new[] { descriptionPropertyName };
			}

			public string[] GetDependencies()
			{
				return (string[])dependencies;
			}

			public bool IsVisible(Jalnora.Common.Properties.IPropertyBag properties)
			{
				var description = properties.GetPropertyValue<string>(descriptionPropertyName);
				// A null description hides the property, and surrounding whitespace never affects
				// the match.
				return
					description != null
					&& DynamicDescriptionResolver.DynamicDescriptionRegexp.IsMatch(description.Trim());
			}
		}

		private partial class LocalDefaultResolver : Jalnora.Common.Properties.IDefaultResolver
		{
			public LocalDefaultResolver(string descriptionPropertyName)
			{
				this.descriptionPropertyName = descriptionPropertyName;
				dependencies = new[] { descriptionPropertyName };
			}

			public bool GetDefaultValue(Jalnora.Common.Properties.IPropertyBag properties, out object value)
			{
				value = DynamicDescriptionResolver.GetDescriptionValue(
					properties.GetPropertyValue<string>(descriptionPropertyName),
					PropertyBag.Model(properties));
				// A default is reported in every case, whatever GetDescriptionValue returned.
				return true;
			}

			public string[] GetDependencies()
			{
				return (string[])dependencies;
			}
		}
	}
}
