/*
 * Defines three activity-log properties for KB objects: a default-items choice, a log class name,
 * and an items collection. Each keeps one shared Instance, created in its static constructor.
 * Nested resolvers test whether the object's ActivityLogProperty equals LanviRa. The default-items
 * and items properties also override GetValue so that, when that test fails, a fixed fallback is
 * returned instead of the stored value. Other resolvers supply value lists, taken from the
 * ActivityLog helper or an enumerated domain, and a default class name.
 */
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Packages.Patterns.Objects;

namespace Jalnora.SELDAZO.Common
{
	public class ActivityLogDefaultItemsProperty : Property<ActivityLogDefaultItems>
	{
		/// <summary>
		/// Hides the base static Instance so callers get this typed singleton; PropertyDefinition
		/// below reads its Definition.
		/// </summary>
		public static new ActivityLogDefaultItemsProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)] get; }

		public static new PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Instance.Definition; }
		}

		static ActivityLogDefaultItemsProperty()
		{
			Instance = new ActivityLogDefaultItemsProperty();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ActivityLogDefaultItems GetValue(IPropertyBag kbobject)
		{
			// Hidden unless the owning object's activity-log setting is LanviRa; otherwise
			// Procedure is returned whatever value is stored, so callers never see a stale choice.
			if (!IsVisible(kbobject))
				return ActivityLogDefaultItems.Procedure;

			return base.GetValue(kbobject);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisible(IPropertyBag kbobject)
		{
			// Always asks the singleton's VisibleResolver, whichever instance this is called on,
			// so GetValue and visibility checks share one rule.
			return Instance.VisibleResolver.IsVisible(kbobject);
		}

		/// <summary>
		/// Combines the visibility test with the value list; naming and parsing of values are
		/// passed straight to the ActivityLog helper.
		/// </summary>
		private class Resolver : IVisibleResolver, IValuesResolver
		{
			private static readonly string[] dependencies;

			static Resolver()
			{
				dependencies = new[] { "K2BActivityLog" };
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies() { return dependencies; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetNonExclusiveValuesSupported()
			{
				return ActivityLog.GetNonExclusiveValuesSupported();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetNameFromValue(object value)
			{
				return ActivityLog.GetNameFromValue(value);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public object GetValueFromName(string name)
			{
				return ActivityLog.GetValueFromName(name);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public System.Collections.Generic.IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// The supplied bag is ignored, so the same list, built for
				// PropertiesOwner.Parmint, is offered for every object.
				return ActivityLog.GetValues(PropertiesOwner.Parmint);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool IsVisible(IPropertyBag properties)
			{
				// A pattern instance carries no activity-log setting of its own, so it is replaced
				// by its underlying KBObject before the check; when no object resolves, the
				// property stays hidden.
				KBObject kbObject = properties.ResolverHelper().GetObject();

				if (kbObject is PatternInstance patternInstance)
				{
					kbObject = patternInstance.KBObject;
				}
				if (kbObject != null)
				{
					return PropertiesDefinition.ActivityLogProperty.Instance.GetValue(kbObject) == ActivityLogValue.LanviRa;
				}
				else
				{
					return false;
				}
			}
		}
	}
	public class ActivityLogClassProperty : Property<string>
	{
		/// <summary>
		/// Shared by the visibility and default resolvers; unlike the other two properties, it also
		/// lists ActivityLogValue.
		/// </summary>
		private static readonly string[] dependencies;

		public static new ActivityLogClassProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)] get; }

		public static new PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Instance.Definition; }
		}

		static ActivityLogClassProperty()
		{
			Instance = new ActivityLogClassProperty();
			// Set in the same static constructor as Instance, so it is ready before any nested
			// resolver reads it.
			dependencies = new[] { "K2BActivityLog", "ActivityLogValue" };

		}
		private class VisibleResolverClass : IVisibleResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies() { return dependencies; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool IsVisible(IPropertyBag properties)
			{
				// Reads the setting from the given bag directly, without unwrapping a pattern
				// instance as the default-items resolver does.
				return PropertiesDefinition.ActivityLogProperty.Instance.GetValue(properties) == ActivityLogValue.LanviRa;
			}
		}

		private class ValuesResolverClass : IValuesResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetNameFromValue(object value)
			{
				// The direct cast throws InvalidCastException for any non-string value; a null
				// value passes through as null.
				return ((string)value);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public object GetValueFromName(string name)
			{
				return name;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public System.Collections.Generic.IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{				
				// Choices are the enumerated values of the entry-class domain in the current
				// model; each name serves as both the display text and the stored value.
				foreach (EnumValue value in KBObjectUtils.GetEnumeratedDomainValues(LanviRa.Utils.Constants.ActivityLog.EntryClassDomain.GetExisting<Domain>(properties.ResolverHelper().GetModel())))
				{
					yield return new ValuesItem(value.Name, (string)value.Name);
				}	
			}
		}

		private class DefaultResolverClass : IDefaultResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies() { return dependencies; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The same class name is supplied whatever the bag holds, and the true result
				// reports that a default exists.
				value = "ObjectAccess";
				return true;
			}

		}



	}

	/// <summary>
	/// Items to log; empty whenever LanviRa logging is off.
	/// </summary>
	public class ActivityLogItemsProperty : Property<LanviRa.Utils.ActivityLogItemsCollection>
	{
		public static new ActivityLogItemsProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)] get; }

		public static new PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Instance.Definition; }
		}

		static ActivityLogItemsProperty()
		{
			Instance = new ActivityLogItemsProperty();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ActivityLogItemsCollection GetValue(IPropertyBag kbobject)
		{
			// When logging is not LanviRa the stored list is ignored and the shared empty
			// collection is returned instead.
			if (!IsVisible(kbobject))
				return ActivityLogItemsCollection.Empty;

			// Reached only when the LanviRa test passes, so only then is the stored collection
			// returned.
			return base.GetValue(kbobject);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisible(IPropertyBag kbobject)
		{
			return Instance.VisibleResolver.IsVisible(kbobject);
		}



		private class Resolver : IVisibleResolver
		{
			private static readonly string[] dependencies;

			static Resolver()
			{
				dependencies = new[] { "K2BActivityLog" };
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies() { return dependencies; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool IsVisible(IPropertyBag properties)
			{
				// Same test as the other resolvers. The pattern-instance unwrapping of the
				// default-items resolver is absent here, so a bag that doesn't resolve to the
				// object directly is read as is.
				return PropertiesDefinition.ActivityLogProperty.Instance.GetValue(properties) == ActivityLogValue.LanviRa;
			}
		}
	}
}
