/*
 * Defines one shared string property whose allowed values are the names of an enumerated domain
 * found in the knowledge base model. Nested resolvers show the property only while the activity
 * log property is Yes, list the domain's value names, and supply a fixed default of ObjectAccess.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Resources;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common
{
	public class ActivityLogClassProperty : Property<string>
	{
		/// <summary>
		/// Property names shared by the visibility and default resolvers, which both return this
		/// same array.
		/// </summary>
		private static string[] dependencies;

		static ActivityLogClassProperty()
		{
			Instance = new ActivityLogClassProperty();
			dependencies = new string[]{ "K2BActivityLog", "ActivityLogValue" };
		}

		public static ActivityLogClassProperty Instance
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
		
		private class VisibleResolverClass : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return ActivityLogClassProperty.dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// Visible only when the activity log property equals Yes; any other value hides
				// it.
				return PropertiesDefinition.ActivityLogProperty.Instance.GetValue(properties) == ActivityLogValue.Yes;
			}
		}

		private class ValuesResolverClass : IValuesResolver
		{			
			public string GetNameFromValue(object value)
			{
				// A name and its value are the same string, so this is a cast and GetValueFromName
				// returns the name unchanged.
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
				KBModel model = ResolverHelper.GetModel(properties);
				// The domain is resolved from the model behind the property bag; each enumerated
				// value supplies its name as both display text and stored value.
				Domain dmn = Constants.ActivityLog.EntryClassDomain.GetExisting<Domain>(model);

				foreach (EnumValue val in KBObjectUtils.GetEnumeratedDomainValues(dmn))
					yield return new ValuesItem(val.Name, val.Name);
			}
		}
		
		private class DefaultResolverClass : IDefaultResolver
		{
			public string[] GetDependencies()
			{
				return ActivityLogClassProperty.dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The default ignores the bag's contents; returning true reports that a default
				// was supplied.
				value = "ObjectAccess";
				return true;
			}
		}
	}
}
