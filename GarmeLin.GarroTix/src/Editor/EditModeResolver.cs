/*
 * Defaults a pattern element's edit mode from the general edit-mode setting, parsed for the
 * element's related transaction. Standard, PopUp and MasterDetail map to the same values through
 * the EditMode alias, and a default is always reported.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Resolvers;
using EditMode = Jalnora.SELDAZO.Common.EditMode_Enum;

namespace GarmeLin.GarroTix.Editor
{
	public class EditModeResolver : IDefaultResolver
    {
        #region IResolver Members

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElement currentPatternElement = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;

            switch (Jalnora.SELDAZO.Common.GeneralSettingsEditModeProperty.Instance.GetParsedValue(GarmeLin.SELDAZO.Common.Resolvers.ResolversBasicFunctions.FindRelatedTransaction(currentPatternElement)))
            {
                case Jalnora.SELDAZO.Common.EditMode_Enum.Standard:
                    value = EditMode.Standard;
                    return true;
                case Jalnora.SELDAZO.Common.EditMode_Enum.PopUp:
                    value = EditMode.PopUp;
                    return true;
                case Jalnora.SELDAZO.Common.EditMode_Enum.MasterDetail:
                    value = EditMode.MasterDetail;
                    return true;
                // Any other parsed value yields Standard rather than leaving the property without
                // a default.
                default:
                    value = EditMode.Standard;
                    return true;
            }
        }

		public string[] GetDependencies()
        {
            return null;
        }
        #endregion
    }
}
