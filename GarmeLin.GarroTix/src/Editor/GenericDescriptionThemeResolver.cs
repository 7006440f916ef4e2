/*
 * Defaults a description theme class from the model's design system family. The flat family gets
 * one value and the old family gets another. The parameterless constructor uses Label and
 * TextBlock_TrnAttDesc. The two subclasses keep Label for flat and pass their own old-family
 * class. A null result reports no default.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.PropertiesDefinition;
using System.Collections.Generic;

namespace GarmeLin.GarroTix.Editor
{
	internal class GenericDescriptionThemeResolver : IDefaultResolver, IResolver
	{
		public GenericDescriptionThemeResolver()
		{
			_flatValue = "Label";
			_oldValue = "TextBlock_TrnAttDesc";
		}

		public GenericDescriptionThemeResolver(string flatValue, string oldValue)
		{
			_flatValue = flatValue;
			_oldValue = oldValue;
		}

		/// <summary>
		/// Set only by the constructors and never changed afterwards.
		/// </summary>
		private readonly string _flatValue;
		private readonly string _oldValue;

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			var model = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance.Model;
			// Both family values are passed as a map, and the helper's pick for this model becomes
			// the default.
			value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel<string>(model, new Dictionary<DesignSystemFamily, string>() { { DesignSystemFamily.SELDAZOFlat, _flatValue }, { DesignSystemFamily.Old, _oldValue } });
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}

	internal class FilterDescriptionThemeResolver : GenericDescriptionThemeResolver
	{
		public FilterDescriptionThemeResolver() : base("Label", "TextBlock_FilterDesc")
		{ }
	}

	internal class AttributeSectionBottomDescriptionThemeResolver : GenericDescriptionThemeResolver
	{
		public AttributeSectionBottomDescriptionThemeResolver() : base("Label", "TextBlock_BoxTitle") { }
	}
}
