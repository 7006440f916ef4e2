/*
 * Declares an abstract IncludeInFilterSummary property whose static constructor sets PropertyName
 * to "IncludeInFilterSummary".
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute
{
    public abstract class IncludeInFilterSummaryProperty : Property<IncludeInFilterSummary>
    {
        static IncludeInFilterSummaryProperty()
        {
            PropertyName = "IncludeInFilterSummary";
        }
    }
}
