/*
 * Generates text for the event code, subroutines and settings-saving code of one grid in a
 * designer tree, driven by the node's properties and its GridColumnsNode child. The class
 * attributes declare the variables, methods and controls the grid owns. Each method marked
 * BaseDesignerNodeMethodImplementer returns a code body, or null when its feature is switched off.
 * Column selection and settings saving both rely on GetHideableColumns to choose the columns whose
 * visibility the user may change. The collection properties turn the Columns/... selections of
 * child elements into fresh typed collections for the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Framework.Properties;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Architecture.UI.Framework.State;
using Artech.Architecture.UI.Framework.Collections;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Packaging;
using Artech.Architecture.Language.Packaging;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.UDM;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using KnowledgeBaseLanguage = Artech.Architecture.Language.Provider.Language;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name pattern embeds {InternalName}, so two grids on one panel get separate names, e.g.
	// a grid named Orders gets GridColumns_Orders and GridColumns_Orders is never shared with
	// another grid.
	[VariableDef("GridTotal", VariableVisibilityType.Internal, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType.Internal, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType.Internal, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType.Internal, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType.Internal, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType.Internal, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType.Internal, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType.Internal, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType.Internal, "ExcelFileName_{InternalName}", true)]
	[MethodDef("HideShowColumns", MethodType.Prefix, MethodVisibilityType.Internal, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType.Prefix, MethodVisibilityType.KBObject, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType.Post, MethodVisibilityType.Internal, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType.Post, MethodVisibilityType.Internal, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType.Post, MethodVisibilityType.Internal, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType.Post, MethodVisibilityType.Internal, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType.Post, MethodVisibilityType.External, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("OrderByUC", ControlType.Internal, ControlVisibilityType.Internal, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType.Internal, ControlVisibilityType.Internal, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType.Internal, ControlVisibilityType.Internal, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType.Internal, ControlVisibilityType.Internal, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType.Internal, ControlVisibilityType.Internal, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType.Internal, ControlVisibilityType.Internal, "Export_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet=true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// Emits code only when runtime column selection is on and at least one column is hideable,
		// e.g. for InternalName Grid1 it returns a popup call with "Grid1" followed by refresh.
		[BaseDesignerNodeMethodImplementerAttribute("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (GetAllowRuntimeColumnSelectionValue())
			{
				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);
				// The three sequences are lazy Where queries, so each IsEmpty call re-runs its
				// filter over the children.
				if(!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty())
				{
					StringBuilder sb = new StringBuilder();
					sb.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.InternalName);
					sb.Append("refresh\n");
					return sb.ToString();
				}
			}
			return null;
		}

		// Returns an empty, non-null body under the same two-flag condition that
		// GenerateOnLineActivateEventCode uses, since that method emits a Do of this subroutine.
		[BaseDesignerNodeMethodImplementerAttribute("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if (AllowSelection && GenerateOnLineActivateEvent)
			{
				return String.Empty;
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementerAttribute("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if (AllowSelection && GenerateOnLineActivateEvent)
			{
				// Builds "Do " plus whatever name GetMethod returns for the subroutine, rather
				// than hard-coding it.
				return String.Format("Do {0}", this.GetMethod("OnLineActivateSubroutine"));
			}
			return null;
		}
			
		// Only SwitchToGridView is handled here, and it yields null when the content options combo
		// is hidden; every other method falls through to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.UID.Equals("SwitchToGridView"))
			{
				if (!this.ShowContentOptionsComboInUI)
					return null;

				return GenerateSwitchGridViewCode();
			}
			return base.GetMethod(method);
		}
		
		// Returns null when the grid has no GridColumnsNode child; otherwise
		// Grid.AddSwitchGridViewCode appends code for the content view options this grid allows.
		public string GenerateSwitchGridViewCode()
		{
			var gridColumnsNode = this.GetChildByType<GridColumnsNode>();
			if(gridColumnsNode!=null)
			{
				StringBuilder sb = new StringBuilder();
				Grid.AddSwitchGridViewCode(gridColumnsNode, this.InternalName, Grid.GetAvailableContentViewOptions(this), sb);
				return sb.ToString();
			}
			return null;
		}

		// Base code is appended first, so grid-specific statements follow it in the generated
		// body.
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			base.AppendSpecificSaveSettingsCode(sb);
			if (this.GetAllowRuntimeColumnSelectionValue())
			{
				// Assumes the parent is a WebFormNode: with any other parent, webform is null and
				// the GetVariable calls below throw.
				WebFormNode webform = this.ParentNode as WebFormNode;
				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);

				if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty())
				{
					// The available columns are loaded before the saved column list is read and
					// changed.
					sb.AppendLine("Do " + GetMethod("LoadAvailableColumns"));

					// The format arguments are used out of order: {1} is the grid name and {0} the
					// collection variable.
					sb.AppendLine(String.Format("SELDAZOLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", webform.GetVariable("GridColumns"), this.InternalName));
					sb.AppendLine(String.Format("For &{0} In &{1}", webform.GetVariable("GridColumn"), webform.GetVariable("GridColumns")));
					sb.AppendLine("\tDo Case");

					// Each hideable column gets a Case that copies its visibility variable into
					// ShowAttribute. Attributes match on their bare name, variables on "&" plus
					// the name (e.g. &Total), and SDT variables on "SDT:" plus the name.
					foreach (AttributeNode attNode in hideableAtts)
					{
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"{0}\"", attNode.Name, webform.GetVariable("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", attNode.GetVariable("IsVisibleVariable"), webform.GetVariable("GridColumn")));
					}
					foreach (VariableNode varNode in hideableVars)
					{
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"&{0}\"", varNode.Name, webform.GetVariable("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", varNode.GetVariable("IsVisibleVariable"), webform.GetVariable("GridColumn")));
					}
					foreach (SDTVariableNode sdtNode in hideableSDTVars)
					{
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", sdtNode.Name, webform.GetVariable("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", sdtNode.GetVariable("IsVisibleSDTVariable"), webform.GetVariable("GridColumn")));
					}

					sb.AppendLine("\t\tEndCase");

					sb.AppendLine("EndFor");
					// The list is saved only after every matching column has been updated, and
					// HideShowColumns then applies the new visibility.
					sb.AppendLine(String.Format("SELDAZOSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", webform.GetVariable("GridColumns"), this.InternalName));
					sb.AppendLine(String.Format("Do {0}", GetMethod("HideShowColumns")));
				}
			}		
		
			// Both conditions must hold before the chosen order is restored from the saved
			// settings variable.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine("&" + GetVariable("SelectedOrderBy") + " = &" + GetVariable("GridSettingsOrderedBy"));
			}
		}

	    // Requires a GridColumnsNode child, because childContainer is used without a null check. A
	    // column is hideable when its visibility is user-controlled and it has no VisibilityOwner.
	    public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			var childContainer = this.GetChildByType<GridColumnsNode>();
			hideableAtts = childContainer.GetChildrenByType<AttributeNode>().Where(att => att.VisibilityControlledByUser && att.VisibilityOwner.IsNull);
			hideableSDTVars = childContainer.GetChildrenByType<SDTVariableNode>().Where(var => var.VisibilityControlledByUser && var.VisibilityOwner.IsNull);
			// SDTVariableNode is a subtype of VariableNode, so SDT variables are excluded here to
			// keep them out of both lists.
			hideableVars = childContainer.GetChildrenByType<VariableNode>().Where(var => var.VisibilityControlledByUser && !(var is SDTVariableNode) && var.VisibilityOwner.IsNull);
		}

		// Every Combo under Columns is initialized for the Load event with empty and null
		// arguments, and each result is appended as one line.
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize action in SelectElements("Columns/Combo"))
				sb.AppendLine(action.Initialize(String.Empty, Event_Type.Load, null, null));
		}

		// Each get builds a new collection, so callers never share one instance. The typed foreach
		// casts each selected element, so an element of another type would throw
		// InvalidCastException.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode node in SelectElements("Columns/Variable"))
					variables.Add(node);
				return variables;
			}
		}

		// Same pattern as GridVariables, for SDT variable columns.
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> sdtVariables = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode node in SelectElements("Columns/SDTVariable"))
					sdtVariables.Add(node);
				return sdtVariables;
			}
		}

		// Same pattern as GridVariables, for attribute columns.
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> atts = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode node in SelectElements("Columns/Attribute"))
					atts.Add(node);
				return atts;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> grdActions = new BaseCollection<IInitialize>();
				// Actions and combos are gathered with a single union selection, in the order
				// SelectElements returns them.
				foreach (IInitialize node in this.SelectElements("Columns/Action | Columns/Combo"))
					grdActions.Add(node);
				return grdActions;
			}
		}
		
		// Always true, which tells the base class that this grid type handles order selection
		// inside the grid.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}
		
		// Writes row class code only when conditional row or cell classes exist. With row classes,
		// each condition becomes a Case that passes its class, and Otherwise passes null. Without
		// row classes, a single call with null covers every row.
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode gridColumnsNode = this.GetChildByType<GridColumnsNode>();
			if (this.HasConditionalRowOrCellClasses(gridColumnsNode))
			{
				if (this.HasConditionalRowClasses())
				{
					sb.AppendLine("Do Case");
					foreach (var cl in this.ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + cl.Condition);
						this.AppendChildConditionalClassCodeForRowClass(sb, cl.Class);
					}
					sb.AppendLine("Otherwise");
					this.AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					this.AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}
	}
}
