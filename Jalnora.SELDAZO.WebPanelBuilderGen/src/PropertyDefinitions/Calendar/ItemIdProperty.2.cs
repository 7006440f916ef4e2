/*
 * Gives this generator its own singleton of the shared calendar item id property, which the static
 * constructor creates once.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar
{
    class ItemIdProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ItemIdProperty
    {
        static ItemIdProperty()
        {
            Instance = new ItemIdProperty();
        }
    }
}
