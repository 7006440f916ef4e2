/*
 * Links a filter set to its layout and refresh behavior. Filters gives the IFiltersComponent, and
 * the two Append methods write refresh code into a caller's StringBuilder. The boolean members
 * report previous-value filters, automatic refresh emulation, condition properties and saved
 * filter state.
 */
using Jalnora.SELDAZO.Common.Types;
using System.Collections.Generic;
using System.Text;

namespace Jalnora.SELDAZO.Common
{
	public interface IFilterContext
	{
		IFiltersComponent Filters { get; }
		LayoutObject GetLayoutObject();
		void AppendForceRefreshAfterFilterValueChange(StringBuilder sb);
		void AppendForceRefresh(StringBuilder sb);
		bool ShouldGeneratePreviousValueFilters();
		bool NeedsAutomaticRefreshEmulation();
		bool ShowConditionProperties();
		IEnumerable<string> AllContextConditions { get; }
		AttributeReferenceList GetConditionAttributesDefaultList();
		bool HasSaveFilterState();
	}
}
