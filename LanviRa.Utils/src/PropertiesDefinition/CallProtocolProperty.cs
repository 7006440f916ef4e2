/*
 * Exposes the string property "CALL_PROTOCOL" through a singleton, with typed accessors that
 * convert between the stored string and PRC.CallProtocol_Enum.
 */
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class CallProtocolProperty : Property<string>
    {
        public static readonly CallProtocolProperty Instance = new CallProtocolProperty();

        private CallProtocolProperty() : base("CALL_PROTOCOL", Artech.Genexus.Common.Properties.PRC.CallProtocol_DisplayName) { }
        /// <summary>
        /// This has the same parameter list as the base string getter, so it hides it: callers
        /// holding a CallProtocolProperty get the enum, and callers holding the base type get the
        /// raw string.
        /// </summary>
        public PRC.CallProtocol_Enum GetValue(IPropertyBag propertyObj)
        {
            return Enumeration.GetEnum<PRC.CallProtocol_Enum>(base.GetValue(propertyObj));
        }
        public void SetValue(IPropertyBag kbobject, PRC.CallProtocol_Enum value)
        {
            SetValue(kbobject, Enumeration.GetValue<PRC.CallProtocol_Enum>(value));
        }
    }
}
