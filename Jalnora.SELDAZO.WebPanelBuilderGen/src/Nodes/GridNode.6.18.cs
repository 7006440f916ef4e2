/*
 * Generates procedural source for a grid placed on a web form, by writing lines into a
 * StringBuilder. The class-level attributes declare the events, subroutines, controls and
 * variables the grid contributes, and each name is templated on the node's InternalName.
 * AppendSpecificSaveSettingsCode writes code that loads the stored grid configuration, copies each
 * hideable column's visibility flag into it, optionally sets title freezing, and saves it back.
 * ShouldGenerateRuntimeColumnSelection supplies the hideable columns it uses. The collection
 * properties and AppendSpecificLoadCode pull typed children from the "Columns" subtree, and the
 * load code emits per-row conditional class handling.
 */
using System;
using Artech.Common.Helpers.Validation;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common.Generator;
using LanviRa.Resources;
using System.Text;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Drawing.Design;
using Jalnora.SELDAZO.Common.Interop;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.UITypeEditors;
using Artech.Genexus.Common.UITypeEditors;
using LanviRa.Utils.General.Names;
using Artech.Common.IO;
using Jalnora.SELDAZO.Common.VariousUITypeEditors;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region METHODS_DEF

	// Each name template embeds {InternalName}, so every grid node gets its own event and
	// subroutine names; OrderByUCClick and ColumnOrderChanged bind to events of the
	// ExtendedGridUC_{InternalName} control rather than to user events.
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]    
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    #endregion

    #region CONTROLS_DEF    
    [ControlDef("SelectColumns", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    #endregion

    #region VARIABLES_DEF
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]		
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]		
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]		
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]		
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]		
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]		
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]		
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	#endregion

	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public partial class GridNode : Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// The base class's save code is written first, so the grid-specific lines follow it in
			// the emitted block.
			base.AppendSpecificSaveSettingsCode(sb);

			// Nothing about the configuration is written unless grid configuration is enabled; the
			// order-by copy below does not depend on this check.
			if (this.ShouldGenerateGridConfiguration())
			{
                // The form's root node supplies the names of the configuration and column
                // variables used in every emitted line of this block.
                WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;

                if (this.ShouldGenerateAllowRuntimeColumnSelection())
                {
                    // The available columns are loaded before the stored configuration is read, so
                    // the loop below can match against them.
                    sb.AppendLine("Do " + LoadAvailableColumns);
                }

                // {0} is the configuration variable and {1} is the grid's InternalName, written as
                // a quoted literal. With configuration variable GridConfiguration and grid Grid1
                // this gives K2BLoadGridConfiguration.Call(&Pgmname, !"Grid1",
                // &GridConfiguration).
                sb.AppendLine(StringUtil.Format("K2BLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})", webFormNode.GridConfiguration, this.InternalName));

                if (this.GetAllowRuntimeColumnSelectionValue())
                {
                    IEnumerable<AttributeNode> hideableAtts;
                    IEnumerable<VariableNode> hideableVars;
                    IEnumerable<SDTVariableNode> hideableSDTVars;

                    // The Do Case loop is emitted only when at least one column can be hidden;
                    // otherwise an empty Do Case would be written.
                    if (this.ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
                    {
                        // The emitted loop visits every stored column and assigns ShowAttribute
                        // from the matching visibility variable.
                        sb.AppendLine("For &" + webFormNode.GridColumn + " In &" + webFormNode.GridConfiguration + ".GridColumns");
                        sb.AppendLine("\tDo Case");

                        foreach (AttributeNode att in hideableAtts)
                        {
                            // Plain attributes are matched by their bare name, for example Case
                            // &GridColumn.AttributeName = !"CustomerName".
                            sb.AppendLinef("\tCase &{1}.AttributeName = !\"{0}\"", att.AttributeName, webFormNode.GridColumn);
                            sb.AppendLinef("\t\t&{1}.ShowAttribute = &{0}", att.IsVisibleVariable, webFormNode.GridColumn);
                        }

                        foreach (VariableNode var in hideableVars)
                        {
                            // Variables are matched with an "&" prefix (!"&Total"), which keeps
                            // them apart from an attribute of the same name.
                            sb.AppendLinef("\tCase &{1}.AttributeName = !\"&{0}\"", var.AttributeName, webFormNode.GridColumn);
                            sb.AppendLinef("\t\t&{1}.ShowAttribute = &{0}", var.IsVisibleVariable, webFormNode.GridColumn);
                        }
                                
                        foreach (SDTVariableNode var in hideableSDTVars)
                        {
                            // SDT variables are matched with an "SDT:" prefix and take their flag
                            // from IsVisibleSDTVariable instead of IsVisibleVariable.
                            sb.AppendLinef("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.AttributeName, webFormNode.GridColumn);
                            sb.AppendLinef("\t\t&{1}.ShowAttribute = &{0}", var.IsVisibleSDTVariable, webFormNode.GridColumn);
                        }
                        sb.AppendLine("\t\tEndCase");
                        sb.AppendLine("EndFor");
                    }
                }

                // Freezing is written into the configuration only when the user chooses it at
                // runtime, taking the value from the per-grid FreezeColumnTitles_{InternalName}
                // variable.
                if (FreezeColumnTitles == FreezeColumnTitlesEnum.UserDecides)
                {
                    sb.AppendLine("&" + webFormNode.GridConfiguration + ".FreezeColumnTitles = &FreezeColumnTitles_" + this.InternalName);
                }

                // The configuration is saved only after every change above has been applied, so
                // the order load, modify, save must be kept.
                sb.AppendLine(StringUtil.Format("K2BSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)", webFormNode.GridConfiguration, this.InternalName));
			}

            // The selected sort order is refreshed from the stored settings order only when both
            // the order-by user control and an order-by UI are generated.
            if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
            {
                sb.AppendLine("&" + SelectedOrderBy + " = &" + GridSettingsOrderedBy);
            }
		}

		// Returns true when any attribute, variable or SDT variable column can be hidden at
		// runtime, and returns the three filtered sequences for the caller to iterate.
		public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			// A column qualifies only if it overrides the grid-level runtime column selection
			// setting and allows hiding.
			hideableAtts = base.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => (att.AllowRuntimeColumnSelectionOverride && att.AllowHidingAtRuntime));
			// Variables also shown in data blocks are excluded, so they never get a visibility
			// case.
			hideableVars = base.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => (var.AllowRuntimeColumnSelectionOverride && !var.IsVarOrSDTInDataBlocks && var.AllowHidingAtRuntime));
			// The Where results are deferred, so they are evaluated again when the caller iterates
			// them after this method returns.
			hideableSDTVars = base.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => (var.AllowRuntimeColumnSelectionOverride && var.AllowHidingAtRuntime));

			return !hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty();
        }

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Only ActionGroup nodes directly under Columns contribute initialization code, using
			// an empty prefix and the Load event type.
			foreach (IInitialize node in this.SelectElements("Columns/ActionGroup"))
			{
				sb.Append(((IInitialize)node).Initialize(string.Empty, Event_Type.Load));
			}
		}

		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// Of the grid's SDT variables, only those that are both multirow and SDT are yielded,
			// in child order.
			foreach (var sdtVar in this.GridSDTVariables)
			{
				if (sdtVar.IsMultirow && sdtVar.IsSDT)
					yield return sdtVar;
			}
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// A new collection is built on every read, so changes to it do not affect the
				// node's children.
				BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode var in this.SelectElements("Columns/Variable"))
					gridVariables.Add((IGridVariableNode)var);

				return gridVariables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode var in this.SelectElements("Columns/SDTVariable"))
					gridSDTVariables.Add((IGridSDTVariableNode)var);

				return gridSDTVariables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> gridVariables = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode var in this.SelectElements("Columns/Attribute"))
					gridVariables.Add((IGridAttributeNode)var);

				return gridVariables;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
                var gridActions = new BaseCollection<IInitialize>();
                // The V2 form generator handles action groups as units, so the groups themselves
                // are included. Other generators get the individual actions inside each group.
                if (((this.FormDesignerPart.RootElement as WebFormNode)).WebFormGenerator == WebFormGenerators_Enum.V2)
                {
                    // The "|" path is a union: direct Column actions plus ActionGroup nodes.
                    gridActions.AddRange(this.SelectElements("Columns/Action | Columns/ActionGroup").Cast<IInitialize>());
                }
                else
                {
                    gridActions.AddRange(this.SelectElements("Columns/Action | Columns/ActionGroup/Action").Cast<IInitialize>());
                }
                return gridActions;
			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			// This grid type always handles order selection itself, overriding the base behaviour.
			return true;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode sampleColumnsNode = this.GetChildByType<GridColumnsNode>();			

			// Nothing is emitted unless some row or cell has conditional classes.
			if (HasConditionalRowOrCellClasses(sampleColumnsNode))
			{
				if (HasConditionalRowClasses())
				{
					// Each row-class condition becomes one Case. With two conditions the output is
					// Case c1, Case c2, Otherwise, EndCase, and the child cell code is repeated
					// under each branch.
					sb.AppendLine("Do Case");

					foreach (ConditionalThemeClass cc in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + cc.Condition);
						AppendChildConditionalClassCodeForRowClass(sb, cc.ClassName);
					}
					sb.AppendLine("Otherwise");

					// The Otherwise branch passes null as the row class, so only the cell-level
					// classes are applied.
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					// Without row classes, the cell-level code is emitted once with no row class
					// and no Do Case wrapper.
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}		
	}
}
