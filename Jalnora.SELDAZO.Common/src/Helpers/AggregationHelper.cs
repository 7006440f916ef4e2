/*
 * Generates aggregation procedure code as text in a StringBuilder, with "&"-prefixed variables and
 * For/EndFor blocks. The public entry point first emits one block for the grid's simple
 * aggregation columns. It then emits one nested block for each distinct AggregateBy attribute
 * name. Every block calls the private helpers in a fixed order: clear the collections, zero the
 * sums, open the loop, accumulate per row, close the loop, divide the averages, then add the
 * results to the collections. The only shared state is the StringBuilder, so the helpers' call
 * order decides where each emitted line falls relative to the loops.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Collections;
using Artech.Udm.Framework;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static class AggregationHelper
	{
		/// <summary>
		/// The simple block closes its single loop with one EndFor. Each grouped block opens a main
		/// loop and a secondary loop and needs two EndFor lines. gridContainAverages decides
		/// whether a row count variable is emitted at all.
		/// </summary>
		public static void AppendCalculateAggregationCode(StringBuilder sb, IGridWithAggregations gridWithAggregations, bool gridContainAverages)
		{
			IEnumerable<IStandardGridDataColumn> agregateSimpleItems = gridWithAggregations.GetSimpleAggregationCollectionItem();
			// Columns that have an AggregateBy are keyed by that attribute's name, and each key
			// produces its own nested block below.
			Dictionary<string, IEnumerable<IStandardGridDataColumn>> agregateFunctionItems = GetAggregateByItems(gridWithAggregations.GetAllGridItems());

			string aggregationCountVarName = gridWithAggregations.GetAggregationCountVariableName();
			string aggregationCollectionVarName = gridWithAggregations.GetAggregationCollectionVariableName();

			if (agregateSimpleItems.Any())
			{
				AppendClearCollection(sb, agregateSimpleItems);
				AppendInitializeVariables(sb, agregateSimpleItems, gridContainAverages, aggregationCountVarName);
				
				// This opens the row loop, and the EndFor after CalculateValues closes it.
				// Accumulation must sit between the two, or each sum would see at most one value.
				gridWithAggregations.AggregationAppendMainForEach(sb, null);

				CalculateValues(sb, agregateSimpleItems, gridContainAverages, aggregationCountVarName);

				sb.AppendLine("EndFor");

				CalculateAverage(sb, agregateSimpleItems, aggregationCountVarName);

				AddToSDT(sb, agregateSimpleItems, aggregationCollectionVarName);
			}

			if (agregateFunctionItems.Any())
			{
				foreach (string aggregateByName in agregateFunctionItems.Keys)
				{
					IEnumerable<IStandardGridDataColumn> aggregateGridItem = agregateFunctionItems[aggregateByName];

					// The clears come before the main loop, so each collection keeps one item per
					// main-loop pass instead of being emptied each time.
					AppendClearCollection(sb, aggregateGridItem);
					gridWithAggregations.AggregationAppendMainForEach(sb, aggregateByName);
					// Zeroing happens inside the main loop so that the sums and the count restart
					// for every pass, giving per-group totals.
					AppendInitializeVariables(sb, aggregateGridItem, gridContainAverages, aggregationCountVarName);

					gridWithAggregations.AggregationAppendSecondaryForEach(sb);

					CalculateValues(sb, aggregateGridItem, gridContainAverages, aggregationCountVarName);

					sb.AppendLine("EndFor");

					CalculateAverage(sb, aggregateGridItem, aggregationCountVarName);

					AddToSDT(sb, aggregateGridItem, aggregationCollectionVarName);

					// This closes the main loop opened for this AggregateBy name.
					sb.AppendLine("EndFor");
				}
			}			
		}

		private static void AppendClearCollection(StringBuilder sb, IEnumerable<IStandardGridDataColumn> simpleAggregationCollectionItem)
		{
			foreach (IStandardGridDataColumn att in simpleAggregationCollectionItem)
			{
				sb.AppendLine("&" + att.AggregationCollectionVariableName + ".Clear()");
			}
		}

		/// <summary>
		/// All columns in the block share one count variable, which is reset only when the grid has
		/// averages.
		/// </summary>
		private static void AppendInitializeVariables(StringBuilder sb, IEnumerable<IStandardGridDataColumn> simpleAggregationCollectionItem, bool gridContainAverages, string aggregationCountVarName)
		{
			foreach (IStandardGridDataColumn att in simpleAggregationCollectionItem)
			{
				sb.AppendLine("&" + att.AggregationVariableName + " = 0");
			}

			if (gridContainAverages)
			{
				sb.AppendLine("&" + aggregationCountVarName + " = 0");
			}
		}

		/// <summary>
		/// Each row adds the column's related attribute to its sum. The count goes up by one per
		/// row, not per column.
		/// </summary>
		private static void CalculateValues(StringBuilder sb, IEnumerable<IStandardGridDataColumn> simpleAggregationCollectionItem, bool gridContainAverages, string aggregationCountVarName)
		{

			foreach (IStandardGridDataColumn att in simpleAggregationCollectionItem)
			{
				sb.AppendLine("&" + att.AggregationVariableName + " += " + att.AggregationRelatedAttribute);
			}

			if (gridContainAverages)
			{
				sb.AppendLine("&" + aggregationCountVarName + " += 1");
			}
		}

		/// <summary>
		/// Only Average columns are divided. For example, a sum of 30 over a count of 3 becomes 10,
		/// while a count of 0 yields 0 instead of dividing by zero.
		/// </summary>
		private static void CalculateAverage(StringBuilder sb, IEnumerable<IStandardGridDataColumn> simpleAggregationCollectionItem, string aggregationCountVarName)
		{
			foreach (IStandardGridDataColumn att in simpleAggregationCollectionItem.Where((att) => att.IncludeAggregation == IncludeAggregation_Enum.Average))
			{
				sb.AppendLine("&" + att.AggregationVariableName + " = iif(&" + aggregationCountVarName + " <> 0, &" + att.AggregationVariableName + "/&" + aggregationCountVarName + ", 0)");
			}
		}

		/// <summary>
		/// One SDT item variable is reused for every column, and new() comes before each fill so
		/// that each Add gets a distinct item.
		/// </summary>
		private static void AddToSDT(StringBuilder sb, IEnumerable<IStandardGridDataColumn> simpleAggregationCollectionItem, string aggregationSDTITemVarName)
		{
			foreach (IStandardGridDataColumn att in simpleAggregationCollectionItem)
			{
				sb.AppendLine("&" + aggregationSDTITemVarName + " = new()");

				sb.AppendLine("&" + aggregationSDTITemVarName + ".Caption = " + GridExtensionsHelper.GetAggregationCaption(att.IncludeAggregation, att.AggregateBy));
				sb.AppendLine("&" + aggregationSDTITemVarName + ".Value = &" + att.AggregationVariableName + ".ToFormattedString()");

				sb.AppendLine("&" + att.AggregationCollectionVariableName + ".Add(&" + aggregationSDTITemVarName + ")");
			}
		}
			
		/// <summary>
		/// Columns without an AggregateBy are skipped. Two columns A and B that are both aggregated
		/// by "Country" produce the key "Country" mapped to [A, B], with later items chained on by
		/// Enumerable.Append.
		/// </summary>
		private static Dictionary<string, IEnumerable<IStandardGridDataColumn>> GetAggregateByItems(IEnumerable<IStandardGridDataColumn> gridItems)
		{
			Dictionary<string, IEnumerable <IStandardGridDataColumn>> aggs = new Dictionary<string, IEnumerable<IStandardGridDataColumn>>();

			foreach (IStandardGridDataColumn item in gridItems.Where(item => item.AggregateBy != null))
			{
				string attName = item.AggregateBy.Name;

				if (aggs.ContainsKey(attName))
				{
					aggs[attName] = aggs[attName].Append(item);
				}
				else
				{
					BaseCollection<IStandardGridDataColumn> attCollection = new BaseCollection<IStandardGridDataColumn>();

					attCollection.Add(item);

					aggs.Add(attName, attCollection);
				}
			}

			return aggs;
		}
	}
}
