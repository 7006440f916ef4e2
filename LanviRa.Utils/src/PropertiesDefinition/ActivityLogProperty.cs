/*
 * Defines the activity log property whose visibility and default come from one nested resolver.
 * GetValue returns Disabled whenever the model hides activity log settings. Otherwise it reads the
 * stored value, first under the property's own name and then under "ActivityLogValue". A pattern
 * instance defaults to the value of the object it is attached to. Any other object defaults to the
 * model-level setting.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace LanviRa.Utils.PropertiesDefinition
{
	public class ActivityLogProperty : ActivityLogPropertyBase
	{
		public ActivityLogProperty()
		{
			VisibleResolver = new Resolver();
			// One resolver object serves both roles, so visibility and defaults always read the
			// same model.
			DefaultResolver = (IDefaultResolver)VisibleResolver;
		}

		public static ActivityLogProperty Instance { get; } = new ActivityLogProperty();

		public override ActivityLogValue GetValue(IPropertyBag kbobject)
		{
			if (!IsVisible(kbobject))
			{
				return ActivityLogValue.Disabled;
			}

			// If the nullable read under Instance.Name yields null, the value stored under
			// "ActivityLogValue" is returned instead.
			return kbobject.GetPropertyValue<ActivityLogValue?>(Instance.Name) ??
				   kbobject.GetPropertyValue<ActivityLogValue>("ActivityLogValue");
		}

		public virtual bool IsVisible(IPropertyBag properties)
		{
			// Goes through the shared Instance's resolver, not this object's VisibleResolver.
			return Instance.VisibleResolver.IsVisible(properties);
		}

		private class Resolver : IVisibleResolver, IDefaultResolver
		{
			/// <summary>
			/// No dependencies, so a single shared empty array is returned.
			/// </summary>
			private static readonly string[] dependencies = new string[0];

			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				return ActivityLog.GetActivityLogSettingsVisible(ResolverHelper.GetModel(properties)); 
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				//Pattern
				KBObject obj = ResolverHelper.GetObject(properties);
				// The default is taken from the parent object through GetValue, which itself
				// yields Disabled when settings are hidden.
				if (obj is PatternInstance)
				{
					obj = (obj as PatternInstance).KBObject;
					if (obj != null)
					{
						value = Instance.GetValue(obj);
						return true;
					}
				}

				// Reached for non-pattern objects and for pattern instances without a parent
				// object; a default is always supplied.
				var model = ResolverHelper.GetModel(properties);
				value = ActivityLog.GetActivityLogSettingsValue(model);
				return true;
			}
		}
	}
}
