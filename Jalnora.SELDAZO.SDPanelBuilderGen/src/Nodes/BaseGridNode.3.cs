/*
 * Builds the source text and declarations that a grid node adds to a generated panel: load
 * routines, a default-action routine, the where-conditions property value, and the variables the
 * grid needs. GridType sorts the grid by its SDT, data provider, attributes and variables, and
 * that result decides which conditions, paging variables and declarations are produced. Generated
 * code is assembled as text in StringBuilder instances, with names from GetVariableName,
 * GetControlName and GetMethodName. Paging code reads the start and count variables of the
 * enclosing SDForm, so the node must sit under an SDNodeContainer inside an SDForm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Parser.Tree;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Helpers.Architecture;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Architecture.DataProviders;
using Jalnora.SELDAZO.SDPanelBuilderGen.SDLayout;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.BL.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common;
using Jalnora.Common.Collections;
using Jalnora.Packages.Patterns;
using Jalnora.Architecture.BL.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common;
using Jalnora.SELDAZO.ObjectDesigner.General;
using Jalnora.Genexus.Common.Helpers.Languages;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// These templates follow the same pattern as the names built in code below, such as
	// ItemSelected_{InternalName} and {InternalName}_SDT.
	[MethodDefAttribute("Load", MethodType_Enum.Source, MethodVisibilityType_Enum.Private, "{InternalName}.Load", false)]
	[MethodDefAttribute("SubLoadRowVars", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'", false)]
	[MethodDefAttribute("PrepareDataProvider", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_PrepareDataProvider({InternalName})'", true)]
	[MethodDefAttribute("DefaultAction", MethodType_Enum.Source, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDefAttribute("UserDefaultAction", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "{InternalName}", false)]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "GridFilter_{InternalName}", false)]
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "GridSummary_{InternalName}", false)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateLoadMethodInferredForeach()
		{
			// The form supplies the paging variables start and count, which the generated loop
			// compares against the load counter.
			SDForm form = GetParent<SDNodeContainer>().GetParent<SDForm>();
			AttributesNode attrsNode = GetChildByType<AttributesNode>();
			StringBuilder sbFor = new StringBuilder();
			string loadCount = GetVariableName("LoadCount");
			string loadRow = GetVariableName("LoadRow");
			string gridName = GetControlName("Grid");
			string gridSummaryName = GetControlName("GridSummary");
			// The generated counter starts at zero and counts every row that passes the filters,
			// not just the rows loaded into this page.
			sbFor.AppendLine($"&{loadCount} = 0");
			// With a top summary location the summary item is emitted before the rows, and only on
			// the first page (start = 0). It counts as one loaded item, so the first page shows
			// one data row fewer.
			if (attrsNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				string varPagingStart = form.GetVariableName("start");
				sbFor.AppendLine($"If &{varPagingStart} = 0");
				sbFor.AppendLine($"{gridName}.ItemLayout = \"{gridSummaryName}\"");
				sbFor.AppendLine("Load");
				sbFor.AppendLine($"&{loadCount} += 1");
				sbFor.AppendLine("EndIf");
			}
			// With BaseTrn set, the loop is typed to the transaction's record type for this node;
			// otherwise a bare For each is emitted.
			if (BaseTrn != null)
				sbFor.AppendLine($"\r\nFor each {GetFormatedForChildrenType(BaseTrn, getRecordTypeName(this))}");
			else
				sbFor.AppendLine("\r\nFor each");
			// Each grid condition is emitted as its own where clause.
			foreach (string condition in GetGridConditions())
			{
				sbFor.AppendLine($"where {condition}");
			}
			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Trim()))
			{
				sbFor.AppendLine($"\r\n\t\tdefined by {DefinedBy.Trim()}");
			}
			// The counter is bumped and the row marked loadable before LoadRowVars runs. If
			// LoadRow is False afterwards, the Else branch below decrements the counter, so a
			// skipped row does not take a page slot.
			sbFor.AppendLine($"&{loadCount} += 1");
			sbFor.AppendLine($"&{loadRow} = True");
			AppendInitializeInGridItemsCode(sbFor);
			AppendInitializeInGridItemsCode(sbFor);
			// The user routine is emitted as an empty StartSub/EndSub pair, with a Do call to it
			// right after.
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sbFor.AppendLine(helper.StartSub());
			sbFor.AppendLine(helper.EndSub());
			sbFor.AppendLine($"Do {GetMethodName("SubLoadRowVars")}");
			string pagingCount = form.GetVariableName("count");
			string pagingStart = form.GetVariableName("start");
			sbFor.AppendLine($"If &{loadRow} = True");
			// A row is loaded when its position falls in the current page window, or when count is
			// 0, which means no paging. Example: start = 10, count = 10 loads rows 11 to 20.
			sbFor.AppendLine($"If (&{loadCount} > &{pagingStart} and &{loadCount} <= &{pagingStart} + &{pagingCount}) or &{pagingCount} = 0");
			sbFor.AppendLine("Load");
			sbFor.AppendLine("Else");
			// Once the counter passes the window, for example row 21 with start 10 and count 10,
			// Exit leaves the loop so later rows are not read.
			sbFor.AppendLine($"If  &{loadCount} > &{pagingStart} + &{pagingCount}");
			sbFor.AppendLine("Exit");
			sbFor.AppendLine("EndIf");
			sbFor.AppendLine("EndIf");
			sbFor.AppendLine("Else");
			sbFor.AppendLine($"&{loadCount} -= 1");
			sbFor.AppendLine("EndIf");
			sbFor.AppendLine("EndFor");
			if (attrsNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// The bottom summary is shown only when the loop ended before filling the page
				// window. Example: start 10, count 10, 15 matching rows gives 15 < 20, so the
				// summary is loaded.
				sbFor.AppendLine($"If &{loadCount} < &{pagingCount} + &{pagingStart}");
				sbFor.AppendLine($"{gridName}.ItemLayout = \"{gridSummaryName}\"");
				sbFor.AppendLine("Load");
				sbFor.AppendLine("EndIf");
			}
			return sbFor.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateLoadMethodWithBaseTable()
		{
			// Unlike the inferred variant, this emits no For each, paging checks or summary. It
			// emits only the item initialization and the LoadRowVars routine with its call.
			StringBuilder sb = new StringBuilder();
			AppendInitializeInGridItemsCode(sb);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.StartSub());
			sb.AppendLine(helper.EndSub());
			sb.AppendLine($"Do {GetMethodName("SubLoadRowVars")}");
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return String.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			// ShouldGenerateDefaultAction returns true here, so the routine body is built. The
			// null return applies only when it is false.
			if (ShouldGenerateDefaultAction())
			{
				// The DefaultAction text is an empty user-editable sub followed by a call to the
				// UserDefaultAction method, whose own generated body is the empty string.
				StringBuilder builder = new StringBuilder();
				UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("DefaultAction");
				builder.AppendLine(helper.StartSub());
				builder.AppendLine(helper.EndSub());
				builder.AppendLine($"Do {GetMethodName("UserDefaultAction")}");
				return builder.ToString();
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		public GridType_Enum GridType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
					// The checks are ordered, so the first match wins. A grid with both an SDT and
					// a data provider is an SDTGrid, and one with attributes and variables is
					// WithBaseTable.
					if (GridSDT != null)
						return GridType_Enum.SDTGrid;

					if (DataProvider != null)
						return GridType_Enum.DataProviderGrid;

					if (!GridAttributes.IsEmpty())
						return GridType_Enum.WithBaseTable;

					// With no attributes and no variables, the grid is plain WithoutBaseTable.
					if (GridVariables.IsEmpty())
						return GridType_Enum.WithoutBaseTable;

					// An inferred For each applies only when at least one variable is an SDT based
					// on an object collection. Any other variable set falls back to
					// WithoutBaseTable.
					if (GridVariables.Any(varNode => varNode.GetBasedOnType() == BasedOnType.VariablePointingObjectCollection && varNode.IsSDT))
						return GridType_Enum.WithoutBaseTableForEachInfered;

					return GridType_Enum.WithoutBaseTable;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateGridConditionsPropertyValue()
		{
			// Conditions are produced only for base-table grids; every other grid type gets null.
			if (GridType != GridType_Enum.WithBaseTable)
				return null;
			StringBuilder builder = new StringBuilder();
			FiltersNode node = GetChildByType<FiltersNode>();
			if (node != null && node.GetChildrenByType<FilterNode>().Any())
				foreach (FilterNode currNode in node.GetChildrenByType<FilterNode>())
				{
					// Each non-blank filter condition is trimmed and ends with a semicolon. The
					// free-form Conditions text is appended last, trimmed but without a semicolon.
					if (!string.IsNullOrEmpty(currNode.DataGeneratorCondition.Trim()))
						builder.AppendLine($"{currNode.DataGeneratorCondition.Trim()};");
				}
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Trim()))
				builder.AppendLine(Conditions.Trim());
			return builder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<VariableDefAttribute> GetDynamicVariables()
		{
			// The variable identities come from the GridRecordsToShow and GridRecordsOffset
			// values, and their names are made unique per grid with the internal name.
			yield return new VariableDefAttribute(GridRecordsToShow, VariableVisibilityType_Enum.Private, $"GR_Limit_{InternalName}", true);
			yield return new VariableDefAttribute(GridRecordsOffset, VariableVisibilityType_Enum.Private, $"GR_Offset_{InternalName}", true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<VariableDefinition> GetDataProviderParameterVariables()
		{
			foreach (var param in GetDataProviderParameters(this))
			{
				// Only parameters whose value is a variable reference, starting with "&", produce
				// a variable. Literal parameter values produce none.
				if (param.Value.StartsWith("&"))
					yield return param.Attribute;
			}
			// A top summary adds a Boolean IsSummaryInfo variable to the data provider parameters.
			if (SummaryLocation == SummaryLocation_Enum.Top)
				yield return new VariableDefinition("&IsSummaryInfo", new VariableType(new TypeDescriptor(DataTypeId.Boolean)));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<VariableDefinition> GetDataProviderCustomizableParameterVariables()
		{
			foreach (var param in GetCustomizableParameters(this))
			{
				if (param.Value.StartsWith("&"))
					yield return param.Attribute;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			bool loadCountVariable = false;
			bool loadRowVariable = false;
			// The SDT variable is declared only for SDT grids, where GridSDT is set.
			bool sdtVariable = GridType == GridType_Enum.SDTGrid;
			bool dataProviderSdtItem = GridType == GridType_Enum.DataProviderGrid;

			if (RequiresPagingVariables())
			{
				loadCountVariable = true;
				loadRowVariable = true;
			}
			// These three variables are declared for every grid type.
			yield return new FormVariable(VariableVisibilityType_Enum.Public, typeof(IntegerDataType), "IsGroup", "0", true);
			yield return new FormVariable(VariableVisibilityType_Enum.Public, typeof(BooleanDataType), "IsSummaryInfo", "False", true);
			yield return new FormVariable(VariableVisibilityType_Enum.Private, typeof(BooleanDataType), $"PageError_{InternalName}",null, true);
			// Data provider grids also get Previous_ and Next_ varchar variables with a "False"
			// default, plus the ItemSelected flag.
			if(DataProvider != null)
			{
				yield return new FormVariable(VariableVisibilityType_Enum.Public, typeof(VarcharDataType), $"Previous_{InternalName}", "False", true);
				yield return new FormVariable(VariableVisibilityType_Enum.Public, typeof(VarcharDataType), $"Next_{InternalName}", "False", true);
				yield return new FormVariable(VariableVisibilityType_Enum.Private, typeof(BooleanDataType), ItemSelected, true, $"ItemSelected_{InternalName}");
			}
			if (sdtVariable || loadCountVariable || loadRowVariable || dataProviderSdtItem)
			{
				if (sdtVariable)
				{
					// GridSDT is non-null here, because sdtVariable is true only when GridType is
					// SDTGrid, which requires GridSDT.
					yield return new FormVariable(VariableVisibilityType_Enum.Private, GridSDT.GetSDTUDTSpecification(), SDTVariable, true, $"{InternalName}_SDT");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType = GridType;
			// Paging variables are needed for the grid types whose loading is counted in generated
			// code. SDTGrid and WithBaseTable grids return false.
			return gridType == GridType_Enum.WithoutBaseTable 
				|| gridType == GridType_Enum.WithoutBaseTableForEachInfered
				|| gridType == GridType_Enum.DataProviderGrid ;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool RequiresSearchVariables()
		{
			FiltersNode node = GetChildByType(typeof(FiltersNode)) as FiltersNode;
			// Search variables are required only when filters are always visible and at least one
			// filter exists.
			return (node != null) && (node.VisualizationMode == VisualizationModeEnum.Always) && node.GetChildrenByType<FilterNode>().Any();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool RequiresSearchAction()
		{
			FiltersNode node = GetChildByType(typeof(FiltersNode)) as FiltersNode;
			// A search action is required whenever filters are shown on demand, even if no filter
			// nodes exist.
			return (node != null) &&
					(node.VisualizationMode == VisualizationModeEnum.OnDemand);
		}
	}
}
