namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
    /// <summary>
    /// Selects which ICalendarNode members supply the calendar data.
    /// </summary>
    public enum DataSourceFromValues
    {
        Attributes,
        Dataprovider,
        // Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
        Transaction,
        // Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
        CurrentAttributes
    }
}
