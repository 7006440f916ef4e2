/*
 * Decides visibility from the control type alone by comparing the value read under an overridable
 * property name against a fixed set of types. The same name is the only dependency reported, so an
 * override moves the lookup and the dependency together.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Shown for the four LanviRa extended controls, including Toggle.
    /// </summary>
    public class DynamicExtendedControlLanviRaPropertiesVisibleResolver : IVisibleResolver
    {
        protected virtual string GetControlTypePropertyName()
        {
            return "ControlType";
        }

        protected virtual LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            return properties.GetPropertyValue<LanviRaControlType_Enum>(GetControlTypePropertyName());
        }


        public virtual string[] GetDependencies()
        {
            // This calls the overridable name method, so a subclass that changes the name keeps
            // the dependency matched to the value IsVisible reads.
            return new string[] { GetControlTypePropertyName() };
        }

        public virtual bool IsVisible(IPropertyBag properties)
        {
            // The control type is read up to four times, so an overridden GetControlType should
            // return the same value on each call.
            return GetControlType(properties) == LanviRaControlType_Enum.DynamicListBoxLanviRa || GetControlType(properties) == LanviRaControlType_Enum.DynamicComboBoxLanviRa ||
                GetControlType(properties) == LanviRaControlType_Enum.ToggleLanviRa || GetControlType(properties) == LanviRaControlType_Enum.SuggestLanviRa;
        }
    }
}
