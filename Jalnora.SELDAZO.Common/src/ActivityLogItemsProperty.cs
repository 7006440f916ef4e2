using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// Free-form log items; when activity logging is not User, callers receive an empty collection.
	/// </summary>
	public class ActivityLogItemsProperty : LanviRa.Utils.Property<ActivityLogItemsCollection>
	{
		public static PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}

		private ActivityLogItemsProperty()
			: base("SELDAZOActivityLogItems", "Activity log items")
		{
			Description = "Type in the items that must be added to the log entry.";
			Category = @"Object\SELDAZO Activity Log";
			VisibleResolver = new Resolver();
		}

		public override ActivityLogItemsCollection GetValue(IPropertyBag kbobject)
		{
			// Hidden means Empty, so stored items are ignored once logging stops being User.
			if (!IsVisible(kbobject))
				return ActivityLogItemsCollection.Empty;
			return base.GetValue(kbobject);
		}

		public bool IsVisible(IPropertyBag kbobject)
		{
			return Instance.VisibleResolver.IsVisible(kbobject);
		}

		public static ActivityLogItemsProperty Instance { get; } = new ActivityLogItemsProperty();

	
		private class Resolver : IVisibleResolver
		{
			#region IVisibleResolver
			private static readonly string[] dependencies = new string[]
			{
				"SELDAZOActivityLog"
			};

			public string[] GetDependencies()
			{
				return dependencies;
			}

			#endregion

			public bool IsVisible(IPropertyBag properties)
			{

				return LanviRa.Utils.PropertiesDefinition.ActivityLogProperty.Instance.GetValue(properties) == LanviRa.Utils.ActivityLogValue.Enabled;
			}
		}

	}
}
