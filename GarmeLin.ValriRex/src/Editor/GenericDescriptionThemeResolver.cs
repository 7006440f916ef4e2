/*
 * Picks the default theme class for a transaction attribute's description from the model's
 * design-system family. The Flat family gets "Label", and the Modern family gets whatever
 * GetModernValue returns, which subclasses override. The values are passed as delegates, so only
 * the chosen family's value is computed. A null result reports no default.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Utils.PropertiesDefinition;
using System;
using System.Collections.Generic;

namespace GarmeLin.ValriRex.Editor
{
	public class GenericDescriptionThemeResolver : IDefaultResolver
	{
		protected string GetFlatValue()
		{
			return "Label";
		}

		protected virtual string GetModernValue()
		{
			return "TextBlock_TrnAttDesc";
		}
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel model = ((properties as PropertyManager).Owner as Artech.Packages.Patterns.Objects.PatternInstanceElementAttributes).Element.Instance.Model;
			value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, Func<string>>() {
				{ DesignSystemFamily.SELDAZOFlat, () => GetFlatValue() },
				{ DesignSystemFamily.SELDAZOModern, () => GetModernValue() }
			});
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
