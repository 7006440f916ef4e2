/*
 * A grid data column that is also an IDataItem. It exposes its aggregation setup (variables,
 * related attribute, grouping attribute and kind), its column-filters section control, its name
 * and its type.
 */
using Jalnora.SELDAZO.Common.Report;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common
{
    public interface IStandardGridDataColumn: IStandardGridColumn, IDataItem
    {
        string AggregationVariableName { get; }
        string AggregationCollectionVariableName { get; }
        string AggregationRelatedAttribute { get; }
        Attribute AggregateBy { get; }
        /// <summary>
        /// Several IncludeAggregation_Enum names are aliases with the same value as No, so
        /// comparing against No also matches every alias.
        /// </summary>
        IncludeAggregation_Enum IncludeAggregation { get; }

        string GetColumnFiltersSectionControlName();

        bool IsBasedOnAttribute();
        string GetName();
        string GetColumnType();

    }
}
