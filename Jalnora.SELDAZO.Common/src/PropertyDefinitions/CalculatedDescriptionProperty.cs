/*
 * Defines a read-only string property whose value is computed from another description property
 * rather than typed in. Subclasses pass the name of that description property. One resolver hides
 * the property unless the trimmed description matches
 * DynamicDescriptionResolver.DynamicDescriptionRegexp. The other produces the value through
 * DynamicDescriptionResolver.GetDescriptionValue, and both report the description property as
 * their single dependency.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class CalculatedDescriptionProperty : LanviRa.Utils.Property<string>
	{
		/// <summary>
		/// The property name.
		/// </summary>
		public const string Name = "CalculatedDescription";

		/// <summary>
		/// Constructor.
		/// </summary>
		public CalculatedDescriptionProperty(string descriptionPropertyName)
			: base(CalculatedDescriptionProperty.Name)
		{
			// Users cannot edit it; the shown value is whatever the default resolver computes.
			ReadOnly = true;

			VisibleResolver = new LocalVisibleResolver(descriptionPropertyName);
			DefaultResolver = new LocalDefaultResolver(descriptionPropertyName);
		}

		private class LocalVisibleResolver : IVisibleResolver
		{
			private readonly string descriptionPropertyName;
			private readonly string[] dependencies;

			public LocalVisibleResolver(string descriptionPropertyName)
			{
				this.descriptionPropertyName = descriptionPropertyName;
				this.dependencies = [descriptionPropertyName];
			}

			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				string value = properties.GetPropertyValue<string>(descriptionPropertyName);
				// A null description hides the property, and trimming first means surrounding
				// whitespace does not prevent a match.
				return value != null && DynamicDescriptionResolver.DynamicDescriptionRegexp.IsMatch(value.Trim());
			}
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			private readonly string descriptionPropertyName;
			private readonly string[] dependencies;

			public LocalDefaultResolver(string descriptionPropertyName)
			{
				this.descriptionPropertyName = descriptionPropertyName;
				this.dependencies = [descriptionPropertyName];
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Always reports a default, passing the untrimmed description and the bag's model;
				// no visibility check is made here.
				value = DynamicDescriptionResolver.GetDescriptionValue(properties.GetPropertyValue<string>(descriptionPropertyName), PropertyBag.Model(properties));
				return true;
			}

			public string[] GetDependencies()
			{
				return dependencies;
			}
		}
	}
}
