/*
 * Generates source text for a grid in a web panel designer. The overrides append generated
 * statements to a shared StringBuilder: load code assigns conditional row and cell classes,
 * refresh code syncs the order-by selection, hides or shows columns and sets header classes, and a
 * check-all header is also produced. Columns are read from the GridColumnsNode child, either by
 * SelectElements paths or by GetChildrenByType. AppendSpecificLoadCode and
 * AppendConditionalRowClassesInitializationCode both run only when HasConditionalRowOrCellClasses
 * finds some conditional class.
 */
using Artech.Architecture.Common.Interfaces.References;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Explorer;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Artech.UI.Framework.ToolWindows;
using Artech.Udm.Framework;
using SELDAZO.Packages.Editors.UI.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node under "Grid" and declares generated subroutines, events, controls and
	// variables whose name templates embed the {InternalName} placeholder, such as
	// GridOrder_{InternalName}.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("HideShowColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.OnInitializeOrRefresh, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("OnLineActivateSubroutine", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.OnInitializeOrRefresh, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.OnInitializeOrRefresh, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("OrderByUCClick", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
        [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
        [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedOrderBy", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
        [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("OnLineActivateEvent", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
        [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("OrderByUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.OnInitializeOrRefresh, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
        [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridOrders", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		#region Methods

		// The column node is looked up now, but each Where filter runs only when the caller
		// enumerates it. Attributes must allow show/hide and not use the Hidden control type.
		// Variables must allow it, be regular and not be set variables. SDT variables must allow
		// it and be multi-row.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.CanShowHideInGrid && att.UIControlType != AttributeUIControlType.Hidden);
			hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.CanShowHideInGrid && !var.IsSetVariable && var.IsRegularVariable);
			hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.CanShowHideInGrid && var.IsMultiRowSDTVariable);
		}

		// Only Combo children under Columns contribute Load-event initialization here; each is
		// initialized with an empty string and a null third argument.
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize combo in SelectElements("Columns/Combo"))
			{
				sb.Append(combo.Initialize(string.Empty, Event_Type.Load, null));
			}
		}

		// Being an iterator, GridSDTVariables is not read until the caller starts enumerating.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (IGridVariableNode multiRowSDTVar in GridSDTVariables)
			{
				yield return multiRowSDTVar;
			}
		}
		#endregion

		#region Properties

		// Builds a new collection on every get, so callers receive a snapshot. The foreach cast
		// requires every element selected by the path to be a VariableNode, and the other column
		// properties follow the same pattern.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> returnList = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode var in SelectElements("Columns/Variable"))
				{
					returnList.Add(var);
				}
				return returnList;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> returnList = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode var in SelectElements("Columns/SDTVariable"))
				{
					returnList.Add(var);
				}
				return returnList;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> returnList = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode att in SelectElements("Columns/Attribute"))
				{
					returnList.Add(att);
				}
				return returnList;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> returnList = new BaseCollection<IInitialize>();
				// The union path gathers Action and Combo columns in a single pass.
				foreach (IInitialize action in SelectElements("Columns/Action | Columns/Combo"))
				{
					returnList.Add(action);
				}
				return returnList;
			}
		}

		#endregion

		// This grid type always reports that it handles order selection itself.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			// Nothing is emitted unless there are row classes or at least one attribute, variable
			// or SDT column has conditional classes.
			if (HasConditionalRowOrCellClasses(GetChildByType<GridColumnsNode>()))
			{
				if (HasConditionalRowClasses())
				{
					// Each row class name becomes a Case condition, and its StyleID is passed down
					// as the row class. For example, a class named Danger with StyleID "Red"
					// yields "Case Danger", then the column code built with "Red". The Otherwise
					// branch repeats the column code with no row class.
					sb.Append("Do Case");
					foreach (ConditionalThemeClass conditionalClass in ConditionalRowClasses.ConditionalClasses)
					{
						sb.Append("Case " + conditionalClass.Name);
						AppendChildConditionalClassCodeForRowClass(sb, conditionalClass.StyleID);
					}
					sb.Append("Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.Append("EndCase");
				}
				else
				{
					// Without row classes, only the cell-level column code is emitted, still with
					// no row class.
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}

		// Emits per-row class code for one row class, or for null meaning none. ColumnClass is
		// assigned only when HasMultirrow reports multi-row content; its out flags are not used
		// here. The settings' EvenRowClass comes first in the class list.
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			bool hasMultirowAtts, hasMultirowVars, hasMultirowSDTVars;
			if (HasMultirrow(out hasMultirowAtts, out hasMultirowVars, out hasMultirowSDTVars))
			{
				List<string> rowClassCondition = new List<string>();
				rowClassCondition.Add(this.GetSettingsProperties<WebPanelDesignerSettings>().EvenRowClass);
				if (!string.IsNullOrEmpty(rowClass))
				{
					rowClassCondition.Add(rowClass);
				}

				// Each non-empty class is wrapped in double quotes and joined with a space
				// literal, producing generated code like "EvenRow" + !" " + "Danger". Empty
				// classes are skipped, and if none remain a quoted empty string is assigned.
				string rowClassConditionStr = string.Join(" + !\" \" + ", rowClassCondition.Where(value => !string.IsNullOrEmpty(value)).Select(value => $"\"{value}\"").ToArray());
				if (string.IsNullOrEmpty(rowClassConditionStr))
				{
					rowClassConditionStr = "\"\"";
				}

				// The generated statement assigns ColumnClass on the variable named by
				// ItemSelected, with the quoted and joined class expression.
				sb.Append("&" + ItemSelected + ".ColumnClass = " + rowClassConditionStr);
			}

			// Combos' initializations
			foreach (ComboNode combo in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
			{
				WriteConditionalCellCodeOrAssignDefaultColumnClass(combo, sb, rowClass);
			}

			// Actions' initializations
			foreach (ActionNode action in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				AppendActionConditionalColumnClass(action, sb, rowClass);
			}

			// Attributes' initializations
			foreach (AttributeNode attribute in GridAttributes)
			{
				AppendAttributeConditionalColumnClass(attribute, sb, rowClass);
			}

			// Variables' initializations
			foreach (VariableNode variable in GridVariables)
			{
				AppendVariableConditionalclassCode(variable, sb, rowClass);
			}

			// SDT Variables' initializations
			foreach (SDTVariableNode sdtVar in GridSDTVariables)
			{
				AppendSDTMultirowVariableConditionalClass(sdtVar, sb, rowClass);
			}
		}

		// Returns at the first match, checking row classes first. A column counts only if its
		// ConditionalClasses holder is non-null and holds a non-empty list. Only SDT variable,
		// variable and attribute columns are examined here.
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
				return true;

			foreach (BaseDesignerNode col in cols)
			{
				if (col is SDTVariableNode && ((SDTVariableNode)col).ConditionalClasses != null && !((SDTVariableNode)col).ConditionalClasses.ConditionalClasses.IsEmpty())
					return true;
				if (col is VariableNode && ((VariableNode)col).ConditionalClasses != null && !((VariableNode)col).ConditionalClasses.ConditionalClasses.IsEmpty())
					return true;
				if (col is AttributeNode && ((AttributeNode)col).ConditionalClasses != null && !((AttributeNode)col).ConditionalClasses.ConditionalClasses.IsEmpty())
					return true;
			}

			return false;
		}

		// Both the holder and its inner list are null-checked before IsEmpty is called.
		private bool HasConditionalRowClasses()
		{
			return (ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty());
		}

		// Refresh output order is the order-by sync, then the HideShowColumns call when runtime
		// column selection is allowed, then the header class code.
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				// Copies the current OrderedBy value into SelectedOrderBy, and only when the
				// order-by user control is generated.
				sb.Append("&" + SelectedOrderBy + " = &" + OrderedBy);
			}
			if (AllowRuntimeColumnSelection)
			{
				sb.Append("Do " + HideShowColumns);
			}
			AppendConditionalRowClassesInitializationCode(sb);
		}


		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode cols = GetChildByType<GridColumnsNode>();

			// Header class code is emitted under the same condition as the load-time class code.
			if (HasConditionalRowOrCellClasses(cols))
			{
				bool hasMultirowAtts, hasMultirowVars, hasMultirowSDTVars;
				if (HasMultirrow(out hasMultirowAtts, out hasMultirowVars, out hasMultirowSDTVars))
				{
					// The ThemeClass header assignment is emitted only for multi-row content and
					// uses the settings' GridColumnHeaderClass.
					sb.Append("&" + ItemSelected + ".ColumnHeaderClass = ThemeClass:" + this.GetSettingsProperties<WebPanelDesignerSettings>().GridColumnHeaderClass);
				}

				// Headers follow a different order from the load code: attributes, variables, SDT
				// variables, then actions.
				foreach (AttributeNode attchild in cols.GetChildrenByType<AttributeNode>())
				{
					AppendAttributeConditionalClassHeaderCode(attchild, sb);
				}

				foreach (VariableNode varchild in cols.GetChildrenByType<VariableNode>())
				{
					AppendVariableConditionalClassHeaderCode(varchild, sb);
				}

				foreach (SDTVariableNode sdtvarchild in cols.GetChildrenByType<SDTVariableNode>())
				{
					AppendSdtVariableConditionalClassHeaderCode(sdtvarchild, sb);
				}

				foreach (ActionNode actchild in cols.GetChildrenByType<ActionNode>())
				{
					AppendActionConditionalClassHeaderCode(actchild, sb);
				}
			}
		}

		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
			// TitleFormat is set to 1 before the HTML title is assigned.
			sb.Append("&{0}.TitleFormat = 1".FormatWith(ItemSelected));
			// The title is built as a generated string expression: {0} becomes ItemSelected inside
			// the checkallgrid call, and {1}, the class, is filled with an empty string. For
			// example, ItemSelected "Grid1" yields checkallgrid(event,'Grid1').
			sb.Append("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'".FormatWith(ItemSelected, string.Empty));
		}

		// The grid contributes no variables of its own; yield break returns an empty sequence.
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			yield break;
		}

		// Splits the comma-separated AvailableGridClasses setting and trims each entry, so "Grid,
		// GridAlt" gives ["Grid", "GridAlt"]. An empty setting gives one empty entry, and a null
		// setting throws at Split.
		public string[] GetAvailableClasses()
		{
			string availableClasses = GetSettingsProperties<WebPanelDesignerSettings>().AvailableGridClasses;
			return availableClasses.Split(',').Select(str => str.Trim()).ToArray();
		}
	}
}
