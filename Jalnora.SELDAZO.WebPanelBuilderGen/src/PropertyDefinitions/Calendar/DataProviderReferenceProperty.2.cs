/*
 * Gives this generator its own singleton of the shared calendar data provider reference property,
 * which the static constructor creates once.
 */
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar
{
    class DataProviderReferenceProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.DataProviderReferenceProperty
    {
        static DataProviderReferenceProperty()
        {
            Instance = new DataProviderReferenceProperty();
        }
    }
}
