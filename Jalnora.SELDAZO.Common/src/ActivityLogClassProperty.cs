using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// String property holding the activity log class, picked from the values of the entry class
	/// enumerated domain.
	/// </summary>
	public class ActivityLogClassProperty : LanviRa.Utils.Property<string>
	{
		public static PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}

		protected ActivityLogClassProperty()
			: base("SELDAZOActivityLogClass", "Activity log class")
		{
			Description = "Select the class for activity log entries.";
			Category = @"Object\SELDAZO Activity Log";
			VisibleResolver = new VisibleResolverClass();
			ValuesResolver = new ValuesResolverClass();
			DefaultResolver = new DefaultResolverClass();
		}

		public static ActivityLogClassProperty Instance { get; } = new ActivityLogClassProperty();

		/// <summary>
		/// Changing either listed property makes the platform re-evaluate visibility and default.
		/// </summary>
		protected static readonly string[] dependencies = new string[]
		{
			"SELDAZOActivityLog",
			"ActivityLogValue"
		};

		private class VisibleResolverClass : IVisibleResolver
		{
			#region IResolver Members

			public string[] GetDependencies()
			{
				return dependencies;
			}

			#endregion

			#region IVisibleResolver Members

			public bool IsVisible(IPropertyBag properties)
			{
				// Shown only when activity logging is set to User.
				return LanviRa.Utils.PropertiesDefinition.ActivityLogProperty.Instance.GetValue(properties) == LanviRa.Utils.ActivityLogValue.Enabled;
			}

			#endregion
		}
		private class ValuesResolverClass : IValuesResolver
		{
			#region IValuesResolver Members

			public string GetNameFromValue(object value)
			{
				return (string)value;
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			public object GetValueFromName(string name)
			{
				return name;
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// Options come from the enumerated domain in the current model; value and display
				// name are both the item name.
				var Domain = LanviRa.Utils.Constants.ActivityLog.EntryClassDomain.GetExisting<Artech.Genexus.Common.Objects.Domain>(ResolverHelper.GetModel(properties));

				foreach (var item in KBObjectUtils.GetEnumeratedDomainValues(Domain))
				{
					yield return new ValuesItem(item.Name, item.Name);
				}
            }
			#endregion
		}

		private class DefaultResolverClass : IDefaultResolver
		{
			#region IResolver Members

			public string[] GetDependencies()
			{
				return dependencies;
			}

			#endregion

			#region IDefaultResolver Members

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Always the same default, matching the fallback in
				// ActivityLogProperties.ActivityLogClass.
				value = "ObjectAccess";
				return true;
			}
			#endregion
		}


	}
}
