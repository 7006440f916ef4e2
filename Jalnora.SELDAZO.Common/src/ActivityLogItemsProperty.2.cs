/*
 * Provides a singleton property holding a collection of activity log items, whose value reads as
 * empty unless the model's activity log setting is Include. GetValue checks visibility through the
 * shared instance's resolver before reading the stored value, and a private nested resolver
 * compares that setting and names the single property it depends on.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class ActivityLogItemsProperty : Property<ActivityLogItemsCollection>
	{
		public static ActivityLogItemsProperty Instance { get; } = new ActivityLogItemsProperty();
		public static PropDefinition PropertyDefinition => Instance.Definition;

		public override ActivityLogItemsCollection GetValue(IPropertyBag kbobject)
		{
			if (!IsVisible(kbobject))
				return ActivityLogItemsCollection.Empty;

			return base.GetValue(kbobject);
		}

		public bool IsVisible(IPropertyBag kbobject)
		{
			// Always asks the singleton's resolver, even when called on another instance.
			return Instance.VisibleResolver.IsVisible(kbobject);
		}

		private class Resolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// Any value other than Include hides the items.
				return PropertiesDefinition.ActivityLogProperty.Instance.GetValue(properties) == ActivityLogValue.Include;
			}

			private static readonly string[] dependencies = new string[]
			{
				"K2BActivityLog"
			};
		}
	}
}
