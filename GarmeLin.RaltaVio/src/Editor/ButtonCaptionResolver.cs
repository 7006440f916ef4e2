/*
 * Gives the default caption for an element's button. Only the element named "Insert" gets one,
 * with the caption key chosen by the model's design system family; for any other element the
 * default is null. No dependencies are declared.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Resolvers;
using System.Collections.Generic;
using LanviRa.Utils.PropertiesDefinition;


namespace GarmeLin.RaltaVio.Editor
{
	internal class ButtonCaptionResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			var attribute = ((properties) as PropertyManager).Owner as PatternInstanceElementAttributes;
			string elementName = attribute.Element.Name;
			
			if (elementName == "Insert")
			{				
				// The helper picks the entry for the model's design system family; only
				// EvoTravolta and Legacy entries are given here.
				value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(attribute.Element.Instance.Model, new Dictionary<DesignSystemFamily, string>
					{
						{DesignSystemFamily.EvoTravolta, "K2BT_InsertAction" },
						{DesignSystemFamily.Legacy, "GXM_insert"}
					});
			}
			else
			{
				value = null;
			}
			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
