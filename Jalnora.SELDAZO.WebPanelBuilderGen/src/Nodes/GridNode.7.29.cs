/*
 * The GridNode partial class is a "Grid" node in a web panel design. Its attributes declare the
 * variables, controls and events generated per grid, named from the node's InternalName. The
 * methods shown give the generator three things: the export generator, the form variables the grid
 * needs, and the columns exposed at runtime. GetAllColumns lists the fixed columns first. It then
 * adds hideable columns only when GetAllowRuntimeColumnSelectionValue allows it, and that check
 * also looks at the prompt type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Proxies;
using Artech.Architecture.UI.Framework.Evaluation;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.ContextMenu.Grids;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Eval;
using Artech.UI.SELDAZO.Wizards.Grids.Pages;
using BuilderGenerator.UI;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.Variable;
using Jalnora.SELDAZO.Common.General;
using Jalnora.SELDAZO.Common.Report;
using LanviRa.Utils;
using Artech.Common.Resources.Interfaces;
using LanviRa.Resources;
using Artech.Common.Properties;
using Artech.Common;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.CodeParsing;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name template embeds {InternalName}, so every grid on a panel gets its own names. For
	// example, a grid named Orders yields GridTotal_Orders, OrderByUC_Orders and the event
	// 'Export_Orders'.
	[VariableDef("GridTotal",
				VariableVisibilityType_Enum.Conditional,
				"GridTotal_{InternalName}", true)]
	[NodeDefinition("Grid", false,
                    @"LanviRa.Resources.Icons, Grid", typeof(Icons),
	                InternalNameVisible = true, InternalNameDescription = "Name",
	                CaptionProperties = "InternalName",
	                ManagesChildrenSet = true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Conditional, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Conditional, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Panel, ControlVisibilityType_Enum.Conditional,
		"ColumnFilterSections_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Conditional, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Conditional, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Conditional, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Conditional, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Conditional, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Conditional, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Conditional,
		"Export_{InternalName}", false)]
	[MethodDef("HideShowColumns",
				MethodType_Enum.Auxiliar,
				MethodVisibilityType_Enum.Conditional,
				"'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine",
				MethodType_Enum.Auxiliar,
				MethodVisibilityType_Enum.Public,
				"'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent",
				MethodType_Enum.Event,
				MethodVisibilityType_Enum.Conditional,
				"{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns",
				MethodType_Enum.Event,
				MethodVisibilityType_Enum.Conditional,
				"'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick",
				MethodType_Enum.Event,
				MethodVisibilityType_Enum.Conditional,
				"OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Panel, ControlVisibilityType_Enum.Conditional,
		"OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Panel, ControlVisibilityType_Enum.Conditional,
		"GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Panel, ControlVisibilityType_Enum.Conditional,
		"GridFiltersUC_{InternalName}", false)]
	[MethodDef("ExportEvent",
				MethodType_Enum.Event,
				MethodVisibilityType_Enum.Conditional,
				"'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView",
				MethodType_Enum.Event,
				MethodVisibilityType_Enum.Private,
				"'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Panel, ControlVisibilityType_Enum.Conditional,
		"SELDAZOSelectColumns{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGenerateObject, IGrid
	{
		#region IGenerateObject implementation

		// This is an iterator with a single element, so ExportGenerator is read only when a caller
		// enumerates the result.
		public IEnumerable<IObjectGenerator> GetParts()
		{
			yield return ExportGenerator;
		}

		#endregion

		#region IVariablesGenerator implementation

		// The varPart argument is not used. The sequence is SortCurrentPage, Filtro,
		// GridFirstRecordOnPage, the Set variable when totals are shown, and CurrentPageToGo.
		// Because this is an iterator, the Context.Model lookups below run only during
		// enumeration, once per enumeration.
		public IEnumerable<FormVariable> GetVariables(string varPart)
		{
			// SortCurrentPage is created with IsPublic set to false, unlike the variables that
			// follow, which keep their defaults.
			yield return new FormVariable("SortCurrentPage", "SortCurrentPage") { IsPublic = false };
			
			// Filtro is a local structure of SDT type. Its attribute comes from the "Filtro"
			// server part of the object described by DynamicFilterEvaluator.DataSourceName, taken
			// as a VariableDefinition.
			VariableNode gridCurrentVar = new VariableNode("Filtro");
			gridCurrentVar.WorkWithDefinition = "DynFilter.Filter";
			gridCurrentVar.Name = "Filtro";
			gridCurrentVar.Kind = VariableKind.LocalStructure;
			var gridCurrentVarVariableObj = Context.Model.GetServerPart(new OriginatorPartDesignator(ObjectDescriptor.GetObjectDescriptor(KBObject.Instance, DynamicFilterEvaluator.DataSourceName), "Filtro"));
			gridCurrentVar.Type = eDBType.SDT;
			gridCurrentVar.Attribute = GetVariableAttribute(gridCurrentVarVariableObj as VariableDefinition);
			// DataAssignment.None is set explicitly so this variable gets no data assignment.
			gridCurrentVar.DataAssignment = Jalnora.Genexus.Common.DataAssignment.None;
			yield return new FormVariable(gridCurrentVar);
			
			// This follows the same pattern as Filtro, but reads the "GridFirstRecordOnPage"
			// server part of the same data source object.
			VariableNode gridFirstRecordVar = new VariableNode("GridFirstRecordOnPage");
			gridFirstRecordVar.WorkWithDefinition = "DynFilter.Filter";
			gridFirstRecordVar.Name = "GridFirstRecordOnPage";
			gridFirstRecordVar.Kind = VariableKind.LocalStructure;
			var gridFirstRecordVarVariableObj = Context.Model.GetServerPart(new OriginatorPartDesignator(ObjectDescriptor.GetObjectDescriptor(KBObject.Instance, DynamicFilterEvaluator.DataSourceName), "GridFirstRecordOnPage"));
			gridFirstRecordVar.Type = eDBType.SDT;
			gridFirstRecordVar.Attribute = GetVariableAttribute(gridFirstRecordVarVariableObj as VariableDefinition);
			gridFirstRecordVar.DataAssignment = Jalnora.Genexus.Common.DataAssignment.None;
			yield return new FormVariable(gridFirstRecordVar);

			// The node's Set is emitted as a variable only when the show-totals setting is on.
			// Otherwise this step adds nothing.
			if (GetShowTotalsValue())
				yield return new FormVariable(this.Set);

			// Length 6 on a numeric type allows page numbers up to 999999.
			VariableNode varPageNumber = new VariableNode();
			varPageNumber.Name = "CurrentPageToGo";
			varPageNumber.Type = eDBType.NUMERIC;
			varPageNumber.Length = 6;
			yield return new FormVariable(varPageNumber);
		}

		// This always returns false, whatever varPart is.
		public bool UpdateVariables(string varPart)
		{
			return false;
		}

		#endregion

		#region IGrid implementation
		
		// Fixed columns come first, in their own order. Hideable columns follow in the order of
		// the GridColumnsNode children, not the order of the hideable lists.
		public IEnumerable<ICustomizableColumn> GetAllColumns()
		{
			foreach (ICustomizableColumn column in GetFixedColumns())
				yield return column;

			// When runtime column selection is not allowed, the caller gets only the fixed
			// columns.
			if (!GetAllowRuntimeColumnSelectionValue())
				yield break;

			GridColumnsNode gridColumns = GetChildByType<GridColumnsNode>();

			IEnumerable<AttributeNode> hideableAttributes;
			IEnumerable<VariableNode> hideableVariables;
			IEnumerable<SDTVariableNode> hideableSDTVariables;
			// The three out sequences are filled together. Each Contains call below checks a child
			// against the matching sequence.
			GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDTVariables);
				
			// Each child is tested against all three node types. A child that is none of them, or
			// is not in the matching hideable list, is skipped.
			foreach (var node in gridColumns.Children)
			{
				AttributeNode columnAttribute = node as AttributeNode;
				if (columnAttribute != null && hideableAttributes.Contains(columnAttribute))
					yield return columnAttribute;
				
				VariableNode columnVariable = node as VariableNode;
				if (columnVariable != null && hideableVariables.Contains(columnVariable))
					yield return columnVariable;
					
				SDTVariableNode columnSdtVariable = node as SDTVariableNode;
				if (columnSdtVariable != null && hideableSDTVariables.Contains(columnSdtVariable))
					yield return columnSdtVariable;
			}
		}

		// An Invisible prompt type turns runtime column selection off, whatever the underlying
		// property holds. GetAllColumns relies on this check.
		public bool GetAllowRuntimeColumnSelectionValue()
		{
			if (GetPromptType().Equals(PromptType.Invisible))
				return false;
				
			return GetAllowRuntimeColumnSelection();
		}
		#endregion
	}
}
