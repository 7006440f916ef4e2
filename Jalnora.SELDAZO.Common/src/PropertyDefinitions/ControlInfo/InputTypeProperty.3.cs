/*
 * Defines an input-type property that is visible only when ControlType in the same property bag is
 * Edit. The constructor installs the visibility resolver, which lists ControlType as its only
 * dependency to match what IsVisible reads.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class InputTypeProperty : Property<InputType_Enum>
    {
        public InputTypeProperty()
        {
            this.VisibleResolver = new InputTypeVisibleResolver(this.proxy);
        }

        private class InputTypeVisibleResolver : IVisibleResolver
        {
            private IControlInfoResolverProxy proxy;

            internal InputTypeVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                return new[] { "ControlType" };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // Example: ControlType SuggestLanviRa returns false.
                return properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Edit;
            }
        }
    }
}
