/*
 * Grid aggregation contract: two methods append text to a caller's StringBuilder, the main one
 * taking an attribute string, while the others return grid columns and variable names.
 */
using System.Collections.Generic;
using System.Text;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public interface IGridWithAggregations
		{
		void AggregationAppendMainForEach(StringBuilder sb, string att);
		void AggregationAppendSecondaryForEach(StringBuilder sb);

		IEnumerable<IStandardGridDataColumn> GetSimpleAggregationCollectionItem();
        IEnumerable<IStandardGridDataColumn> GetAllGridItems();

        string GetAggregationCollectionVariableName();
		string GetAggregationCountVariableName();
		}
}
