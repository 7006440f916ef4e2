/*
 * Defines the InputType property, which defaults to InputType_Enum.Values and is visible only when
 * ControlType, read directly from the property bag, is Edit.
 */
using Artech.Common.Properties;
using static Artech.Genexus.Common.Properties.ATT;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class InputTypeProperty : LanviRa.Utils.Property<InputType_Enum>
    {
        public const string PropertyName = "InputType";

        public InputTypeProperty(IControlInfoResolverProxy proxy) : base(PropertyName)
        {
            Description = "Input type (for edit controls only).";
            DefaultValue = InputType_Enum.Values;
            VisibleResolver = new InputTypeVisibleResolver(proxy);
        }

        private class InputTypeVisibleResolver : IVisibleResolver
        {
            private readonly IControlInfoResolverProxy proxy;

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
                // Only an exact Edit match shows the property; every other control type hides it.
                return properties.GetPropertyValue<Types.LanviRaControlType_Enum>("ControlType") == Types.LanviRaControlType_Enum.Edit;
            }
        }
    }
}
