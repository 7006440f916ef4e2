/*
 * Describes one calendar: its id and description, where its items come from, the data provider,
 * and references for item id, description and date range. GetCalendarView returns an
 * ICalendarViewNode, whose GetCalendars in turn yields ICalendarNode values.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common.Helpers.Calendar
{
    public interface ICalendarNode
    {
        string Id { get; }

        string Description { get; }

        DataSourceFromValues DataSourceFrom { get; }

        KBObjectReference DataProvider { get; }

        KBObjectReference ItemId { get; }

        KBObjectReference ItemDescription { get; }

        KBObjectReference ItemDateFrom { get; }

        KBObjectReference ItemDateTo { get; }

        ICalendarViewNode GetCalendarView();
    }
}
