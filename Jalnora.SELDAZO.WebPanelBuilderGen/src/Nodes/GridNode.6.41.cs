/*
 * Generates script code fragments for a grid node of a web panel: its class attributes declare the
 * variables, controls and methods the grid contributes, and the methods tagged with
 * BaseDesignerNodeMethodImplementer, or matched by name in GetMethod, return the code text for
 * them or null when the matching option is off. GetHideableColumns is the shared filter of column
 * children that decides both whether the SelectColumns event gets a body and which columns the
 * save-settings code stores. The collection properties rebuild their results from the Columns
 * children on every read, so callers see the current tree and not a cached copy.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Attribute = System.Attribute;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each Def attribute pairs a logical name, used later with GetAttributeValue or GetMethod,
	// with a name template containing {InternalName}; methods marked AddToBeginning or AddToEnd
	// state where their generated text is placed.
	[ControlDefAttribute("GridFiltersUC", ControlType_Enum.ControlReferenced, ControlVisibilityType_Enum.VisibleAlways, "GridFiltersUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.VisibleAlways, "ExcelErr_{InternalName}", true)]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.VisibleAlways, "ExcelFileName_{InternalName}", true)]
	[VariableDefAttribute("GridTotal", VariableVisibilityType_Enum.VisibleAlways, "GridTotal_{InternalName}", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.VisibleAlways, "GridColumns_{InternalName}", true)]
	[VariableDefAttribute("GridTotals", VariableVisibilityType_Enum.VisibleAlways, "GridTotals_{InternalName}", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.VisibleAlways, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.AddToBeginning, MethodVisibilityType_Enum.VisibleAlways, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.AddToBeginning, MethodVisibilityType_Enum.NotVisible, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.AddToBeginning, MethodVisibilityType_Enum.VisibleAlways, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.AddToBeginning, MethodVisibilityType_Enum.VisibleAlways, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDefAttribute("GridTotalsUC", ControlType_Enum.ControlReferenced, ControlVisibilityType_Enum.VisibleAlways, "GridTotalsUC_{InternalName}", false)]
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.ControlReferenced, ControlVisibilityType_Enum.VisibleAlways, "ColumnFilterSections_{InternalName}", false)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.ControlReferenced, ControlVisibilityType_Enum.VisibleAlways, "K2BSelectColumns{InternalName}", false)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.ControlReferenced, ControlVisibilityType_Enum.VisibleAlways, "OrderByUC_{InternalName}", false)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.VisibleAlways, "SelectedOrderBy_{InternalName}", true)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.VisibleAlways, "GridOrder_{InternalName}", true)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.ControlReferenced, ControlVisibilityType_Enum.VisibleAlways, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.AddToEnd, MethodVisibilityType_Enum.VisibleWhenGenerated, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.AddToEnd, MethodVisibilityType_Enum.VisibleAlways, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.VisibleAlways, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.AddToBeginning, MethodVisibilityType_Enum.VisibleAlways, "{InternalName}.OnLineActivate", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Produces the SelectColumns event body: a popup call keyed by the panel's &Pgmname and
		// this grid's name, followed by refresh so the grid redraws with the chosen columns.
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			StringBuilder whereToAdd = null;
			IEnumerable<AttributeNode> hideableAtts;
			IEnumerable<VariableNode> hideableVars;
			IEnumerable<SDTVariableNode> hideableSDTVars;

			// With runtime column selection off, or with grid settings handling columns, no body
			// is generated at all.
			if (!AllowRuntimeColumnSelection || UsesGridSettings)
				return null;

			whereToAdd = new StringBuilder();

			GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);

			// Even when selection is allowed, a grid with no hideable attribute, variable or SDT
			// variable yields null rather than a popup with nothing to choose.
			if (hideableAtts.IsEmpty() && hideableVars.IsEmpty() && hideableSDTVars.IsEmpty())
				return null;
			else
				whereToAdd.AppendFormat("K2BSelectColumns.Popup(&Pgmname,\"{0}\")\n", InternalName);

			whereToAdd.Append("refresh\n");
			return whereToAdd.ToString();
		}


		// Returns an empty string rather than null when the line-activate event is wanted, so the
		// subroutine is declared with no body; the condition matches
		// GenerateOnLineActivateEventCode so the event never calls a subroutine that was not
		// produced.
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
				return String.Empty;

			return null;
		}

		// The event body is a single Do of the subroutine name that GetMethod returns for
		// OnLineActivateSubroutine, so both stay in step if the name template changes.
		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
				return string.Format("Do {0}", this.GetMethod("OnLineActivateSubroutine"));

			return null;
		}

		// SwitchToGridView has no implementer method, so it is intercepted by name here; it yields
		// null unless content view switching is allowed, and every other method goes to the base
		// lookup.
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.MethodName == "SwitchToGridView")
			{
				if (this.AllowContentViewSwitch)
					return this.GenerateSwitchGridViewCode();
				else
					return null;
			}

			return base.GetMethod(method);
		}

		// Needs the GridColumnsNode child; without it no switch code is produced, otherwise the
		// work is delegated to Grid with the content view options available for this grid.
		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode cols;
			StringBuilder sb;
			cols = this.GetChildByType<GridColumnsNode>();

			if (cols != null)
			{
				sb = new StringBuilder();
				Grid.AddSwitchGridViewCode(cols, this.InternalName, Grid.GetAvailableContentViewOptions(this), sb);

				return sb.ToString();
			}

			return null;
		}

		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			WebFormNode wf = null;
			IEnumerable<AttributeNode> hideableAtts;
			IEnumerable<VariableNode> hideableVars;
			IEnumerable<SDTVariableNode> hideableSDTVars;

			// The base settings code is written first, and the column and order-by code below is
			// appended after it.
			base.AppendSpecificSaveSettingsCode(sb);

			if (AllowRuntimeColumnSelection)
			{
				// Variable names for the column collection are taken from this grid's own variables.
				wf = GetParent() as WebFormNode;

				GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);

				// The block loads the saved column list into the GridColumns collection, walks
				// every saved column, sets its ShowAttribute from the matching column's visibility
				// variable, saves the list back and then runs HideShowColumns to apply it.
				if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty())
				{
					sb.AppendLine("Do " + this.GetMethod("LoadAvailableColumns"));
					sb.AppendLine(string.Format("K2BLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", this.GetAttributeValue("GridColumns"), this.InternalName));
					sb.AppendLine(string.Format("For &{0} In &{1}", this.GetAttributeValue("GridColumn"), this.GetAttributeValue("GridColumns")));
					sb.AppendLine("\tDo Case");

					// Attributes
					foreach (AttributeNode att in hideableAtts)
					{
						// Case keys differ by column kind: attributes use the bare name, variables
						// get an & prefix and SDT variables an SDT: prefix, so a variable Total is
						// matched as &Total and an SDT column Items as SDT:Items.
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.AttributeName, this.GetAttributeValue("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetAttributeValue("IsVisibleVariable"), this.GetAttributeValue("GridColumn")));
					}

					// Variables 
					foreach (VariableNode var in hideableVars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.AttributeName, this.GetAttributeValue("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetAttributeValue("IsVisibleVariable"), this.GetAttributeValue("GridColumn")));
					}

					// SDTVariables
					foreach (SDTVariableNode var in hideableSDTVars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.AttributeName, this.GetAttributeValue("GridColumn")));
						// SDT columns read their visibility from IsVisibleSDTVariable instead of
						// IsVisibleVariable.
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetAttributeValue("IsVisibleSDTVariable"), this.GetAttributeValue("GridColumn")));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
					sb.AppendLine(string.Format("K2BSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", this.GetAttributeValue("GridColumns"), this.InternalName));
					sb.AppendLine(string.Format("Do {0}", this.GetMethod("HideShowColumns")));
				}
			}

			// The selected order-by variable is copied from the grid-settings order only when both
			// the order-by control and its UI are generated.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine("&" + GetAttributeValue("SelectedOrderBy") + " = &" + GetAttributeValue("GridSettingsOrderedBy"));
			}
		}


		// The queries are deferred: the GridColumnsNode lookups run when this is called, which
		// fails if the grid has no columns node, while the filters run again on each enumeration,
		// so IsEmpty and the later foreach loops each re-read the attribute values.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{

			// Attributes qualify when hiding is allowed and they are not hidden by default.
			IEnumerable<AttributeNode> maybeHideableAtts = from att in GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
														   where att.GetAttributeValue("AllowedControlHiding").GetBoolValue() && !att.GetAttributeValue("HiddenByDefault").GetBoolValue()
														   select att;

			// Variables also need IsVisibleVariable to be true.
			IEnumerable<VariableNode> maybeHideableVars = from var in GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
														  where var.GetAttributeValue("AllowedControlHiding").GetBoolValue() && !var.GetAttributeValue("HiddenByDefault").GetBoolValue() && var.GetAttributeValue("IsVisibleVariable").GetBoolValue()
														  select var;

			// SDT variables need only hiding allowed and multi-row; HiddenByDefault is not checked
			// for them.
			IEnumerable<SDTVariableNode> maybeHideableSDTVars = from var in GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
																where var.GetAttributeValue("AllowedControlHiding").GetBoolValue() && var.IsMultiRow
																select var;

			hideableAtts = maybeHideableAtts;
			hideableSDTVars = maybeHideableSDTVars;
			hideableVars = maybeHideableVars;
		}


		// Each Combo under Columns is initialized for the Load event with an empty first argument,
		// and each result goes on its own line.
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize node in SelectElements("Columns/Combo"))
			{
				sb.AppendLine(node.Initialize(String.Empty, Event_Type.Load));
			}
		}

		// Keeps only multi-row SDT variables that are not out parameters; OfType then drops any
		// entry that does not implement IGridVariableNode instead of throwing.
		internal override System.Collections.Generic.IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			return (from gridVar in this.GridSDTVariables
					where !gridVar.IsOutParameter && gridVar.IsMultiRow
					select gridVar).OfType<IGridVariableNode>();
		}

		// Builds a new collection from the Variable children of Columns on every get, so adding to
		// the returned collection does not change the grid.
		internal override Jalnora.Common.Collections.BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IGridVariableNode> vars = new Jalnora.Common.Collections.BaseCollection<IGridVariableNode>();

				foreach (VariableNode variableNode in this.SelectElements("Columns/Variable"))
				{
					vars.Add(variableNode);
				}

				return vars;
			}
		}

		// Same per-read rebuild as GridVariables, over the SDTVariable children of Columns.
		internal override Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> vars = new Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode>();

				foreach (SDTVariableNode variableNode in this.SelectElements("Columns/SDTVariable"))
				{
					vars.Add(variableNode);
				}

				return vars;
			}
		}

		// Same per-read rebuild, over the Attribute children of Columns.
		internal override Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> attributes = new Jalnora.Common.Collections.BaseCollection<IGridAttributeNode>();

				foreach (AttributeNode att in this.SelectElements("Columns/Attribute"))
				{
					attributes.Add(att);
				}

				return attributes;
			}
		}

		internal override Jalnora.Common.Collections.BaseCollection<IInitialize> InGridActions
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IInitialize> initBaseCollection = new Jalnora.Common.Collections.BaseCollection<IInitialize>();

				// Actions and combos are gathered by one union query, so they come back in a
				// single sequence in the order SelectElements returns them.
				foreach (IInitialize att in this.SelectElements("Columns/Action | Columns/Combo"))
				{
					initBaseCollection.Add(att);
				}
				return initBaseCollection;
			}
		}

		// Tells the base grid that this grid handles order selection in the grid itself.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}
	}
}
