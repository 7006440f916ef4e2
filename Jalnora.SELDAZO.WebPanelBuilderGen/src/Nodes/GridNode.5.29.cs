/*
 * Generates the grid's load-time and refresh-time code as text lines appended to a StringBuilder.
 * Load code gives each row and cell its theme class. Refresh code copies the order-by selection,
 * runs column show/hide and initializes the class and filter state. Both the load path and the
 * class-initialization step first call HasConditionalRowOrCellClasses and write nothing when
 * neither the grid rows nor its attribute, variable or SDT variable columns carry conditional
 * classes. Row classes become a Do Case block, and each branch repeats every per-column class
 * assignment with that branch's class name.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Properties;
	using Jalnora.Architecture.UI.Framework.Designer;
	using Jalnora.Architecture.UI.Framework.Services;
	using Jalnora.Common.Collections;
	using Jalnora.Common.Framework.Services;
	using Jalnora.Common.Helpers;
	using Jalnora.Common.Helpers.Strings;
	using Jalnora.Common.Options;
	using Jalnora.Elderen.Common;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Designer;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Properties;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
	using Jalnora.Udm.Framework;

	// These attributes declare the grid's generated variables, controls and methods. Each is
	// declared with a name pattern built from the node's InternalName, and the code below reads
	// names from them through GetVariableValue and GetMethodValue.
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Nonconfigurable, "GridTotal_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Nonconfigurable, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Nonconfigurable, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Jscriptvariable, ControlVisibilityType_Enum.Nonconfigurable, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Nonconfigurable, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Nonconfigurable, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Nonconfigurable, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Nonconfigurable, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Nonconfigurable, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Nonconfigurable, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Jscriptvariable, ControlVisibilityType_Enum.Nonconfigurable, "Export_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.Method, MethodVisibilityType_Enum.Nonconfigurable, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Method, MethodVisibilityType_Enum.Configurable, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Nonconfigurable, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Nonconfigurable, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Nonconfigurable, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Jscriptvariable, ControlVisibilityType_Enum.Nonconfigurable, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Jscriptvariable, ControlVisibilityType_Enum.Nonconfigurable, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Jscriptvariable, ControlVisibilityType_Enum.Nonconfigurable, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Nonconfigurable, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Designtime, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Jscriptvariable, ControlVisibilityType_Enum.Nonconfigurable, "SELDAZOSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
        // Writes nothing unless conditional row or cell classes exist. Otherwise every column's
        // class code is written once for each conditional row class, plus once more for the
        // fallback branch.
        [MethodImpl(MethodImplOptions.NoInlining)] 
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode gridColumnsNode = this.GetChildByType<GridColumnsNode>();
			if (!this.HasConditionalRowOrCellClasses(gridColumnsNode))
			{
				return;
			}
			// Example: row conditions X with class A and Y with class B give "Do Case", "Case X",
			// the column lines using A, "Case Y", the column lines using B, "Otherwise", the
			// column lines with no row class, and "EndCase". That makes three copies of the column
			// code.
			if (this.HasConditionalRowClasses())
			{
				AppendLine(sb, "Do Case");
				foreach (ConditionalThemeClass conditionalThemeClass in this.ConditionalRowClasses.ConditionalClasses)
				{
					AppendLine(sb, "Case " + conditionalThemeClass.Condition);
					this.AppendChildConditionalClassCodeForRowClass(sb, conditionalThemeClass.ClassName);
				}
				AppendLine(sb, "Otherwise");
				// A null row class means the Otherwise branch assigns only the columns' own
				// classes, with no row class appended.
				this.AppendChildConditionalClassCodeForRowClass(sb, null);
				AppendLine(sb, "EndCase");
			}
			else
			{
				// Reached when only cell classes exist, so the column code is written once,
				// unconditionally, with no row class.
				this.AppendChildConditionalClassCodeForRowClass(sb, null);
			}
		}

        // Writes the per-column class assignments for one row class, or for none when rowClass is
        // null or empty. The row-selection column comes first, then combos and actions from the
        // columns node, then the grid's attributes, variables and SDT variables.
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (this.ShouldIncludeRowSelection())
			{
				List<string> list = new List<string>();
				list.Add(((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().ColumnHeaderClass);
				if (!string.IsNullOrEmpty(rowClass))
				{
					list.Add(rowClass);
				}
				// Example: with header class H and row class R, the joined text is H + !" " + R,
				// so the generated code concatenates the two class names with a space. Without a
				// row class the text is just H.
				string text = string.Join(" + !\" \" + ", (from gridColClass in list
				select gridColClass).ToArray());
				AppendLine(sb, "&" + base.GetVariableValue("ItemSelected") + ".ColumnClass = " + text);
			}
			// Combos and actions are read from the GridColumnsNode child, while attributes and
			// variables come from the grid's own collections.
			foreach (ComboNode node in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
			{
				AppendChildConditionalClassCode(node, sb, rowClass);
			}
			foreach (ActionNode node5 in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				AppendChildConditionalClassCode(node5, sb, rowClass);
			}
			foreach (AttributeNode node2 in this.GridAttributes)
			{
				AppendChildConditionalClassCodeForVarAttr(node2, sb, rowClass);
			}
			foreach (VariableNode node3 in this.GridVariables)
			{
				AppendChildConditionalClassCodeForVarAttr(node3, sb, rowClass);
			}
			foreach (SDTVariableNode node4 in this.GridSDTVariables)
			{
				AppendChildConditionalClassCodeForVarAttr(node4, sb, rowClass);
			}
		}

        // Returns true at the first match. Row classes are checked first, then each direct child
        // of cols that is an attribute, a non-hidden variable or an SDT variable with a non-empty
        // conditional class list. Action and combo columns are not examined here.
        [MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (this.HasConditionalRowClasses())
			{
				return true;
			}
			foreach (BaseDesignerNode node in cols.Children)
			{
				AttributeNode attributeNode = node as AttributeNode;
				if (attributeNode != null && attributeNode.ConditionalClasses != null && !attributeNode.ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
				{
					return true;
				}
				VariableNode variableNode = node as VariableNode;
				if (variableNode != null && !variableNode.IsHidden && variableNode.ConditionalClasses != null && !variableNode.ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
				{
					return true;
				}
				SDTVariableNode sdtVariableNode = node as SDTVariableNode;
				if (sdtVariableNode != null && sdtVariableNode.ConditionalClasses != null && !sdtVariableNode.ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
				{
					return true;
				}
			}
			return false;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasConditionalRowClasses()
		{
			return this.ConditionalRowClasses != null && this.ConditionalRowClasses.ConditionalClasses != null && !this.ConditionalRowClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>();
		}

        // Each step adds refresh lines only when its option is enabled. Conditional class and
        // filter initialization run last, after the order-by copy and the column show/hide call.
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (this.ShouldGenerateOrderByUserControl())
			{
				// Emits an assignment that copies the OrderedBy variable into the grid's
				// SelectedOrderBy variable, both referenced with the & prefix.
				AppendLine(sb, "&" + base.GetVariableValue("SelectedOrderBy") + " = &" + base.GetVariableValue("OrderedBy"));
			}
			if (this.GetAllowRuntimeColumnSelectionValue())
			{
				// Emits a Do call to the HideShowColumns method so column visibility is reapplied
				// on every refresh.
				AppendLine(sb, "Do " + base.GetMethodValue("HideShowColumns"));
			}
			this.AppendConditionalRowClassesInitializationCode(sb);
			this.AppendGridFiltersUCInitializationCode(sb);
		}

        // Emits the initial class setup for the conditional-class case. The row-selection column's
        // header gets a ThemeClass reference, then each attribute, variable, SDT variable and
        // action column gets its class code. This uses the same early exit as the load path.
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode gridColumnsNode = base.GetChildByType<GridColumnsNode>();
			if (!this.HasConditionalRowOrCellClasses(gridColumnsNode))
			{
				return;
			}
			if (this.ShouldIncludeRowSelection())
			{
				AppendLine(sb, "&" + base.GetVariableValue("ItemSelected") + ".ColumnHeaderClass = ThemeClass:" + ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().ColumnHeaderClass);
			}
			foreach (AttributeNode node in gridColumnsNode.GetChildrenByType<AttributeNode>())
			{
				AppendConditionalClassCodeForVarAttr(node, sb);
			}
			foreach (VariableNode node2 in gridColumnsNode.GetChildrenByType<VariableNode>())
			{
				AppendConditionalClassCodeForVarAttr(node2, sb);
			}
			foreach (SDTVariableNode node3 in gridColumnsNode.GetChildrenByType<SDTVariableNode>())
			{
				AppendConditionalClassCodeForVarAttr(node3, sb);
			}
			foreach (ActionNode node4 in gridColumnsNode.GetChildrenByType<ActionNode>())
			{
				AppendConditionalClassCodeForVarAttr(node4, sb);
			}
		}

        // Sets the row-selection column's TitleFormat to 1 and writes a checkbox as its title. The
        // checkbox's onClick calls checkallgrid with the event and the row-selection variable name
        // in quotes, because {0} fills both the assignment target and that argument.
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			AppendLine(sb, string.Format("&{0}.TitleFormat = 1", base.GetVariableValue("ItemSelected")));
			AppendLine(sb, string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", base.GetVariableValue("ItemSelected"), string.Empty));
		}
	}
}
