/*
 * Declares the input-type property with a visibility rule that shows it only when ControlType is
 * Edit. ControlType is the rule's only dependency, so visibility is checked again whenever that
 * value changes.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class InputTypeProperty : LanviRa.Utils.Property<InputType_Enum>
    {
        private class InputTypeVisibleResolver : Jalnora.Common.Properties.IVisibleResolver
        {
            private IControlInfoResolverProxy proxy;

            internal InputTypeVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                return new string[] { "ControlType" };
            }

            /// <summary>
            /// Every other control type, SuggestLanviRa included, hides the property, and Suggest
            /// has no effect.
            /// </summary>
            public bool IsVisible(IPropertyBag properties)
            {
                return properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Edit;
            }
        }
    }

}
