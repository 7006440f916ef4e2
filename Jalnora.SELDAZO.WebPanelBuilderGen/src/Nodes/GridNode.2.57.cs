/*
 * Generates code text for a web panel grid from its node tree, writing each line into a
 * caller-supplied StringBuilder. All column data lives under a GridColumnsNode child ("Columns"),
 * which holds attribute, variable, SDT variable, combo, action and selected-variable nodes. The
 * collection properties and helpers read those children, and the load and refresh hooks emit
 * per-column conditional-class code. That code is wrapped in Do Case blocks when the grid itself
 * has conditional row classes. Theme class candidates and the default header class come from
 * WebPanelDesignerSettings, read through Me.GetSettingsProperties.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
	using System.Linq;
	
	using Jalnora.Common.Helpers;
	using Jalnora.Architecture.Common;
	using LanviRa.Utils;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Parts;
	using Jalnora.Architecture.Common.Attributes;
	using Jalnora.Architecture.Common.Services;
	using Jalnora.Architecture.Common.Collections;
	using Jalnora.Architecture.Common.Events;
	using Jalnora.Common.Collections;
	using Jalnora.Common.Properties;
	using Jalnora.Architecture.UI.Framework;
	using Jalnora.Architecture.UI.Framework.Extensions;
	using Jalnora.Architecture.UI.Framework.Objects;
	using Jalnora.Architecture.UI.Framework.Designer;
	using Jalnora.Architecture.UI.Framework.Designer.Exceptions;
	using Jalnora.Architecture.UI.Framework.Explorer;
	using Jalnora.Architecture.UI.Framework.Packaging;
	using Jalnora.Architecture.UI.Framework.References;
	using Jalnora.Architecture.UI.Framework.Services;
	using Jalnora.Common.Controls;
	using Jalnora.Common.Framework;
	using Jalnora.Common.Framework.Commands;
	using Jalnora.Common.Framework.Selection;
	using Jalnora.Common.Helpers.Packets;
	using Jalnora.Core.UI;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.Genexus.Common.Parts.Info;
	using Jalnora.Genexus.Common.Parts.SDT;
	using Jalnora.Genexus.Common.Parts.WebForm;
	using Jalnora.Genexus.Common.Forms.HtmlForm.Toolbox;
	using Jalnora.Genexus.Common.Helpers;
	using Jalnora.Genexus.Common.Nodes;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.Genexus.Common.Objects.SDT;
	using Jalnora.Data.Info;

	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.UISDKControls;	
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

	// The method, control and variable names declared below are templates containing
	// {InternalName}, the node's internal name shown as its caption, so each generated name is
	// tied to this grid.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Private, MethodVisibilityType_Enum.PublicInside, "'U_OnLineActivate({InternalName})'", true)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.R_ONLY, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}")]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.R_ONLY, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}")]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// Builds three lazy LINQ queries over the Columns children. Variables qualify if they are
		// not UDT-typed, not IsSD and of default kind; attributes qualify if shown on the grid and
		// exposed; SDT variables qualify if typed SDT with an SDT present. Filtering runs only
		// when the caller enumerates, so it sees the children as they are then.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
            hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
                .Where(var => var.Type != eDBType.UDT && !var.IsSD && var.IsDefaultKind);
            hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
                .Where(att => att.IsShowOnGrid && att.IsExposed);
            hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
                .Where(var => var.Type == eDBType.SDT && var.HasSDT);
        }

        // Emits one Initialize line per Combo column for the Load event, passing an empty first
        // argument, in the order SelectElements returns them.
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize ca in this.SelectElements("Columns/Combo"))
            {
                sb.AppendLine(ca.Initialize("", Event_Type.Load));
            }
        }

        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            // Walks GridVariables (the Columns/Variable elements) and returns those that go into
            // the multirow selection: selected keys and variables shown in the selected grid.
            foreach (var gridVariable in this.GridVariables)
                if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
                    yield return gridVariable;
            yield break;
        }

        // Builds a fresh collection on every get, so callers can change it without affecting the
        // node, and each access re-queries the children. The explicit cast in the foreach throws
        // InvalidCastException if a Columns/Variable element is not a VariableNode.
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                BaseCollection<IGridVariableNode> vars = new BaseCollection<IGridVariableNode>();
                foreach (VariableNode vNode in this.SelectElements("Columns/Variable"))
                {
                    vars.Add(vNode);
                }
                return vars;
            }
        }

        // Same pattern as GridVariables, for Columns/SDTVariable elements cast to SDTVariableNode.
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> vars = new BaseCollection<IGridSDTVariableNode>();
                foreach (SDTVariableNode vNode in this.SelectElements("Columns/SDTVariable"))
                {
                    vars.Add(vNode);
                }
                return vars;
            }
        }

        // Same pattern again, for Columns/Attribute elements cast to AttributeNode.
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                BaseCollection<IGridAttributeNode> atts = new BaseCollection<IGridAttributeNode>();
                foreach (AttributeNode aNode in this.SelectElements("Columns/Attribute"))
                {
                    atts.Add(aNode);
                }
                return atts;
            }
        }

        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> ca = new BaseCollection<IInitialize>();

                // The union path collects both Action and Combo columns into one collection of
                // initializable items.
                foreach (IInitialize icId in this.SelectElements("Columns/Action | Columns/Combo"))
                    ca.Add(icId);
                return ca;
            }

        }

        // Always true for this node type, so the base class treats order selection as handled by
        // the grid itself.
        internal override bool HandlesOrderSelectionInGrid()
        {
            return true;
        }

        // Emits nothing unless the grid or a column has conditional classes. With grid-level row
        // classes, each condition gets its own Case branch with that row class, and Otherwise
        // passes null. For example, conditions "&A > 0" with class "Pos" and "&A < 0" with class
        // "Neg" give Do Case, Case &A > 0, child code for "Pos", Case &A < 0, child code for
        // "Neg", Otherwise, child code with no row class, EndCase.
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
			var cols = this.GetChildByType<GridColumnsNode>();
			if (HasConditionalRowOrCellClasses(cols))
			{
				if (HasConditionalRowClasses())
				{
					sb.AppendLine("Do Case");
					foreach (ConditionalThemeClass item in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + item.Condition);
						AppendChildConditionalClassCodeForRowClass(sb, item.ThemeClass);
					}
					sb.AppendLine("Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}

        // For a multirow grid, first sets the selection column's class to the default header
        // class, joined with the row class when one is given. With header "H" and row class "Red"
        // the line ends in "H" + !" " + "Red"; with a null row class it ends in just "H". The out
        // flags are not used. Children then emit code in a fixed order: combos, actions,
        // attributes, variables, SDT variables.
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            if (this.HasMultirrow(out bool multiRow, out bool multiRowVar, out bool multiRowSDT))
            {
                List<string> addedConditions = new List<string>();
                addedConditions.Add(Me.GetSettingsProperties<WebPanelDesignerSettings>().DefaultGridHeaderClass);
                if (!string.IsNullOrEmpty(rowClass))
                {
                    addedConditions.Add(rowClass);
                }
                var concatenatedFinalExpression = string.Join(" + !\" \" + ", addedConditions.Select(s => string.Format("\"{0}\"", s)).ToArray());
                sb.AppendLine("&" + Alias("ItemSelected") + ".ColumnClass = " + concatenatedFinalExpression);
            }

            foreach (var cg in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
            {
                cg.GenerateChildConditionalClassCode(sb, rowClass);
            }
            foreach (var agn in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
            {
                agn.GenerateChildConditionalClassCode(sb, rowClass);
            }
            foreach (AttributeNode att in this.GridAttributes)
            {
                att.GenerateChildConditionalClassCode(sb, rowClass);
            }
            foreach (VariableNode gridVar in this.GridVariables)
            {
                gridVar.GenerateChildConditionalClassCode(sb, rowClass);
            }
            foreach (SDTVariableNode gridVar in this.GridSDTVariables)
            {
                gridVar.GenerateChildConditionalClassCode(sb, rowClass);
            }
        }

        // Returns true at the first hit: grid-level row classes first, then each direct child of
        // cols. Attributes and non-IsSD variables are checked through ConditionalRowClasses, and
        // SDT variables through ConditionalClasses. Combo and action columns are not inspected
        // here.
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            if (HasConditionalRowClasses())
            {
                return true;
            }
            foreach (var item in cols.Children)
            {
                if (item is AttributeNode && (item as AttributeNode).ConditionalRowClasses != null
                        && !(item as AttributeNode).ConditionalRowClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
                {
                    return true;
                }
                else if (item is VariableNode && !(item as VariableNode).IsSD && (item as VariableNode).ConditionalRowClasses != null
                        && !(item as VariableNode).ConditionalRowClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
                {
                    return true;
                }
                else if (item is SDTVariableNode && (item as SDTVariableNode).ConditionalClasses != null
                        && !(item as SDTVariableNode).ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
                {
                    return true;
                }
            }
            return false;
        }

        // Null checks at both levels, so a grid with no row-class object, or one with no list,
        // reads as having none.
        private bool HasConditionalRowClasses()
        {
            return (ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null
                    && !ConditionalRowClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>());
        }
       
        // Order of emitted refresh lines: copy the order-by selection when the order-by control is
        // generated, call the HideShowColumns subroutine when runtime column selection is on, then
        // initialize the conditional classes.
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            if (this.ShouldGenerateOrderByUserControl())
            {
                sb.AppendLine("&" + Alias("SelectedOrderBy") + " = &" + Alias("OrderedBy"));
            }
            if (AllowRuntimeColumnSelection)
            {
                sb.AppendLine("Do " + Alias("HideShowColumns"));
            }

			AppendConditionalRowClassesInitializationCode(sb);
		}

		// Uses the same gate as the load code, so column definitions are emitted only when there
		// is conditional-class code to support them.
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			var cols = this.GetChildByType<GridColumnsNode>();

			if (this.HasConditionalRowOrCellClasses(cols))
			{
				if (this.HasMultirrow(out bool multiRow, out bool multiRowVar, out bool multiRowSDT))
				{
					// Unlike the load-time ColumnClass line, this sets the header class as a
					// ThemeClass: literal rather than a string expression.
					sb.AppendLine("&"+ Alias("ItemSelected")+".ColumnHeaderClass = ThemeClass:" + Me.GetSettingsProperties<WebPanelDesignerSettings>().DefaultGridHeaderClass);
				}

				foreach (AttributeNode attribute in cols.GetChildrenByType<AttributeNode>())
				{
					attribute.AppendConditionalClassColumnDefinitionCode(sb);
				}

				foreach (VariableNode var in cols.GetChildrenByType<VariableNode>())
				{
					var.AppendConditionalClassColumnDefinitionCode(sb);
				}

				foreach(SDTVariableNode var in cols.GetChildrenByType<SDTVariableNode>())
				{
					var.AppendConditionalClassColumnDefinitionCode(sb);
				}

				// Actions are processed last, and combo columns get no column definition code
				// here.
				foreach (ActionNode act in cols.GetChildrenByType<ActionNode>())
				{
					act.AppendConditionalClassColumnDefinitionCode(sb);
				}
			}
		}

        // TitleFormat 1 is set before Title, whose value is an HTML checkbox. Its onClick calls
        // checkallgrid with the event and the quoted ItemSelected alias; the class attribute is
        // filled with string.Empty.
        internal override void GenerateCheckAllCode(StringBuilder sb)
        {
            sb.AppendLine(string.Format("&{0}.TitleFormat = 1", Alias("ItemSelected")));
            sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", Alias("ItemSelected"), string.Empty));
        }

        // Ignores varPart and yields one FormVariable per SelectedVariableNode under Columns; with
        // none it yields nothing.
        public override IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            foreach (SelectedVariableNode sel in GetChildByType<GridColumnsNode>().GetChildrenByType<SelectedVariableNode>())
            {
                yield return sel.ToFormVariable();
            }
            yield break;
        }

        // Splits the comma-separated setting and trims each entry. For example, "Pos, Neg ,Zero"
        // gives Pos, Neg, Zero. Empty entries are kept, so "A,,B" yields A, an empty string and B.
        public string[] GetAvailableClasses()
        {
            return Me.GetSettingsProperties<WebPanelDesignerSettings>().ConditionalItemCandidateClasses.Split(',').Select(s => s.Trim()).ToArray();
        }
    }
}
