/*
 * Gives the default class name for an element's button. Only the element named "Insert" gets one,
 * chosen by the model's design system family from three entries; every other element gets null.
 * True is returned in all cases, so a null default is still reported.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.PropertiesDefinition;
using System.Collections.Generic;


namespace GarmeLin.RaltaVio.Editor
{
	internal class ButtonClassResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
		    PatternInstanceElementAttributes att = ((properties) as PropertyManager).Owner as PatternInstanceElementAttributes;
			string elementName = att.Element.Name;
		    var model = (att.Element.Instance as PatternSettings).Model;

			value = null;

		    if (elementName == "Insert")
		    {
		        value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, string>
		        {
		            {DesignSystemFamily.EvoSentillo, "LanviRaAction_AddNew"},
		            {DesignSystemFamily.EvoTravolta, "LanviRaButton_MainAction" },
		            {DesignSystemFamily.Legacy, ""}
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
