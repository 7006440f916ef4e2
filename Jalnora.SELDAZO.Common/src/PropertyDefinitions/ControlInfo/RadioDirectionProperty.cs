/*
 * Defines the RadioDirection property for radio buttons, defaulting to vertical, and exposes a
 * shared Instance created once when the class is first used.
 */
using Artech.Common.Properties;
using static Artech.Genexus.Common.Properties.ATT;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class RadioDirectionProperty : LanviRa.Utils.Property<RadioDirection_Enum>
    {
        public const string PropertyName = "RadioDirection";

        /// <summary>
        /// The constructor is public, so other instances can still be created besides this shared
        /// one.
        /// </summary>
        public static RadioDirectionProperty Instance { get; } = new RadioDirectionProperty();
        
        public RadioDirectionProperty() : base(PropertyName)
        {
            Category = "item\\Radio Button";
            DefaultValue = RadioDirection_Enum.Vertical;
            VisibleResolver = new RadioDirectionVisibleResolver();
        }
    }
}
