/*
 * Keeps one shared RadioDirectionProperty, created by the static constructor before any static
 * member is first used and then returned by Instance, so every caller gets the same object.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class RadioDirectionProperty : LanviRa.Utils.Property<RadioDirection_Enum>
    {
        private static RadioDirectionProperty _Instance;

        public static RadioDirectionProperty Instance
        {
            get
            {
                return _Instance;
            }
        }

        static RadioDirectionProperty()
        {
            _Instance = new RadioDirectionProperty();
        }
    }
}
