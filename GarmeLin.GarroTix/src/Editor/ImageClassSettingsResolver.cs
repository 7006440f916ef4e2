/*
 * Gives the default image class for an action element, based on its Type rather than its name.
 * TwoPaneDeleteAction and TwoPaneUpdateAction get LanviRaTwoPane_Action. Every other type gets the
 * value GetValueForModel returns for a table with a NextGeneration entry and a null None entry.
 * The method reports true even when the result is null.
 */
using System;
using System.Collections.Generic;

using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Resolvers;

namespace GarmeLin.GarroTix.Editor
{
    class ImageClassSettingsResolver : IDefaultResolver
    {
        #region IDefaultResolver Members

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			var pm = properties as PropertyManager;
			var attributes = pm.Owner as PatternInstanceElementAttributes;
			// Element.Instance must be a PatternSettings here; otherwise patternInstance is null
			// and reading Model throws NullReferenceException.
			var patternInstance = attributes.Element.Instance as Artech.Packages.Patterns.Objects.PatternSettings;
			var model = patternInstance.Model;
			string actionType = attributes.Element.Type;

			value = null;
			if (actionType == "TwoPaneDeleteAction" || actionType == "TwoPaneUpdateAction")
			{
				value = "LanviRaTwoPane_Action";
			}
			else
			{
				value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel<string>(model, new Dictionary<DesignSystemFamily, string>
				{
					{DesignSystemFamily.NextGeneration, "Image_Action" },
					{DesignSystemFamily.None, null }
				});
			}
		
			return true;
		}


		public string[] GetDependencies()
        {
            return null;
        }

        #endregion
    }
}
