/*
 * Defines one shared property holding an ActivityLogDefaultItems value, which reads as Hidden
 * whenever the property is not visible. Its resolver decides visibility from the activity log
 * setting of the object behind the property bag, first replacing a pattern instance with the
 * object it belongs to. Value listing and name conversion are delegated to
 * LanviRa.Utils.ActivityLog.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Resources;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common
{
	public class ActivityLogDefaultItemsProperty : Property<ActivityLogDefaultItems>
	{
		static ActivityLogDefaultItemsProperty()
		{
			Instance = new ActivityLogDefaultItemsProperty();
		}

		public static ActivityLogDefaultItemsProperty Instance
		{
			get;
			private set;
		}

		public static PropDefinition PropertyDefinition
		{
			get
			{
				return Instance.Definition;
			}
		}

		public override ActivityLogDefaultItems GetValue(IPropertyBag kbobject)
		{
			// Visibility is checked first, so a hidden property reads Hidden whatever value is
			// stored.
			if (!IsVisible(kbobject))
				return ActivityLogDefaultItems.Hidden;
			return base.GetValue(kbobject);
		}

		public bool IsVisible(IPropertyBag kbobject)
		{
			// Uses the visible resolver of the shared Instance rather than this object's own, so
			// the result is the same on any instance.
			return Instance.VisibleResolver.IsVisible(kbobject);
		}

		private class Resolver : IVisibleResolver, IValuesResolver
		{
			private static string[] dependencies;

			static Resolver()
			{
				// Visibility depends only on the activity log property listed here.
				dependencies = new string[] { "K2BActivityLog" };
			}

			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return LanviRa.Utils.ActivityLog.GetNonExclusiveValuesSupported();
			}
			public string GetNameFromValue(object value)
			{
				return LanviRa.Utils.ActivityLog.GetNameFromValue(value);
			}
			public object GetValueFromName(string name)
			{
				return LanviRa.Utils.ActivityLog.GetValueFromName(name);
			}
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// Values are listed with PropertiesOwner.None, whatever bag is passed in.
				return LanviRa.Utils.ActivityLog.GetValues(PropertiesOwner.None);
			}

			public bool IsVisible(IPropertyBag properties)
			{
				KBObject obj = ResolverHelper.GetObject(properties);
				PatternInstance inst = obj as PatternInstance;

				// A pattern instance is replaced by the object it belongs to, so the setting is
				// read from that object.
				if (inst != null)
					obj = inst.KBObject;

				// With no resolvable object the property is hidden, which makes GetValue return
				// Hidden.
				if (obj == null)
					return false;

				return PropertiesDefinition.ActivityLogProperty.Instance.GetValue(obj) == ActivityLogValue.Yes;
			}
		}
	}
}
