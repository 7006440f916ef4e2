using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Property that defines the value used to return when Switch is unchecked.
    /// </summary>
    public class SwitchUncheckedValueProperty : Property<string>
    {
        /// <summary>
        /// Instance of the SwitchUncheckedValueProperty
        /// </summary>
        public static SwitchUncheckedValueProperty Instance { get; } = new SwitchUncheckedValueProperty();
    }
}
