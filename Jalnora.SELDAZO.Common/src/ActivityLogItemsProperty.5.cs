/*
 * Exposes a single shared property holding an activity log item collection. The collection reads
 * as Empty unless ActivityLogProperty is ON. Unlike the default-items property, the nested
 * Resolver reads that flag straight from the given bag and does not unwrap pattern instances.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common
{
	public partial class ActivityLogItemsProperty : LanviRa.Utils.Property<LanviRa.Utils.ActivityLogItemsCollection>
	{
		public static ActivityLogItemsProperty Instance { get; private set; }
		public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

		static ActivityLogItemsProperty()
		{
			Instance = new ActivityLogItemsProperty();
		}

		public override ActivityLogItemsCollection GetValue(Jalnora.Common.Properties.IPropertyBag kbobject)
		{
			// A hidden property returns Empty regardless of what is stored.
			if (!IsVisible(kbobject))
				return ActivityLogItemsCollection.Empty;

			return base.GetValue(kbobject);
		}

		public bool IsVisible(IPropertyBag kbobject)
		{
			return Instance.VisibleResolver.IsVisible(kbobject);
		}

		private partial class Resolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			static Resolver()
			{
				dependencies = new string[] { "K2BActivityLog" };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// Reads the flag from the bag itself, so a pattern instance is judged by its own
				// setting.
				return ((Property<ActivityLogValue>)ActivityLogProperty.Instance).GetValue(properties) == ActivityLogValue.ON;
			}
		}
	}
}
