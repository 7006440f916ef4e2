/*
 * Exposes one shared RadioDirectionProperty, created by the static constructor before first use
 * and readable through Instance, which only this class can set.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class RadioDirectionProperty : Property<RadioDirection_Enum>
    {
        static RadioDirectionProperty() { RadioDirectionProperty.Instance = new RadioDirectionProperty(); }

        public static RadioDirectionProperty Instance { get; private set; }
    }
}
