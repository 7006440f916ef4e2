/*
 * Builds the generator-side text for a grid node: it appends generated statements to
 * StringBuilders for the grid's refresh, such as the order-by sync, the grid-configuration call
 * and conditional row and cell classes. It also yields the form variables the grid needs, decides
 * whether export is offered, and exposes export object generators and report helpers. The refresh
 * path runs in a fixed sequence (AppendSpecificGridRefreshCode, then conditional-class
 * initialization, then per-child class code), while the variable and method names it emits come
 * from the logical keys declared in the class attributes, each templated with the node's
 * InternalName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Design;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Properties;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.EnhancedListControl;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Work.WebPanelGenerator;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Types;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.CommonGeneration.Helpers.Grid;
using Jalnora.SELDAZO.CommonGeneration.Helpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.Grid;
using Jalnora.SELDAZO.Common.Editors.TypeEditors;
using Jalnora.WebPanel.Common.Enums;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    	// Each attribute maps a logical key (first argument) to a generated name template; keys
    	// such as "SelectedOrderBy", "ApplyGridConfiguration" or
    	// "FreezeColumnTitlesControlContainer" are the ones passed to GetVariableName,
    	// GetMethodName and GetControlName below, and {InternalName} keeps names unique when
    	// several grids share one panel.
    	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet=true)]
	[MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.StaticSection, "'Export_{InternalName}'", true)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Global, "SelectedOrderBy_{InternalName}", true)]
	[ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Global, "ImportFromCsvControl_{InternalName}")]
	[ControlDefAttribute("ExportToCsvControl", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Global, "ExportToCsv_{InternalName}")]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.StaticSection, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDefAttribute("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.StaticSection, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Global, "ColumnFilterSections_{InternalName}")]
	[ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Global, "FreezeColumnTitlesContainer_{InternalName}")]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Global, "ExtendedGridUC_{InternalName}")]
	[MethodDefAttribute("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.StaticSection, "'ExportToCsv_{InternalName}'", true)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Global, "GridOrder_{InternalName}", true)]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Global, "GridOrders_{InternalName}", true)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Global, "SELDAZOSelectColumns{InternalName}")]
	[MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "'ToggleContentView_{InternalName}'", true)]
	[VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.Global, "FreezeColumnTitles_{InternalName}", true)]
	[MethodDefAttribute("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.StaticSection, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.StaticSection, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Global, "Export_{InternalName}")]
	[VariableDefAttribute("GridMetadata", VariableVisibilityType_Enum.Global, "GridMetadata_{InternalName}", true)]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Global, "ExcelFileName_{InternalName}", true)]
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Global, "ExcelErr_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType_Enum.Global, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType_Enum.Global, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataColumn", VariableVisibilityType_Enum.Global, "GridMetadataColumn_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataActionGroup", VariableVisibilityType_Enum.Global, "GridMetadataActionGroup_{InternalName}", true)]
	[MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.StaticSection, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.StaticSection, "{InternalName}.OnLineActivate", true)]
	[MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.StaticSection, "'E_SelectColumns({InternalName})'", true)]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.StaticSection, "'E_HideShowColumns({InternalName})'", true)]
	[ControlDefAttribute("ExtendedGridUC", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Global, "ExtendedGridUC_{InternalName}")]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		
		#region Private (Appends Code to Load and Refresh Methods)

		// Emits conditional-class statements for one row class: first the selection column's
		// class, then one call per child in this order: action groups and actions under the
		// columns node, then the GridAttributes, GridVariables and GridSDTVariables collections.
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			List<string> expressions;
			string expression;
			
			// The selection column always gets the designer's selection class; a non-empty
			// rowClass is added after it so both classes apply.
			if (ShouldIncludeRowSelection())
			{
				expressions = new List<string>();
				expressions.Add(((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).SelectionColumnClass);

				if (!String.IsNullOrEmpty(rowClass))
				{
					expressions.Add(rowClass);
				}

				// Each value is quoted and joined with a generated space literal; e.g. selection
				// class Sel and rowClass Odd give "Sel" + !" " + "Odd", while an empty rowClass
				// leaves just "Sel".
				expression = String.Join(" + !\" \" + ", expressions.Select(x => "\"" + x + "\"").ToArray());
				
				// The emitted statement assigns the joined expression to the ColumnClass of the
				// ItemSelected variable.
				sb.AppendLine("&" + GetVariableName(("ItemSelected")) + ".ColumnClass = " + expression);
			}
			
			foreach(ActionGroupNode actiongroup in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>())
			{
				AppendCondtionalClassCode(sb, actiongroup, rowClass);
			}
			
			foreach(ActionNode action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				AppendCondtionalClassCode(sb, action, rowClass);
			}
			
			foreach(AttributeNode attribute in GridAttributes.OfType<AttributeNode>())
			{
				AppendCondtionalClassCode(sb, attribute, rowClass);
			}
			
			foreach(VariableNode variable in GridVariables.OfType<VariableNode>())
			{
				AppendCondtionalClassCode(sb, variable, rowClass);
			}
			
			foreach(SDTVariableNode variable in GridSDTVariables.OfType<SDTVariableNode>())
			{
				AppendCondtionalClassCode(sb, variable, rowClass);
			}
		}

		// Reports whether any conditional class exists, returning true at once when row classes
		// are set; otherwise it scans only the direct children of cols and stops at the first
		// attribute, variable or SDT variable whose ConditionalClasses is not empty.
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			bool hasConditionalClass = false;
			
			if (HasConditionalRowClasses())
			{
				return true;
			}
			
			// Children of other types are skipped, and an empty cols yields false.
			foreach (BaseDesignerNode child in cols)
			{
				if (child as AttributeNode != null && !((ConditionalThemeClasses)(child as AttributeNode)).ConditionalClasses.IsEmpty())
				{
					hasConditionalClass = true;
					break;
				}

				if (child as VariableNode != null && ((ConditionalThemeClasses)(child as VariableNode)).ConditionalClasses.IsEmpty() == false)
				{
					hasConditionalClass = true;
					break;
				}

				if (child as SDTVariableNode != null && ((ConditionalThemeClasses)(child as SDTVariableNode)).ConditionalClasses.IsEmpty() == false)
				{
					hasConditionalClass = true;
					break;
				}
			}
			return hasConditionalClass;
		}

		// Both the ConditionalRowClasses object and its inner collection are null-checked, so a
		// missing setting counts as no row classes.
		private bool HasConditionalRowClasses()
		{
			return (this.ConditionalRowClasses != null && this.ConditionalRowClasses.ConditionalClasses != null && !this.ConditionalRowClasses.ConditionalClasses.IsEmpty());
		}
		#endregion // Append To Refresh and Load Code
		
		#region Internal (STRUCTURE EXTENSIBILITY)
		// Appends grid-specific refresh statements in this order: copy OrderedBy into
		// SelectedOrderBy, call ApplyGridConfiguration, initialize conditional classes, then hand
		// the data-refresh code to AddCodeToRefreshEvent.
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				// Only emitted when the order-by user control is generated, keeping its selected
				// value in line with the grid's current order.
				sb.AppendLine("&" + this.GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("OrderedBy"));
			}
			if (ShouldGenerateGridConfiguration())
			{
				sb.AppendLine("Do " + GetMethodName("ApplyGridConfiguration"));
			}
			AppendConditionalRowClassesInitializationCode(sb);
			AddCodeToRefreshEvent(sb, GetDoDataRefreshCode());
		}

		// Emits per-column conditional-class initialization, but only when
		// HasConditionalRowOrCellClasses finds at least one row or cell class; otherwise nothing
		// is appended.
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode cols;
			cols = GetChildByType<GridColumnsNode>();

			if (HasConditionalRowOrCellClasses(cols))
			{
				if (ShouldIncludeRowSelection())
				{
					// Here the header class is written as a StyleClass: reference, unlike the
					// quoted string expression built for row classes.
					sb.AppendLine("&" + GetVariableName("ItemSelected") + ".ColumnHeaderClass = StyleClass:" + ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).SelectionColumnClass);
				}

				// Children are visited by type: attributes, variables, SDT variables, actions,
				// then action groups, using the overload without a row class.
				foreach (AttributeNode attribute in cols.GetChildrenByType<AttributeNode>())
				{
					AppendCondtionalClassCode(sb, attribute);
				}
				foreach (VariableNode variable in cols.GetChildrenByType<VariableNode>())
				{
					AppendCondtionalClassCode(sb, variable);
				}
				foreach (SDTVariableNode variable in cols.GetChildrenByType<SDTVariableNode>())
				{
					AppendCondtionalClassCode(sb, variable);
				}
				foreach (ActionNode action in cols.GetChildrenByType<ActionNode>())
				{
					AppendCondtionalClassCode(sb, action);
				}
				foreach (ActionGroupNode actiongroup in cols.GetChildrenByType<ActionGroupNode>())
				{
					AppendCondtionalClassCode(sb, actiongroup);
				}
			}
		}

		// Emits the check-all header for the selection column: TitleFormat is set to 1 and the
		// Title becomes an HTML checkbox.
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			sb.AppendLine("&{0}.TitleFormat = 1".FormatWith(GetVariableName("ItemSelected")));
            // {0} is filled twice with the ItemSelected variable name, once as the variable and
            // once quoted inside the checkallgrid call; {1} receives string.Empty, so the
            // checkbox's class attribute is empty.
            sb.AppendLine("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'".FormatWith(GetVariableName("ItemSelected"), string.Empty));
		}		

		#endregion
		
		#region IVariablesDefinitionGenerator Members
		// Metadata variable definitions come wholly from
		// GridExtensionsHelper.DefineGridMetadataVariables for this node and Model.
		public IEnumerable<VariableDefinition> GetVariables()
		{
			return Jalnora.SELDAZO.Common.Helpers.GridExtensionsHelper.DefineGridMetadataVariables(this, Model);
		}

		#endregion


		#region IVariablesGenerator Members

		// Yields the base class's variables first, then seven variables added on every call
		// (column order, error message, Excel file name and the grid metadata structures), then
		// variables tied to optional features.
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			foreach (FormVariable fv in base.GetVariables(varPart))
			{
				yield return fv;
			}

			yield return new FormVariable(GetControlName("SelectedColumnOrder"), "object:List Of StructureNameReferenced:BlackList {Id:,BlacklistType:}", false);
			yield return new FormVariable(GetControlName("ErrorMesasge"), "object:GeneXusUI.SELDAZOErrorMessage", false);
			yield return new FormVariable(GetControlName("ExcelFileName"), "character(300)", false);
			// The type string describes a list of grid metadata entries, each holding counts, a
			// freeze flag, a list of column groups and a list of columns with layout and type
			// fields.
			yield return new FormVariable(GetControlName("GridMetadata"), "object:List of StructureNameReferenced:SerializableGridMetadata {ID:,VisibleColumnsCount:,FreezeColumnTitles:,CompoundFieldsCount:,ColumnGroups:List of StructureNameReferenced:SerializableColumnGroup {LocalId:,Id:,Title:},Columns:List of StructureNameReferenced:SerializableGridMetadataColumn {LocalId:,Id:,Title:,Order:,Hide:,Format:,Description:,Len:,Signed:,Dec:,Type:,FreezeColumnTitle:,Class:,GroupId:,IsAttribute:,IsSDTVariable:}}", false);
			yield return new FormVariable(GetControlName("GridMetadataColumnGroup"), "structure:SerializableColumnGroup {}", false);
			yield return new FormVariable(GetControlName("GridMetadataColumn"), "structure:SerializableGridMetadataColumn {}", false);
			yield return new FormVariable(GetControlName("GridMetadataActionGroup"), "structure:SerializableGridMetadataColumn {}", false);

			// The GridOrder and GridOrders variables appear only with the order-by user control,
			// matching the guard in AppendSpecificGridRefreshCode.
			if (ShouldGenerateOrderByUserControl())
			{
				yield return new FormVariable(GetControlName("GridOrder"), "object:GeneXus.Programs.genexususerexperience.BlackList", false);
				yield return new FormVariable(GetControlName("GridOrders"), "object:List Of StructureNameReferenced:BlackList {Id:,BlacklistType:}", false);
			}

			if (ShouldGenerateSelectColumnsCode())
			{
				yield return new FormVariable(GetControlName("SelectColumns"), "object:GXUserControl", false);
			}

			// The boolean FreezeColumnTitles variable is declared only when the freeze-titles
			// control is generated.
			if(ShoudlGenerateFreezeColumnTitlesControl())
			{
				yield return new FormVariable(GetControlName("FreezeColumnTitles"), "boolean", false);
			}
		}
		
		// The empty sequence means this grid offers no columns for runtime column selection.
		public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
		{
			yield break;
		}

		// Returns the generated name of the container control that holds the freeze-titles option.
		public override string FreezeGridColumnTitles
		{
			get
			{
				return GetControlName("FreezeColumnTitlesControlContainer");
			}
		}
		
		// Returns the generated name of the boolean that holds the freeze-titles state.
		public override string FreezeGridColumnTitleVariableName
		{
			get
			{
				return GetVariableName("FreezeColumnTitles");
			}
		}	
		#endregion

		// Export is supported only when the root web form uses the Client generator and the grid
		// is WithBaseTable or WithoutBaseTableForEachInfered; any other combination gives false.
		public bool IsExportSupported()
		{
			return ((this.FormDesignerPart.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.Client && (GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered));
		}

		#region IGenerateObject Members

		// Flattens the generated objects of every export generator, in list order, into one
		// sequence.
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			return this.ExportGenerators.List.SelectMany(ie => ie.GetGeneratedObjects());
		}

		// Looks up the generator registered for the report type; if none exists it returns null,
		// otherwise it casts the entry to ImportExportGenerator and returns its BaseReportHelper,
		// so an entry of another type throws InvalidCastException.
		public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
		{
			object helper = ExportGenerators[exportAction];
			if (helper == null)
				return null;
			else
				return ((ImportExportGenerator)helper).BaseReportHelper;
		}
		

		#endregion
	}

}
