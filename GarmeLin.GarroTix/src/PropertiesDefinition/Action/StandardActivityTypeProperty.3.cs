/*
 * Provides the concrete standard-activity-type property and installs itself as the base class's
 * Instance in a static constructor. Its resolver picks the default security activity type for an
 * action. When a related transaction exists for a standard action, the type is derived from the
 * action name; otherwise the non-standard default, SecurityList, is used.
 */
using System;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Objects;
using Artech.Common.Diagnostics;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Services;
using System.ComponentModel;
using System.Windows.Forms;
using Artech.Common.TemplateEngine.Diagnostics;
using Artech.Common.Properties.UI.Panels;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils;


namespace GarmeLin.GarroTix.PropertiesDefinition.Action
{
    public class StandardActivityTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.StandardActivityTypePropertyBase
    {
        static StandardActivityTypeProperty()
        {
            // The static constructor runs once per type initialization, assigning the inherited
            // Instance before it is first used through this class.
            Instance = new StandardActivityTypeProperty();
        }

        private class MyDefaultResolver : GarmeLin.GarroTix.Editor.ActionSecurityAttributeResolver
        {
            protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
            {
                var patternInstanceElement = (Jalnora.Packages.Patterns.Objects.PatternInstanceElement)GetPatternInstanceElement(properties);
                // A related transaction marks a standard action, whose activity type follows from
                // its name through StandardAction.SecurityActivityType.
                if (GetRelatedTransactionForStandardAction(properties) != null)
                    return LanviRa.Utils.StandardAction.SecurityActivityType(GetActionName(patternInstanceElement));
                else
                    return GetNonStandardDefaultValue(properties);
            }

            /// <summary>
            /// Also serves as the non-standard default for callers in the base resolver.
            /// </summary>
            internal override object GetNonStandardDefaultValue(IPropertyBag properties)
            {
                return StandardActivityType.SecurityList; //for list
            }
        }
    }
}
