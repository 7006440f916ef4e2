using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using static LanviRa.Utils.ObjectParts.Rules;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.Report
{
	/// <summary>
	/// Helpers for working out what a generated panel needs from its source grid.
	/// </summary>
	public static class Helpers
	{
		/// <summary>
		/// Iterates over all the parameters that should be set in the CSV import preview panel.
		/// These are:
		/// * All the parameters used in the source object's grid's source.
		/// * All the parameters used in the source objects' grid's filters (exceptin the ones offering a filter UI)
		/// * The OrderBy parameter referenced in the source object's grid
		/// </summary>
		public static IEnumerable<(ParameterUsage, string ParamName, string ParamValue)> ParametersRequiredByGrid(IGrid m_IGrid)
		{
			// Each grid parameter is passed under its own name, so the parameter name and the
			// variable name are the same.
			foreach (string param in m_IGrid.GetParameters())
				yield return (ParameterUsage.IN, param, param);

			foreach (var param in FilterHelper.FilterRelatedParameters(m_IGrid.Filters))					
				yield return (ParameterUsage.IN, param.argumentName, param.argumentValue);

			// An OrderBy variable exists only when the grid has orders and lets the user select
			// one.
			if (m_IGrid.HasOrders && m_IGrid.HasOrderSelection)
				yield return (ParameterUsage.IN, m_IGrid.OrderByVariableName, m_IGrid.OrderByVariableName);
		}

		/// <summary>
		/// All the variables used by the object layout base grid's source, filter variables, and orderby variables.
		/// </summary>
		public static IEnumerable<VariableDefinition> VariablesRequiredByGrid(IGrid grid)
		{
			foreach (var var in grid.VariablesForGrid())
				yield return var;
			
			// Filter variables are defined in the report form's model so the filters can be set
			// from parameters.
			foreach (var var in FilterHelper.DefineFiltersForReports(grid.Filters, grid.Form.Model))
				yield return var;
		}
	}
}
