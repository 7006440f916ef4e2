/*
 * Validates and defaults a property that references a UserControl object.
 * ValidateSelectedUserControl resolves the reference against the model and reports an error when
 * it finds no control. It also reports an error, and returns false, when the control's definition
 * lacks any name in RequiredProperties. The static constructor sets Instance and that list. The
 * default resolver looks up K2BT_Component in the model and wraps it in a reference.
 */
using LanviRa.Utils;
using Artech.Genexus.Common.Entities;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using System.Linq;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Resolvers;
using Artech.Genexus.Common;
using System.Drawing.Design;
using Artech.Common.Diagnostics;
using Artech.Common.Location;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public partial class GeneralSettingsComponentUserControlProperty : Property<KBObjectReference>
    {
        public static bool ValidateSelectedUserControl(KBObjectReference r, KBModel model, OutputMessages messages, IPosition position)
        {
            // Because of ?., a null reference does not throw: a null reference, a missing object
            // and a non-UserControl all end with uc as null.
            var uc = r?.GetKBObject(model) as UserControl;

            if (uc == null)
            {
                messages.Add(new OutputError(LanviRa.Resources.Messages.ComponentUserControlCannotBeEmpty, MessageLevel.Error, position));
                return false;
            }

            // This query is lazy, so Any and string.Join each re-run it. For example, a definition
            // with only Title and Icon yields "Open, ShowBorders".
            var missingProperties = RequiredProperties.Where(p => uc.GetDefinition().GetPropertiesDefinition().All(prop => prop.Name != p));
            if (missingProperties.Any())
            {
                messages.Add(new OutputError(string.Format(LanviRa.Resources.Messages.ComponentUserControlMustContainProperties, string.Join(", ", missingProperties), uc.QualifiedNameString), MessageLevel.Error, position));
                return false;
            }
            return true;
        }

        static GeneralSettingsComponentUserControlProperty()
        {
            Instance = new GeneralSettingsComponentUserControlProperty();
            RequiredProperties = new string[]
            {
                "Title",
                "Icon",
                "Open",
                "ShowBorders"
            };
        }
        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = null;
                var defaultValue = UserControl.Get(ResolverHelper.GetModel(properties), new QualifiedName("K2BT_Component"));

                if (defaultValue != null)
                {
                    value = new KBObjectReference(defaultValue);
                }
                // When the model has no K2BT_Component, value stays null and the method returns
                // false.
                return value != null;
            }

            public string[] GetDependencies()
            {
                return new string[0];
            }
        } 
    }
}
