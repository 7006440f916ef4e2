/*
 * Exposes a single shared property that reads as empty unless activity logging is switched on for
 * the owning object. GetValue asks the visible resolver through IsVisible before falling back to
 * the base lookup. The nested Resolver decides visibility by unwrapping a pattern instance to its
 * KB object and reading ActivityLogProperty. It hands value listing and name/value conversion to
 * ActivityLog and declares one dependency.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common
{
	public partial class ActivityLogDefaultItemsProperty : LanviRa.Utils.Property<LanviRa.Utils.ActivityLogDefaultItems>
	{
		public static ActivityLogDefaultItemsProperty Instance { get; private set; }
		public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

		static ActivityLogDefaultItemsProperty()
		{
			// The static constructor builds the one instance that PropertyDefinition and IsVisible
			// read through.
			Instance = new ActivityLogDefaultItemsProperty();
		}

		public override ActivityLogDefaultItems GetValue(Jalnora.Common.Properties.IPropertyBag kbobject)
		{
			// A hidden property returns Empty rather than its stored value.
			if (!IsVisible(kbobject))
				return ActivityLogDefaultItems.Empty;

			return base.GetValue(kbobject);
		}

		public bool IsVisible(IPropertyBag kbobject)
		{
			// Visibility goes through the shared Instance's resolver, not this object's.
			return Instance.VisibleResolver.IsVisible(kbobject);
		}

        private partial class Resolver : IVisibleResolver, IValuesResolver
        {
			public string[] GetDependencies()
			{
				return dependencies;
			}

			static Resolver()
			{
				dependencies = new string[] { "K2BActivityLog" };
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
                // A default PropertiesOwner is passed, so ActivityLog lists values without an
                // owner.
                return ActivityLog.GetValues(properties, default(PropertiesOwner));
            }

			public bool IsVisible(IPropertyBag properties)
			{
				KBObject obj = ResolverHelper.GetObject(properties);
				// A pattern instance carries no logging setting itself, so the check reads its
				// parent KB object.
				if (obj is PatternInstance)
					obj = ((PatternInstance)obj).KBObject;

				if (obj != null)
					return ((Property<ActivityLogValue>)ActivityLogProperty.Instance).GetValue(obj) == ActivityLogValue.ON;

				// With no resolvable object the property is hidden.
				return false;
			}
        }
    }
}
