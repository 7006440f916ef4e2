/*
 * Emits generated script lines into a StringBuilder for a grid node and lists the variables,
 * runtime-selectable columns and export objects the grid contributes.
 * AppendSpecificGridRefreshCode is the refresh entry point: it may sync the selected order, may
 * call the grid configuration subroutine, then writes header and cell class setup, and finally has
 * each child column, action and action group write its conditional row class code for RowClass.
 * Generated identifiers come from GetName, called with logical keys such as those the class
 * attributes pair with {InternalName} templates. The two enumerators share one early-exit guard,
 * and export helpers are looked up per report type in ExportGenerators.
 */
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Framework.Transactions;
using Artech.Core.UI;
using Artech.Core.WinForms;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Entities.DynForms.Web;
using Artech.Genexus.Common.Entities.Variables;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Enums;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.CommonEditors;
using Jalnora.SELDAZO.ObjectDesigner.CommonEditors.UI;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Template;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.OnlineDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Data;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Infrastructure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Infrastructure.SecuritySettings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Infrastructure.Theme;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Infrastructure.UISettings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Defines the node Grid.
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("SelectColumns", ControlType_Enum.GeneXusControl, ControlVisibilityType_Enum.Hidden, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Deprecated, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "{InternalName}.OnLineActivate", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.GeneXusControl, ControlVisibilityType_Enum.Hidden, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.GeneXusControl, ControlVisibilityType_Enum.Hidden, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.GeneXusControl, ControlVisibilityType_Enum.Hidden, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.GeneXusControl, ControlVisibilityType_Enum.Hidden, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.GeneXusControl, ControlVisibilityType_Enum.Hidden, "Export_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'E_SelectColumns({InternalName})'", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.GeneXusControl, ControlVisibilityType_Enum.Hidden, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.GeneXusControl, ControlVisibilityType_Enum.Hidden, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Hidden, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Hidden, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Hidden, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Hidden, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Hidden, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Hidden, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Hidden, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Hidden, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Hidden, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Hidden, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Hidden, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Writes the row-class code for the refresh event. When row selection is on, the
		// ItemSelected column gets the theme title class, joined to rowClass when it is non-empty.
		// Then every action group, action, attribute, variable and SDT variable writes its own
		// code for the same rowClass, in that order. Actions and groups are read from the
		// GridColumnsNode children, while attributes and variables come from the GridAttributes,
		// GridVariables and GridSDTVariables collections.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, String rowClass)
		{
            List<string> expressions;
            string condition;

            if (ShouldIncludeRowSelection())
            {
                expressions = new List<string>();
                // The title class setting is read from the WebPanelDesignerSettings of the owning
                // FormDesignerPart, so Part must be a FormDesignerPart or the cast throws.
                expressions.Add(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().UIDefaultThemeClassTitle);

                if (!string.IsNullOrEmpty(rowClass))
                {
                    expressions.Add(rowClass);
                }

                // Each expression is wrapped in parentheses and joined with a generated
                // concatenation of a literal space. Example: title class T and rowClass R give
                // "(T) + !\" \" + (R)", while an empty rowClass gives just "(T)".
                condition = string.Join(" + !\" \" + ", expressions.Select(exp =>  "(" + exp + ")").ToArray());
                sb.AppendLine("&" + this.GetName("ItemSelected") + ".ColumnClass = " + condition);
            }

            foreach (var iActionGroup in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>())
            {
                iActionGroup.AppendConditionalRowClassesInitializationCode(sb, rowClass);
            }

            foreach (var iAct in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
            {
                iAct.AppendConditionalRowClassesInitializationCode(sb, rowClass);
            }

            foreach (AttributeNode attribute in GridAttributes.OfType<AttributeNode>())
            {
                attribute.AppendConditionalRowClassesInitializationCode(sb, rowClass);
            }

            foreach (VariableNode intVariable in GridVariables.OfType<VariableNode>())
            {
                intVariable.AppendConditionalRowClassesInitializationCode(sb, rowClass);
            }

            foreach (var genVariable in GridSDTVariables.OfType<SDTVariableNode>())
            {
                genVariable.AppendConditionalRowClassesInitializationCode(sb, rowClass);
            }
        }

		// Returns true when the grid itself has conditional row classes, or when any direct child
		// of cols holds a non-empty ConditionalClasses set. Only attributes, SDT variables and
		// non-builtin variables are checked; builtin variables and actions are ignored here.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 		private Boolean HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses() || cols.Children.Any(tn => (tn is AttributeNode && (tn as AttributeNode).ConditionalThemeClasses != null && !((tn as AttributeNode).ConditionalThemeClasses).ConditionalClasses.IsEmpty()) || 
													 		 (tn is SDTVariableNode && (tn as SDTVariableNode).ConditionalThemeClasses != null && !((tn as SDTVariableNode).ConditionalThemeClasses).ConditionalClasses.IsEmpty()) ||
													    	 (tn is VariableNode && !(tn as VariableNode).IsBuiltin && (tn as VariableNode).ConditionalThemeClasses != null && !((tn as VariableNode).ConditionalThemeClasses).ConditionalClasses.IsEmpty())))
				return true;
			return false;
		}

		// All three conditions are checked in order, so a missing ConditionalRowClasses object or
		// a null inner set both count as "no row classes" instead of throwing.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 		private Boolean HasConditionalRowClasses()
		{
            return (ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty());
		}

		// methods
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// This runs only when the order-by user control is generated. It copies the current
			// ordering value into the SelectedOrderBy variable for this grid.
			if (ShouldGenerateOrderByUserControl())
				sb.AppendLine("&" + this.GetName("SelectedOrderBy") + " = &" + this.GetName("OrderedBy"));

			// This emits a Do call to the grid configuration subroutine, named through the
			// ApplyGridConfiguration key.
			if (ShouldGenerateGridConfiguration())
				sb.AppendLine("Do " + this.GetName("ApplyGridConfiguration"));

			// Header and cell class setup is written first, and the row-class assignments for
			// RowClass follow it in the same refresh block.
			AppendConditionalRowClassesInitializationCode(sb);
			AppendChildConditionalClassCodeForRowClass(sb, RowClass);
		}
		
		// Writes nothing unless HasConditionalRowOrCellClasses finds some conditional class.
		// Otherwise it sets the ItemSelected header class when selection is on, then lets each
		// column child write its initialization code. The order is attributes, variables, SDT
		// variables, actions, then action groups, which differs from the order used for row
		// classes.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
            GridColumnsNode GridColumns = GetChildByType<GridColumnsNode>();

            if (HasConditionalRowOrCellClasses(GridColumns))
            {
                if (ShouldIncludeRowSelection())
                {
                    // Unlike the ColumnClass expression in
                    // AppendChildConditionalClassCodeForRowClass, the header class is written as a
                    // StyleClass: literal rather than as an expression.
                    sb.AppendLine("&" + this.GetName("ItemSelected") + ".ColumnHeaderClass = StyleClass:" + ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().UIDefaultThemeClassTitle);
                }

                foreach (var intAttribute in GridColumns.GetChildrenByType<AttributeNode>())
                {
                    intAttribute.AppendInitializationCode(sb);
                }

                foreach (var intVariable in GridColumns.GetChildrenByType<VariableNode>())
                {
                    intVariable.AppendInitializationCode(sb);
                }

                foreach (var genVariable in GridColumns.GetChildrenByType<SDTVariableNode>())
                {
                    genVariable.AppendInitializationCode(sb);
                }

                foreach (var intAction in GridColumns.GetChildrenByType<ActionNode>())
                {
                    intAction.AppendInitializationCode(sb);
                }

                foreach (var intActionGroup in GridColumns.GetChildrenByType<ActionGroupNode>())
                {
                    intActionGroup.AppendInitializationCode(sb);
                }
            }
        }
        
		// Replaces the ItemSelected title with a raw HTML checkbox. TitleFormat is set to 1 first,
		// and the onClick handler calls checkallgrid with the ItemSelected name quoted. The format
		// argument {0} fills both the variable name and the script argument, while {1} is
		// string.Empty, so the class attribute is rendered empty.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", this.GetName("ItemSelected")));
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetName("ItemSelected"), string.Empty));
		}
		
		// interface methods
		/// <summary>
        /// Gets a list of the Varables associated to the object
        /// </summary>
        /// <returns>List of variables</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 		public IEnumerable<VariableDefinition> GetVariables()
		{
			// The metadata variable definitions are built by GridExtensionsHelper from this node
			// and its Model.
			return GridExtensionsHelper.DefineGridMetadataVariables(this, base.Model);
		}

		/// <summary>
		/// Obtains a list of FormVariables.
		/// </summary>
		/// <returns>FormVariables list.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 		public override System.Collections.Generic.IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
            // No form variables are produced for an SDGrid model, for a Transaction whose type
            // name equals "GeneXusSecurity" (a case-sensitive compare), for a builtin grid, or
            // when the containing model's GUID matches Constants.GenericComboGUID (a
            // case-insensitive compare). Because this is an iterator, the check runs only when
            // enumeration starts.
            if (Model is SDGrid || (Model is Transaction && string.Compare(((Transaction)Model).Type.Name, "GeneXusSecurity") == 0) || IsBuiltin || string.Compare(varPart.ContainingModel.GUIDString, Constants.GenericComboGUID, true) == 0)
            {
                yield break;
            }

			// The grid's own VariableName is always yielded first once the guard passes.
			var iVar = new FormVariable(VariableName);
			yield return iVar;

			// Only builtin actions produce a visibility variable, and ExportCSV is skipped even
			// when builtin. Each name is the VisibleActionVariable name plus a member. Example: if
			// GetName yields V and the action's ActionVisibleVariableName is Insert, the variable
			// is "V.Insert".
			foreach (var intAction in GridActions)
			{
				if (intAction.IsBuiltin == false || intAction.ActionType == ActionType_Enum.ExportCSV)
				{
					continue;
				}
				var action = new FormVariable(this.GetName("VisibleActionVariable") + "." + intAction.ActionVisibleVariableName);
				yield return action;
			}

			// Action groups follow the same pattern: only builtin groups yield a member of the
			// VisibleActionVariable structure, named from ActionGrpVisibleVariableName.
			foreach (var intActinGroup in GridActionGroups)
			{
				if (intActinGroup.IsBuiltin == false)
				{
					continue;
				}
				var actionGrp = new FormVariable(this.GetName("VisibleActionVariable") + "." + intActinGroup.ActionGrpVisibleVariableName);
				yield return actionGrp;
			}
		}

		// Uses the same exclusions as GetVariables, but reads the containing model from this.Part
		// rather than from a parameter. Actions that opt in through
		// ShouldGenerateRuntimeColumnSelectionColumns are wrapped as GridColumn first, and
		// opted-in action groups are wrapped after them.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 		public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
		{
			if (Model is SDGrid ||
				(Model is Transaction && string.Compare(((Transaction)Model).Type.Name, "GeneXusSecurity") == 0) ||
				IsBuiltin ||
				string.Compare(this.Part.ContainingModel.GUIDString, Constants.GenericComboGUID, true) == 0)
			{
				yield break;
			}
			foreach (var intAction in GridActions)
			{
				if (intAction.ShouldGenerateRuntimeColumnSelectionColumns())
				{
					yield return new Jalnora.SELDAZO.Common.CommonGenerationHelpers.GridColumn(intAction);
				}
			}

            foreach (var intActionGroup in GridActionGroups)
			{
				if (intActionGroup.ShouldGenerateRuntimeColumnSelectionColumns())
				{
					yield return new Jalnora.SELDAZO.Common.CommonGenerationHelpers.GridColumn(intActionGroup);
                }
            }
        }

		/// <summary>
        /// FreezeGridColumnTitles
        /// </summary>
 		public override string FreezeGridColumnTitles
		{
			// Resolves the name of the hidden container control declared as
			// FreezeColumnTitlesControlContainer.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetName("FreezeColumnTitlesControlContainer");
			}
		}

		/// <summary>
        /// FreezeGridColumnTitleVariableName
        /// </summary>
 		public override string FreezeGridColumnTitleVariableName
		{
			// Resolves the name of the hidden variable declared as FreezeColumnTitles.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetName("FreezeColumnTitles");
			}
		}

		/// <summary>
        /// IsExportSupported
        /// </summary>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 		public bool IsExportSupported()
		{
			// Export is supported only when the part's WebFormNode uses WebFormGenerator and the
			// grid type is WithBaseTable or WithoutBaseTableForEachInfered. Any other grid type
			// returns false, whatever generator is in use.
			return ((Part.FindGeneratorByType<WebFormNode>() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebFormGenerator && 
					(GridType == BaseGridNode.GridType_Enum.WithBaseTable || GridType == BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			// Flattens the objects produced by every export generator into one sequence, which is
			// evaluated lazily by SelectMany.
			return this.ExportGenerators.List.SelectMany(ie => ie.GetGeneratedObjects());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 		public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
		{
			// The export generator is looked up by report type. When that lookup gives null, the
			// method returns null instead of a helper, so callers must handle a null result.
			ImportExportGenerator exportGenerator = this.ExportGenerators[exportAction];
			if(exportGenerator == null)
				return null;
			return exportGenerator.BaseReportHelper;
		}
	}
}
