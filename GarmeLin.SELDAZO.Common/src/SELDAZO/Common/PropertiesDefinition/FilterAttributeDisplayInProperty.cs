/*
 * Defines the "displayIn" filter property as one shared instance, built by the static constructor.
 * Its default resolver supplies Both, and its visibility resolver inspects the pattern tree.
 * Visibility climbs from the element's parent to the nearest "Filter" element. The property is
 * visible only when that Filter's parent has a child of type "Attributes".
 */
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using System;
using System.Linq;

namespace GarmeLin.SELDAZO.Common.PropertiesDefinition
{
	public class FilterAttributeDisplayInProperty : Property<Jalnora.SELDAZO.Common.FilterDisplayIn_Enum>
	{
		private static FilterAttributeDisplayInProperty instance;

		static FilterAttributeDisplayInProperty()
		{
			FilterAttributeDisplayInProperty.instance = new FilterAttributeDisplayInProperty();
		}

		private FilterAttributeDisplayInProperty() : base("displayIn")
		{
			DefaultResolver = new LocalDefaultResolver();
			VisibleResolver = new LocalVisibleResolver();
		}

		public static FilterAttributeDisplayInProperty Instance
		{
			get
			{
				return FilterAttributeDisplayInProperty.instance;
			}
		}

		public static Artech.Common.Properties.PropDefinition PropertyDefinition
		{
			get
			{
				return FilterAttributeDisplayInProperty.Instance.Definition;
			}
		}

		private class LocalDefaultResolver : IDefaultResolver, IResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.Both;
				// The value is a boxed enum and is never null, so this returns true.
				return value != null;
			}

			public string[] GetDependencies()
			{
				// The default reads no other property, so no names are listed.
				return new string[0];
			}
		}

		private class LocalVisibleResolver : IVisibleResolver, IResolver
		{
			public string[] GetDependencies()
			{
				// Visibility reads the element tree rather than other properties, so no names are
				// listed.
				return new string[0];
			}

			public bool IsVisible(Artech.Common.Properties.IPropertyBag properties)
			{
				Artech.Packages.Patterns.Objects.PatternInstanceElement patternInstanceElement = ResolversHelper.GetPatternElement(properties).Parent;
				// The loop stops only at a "Filter" element, so one must sit above the element.
				while (patternInstanceElement.Type != "Filter")
				{
					patternInstanceElement = patternInstanceElement.Parent;
				}
				return patternInstanceElement.Parent.Children.Any((Artech.Packages.Patterns.Objects.PatternInstanceElement c) => c.Type == "Attributes");
			}
		}
	}
}
