/*
 * Defines the input type property, whose nested resolver shows it only when the ControlType
 * property is Edit, so every other control type hides it.
 */
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Common.Framework.Options;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Options;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class InputTypeProperty : LanviRa.Utils.Property<InputType_Enum>
    {
        private class InputTypeVisibleResolver : IVisibleResolver
        {
            private IControlInfoResolverProxy proxy;

            internal InputTypeVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            #region IResolver Members

            /// <summary>
            /// Lists ControlType because it is the only property IsVisible reads.
            /// </summary>
            public string[] GetDependencies()
            {
                return new string[] { "ControlType" };
            }

            #endregion IResolver Members

            #region IVisibleResolver Members

            public bool IsVisible(IPropertyBag properties)
            {
                LanviRaControlType_Enum controlType = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
                // Example: a SuggestLanviRa control returns false here, even though it also takes
                // text input.
                return controlType == LanviRaControlType_Enum.Edit;
            }
            #endregion IVisibleResolver Members
        }
    }
}
