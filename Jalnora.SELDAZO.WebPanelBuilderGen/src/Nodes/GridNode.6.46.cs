/*
 * Generates text fragments of the panel language for a grid node of the designer: the
 * select-columns popup event, the on-line-activate event and subroutine, the switch-grid-view
 * event, save-settings code that stores runtime column visibility, and load code for conditional
 * row classes. Each generator returns null when its conditions are not met and a code string
 * otherwise. GetHideableColumns is shared by the select-columns and save-settings generators, so
 * both work on the same filtered column set. The collection properties build a new collection from
 * the node's child elements on every read.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using Artech.Common.Collections;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.Common;
	using LanviRa.Resources;
	using Jalnora.SELDAZO.Common.Types;
	// The attributes declare hidden controls, variables and methods whose name patterns all embed
	// {InternalName}, so each grid node gets its own set of names.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GridFiltersUC", ControlType_Enum.View, ControlVisibilityType_Enum.Hidden, "GridFiltersUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties="InternalName")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ErrorMesasge", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ExcelErr_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ExcelFileName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ExcelFileName_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridTotal", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "GridTotal_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "GridColumns_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridTotals", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "GridTotals_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "GridColumn_{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ExportEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'Export_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SwitchToGridView", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SelectColumns", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'E_SelectColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OrderByUCClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GridTotalsUC", ControlType_Enum.View, ControlVisibilityType_Enum.Hidden, "GridTotalsUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ColumnFilterSections", ControlType_Enum.View, ControlVisibilityType_Enum.Hidden, "ColumnFilterSections_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("SelectColumns", ControlType_Enum.View, ControlVisibilityType_Enum.Hidden, "K2BSelectColumns{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("OrderByUC", ControlType_Enum.View, ControlVisibilityType_Enum.Hidden, "OrderByUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedOrderBy", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "SelectedOrderBy_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "GridOrder_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ExportControl", ControlType_Enum.View, ControlVisibilityType_Enum.Hidden, "Export_{InternalName}", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateSubroutine", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("HideShowColumns", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'E_HideShowColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridOrders", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "GridOrders_{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			StringBuilder sb;
			IEnumerable<AttributeNode> standardCols;
			IEnumerable<VariableNode> virtCols;
			IEnumerable<SDTVariableNode> sdtVariables;
			if(AllowRuntimeColumnSelection)
			{
				if(!SelectableColumns)
				{
					sb = new StringBuilder();
					GetHideableColumns(out standardCols, out virtCols, out sdtVariables);
					// One non-empty group among attributes, plain variables and SDT variables is
					// enough for the popup to have something to show.
					if (!standardCols.IsEmpty() || !virtCols.IsEmpty() || !sdtVariables.IsEmpty())
					{
						// For a grid with InternalName Grid1 this emits
						// K2BSelectColumns.Popup(&Pgmname,"Grid1"), and the refresh line follows
						// it.
						sb.AppendFormat("K2BSelectColumns.Popup(&Pgmname,\"{0}\")\n", InternalName);
						sb.Append("refresh\n");
						return sb.ToString();
					}
				}
			}
			return null;
		}
		
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if(this.AllowSelection && this.GenerateOnLineActivateEvent)
			{
				return string.Empty;
			}
			return null;
		}
		
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if(this.AllowSelection && this.GenerateOnLineActivateEvent)
			{
				// The subroutine's name is resolved through GetMethod, so the call matches
				// whatever name the OnLineActivateSubroutine definition produces.
				return "Do " + this.GetMethod("OnLineActivateSubroutine");
			}
			return null;
		}
		// Only SwitchToGridView is intercepted here. It gives null unless AllowSwitchGridView is
		// set, and every other method definition goes to the base class.
		public override string GetMethod(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			if (Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute.GetMethodNameCore(method) == "SwitchToGridView")
			{
				if (!this.AllowSwitchGridView)
					return null;
				return this.GenerateSwitchGridViewCode();
			}
			else
				return base.GetMethod(method);

		}
		
		// Returns null when the node has no GridColumnsNode child. Otherwise it passes the
		// columns, the internal name and the content view options available for this node to
		// Grid.AddSwitchGridViewCode, which writes into the builder.
		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode gridColumns = null ;
			StringBuilder sb = new StringBuilder() ;
			gridColumns = base.GetChildByType<GridColumnsNode>();
			if (gridColumns != null)
			{
				sb = new StringBuilder() ;
				Grid.AddSwitchGridViewCode(gridColumns, this.InternalName, Grid.GetAvailableContentViewOptions(this), sb );
				return sb.ToString();
			}
			return null;
		}
		
		protected override void AppendSpecificSaveSettingsCode(System.Text.StringBuilder sb)
		{
			WebFormNode wfn;
			IEnumerable<AttributeNode> standardCols;
			IEnumerable<VariableNode> virVars;
			IEnumerable<SDTVariableNode> sdtVariables;
			// The base settings code is appended first, so the column and order code below always
			// follows it in the output.
			base.AppendSpecificSaveSettingsCode(sb);
			if(AllowRuntimeColumnSelection)
			{
				// The names of the GridColumns and GridColumn variables come from the parent web
				// form, not from this node.
				wfn = this.Rule.Parent as WebFormNode ;
				GetHideableColumns(out standardCols, out virVars, out sdtVariables);
				if (!standardCols.IsEmpty() || !virVars.IsEmpty() || !sdtVariables.IsEmpty())
				{
					// The emitted sequence loads the available columns, fetches the stored column
					// list, and updates each entry's ShowAttribute from the matching visibility
					// variable. It then saves the list and calls HideShowColumns to apply it.
					sb.AppendLine("Do " + this.GetMethod("LoadAvailableColumns"));
					sb.AppendLine(string.Format("K2BLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", wfn.GetProperty("GridColumns"), this.InternalName));
					sb.AppendLine(string.Format("For &{0} In &{1}", wfn.GetProperty("GridColumn"), wfn.GetProperty("GridColumns") ));
					sb.AppendLine("\tDo Case");
					foreach(AttributeNode attNode in standardCols)
					{
						// Plain attributes are matched by their bare name.
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", attNode.GetAttributeName(), wfn.GetProperty("GridColumn") ));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", attNode.GetProperty("IsVisibleVariable"), wfn.GetProperty("GridColumn") ));
					}
					foreach(VariableNode attNode in virVars)
					{
						// Variables are matched with an "&" prefix, so a variable named Total is
						// matched against the name "&Total".
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", attNode.GetAttributeName(), wfn.GetProperty("GridColumn") ));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", attNode.GetProperty("IsVisibleVariable"), wfn.GetProperty("GridColumn") ));
					}
					foreach(SDTVariableNode attNode in sdtVariables)
					{
						// SDT variables are matched with an "SDT:" prefix and read their
						// visibility from IsVisibleSDTVariable instead of IsVisibleVariable.
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", attNode.GetAttributeName(), wfn.GetProperty("GridColumn") ));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", attNode.GetProperty("IsVisibleSDTVariable"), wfn.GetProperty("GridColumn") ));
					}
					// The case block has no Otherwise branch, so a stored column that matches no
					// hideable column keeps the ShowAttribute value it was loaded with.
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
					sb.AppendLine(string.Format("K2BSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", wfn.GetProperty("GridColumns"), this.InternalName));
					sb.AppendLine("Do " + GetMethod("HideShowColumns"));
				}
			}
			// The saved ordering is copied into the SelectedOrderBy variable only when both the
			// order-by user control and its UI are generated.
			if(this.ShouldGenerateOrderByUserControl())
			{
				if(this.ShouldGenerateOrderByUI())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", base.GetProperty("SelectedOrderBy"), base.GetProperty("GridSettingsOrderedBy")));
				}
			}
		}
		
		// Every group requires IsVisibleInGrid and ShowInSelectColumns, and plain variables must
		// also not be virtual. The results are deferred Where queries, so each IsEmpty check and
		// foreach loop runs the filter again over the current children.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableAtts = base.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.IsVisibleInGrid && att.ShowInSelectColumns);
			hideableSDTVars = base.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.IsVisibleInGrid && var.ShowInSelectColumns);
			hideableVars = base.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.IsVisibleInGrid && !var.IsVirtualVariable() && var.ShowInSelectColumns);
		}
		
		// Each Combo under Columns is initialised for the Load event, and the fragments are
		// appended in the order SelectElements returns them.
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize initObj in base.SelectElements("Columns/Combo"))
			{
				sb.Append(initObj.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}
		
		// Yields lazily, so the element selection runs only when a caller enumerates the result.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (SDTVariableNode sdtVariable in base.SelectElements("Columns/SDTVariable"))
			{
				yield return sdtVariable;
			}
		}
		
		// A new collection is built on each read, so adding to or removing from the returned
		// collection leaves the node unchanged. The same holds for the two properties below.
		internal override Jalnora.Common.Collections.BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IGridVariableNode> Variables = new Jalnora.Common.Collections.BaseCollection<IGridVariableNode>();
				foreach (VariableNode Variable in base.SelectElements("Columns/Variable"))
				{
					Variables.Add(Variable);
				}
				return Variables;
			}
		}
		
		internal override Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> Variables = new Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode Variable in base.SelectElements("Columns/SDTVariable"))
				{
					Variables.Add(Variable);
				}
				return Variables;
			}
		}
		
		internal override Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> Attributes = new Jalnora.Common.Collections.BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode Attribute in base.SelectElements("Columns/Attribute"))
				{
					Attributes.Add(Attribute);
				}
				return Attributes;
			}
		}
		
		internal override Jalnora.Common.Collections.BaseCollection<IInitialize> InGridActions
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IInitialize> Actions = new Jalnora.Common.Collections.BaseCollection<IInitialize>();
				// The union expression collects both Action and Combo elements under Columns into
				// one list of initialisable objects.
				foreach (IInitialize Action in base.SelectElements("Columns/Action | Columns/Combo"))
				{
					Actions.Add(Action);
				}
				return Actions;
			}
		}
		
		// Returns true unconditionally for this grid type.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}
		
		// Emits code only when the columns or rows carry conditional classes. With row classes,
		// each condition becomes a Case that applies the row class together with the children's
		// conditional code. Otherwise then runs the children's code with a null row class. For two
		// row classes the output is Case c1, Case c2, Otherwise, EndCase.
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode gridColumns = base.GetChildByType<GridColumnsNode>();
			if (HasConditionalRowOrCellClasses(gridColumns))
			{
				if (this.HasConditionalRowClasses())
				{
					sb.AppendLine("Do Case");
					foreach (ConditionalThemeClass cc in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + cc.Condition);
						this.AppendChildConditionalClassCodeForRowClass(sb, cc.ClassName);
					}
					sb.AppendLine("Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					// Without row classes, only cell-level conditional code is emitted, with a
					// null row class and no case block.
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}
	}
}
