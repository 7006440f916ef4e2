/*
 * Defines a grid node for a web panel builder. It exposes the grid's column children as typed
 * collections and appends generated source lines into StringBuilders. The class attributes declare
 * per-grid variables, controls and methods whose names come from templates keyed on the node's
 * internal name. Each collection is rebuilt on every access by selecting child elements under
 * "Columns". AppendSpecificSaveSettingsCode runs the base code first, then emits lines that load
 * the stored grid configuration, copy column visibility and freeze settings into it, and save it
 * back; it uses ShouldGenerateRuntimeColumnSelection to decide which columns are hideable.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Common.Collections;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Interop;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.GXplorer.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types.Action;
using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template below embeds {InternalName}, so grids with different internal names get
	// different generated variable, control and method names.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]

	[VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType_Enum.File, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType_Enum.File, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataColumn", VariableVisibilityType_Enum.File, "GridMetadataColumn_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataActionGroup", VariableVisibilityType_Enum.File, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDefAttribute("GridMetadata", VariableVisibilityType_Enum.File, "GridMetadata_{InternalName}", true)]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.File, "GridOrders_{InternalName}", true)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.File, "GridOrder_{InternalName}", true)]
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.File, "ExcelErr_{InternalName}", true)]
	[VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.File, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.File, "SelectedOrderBy_{InternalName}", true)]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.File, "ExcelFileName_{InternalName}", true)]

	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Grid, ControlVisibilityType_Enum.InsideClass, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Grid, ControlVisibilityType_Enum.InsideClass, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Grid, ControlVisibilityType_Enum.InsideClass, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Grid, ControlVisibilityType_Enum.InsideClass, "Export_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Grid, ControlVisibilityType_Enum.InsideClass, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Grid, ControlVisibilityType_Enum.InsideClass, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Grid, ControlVisibilityType_Enum.InsideClass, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Grid, ControlVisibilityType_Enum.InsideClass, "ExtendedGridUC_{InternalName}", false)]

	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.File, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.File, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InsideClass, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.File, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.File, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.File, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.File, "'Export_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.File, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.File, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.File, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.File, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "'ToggleContentView_{InternalName}'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// A new collection is built on each get, so adding to or removing from the
				// returned collection never changes the node's children.
				BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();
				// The foreach casts each selected element to VariableNode, so any element of
				// another type under this path would throw InvalidCastException.
				foreach (VariableNode var in this.SelectElements("Columns/Variable"))
				{
					gridVariables.Add((IGridVariableNode)var);
				}
				return gridVariables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// Rebuilt on each access, like GridVariables, from the SDTVariable children under
				// Columns.
				BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode var in this.SelectElements("Columns/SDTVariable"))
				{
					gridSDTVariables.Add((IGridSDTVariableNode)var);
				}
				return gridSDTVariables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				// Rebuilt on each access from the Attribute children under Columns; the foreach
				// cast throws for any element that is not an AttributeNode.
				BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode att in this.SelectElements("Columns/Attribute"))
				{
					gridAttributes.Add((IGridAttributeNode)att);
				}
				return gridAttributes;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
				// The form's generator choice decides how action groups are treated. With the
				// Server generator, an ActionGroup under Columns is added as one item. With any
				// other generator, the group itself is left out and each Action inside it is
				// added, together with the Actions directly under Columns.
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Server)
				{
					inGridActions.AddRange(this.SelectElements("Columns/Action | Columns/ActionGroup").Cast<IInitialize>());
				}
				else
					inGridActions.AddRange(this.SelectElements("Columns/Action | Columns/ActionGroup/Action").Cast<IInitialize>());

				return inGridActions;
			}
		}

		// Overrides the base to report true unconditionally for every grid node.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode gColumns = this.GetChildByType<GridColumnsNode>();
			// Nothing is appended unless some row or cell of the columns has conditional classes.
			if (this.HasConditionalRowOrCellClasses(gColumns))
			{
				// With row classes, a case block is emitted. For classes A and B the output is "Do
				// Case", "Case A", the child code for A, "Case B", the child code for B,
				// "Otherwise", the child code for null, "EndCase".
				if (this.HasConditionalRowClasses())
				{
					base.AppendLine(sb, "Do Case");
					foreach (ConditionalThemeClass ctc in ConditionalRowClasses.ConditionalClasses)
					{
						// ConditionalThemeClass is converted to its string form with an explicit
						// cast, both for the case condition and for the child code lookup.
						this.AppendLine(sb, "Case " + (string)ctc);
						AppendChildConditionalClassCodeForRowClass(sb, (string)ctc);
					}
					this.AppendLine(sb, "Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);
					base.AppendLine(sb, "EndCase");
				}
				else
				{
					// Cell classes without row classes need no case block; only the code for the
					// null row class is emitted.
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Only ActionGroups directly under Columns are initialized, in document order, for the
			// Load event, with an empty first argument and null for the others.
			foreach (IInitialize gridAction in this.SelectElements("Columns/ActionGroup"))
			{
				sb.Append(gridAction.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}

		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// The base code is appended first, so its lines come before the configuration lines
			// below.
			base.AppendSpecificSaveSettingsCode(sb);

			if (this.ShouldGenerateGridConfiguration())
			{
				WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;

				#region Load stored settings
				if (this.ShouldGenerateAllowRuntimeColumnSelection())
					this.AppendLine(sb, @"Do " + this.GetPropertyValueString("LoadAvailableColumns"));
				// The program name, the grid's name and identity as a literal, and the form-level
				// configuration variable are passed to the load call.
				this.AppendLine(sb, @"SELDAZOLoadGridConfiguration.Call(&Pgmname, !""" + this.GetInternalNameAndIdentity() + "\", &" + webForm.GetPropertyValueString("GridConfiguration") + ")");

				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				// Because of short-circuit evaluation, the hideable column lists are computed only
				// when runtime column selection is allowed; the out values are used only inside
				// this block.
				if (this.GetAllowRuntimeColumnSelectionValue() && this.ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
				{
					// Loops over the stored configuration's columns and sets each hideable
					// column's ShowAttribute from that column's visibility variable.
					this.AppendLine(sb, @"For &" + webForm.GetPropertyValueString("GridColumn") + " In &" + webForm.GetPropertyValueString("GridConfiguration") + ".GridColumns");
					this.AppendLine(sb, "\tDo Case");
					foreach (AttributeNode col in hideableAtts)
					{
						// Attribute keys are the bare identifier, so an attribute Price matches
						// the key "Price".
						this.AppendLine(sb, "\tCase &" + webForm.GetPropertyValueString("GridColumn") + ".AttributeName = !\"" + GetIdentifier(col) + "\"");
						this.AppendLine(sb, "\t\t&" + webForm.GetPropertyValueString("GridColumn") + ".ShowAttribute = &" + col.GetPropertyValueString("IsVisibleVariable"));
					}
					foreach (VariableNode col in hideableVars)
					{
						// Variable keys get a "&" prefix, so a variable Total matches "&Total" and
						// cannot collide with an attribute of the same name.
						this.AppendLine(sb, "\tCase &" + webForm.GetPropertyValueString("GridColumn") + ".AttributeName = !\"&" + GetIdentifier(col) + "\"");
						this.AppendLine(sb, "\t\t&" + webForm.GetPropertyValueString("GridColumn") + ".ShowAttribute = &" + col.GetPropertyValueString("IsVisibleVariable"));
					}
					foreach (SDTVariableNode col in hideableSDTVars)
					{
						// SDT variable keys get an "SDT:" prefix and use the IsVisibleSDTVariable
						// property rather than IsVisibleVariable.
						this.AppendLine(sb, "\tCase &" + webForm.GetPropertyValueString("GridColumn") + ".AttributeName = !\"SDT:" + GetIdentifier(col) + "\"");
						this.AppendLine(sb, "\t\t&" + webForm.GetPropertyValueString("GridColumn") + ".ShowAttribute = &" + col.GetPropertyValueString("IsVisibleSDTVariable"));
					}
					this.AppendLine(sb, "\t\tEndCase");
					this.AppendLine(sb, @"EndFor");
				}
				#endregion

				if (this.FreezeColumnTitles == FreezeColumnTitlesEnum.True)
				{
					// The freeze setting is copied into the configuration before the save call
					// below, so it is stored together with the column visibility.
					this.AppendLine(sb, "&" + webForm.GetPropertyValueString("GridConfiguration") + ".FreezeColumnTitles = &" + this.GetPropertyValueString("FreezeColumnTitles"));
				}

				#region Store configuration settings
				// The save is emitted last so that it stores every value assigned above.
				this.AppendLine(sb, @"SELDAZOSaveGridConfiguration.Call(&Pgmname, !""" + this.GetInternalNameAndIdentity() + "\",&" + webForm.GetPropertyValueString("GridConfiguration") + ", True)");
				#endregion
			}

			// The selected order is copied from the grid settings only when both the order-by user
			// control and the order-by UI are generated.
			if (this.ShouldGenerateOrderByUserControl() && this.ShouldGenerateOrderByUI())
			{
				this.AppendLine(sb, @"&" + this.GetPropertyValueString("SelectedOrderBy") + " = &" + this.GetPropertyValueString("GridSettingsOrderedBy"));
			}
		}

		public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			// Where is deferred, so these filters run again each time a caller enumerates the out
			// sequences, not only here.
			hideableAtts = this.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.ShouldGenerateRemovable() && att.IsColumnVisible());
			// Variables must also not be computed to count as hideable; attributes and SDT
			// variables need only be removable and visible.
			hideableVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.ShouldGenerateRemovable() && !var.IsPropertyComputed() && var.IsColumnVisible());
			hideableSDTVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.ShouldGenerateRemovable() && var.IsColumnVisible());
			// Returns true as soon as any of the three lists has an item. For example, no hideable
			// attributes and one removable, visible, non-computed variable gives true; all three
			// empty gives false.
			if (hideableAtts.IsEmpty())
			{
				if (hideableVars.IsEmpty())
				{
					return !hideableSDTVars.IsEmpty();
				}
			}
			return true;
		}

		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// As an iterator, this looks up the columns node only when enumeration starts, not at
			// the call, and yields every SDT variable column, whatever its removable or visible
			// state.
			foreach (SDTVariableNode col in this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>())
			{
				yield return col;
			}
		}
	}
}
