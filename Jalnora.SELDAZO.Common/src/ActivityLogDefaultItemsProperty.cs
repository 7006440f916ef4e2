/*
 * Defines a single shared property, "SELDAZOActivityLogDefaultItems", that chooses which items go
 * into a log entry by default. It is shown only when the activity log property on the object is
 * Enabled. For a pattern instance, that flag is read from the KB object the instance belongs to.
 * The nested Resolver acts as both the visibility resolver and the values resolver. It forwards
 * value listing and name/value mapping to ActivityLog and lists SELDAZOActivityLog as its single
 * dependency.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common
{
	public class ActivityLogDefaultItemsProperty : LanviRa.Utils.Property<ActivityLogDefaultItems>
	{
		public static PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}

		protected ActivityLogDefaultItemsProperty()
			: base("SELDAZOActivityLogDefaultItems", "Activity log default items")
		{
			Description = "Choose what items are added to the log entry by default.";
			Category = @"Object\SELDAZO Activity Log";
			DefaultValue = ActivityLogDefaultItems.None;
			VisibleResolver = new Resolver();
			ValuesResolver = new Resolver();
		}

		public override ActivityLogDefaultItems GetValue(IPropertyBag kbobject)
		{
			// When the property is hidden, the activity log is not Enabled. Callers then get
			// ObjectParameters rather than the None default set in the constructor.
			if (!IsVisible(kbobject))
				return ActivityLogDefaultItems.ObjectParameters;
			return base.GetValue(kbobject);
		}

		public bool IsVisible(IPropertyBag kbobject)
		{
			// Reads the resolver through the shared Instance, not this object. Because the
			// constructor is protected, the two are normally the same.
			return Instance.VisibleResolver.IsVisible(kbobject);
		}

		public static ActivityLogDefaultItemsProperty Instance { get; } = new ActivityLogDefaultItemsProperty();

		private class Resolver : IVisibleResolver, IValuesResolver
		{
			#region IVisibleResolver

			/// <summary>
			/// Static and shared by every Resolver, so all resolvers return the same array object.
			/// </summary>
			private static readonly string[] dependencies = new string[]
			{
				"SELDAZOActivityLog"
			};
			
			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return ActivityLog.GetNonExclusiveValuesSupported();
			}
			public string GetNameFromValue(object value)
			{
				return ActivityLog.GetNameFromValue(value);
			}
			public object GetValueFromName(string name)
			{
				return ActivityLog.GetValueFromName(name);
			}
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// Ignores the properties argument and always passes PropertiesOwner.Object.
				return ActivityLog.GetValues(PropertiesOwner.Object);
			}
			public bool IsVisible(IPropertyBag properties)
			{
				KBObject o = ResolverHelper.GetObject(properties);
				// A pattern instance is replaced by its KB object, so the Enabled check reads the
				// property from that object instead of the instance.
				PatternInstance pi = o as PatternInstance;
				if (pi != null)
					o = pi.KBObject;

				return (o != null) && (LanviRa.Utils.PropertiesDefinition.ActivityLogProperty.Instance.GetValue(o) == LanviRa.Utils.ActivityLogValue.Enabled);
			}
			#endregion
		}
	}
}
