/*
 * Supplies the default image reference for an element's button. Only the element named "Insert"
 * gets one, and only under the Legacy design system family, where it is the image
 * "SELDAZOActionInsert" if the model has it. Both Evo families and every other element get null.
 * True is always returned.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.PropertiesDefinition;
using System;
using System.Collections.Generic;

namespace GarmeLin.RaltaVio.Editor
{
	internal class ImageResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
		    PatternInstanceElementAttributes att = ((properties) as PropertyManager).Owner as PatternInstanceElementAttributes;
            string elementName = att.Element.Name;
		    PatternSettings settings = att.Element.Instance as PatternSettings;
            KBModel model = settings.Model;
            value = null;

		    if (elementName == "Insert")
		    {
		        // The entries are delegates, so the model lookup for the image only happens if the
		        // helper invokes the Legacy entry.
		        value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, Func<KBObjectReference>>
                {
                    {DesignSystemFamily.EvoSentillo, () => null },
                    {DesignSystemFamily.EvoTravolta, () => null },
                    {DesignSystemFamily.Legacy, () => KBObjectReferenceHelpers.GetImageReferenceIfItExists(model, "SELDAZOActionInsert") }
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
