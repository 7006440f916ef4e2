/*
 * Sources of calendar items, read through ICalendarNode.DataSourceFrom; Attributes is 0.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
    public enum DataSourceFromValues
    {
        Attributes,
        Dataprovider,
        Transaction,
        CurrentAttributes
    }
}
