/*
 * Defines the national mode, placeholder number type and auto placeholder properties of the phone
 * input control. All three use a PhoneInputVisibleResolver that asks the proxy for the control
 * type and shows the property only for PhoneInputLanviRa. Each property passes its own name as
 * both the name and the display name.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    class PhoneInputVisibleResolver : IVisibleResolver
    {
        private readonly IControlInfoResolverProxy proxy;

        public PhoneInputVisibleResolver(IControlInfoResolverProxy proxy)
        {
            this.proxy = proxy;
        }

        public string[] GetDependencies()
        {
            // Declares ControlType as the dependency although the value comes through the proxy.
            return new string[] { "ControlType" };
        }

        public bool IsVisible(IPropertyBag properties)
        {
            return proxy.GetControlType(properties) == Types.LanviRaControlType_Enum.PhoneInputLanviRa;
        }
    }

    public abstract class NationalModeProperty : LanviRa.Utils.Property<bool>
    {
        public static readonly string PropertyName = "NationalMode";

        protected NationalModeProperty(IControlInfoResolverProxy proxy) : base(
            NationalModeProperty.PropertyName,
            NationalModeProperty.PropertyName)
        {
            // National mode is on by default.
            DefaultValue = true;
            VisibleResolver = new PhoneInputVisibleResolver(proxy);
        }       
    }

    public abstract class PlaceholderNumberTypeProperty : LanviRa.Utils.Property<PhoneInputPlaceholderNumberType>
    {
        public static readonly string PropertyName = "PlaceholderNumberType";

        protected PlaceholderNumberTypeProperty(IControlInfoResolverProxy proxy) : base(
            PlaceholderNumberTypeProperty.PropertyName,
            PlaceholderNumberTypeProperty.PropertyName)
        {
            // The placeholder number type defaults to MOBILE, and auto placeholder to polite.
            DefaultValue = PhoneInputPlaceholderNumberType.MOBILE;
            VisibleResolver = new PhoneInputVisibleResolver(proxy);
        }
    }

    public abstract class AutoPlaceholderProperty : LanviRa.Utils.Property<PhoneInputAutoPlaceholder>
    {
        public static readonly string PropertyName = "AutoPlaceholder";

        protected AutoPlaceholderProperty(IControlInfoResolverProxy proxy) : base(
            AutoPlaceholderProperty.PropertyName,
            AutoPlaceholderProperty.PropertyName)
        {
            DefaultValue = PhoneInputAutoPlaceholder.polite;
            VisibleResolver = new PhoneInputVisibleResolver(proxy);
        }

    }
}
