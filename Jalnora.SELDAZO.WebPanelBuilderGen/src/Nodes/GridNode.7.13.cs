/*
 * The GridNode partial class registers a grid node type, together with the controls, variables and
 * events that are generated for each grid. It also supplies the form variables that the grid needs
 * on its panel. GetAppVariables is a lazy iterator that yields variables in a fixed order: grid
 * column variables first, then the order-by variables, then the variables wanted by each enabled
 * export or import generator, and finally the freeze-titles flag. Each variable is built on the
 * same VariablesPart and given a default description before its type is set.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using Artech.Architecture.Common.Constants;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Components;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Dialogs;
using Jalnora.SELDAZO.Common.Web;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name pattern in these attributes contains {InternalName}, so each grid on a panel gets
	// its own controls, variables and events. ExtendedGridUC and OrderByUC use the same pattern,
	// so for a grid named Orders both resolve to ExtendedGridUC_Orders.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Name", InternalNameVisible = true, CaptionProperties="InternalName", ManagesChildrenSet=true)] 
	[ControlDef("ExportControl", ControlType_Enum.PanelRaiser, ControlVisibilityType_Enum.Visible, "Export_{InternalName}")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Visible, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Visible, "GridOrder_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Visible, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Visible, "GridMetadata_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Visible, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Visible, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Visible, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Visible, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Visible, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Visible, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Visible, "SelectedOrderBy_{InternalName}", true)]
	
	[MethodDef("ExportEvent",MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Export_{InternalName}'",true)]
	[MethodDef("OrderByUCClick",MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "ExtendedGridUC_{InternalName}.OrderByChanged",true)]
	[MethodDef("ColumnOrderChanged",MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "ExtendedGridUC_{InternalName}.ColumnOrderChanged",true)]

	[MethodDef("ExportToCsvEvent",MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'ExportToCsv_{InternalName}'",true)]
	[MethodDef("SwitchToGridView",MethodType_Enum.Event, MethodVisibilityType_Enum.Capturable, "'ToggleContentView_{InternalName}'",true)]
	[MethodDef("ApplyGridConfiguration",MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'E_ApplyGridConfiguration({InternalName})'",true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Invisible,"'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible,"{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles",MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'E_ApplyFreezeColumnTitles({InternalName})'",true)]
	[MethodDef("SelectColumns",MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'E_SelectColumns({InternalName})'",true)]
	[MethodDef("HideShowColumns",MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'E_HideShowColumns({InternalName})'",true)]

	[ControlDef("SelectColumns", ControlType_Enum.PanelRaiser, ControlVisibilityType_Enum.Visible, "K2BSelectColumns{InternalName}")]
	[ControlDef("ExtendedGridUC", ControlType_Enum.PanelRaiser, ControlVisibilityType_Enum.Visible, "ExtendedGridUC_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.PanelRaiser, ControlVisibilityType_Enum.Visible, "FreezeColumnTitlesContainer_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.PanelRaiser, ControlVisibilityType_Enum.Visible, "ExtendedGridUC_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.PanelRaiser, ControlVisibilityType_Enum.Visible, "ColumnFilterSections_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.PanelRaiser, ControlVisibilityType_Enum.Visible, "ExportToCsv_{InternalName}")]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.PanelRaiser, ControlVisibilityType_Enum.Visible, "ImportFromCsvControl_{InternalName}")]

	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'ImportFromCsv_{InternalName}'", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
		// Because this method uses yield, none of its checks run when it is called.
		// ShouldGenerateOrderByUserControl, the generator list and the column lookup are all
		// evaluated during enumeration, and each new enumeration creates fresh Variable objects.
		public IEnumerable<FormVariable> GetAppVariables(VariablesPart varPart)
		{
			// Column variables come from GetGridColumnVariables and are passed through unchanged,
			// ahead of every variable this method builds itself.
			foreach (FormVariable gridVariable in GetGridColumnVariables(varPart))
			{
				yield return gridVariable;
			}
			// SelectedOrderBy depends only on the order-by check, so it is yielded for every web
			// form generator, not just Angular.
			if (ShouldGenerateOrderByUserControl())
			{
				Variable selectedOrderBy = (Variable)LanviRa.Utils.Variables.SetDefaultDescription(new Variable(varPart));
				// VARCHAR is assigned after SetDefaultDescription, which means the returned object
				// is the one that gets typed and yielded.
				selectedOrderBy.Type = eDBType.VARCHAR;
				yield return new FormVariable(selectedOrderBy, "SelectedOrderBy");
			}
			// The SDT-typed order variables are added only for the Angular_11_14_3 generator, and
			// only when the order-by control is generated. ShouldGenerateOrderByUserControl is
			// called a second time here rather than reusing the earlier result.
			if (this.RootNode.WebFormGenerator == WebFormGenerators_Enum.Angular_11_14_3 && ShouldGenerateOrderByUserControl())
			{
				Variable gridOrders = (Variable)LanviRa.Utils.Variables.SetDefaultDescription(new Variable(varPart));
				// The SDT is resolved by name against the designer model, so these variables
				// depend on a type called K2BGridOrders being present there.
				LanviRa.Utils.Variables.SetSdtType(FormDesignerPart.Model, "K2BGridOrders", gridOrders);
				yield return new FormVariable(gridOrders, "GridOrders");

				Variable gridOrder = (Variable)LanviRa.Utils.Variables.SetDefaultDescription(new Variable(varPart));
				// GridOrder is typed as the item of the K2BGridOrders collection, so it can hold
				// one entry of GridOrders.
				LanviRa.Utils.Variables.SetSdtType(FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", gridOrder);
				yield return new FormVariable(gridOrder, "GridOrder");
			}

			//Parameters for the ImportExport generators that need to be added to the caller object
			foreach (var impExpGenerator in ExportGenerators.List)
			{
				// A disabled generator contributes no variables to the caller object, even if it
				// declares some.
				if (!impExpGenerator.Enabled)
				{
					continue;
				}
				// Each CallerObjectVariables entry is a pair made of a definition and a collection
				// flag.
				foreach (var callerObjVariable in impExpGenerator.CallerObjectVariables)
				{
					LanviRa.Utils.VariableDefinition varToAdd;
					bool isCollection;
					(varToAdd, isCollection) = callerObjVariable;
					// A default description is set first, and CopyFromDefinition then fills the
					// new variable from the generator's definition.
					Variable gxvarToAdd = (Variable)LanviRa.Utils.Variables.SetDefaultDescription(new Variable(varPart));
					LanviRa.Utils.Variables.CopyFromDefinition(varToAdd, gxvarToAdd);
					// The definition's Name is used as the variable's name, and isCollection is
					// passed on so the form variable can be declared as a collection.
					yield return new FormVariable(gxvarToAdd, varToAdd.Name, isCollection);
				}
			}

			// The freeze-titles flag is yielded last, after all export and import variables.
			if (ShouldHaveFreezeColumnTitlesControl())
			{
				Variable freezeColumnTitles = (Variable)LanviRa.Utils.Variables.SetDefaultDescription(new Variable(varPart));
				// Boolean is assigned here, matching the on/off state of freezing the column
				// titles.
				freezeColumnTitles.Type = eDBType.Boolean;
				yield return new FormVariable(freezeColumnTitles, "FreezeColumnTitles");
			}
		}
	}
}
