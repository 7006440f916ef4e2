using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Property that defines the value used to return when Switch is checked.
    /// </summary>
    public class SwitchCheckedValueProperty : Property<string>
    {
        /// <summary>
        /// Instance of the SwitchCheckedValueProperty.
        /// </summary>
        public static SwitchCheckedValueProperty Instance { get; } = new SwitchCheckedValueProperty();
    }
}
