/*
 * Decides whether the InputType property is shown: it is visible only while the bag's ControlType
 * is Edit, and ControlType is declared as its one dependency.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.PropertyDefinitions._Base;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
        public partial class InputTypeProperty : Property<InputType_Enum>
        {
                private class InputTypeVisibleResolver : IVisibleResolver, IResolver
                {
                        private IControlInfoResolverProxy proxy;

                        // Methods
                        internal InputTypeVisibleResolver(IControlInfoResolverProxy proxy)
                        {
                                this.proxy = proxy;
                        }

                        public string[] GetDependencies()
                        {
                                // IsVisible reads only ControlType, so this is the single key
                                // listed.
                                return new string[] { "ControlType" };
                        }

                        public bool IsVisible(IPropertyBag properties)
                        {
                                // For example, a ControlType of SuggestLanviRa hides InputType.
                                return (properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Edit);
                        }
                }
        }


}
