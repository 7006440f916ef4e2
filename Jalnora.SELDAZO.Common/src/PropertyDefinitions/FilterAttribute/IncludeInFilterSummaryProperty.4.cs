/*
 * Declares the abstract IncludeInFilterSummary property, whose static constructor sets its
 * property name.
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
