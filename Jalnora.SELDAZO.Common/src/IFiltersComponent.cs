/*
 * Exposes a filter set: the summary generator procedure, optional generic filter settings, plain
 * and advanced filter sequences, and per-column lookups.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common
{
	public interface IFiltersComponent
	{
		Procedure SummaryGenerator { get; }
		bool IncludeGenericFilter { get; }
		string GenericFilterVariableName { get; }
		string GenericFilterCondition { get; }
		AttributeReferenceList GenericFilterConditionAttributes { get; }

		IEnumerable<IFilterAttribute> FilterAttributes { get; }
		IEnumerable<IFilterAttribute> AdvancedFilterAttributes { get; }
		/// <summary>
		/// An int count kept apart from the AdvancedFilterAttributes sequence; nothing here ties
		/// the two.
		/// </summary>
		int OptionalAdvancedFilterAttributesCount { get; }
		/// <summary>
		/// Takes a grid column and returns its filters; GetContainsActiveFilterConditionForColumn
		/// returns a string for the same column.
		/// </summary>
		IEnumerable<IFilterAttribute> GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem);
		string GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem);
	}
}
