/*
 * Defines a string property that links a filter element to one of the columns listed under the
 * enclosing Filter's parent "attributes" element. The static constructor installs a resolver that
 * lists an empty entry followed by the candidate column names. The same resolver defaults the
 * value to the column whose attribute reference matches the element's basedOn reference. A nested
 * visibility resolver, which depends on displayIn, shows the property only when the filter's
 * parent has an Attributes child and displayIn is Both.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Resolvers;

using LanviRa.Utils;

namespace GarmeLin.SELDAZO.Common.PropertiesDefinition
{
	public class FilterAttributeAssociatedColumnProperty : Property<string>
	{
		public static FilterAttributeAssociatedColumnProperty Instance { get; } = new FilterAttributeAssociatedColumnProperty();

		/// <summary>
		/// 	Returns the property definition.
		/// </summary>
		public static PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}

		static FilterAttributeAssociatedColumnProperty()
		{
			// Runs once before the type is first used, so every caller of Instance sees this
			// resolver already set.
			Instance.ValuesResolver = new LocalDefaultAndValuesResolver ();
		}

		private class LocalVisibleResolver : IVisibleResolver
		{

			public string[] GetDependencies()
			{
				return new[] {"displayIn"};
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// Climbs from the element's parent to the nearest ancestor of type Filter, since
				// the columns hang off that filter's parent.
				PatternInstanceElement filter = ResolversHelper.GetPatternElement(properties).Parent;
				while (filter.Type != "Filter")
				{
					filter = filter.Parent;
				}

				// Hidden when there are no columns to associate with.
				if (!filter.Parent.Children.Any (c => c.Type == "Attributes"))
					return false;

				return properties.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Both;
			}

		}

		public class LocalDefaultAndValuesResolver : IDefaultResolver, IValuesResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				KBModel model = ResolverHelper.GetModel(properties);
				PatternInstanceElement el = ResolversBasicFunctions.GetPatternInstanceElementFromProperties(properties);
				// Picks the first candidate whose attributeReference equals this element's
				// basedOnReference.
				PatternInstanceElement column = GetAssociatedColumnCandidates (el).FirstOrDefault (att => ((PropertiesObject)att.Attributes).GetPropertyValue<KBObjectReference>("attributeReference") == ((PropertiesObject)el.Attributes).GetPropertyValue<KBObjectReference>("basedOnReference"));
				// Falls back to an empty string when no candidate matches, so no column is
				// selected.
				value = column != null ? ((PropertiesObject)column.Attributes).GetPropertyValue<KBObjectReference>("attributeReference").GetName(model) : string.Empty;

				return value != null;
			}

			public string[] GetDependencies()
			{
				// Makes the default be recomputed whenever basedOn changes.
				return new[] {"basedOn"};
			}


			public string GetNameFromValue(object value)
			{
				return value as string;
			}

			public object GetValueFromName(string name)
			{
				return name;
			}

			public bool GetNonExclusiveValuesSupported()
			{
				// Only one column can be chosen.
				return false;
			}

			public static IEnumerable<string> GetColumnNames (IPropertyBag properties)
			{
				return GetColumnNames (ResolversBasicFunctions.GetPatternInstanceElementFromProperties (properties));
			}

			public static IEnumerable<string> GetColumnNames (PatternInstanceElement el)
			{
				var model = (KBModel)ResolverHelper.GetModel (el.Instance.Model);
				// Yields the empty "no column" choice first, so two candidates A and B give "",
				// "A", "B".
				yield return string.Empty;
				foreach (var att in GetAssociatedColumnCandidates (el))
				{
					var name = ((PropertiesObject)att.Attributes).GetPropertyValue<KBObjectReference> ("attributeReference").GetName (model);
					yield return name;
				}
			}

			private static IEnumerable<PatternInstanceElement> GetAssociatedColumnCandidates (object el)
			{
				var filter = ((PatternInstanceElement) el).Parent;
				while (filter.Type != "Filter")
				{
					filter = filter.Parent;
				}

				var attributes = filter.Parent.SelectSingleElement ("./attributes");
				// A column qualifies when visible and either lacks a useInWorkWith property or has
				// it set to true; a missing attributes element yields no candidates.
				return attributes == null ? Enumerable.Empty<PatternInstanceElement> () : attributes.SelectElements ("./attribute").Where (att => ((PropertiesObject)att.Attributes).GetPropertyValue<bool> ("visible") && (((PropertiesObject)att.Attributes).GetProperty("useInWorkWith") == null || ((PropertiesObject)att.Attributes).GetPropertyValue<bool> ("useInWorkWith")));
			}


			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// Each name serves as both the stored value and the displayed text.
				return GetColumnNames (properties).Select (s => new ValuesItem (s, s));
			}
		}
	}
}
