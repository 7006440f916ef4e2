/*
 * Default theme classes for text shown to the left and right of an attribute, chosen by the
 * model's design-system family. Under Flat both sides get "SideLabel", while Modern gets
 * "TextBlock_LeftText" or "TextBlock_RightText". A null result from the shared helper reports no
 * default, and neither resolver declares dependencies.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Utils.PropertiesDefinition;
using System;
using System.Collections.Generic;

namespace GarmeLin.ValriRex.Editor
{
	public class GenericLeftTextResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel model = ((properties as PropertyManager).Owner as Artech.Packages.Patterns.Objects.PatternInstanceElementAttributes).Element.Instance.Model;
			// Unlike the description resolver, the values here are fixed strings rather than
			// delegates, so nothing is deferred.
			value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, String>() {
				{ DesignSystemFamily.SELDAZOFlat, "SideLabel" },
				{ DesignSystemFamily.SELDAZOModern, "TextBlock_LeftText" }
			});
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}

	public class GenericRightTextResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel model = ((properties as PropertyManager).Owner as Artech.Packages.Patterns.Objects.PatternInstanceElementAttributes).Element.Instance.Model;
			value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, String>() {
				{ DesignSystemFamily.SELDAZOFlat, "SideLabel" },
				{ DesignSystemFamily.SELDAZOModern, "TextBlock_RightText" }
			});
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
