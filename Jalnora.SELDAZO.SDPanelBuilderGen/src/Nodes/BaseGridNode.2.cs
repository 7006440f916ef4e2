/*
 * Generates the procedural source text for a grid's Load event in three variants: one that
 * iterates a data provider, one for an SDT-backed grid, and one for a grid with no base table that
 * only emits usage tips. The data provider variant works in order. It resets a load counter, can
 * load a summary row at the top or bottom, and copies filter variables into the provider's
 * parameter variables. It then calls the provider with arguments in its declared parameter order
 * and, unless the provider pages itself, keeps only rows inside the start/count window. Every
 * variant emits the user LoadRowVars hook and the SubLoadRowVars call. GetGridConditions lazily
 * yields control assignments from the condition filter.
 */
using Artech.Architecture.BL.Framework.Model;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("Load", MethodType_Enum.Local, MethodVisibilityType_Enum.Private, "{InternalName}.Load")]
	[MethodDef("DefaultAction", MethodType_Enum.Local, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'")]
	[MethodDef("PrepareDataProvider", MethodType_Enum.User, MethodVisibilityType_Enum.Hidden, "'U_PrepareDataProvider({InternalName})'", true)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.Hidden, "'U_LoadRowVars{InternalName}'")]
	[MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.Hidden, "'U_GridDefaultAction{InternalName}'")]

	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]

	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "{InternalName}")]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "GridFilter_{InternalName}")]
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "GridSummary_{InternalName}")]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty
	{
		#region Methods Generator
		// Throws SDPanelDesignerException when the node's data provider reference cannot be
		// resolved in the form's model.
		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode attributesNode = GetChildByType<AttributesNode>();
			SDForm form = GetContainer() as SDForm;
			DataProvider dataprovider = DataProvider.GetFromReference(form.Model, this.DataProvider.Guid) as DataProvider;
			if (dataprovider == null)
			{
				string msg = Resources.UnresolvedParameterErrorMessage;
				throw new SDPanelDesignerException(msg);
			}
			StringBuilder sb = new StringBuilder();
			// LoadCount counts consumed rows, including a top summary row, so the summary takes a
			// window slot: with start 0 and count 10, the summary makes LoadCount 1 and only 9
			// data items pass the window test.
			sb.AppendLine("&" + GetVariableName("LoadCount") + " = 0");

			// The top summary is loaded only on the first page, when start is 0, by switching the
			// grid's ItemLayout to the summary layout before Load.
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine("If &" + form.GetGridProperty("start") + " = 0");
				sb.AppendLine(GetControlName("Grid") + ".ItemLayout = \"" + GetControlName("GridSummary") + "\"");
				sb.AppendLine("Load");
				sb.AppendLine("&" + GetVariableName("LoadCount") + " += 1");
				sb.AppendLine("EndIf");
			}

			AppendDataproviderFilterMapping(sb);
			// The user PrepareDataProvider subroutine runs after the filter mapping, so any
			// parameter variable it assigns is the value passed to the provider.
			sb.AppendLine("Do " + GetMethodName("PrepareDataProvider"));

			sb.AppendLine("For &" + GetVariableName("DataProviderSdtItem") + " in " + dataprovider.Name + ".Udp(" + GenerateParameterOrdering(dataprovider) + ")");

			sb.AppendLine("&" + GetVariableName("LoadCount") + " += 1");
			// LoadRow is set to True for every item before the row code runs, so an item is loaded
			// unless later code clears the flag.
			sb.AppendLine("&" + GetVariableName("LoadRow") + " = True");

			AppendInitializeInGridItemsCode(sb);
			AppendLoadRowCode(sb);

			UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodGeneratorHelper.CreateCallMethod());
			sb.AppendLine(userMethodGeneratorHelper.CreateGetMethod());
			sb.AppendLine("Do " + GetMethodName("SubLoadRowVars"));

			// A paging data provider already receives start and count as parameters, so each
			// returned item that LoadRow accepts is loaded without client-side windowing.
			if (dataprovider.IsPaging)
			{
				sb.AppendLine("If &" + GetVariableName("LoadRow") + " = True");
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}
			else
			{
				// Non-paging window: with start 10 and count 10, accepted items 11 through 20 are
				// loaded, and count 0 loads every accepted item.
				sb.AppendLine("If &" + GetVariableName("LoadRow") + " = True");
				sb.AppendLine("If (&" + GetVariableName("LoadCount") + " > &" + form.GetGridProperty("start") + " and &" + GetVariableName("LoadCount") + " <= &" + form.GetGridProperty("start") + " + &" + form.GetGridProperty("count") + ") or &" + form.GetGridProperty("count") + " = 0");
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				// Rejected items are uncounted again, so they do not use up a place in the
				// start/count window.
				sb.AppendLine("&" + GetVariableName("LoadCount") + " -= 1");
				sb.AppendLine("EndIf");
			}

			sb.AppendLine("EndFor");

			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// The bottom summary row is only added when the page window was not filled, or
				// count is zero, which is taken to mean the last page was reached.
				if (dataprovider.IsPaging)
				{
					// With paging, fewer items than count means a short page: with count 10 and 7
					// items, 7 < 10 adds the summary.
					sb.AppendLine("If &" + GetVariableName("LoadCount") + " < &" + form.GetGridProperty("count"));
				}
				else
				{
					// Without paging, with start 10, count 10 and 15 accepted items, LoadCount
					// ends at 15, and 15 < 20 adds the summary.
					sb.AppendLine("If &" + GetVariableName("LoadCount") + " < &" + form.GetGridProperty("start") + " + &" + form.GetGridProperty("count") + " or &" + form.GetGridProperty("count") + " = 0");
				}
				sb.AppendLine(GetControlName("Grid") + ".ItemLayout = \"" + GetControlName("GridSummary") + "\"");
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		// For each non-predefined parameter of the provider found through this node's Reference,
		// emits an assignment from the matching filter's variable, or SetEmpty when no filter
		// matches.
		private void AppendDataproviderFilterMapping(StringBuilder sb)
		{
			foreach (Parameter parameter in new List<Parameter>(Jalnora.SELDAZO.Common.Helpers.Parameters.DataProviders.NotPredefinedParameters(DataProvider.GetFromReference(Model, Reference) as DataProvider)))
			{
				string expectedParameterName = parameter.GetName();
				FilterNode filter = null;
				FiltersNode filtersNode = GetChildByType<FiltersNode>();
				if (filtersNode != null)
				{
					// Matching uses string.Equals on the names, so it is exact and case-sensitive,
					// and the first matching filter wins.
					filter = filtersNode.GetChildrenByType<FilterNode>().FirstOrDefault(x => x.Filter.GetName().Equals(expectedParameterName));
				}

				if (filter == null)
				{
					sb.AppendLine("&" + GetVariableName(parameter.Name) + ".SetEmpty()");
				}
				else
				{
					sb.AppendLine("&" + GetVariableName(parameter.Name) + " = &" + filter.VariableName);
				}
			}
		}

		// Each grid variable's initialization expression is built for the current grid type and
		// appended as is, with no added line break.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum gridType = this.GridType;
			foreach (IGridVariableNode gridVariable in GridVariables)
			{
				sb.Append(GridVariableCodeBuilder.BuildGridVariableExpression(gridVariable, gridType, this));
			}
		}

		// Builds the argument list in the provider's full parameter order. Non-predefined
		// parameters map to this node's generated variables, and the rest map to the form's grid
		// property of the same name. For example, parameters (CustomerId, start, count), with only
		// CustomerId non-predefined, give the CustomerId variable first, then the start and count
		// grid properties, joined by ", ".
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			SDForm form = (SDForm)GetContainer();
			List<Parameter> notPredefinedParameters = new List<Parameter>(Jalnora.SELDAZO.Common.Helpers.Parameters.DataProviders.NotPredefinedParameters(dataprovider));
			return string.Join(", ", new List<Parameter>(Jalnora.SELDAZO.Common.Helpers.Parameters.DataProviders.Parameters(dataprovider)).Select(p =>
			{
				if (notPredefinedParameters.Any(x => x.Name == p.Name))
				{
					return "&" + GetVariableName(p.Name);
				}
				return "&" + form.GetGridProperty(p.Name);
			}));
		}

		// No iteration is emitted for an SDT grid; only the row code and the LoadRowVars hook are
		// produced.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();
			AppendLoadRowCode(sb);

			UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodGeneratorHelper.CreateCallMethod());
			sb.AppendLine(userMethodGeneratorHelper.CreateGetMethod());
			sb.AppendLine("Do " + GetMethodName("SubLoadRowVars"));

			return sb.ToString();
		}

		// A grid without a base table gets a comment block describing the variables the user's own
		// load code can read, followed by the LoadRowVars hook.
		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("/* Usage tips:");
			sb.AppendLine("&SearchText: Contains the text placed in the search field");
			sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			sb.AppendLine("&start: Contains the index of the first record that should be loaded");
			sb.AppendLine("&count: Contains the amount of records that should be loaded");
			sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			sb.AppendLine("*/");

			UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodGeneratorHelper.CreateCallMethod());
			sb.AppendLine(userMethodGeneratorHelper.CreateGetMethod());
			sb.AppendLine("Do " + GetMethodName("SubLoadRowVars"));

			return sb.ToString();
		}

		#endregion Methods Generator

		#region Internal Implementation

		// Runs lazily through yield return, so the children are read only when the result is
		// enumerated.
		private IEnumerable<String> GetGridConditions()
		{
			FilterNode conditionFilter;
			// Only the first child filter whose Guid equals the standard condition filter is used,
			// and if none exists the sequence is empty.
			if ((conditionFilter = GetChildrenByType<FilterNode>()
				.FirstOrDefault(filter => filter.Filter.Guid.Equals(StandardFilters.CONDITION_FILTER))) != null)
			{
				foreach (ConditionNode condition in conditionFilter.GetChildrenByType<ConditionNode>())
				{
					var attribute = condition.Attribute as SDGridAttributeNodeBase;
					// Conditions are skipped unless the attribute is an SDGridAttributeNodeBase
					// with a UDM value that is not null, empty or whitespace.
					if (attribute != null && attribute.UdmValue != null && !string.IsNullOrWhiteSpace(attribute.UdmValue.Value))
					{
						// Each yielded entry has the form control name, "=", then the raw UDM
						// value, with no quoting added.
						yield return GetExpectedControlName(attribute.UdmValue) + "=" + attribute.UdmValue.Value;
					}
				}
			}
		}

		#endregion Internal Implementation
	}
}
