/*
 * Emits generated script text for a web panel grid and lists the form variables it needs. The load
 * code assigns conditional theme classes to each cell, optionally combined with a row class. The
 * refresh code syncs the order-by selection, shows or hides columns, initializes class headers and
 * grid filters, and rebuilds the totals list for aggregated columns. Each emitter appends lines to
 * the caller's StringBuilder and gets names from GetVariableName, GetMethodName and GetControlName
 * using logical keys. The load code and the refresh class setup share the same
 * HasConditionalRowOrCellClasses guard, so they are emitted together or not at all.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Controls;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Actions;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Core.UI.Resources;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.Genexus.Common.Objects.SubTypeGroups;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Gx.Objects.Annotation.Concrete;
using Jalnora.SELDAZO.Common.MetadataManagement;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.DesignerActions;
using Jalnora.SELDAZO.ObjectDesigner.DesignerActions.Base_Classes;
using Jalnora.SELDAZO.ObjectDesigner.Designers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Backup;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseClasses;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Xfer;
using com.genexus.genArtifacts.LanviRa.Utils;
using SELDAZO.Packages.Editors.UI.Helpers.UserControl;
using SELDAZO.Packages.Editors.UI.SubControls.UserControl;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using XmlSerializable;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The templates carry {InternalName}, and the code below looks entries up by their first
	// argument, such as GetVariableName("GridTotals") or GetControlName("GridTotalsUC").
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.DesignAndLoad, "GridFiltersUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.DesignAndLoad, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.DesignAndLoad, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.DesignAndLoad, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.DesignAndLoad, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.DesignAndLoad, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.DesignAndLoad, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.DesignAndLoad, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Load, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.DesignAndLoad, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.DesignAndLoad, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.DesignAndLoad, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.DesignAndLoad, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.DesignAndLoad, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.DesignAndLoad, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.DesignAndLoad, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.DesignAndLoad, "GridOrder_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.DesignAndLoad, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.LoadOnly, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DesignAndLoad, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.DesignAndLoad, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.DesignAndLoad, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// With no row classes this writes one unconditional block. With row classes it writes a Do
		// Case over them, and a final Otherwise block with no row class. Example: row classes Odd
		// and Even give Do Case, Case Odd, block(Odd), Case Even, block(Even), Otherwise,
		// block(null), EndCase.
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode cols = base.GetChildByType<GridColumnsNode>();
			if (!this.HasConditionalRowOrCellClasses(cols))
			{
				// Nothing is emitted when neither the grid nor any attribute, visible variable or
				// SDT variable column has classes. That holds even if combo or action columns have
				// some, because the guard does not inspect them.
				return;
			}
			if (!this.HasConditionalRowClasses())
			{
				this.AppendChildConditionalClassCodeForRowClass(sb, null);
				return;
			}
			sb.AppendLine("Do Case");
			foreach (ConditionalThemeClass conditionalThemeClass in this.ConditionalRowClasses.ConditionalClasses)
			{
				// The Case condition is the class's ToString text, and the same text is passed
				// down as rowClass so each cell assignment in this branch can include it.
				sb.AppendLine("Case " + conditionalThemeClass);
				this.AppendChildConditionalClassCodeForRowClass(sb, conditionalThemeClass.ToString());
			}
			sb.AppendLine("Otherwise");
			this.AppendChildConditionalClassCodeForRowClass(sb, null);
			sb.AppendLine("EndCase");
		}
		// Writes one branch body in a fixed order: the selection column class, then the combo,
		// action, attribute, variable and SDT variable columns. A null or empty rowClass adds no
		// row class.
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (this.ShouldIncludeRowSelection())
			{
				List<string> list = new List<string>();
				// The theme prefix is always the first part; the row class follows only when it is
				// present.
				list.Add(this.GetSettingsProperties<WebPanelDesignerSettings>().ThemeClassPrefix);
				if (!string.IsNullOrEmpty(rowClass))
				{
					list.Add(rowClass);
				}
				// Builds a generated expression that concatenates the parts with a space literal.
				// For example, prefix P and row class Odd give P + !" " + Odd, while the prefix
				// alone yields just P.
				string text = string.Join(" + !\" \" + ", (from x in list
				select x).ToArray<string>());
				sb.AppendLine("&" + this.GetVariableName("ItemSelected") + ".ColumnClass = " + text);
			}
			foreach (ComboNode comboNode in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
			{
				this.ProcessComboNodeConditionalClass(comboNode, sb, rowClass);
			}
			foreach (ActionNode actionNode in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				this.ProcessActionNodeConditionalClass(actionNode, sb, rowClass);
			}
			// These casts require every entry of GridAttributes, GridVariables and
			// GridSDTVariables to be an AttributeNode, VariableNode or SDTVariableNode
			// respectively; any other type throws InvalidCastException.
			foreach (IGridAttributeNode attributeNode in this.GridAttributes)
			{
				this.ProcessAttributeNodeConditionalClass((AttributeNode)attributeNode, sb, rowClass);
			}
			foreach (IGridVariableNode variableNode in this.GridVariables)
			{
				this.ProcessVariableNodeConditionalClass((VariableNode)variableNode, sb, rowClass);
			}
			foreach (IGridSDTVariableNode sdtVariableNode in this.GridSDTVariables)
			{
				this.ProcessSDTVariableNodeConditionalClass((SDTVariableNode)sdtVariableNode, sb, rowClass);
			}
		}
		// True when the grid has row classes or any column child has a non-empty conditional class
		// list. Only attribute, variable and SDT variable children are examined, and hidden
		// variable columns are ignored.
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (this.HasConditionalRowClasses())
			{
				return true;
			}
			foreach (BaseDesignerNode baseDesignerNode in cols)
			{
				// A null ConditionalClasses holder counts as having no classes.
				if (baseDesignerNode is AttributeNode && (baseDesignerNode as AttributeNode).ConditionalClasses != null && !(baseDesignerNode as AttributeNode).ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
				{
					return true;
				}
				if (baseDesignerNode is VariableNode && !(baseDesignerNode as VariableNode).IsHidden && (baseDesignerNode as VariableNode).ConditionalClasses != null && !(baseDesignerNode as VariableNode).ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
				{
					return true;
				}
				if (baseDesignerNode is SDTVariableNode && (baseDesignerNode as SDTVariableNode).ConditionalClasses != null && !(baseDesignerNode as SDTVariableNode).ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
				{
					return true;
				}
			}
			return false;
		}
		// True only when the holder, its list and at least one entry are all present. Each read of
		// the row class list in this class happens after this check passes.
		private bool HasConditionalRowClasses()
		{
			return this.ConditionalRowClasses != null && this.ConditionalRowClasses.ConditionalClasses != null && !this.ConditionalRowClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>();
		}
		// Emits the refresh steps in order. It copies &OrderedBy into the SelectedOrderBy variable
		// when the order-by control is generated, calls the column show/hide subroutine, then runs
		// class and filter initialization.
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (this.ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine("&" + this.GetVariableName("SelectedOrderBy") + " = &" + this.GetVariableName("OrderedBy"));
			}
			if (this.AllowRuntimeColumnSelection)
			{
				// Calls, by its generated name, the subroutine declared as HideShowColumns in the
				// class attributes, only when runtime column selection is allowed.
				sb.AppendLine("Do " + this.GetMethodName("HideShowColumns"));
			}
			this.AppendConditionalRowClassesInitializationCode(sb);
			this.AppendGridFiltersUCInitializationCode(sb);
		}
		// Uses the same guard as AppendSpecificLoadCode. Unlike that method, it visits no combo
		// children and handles action columns last.
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode cols = base.GetChildByType<GridColumnsNode>();
			if (this.HasConditionalRowOrCellClasses(cols))
			{
				if (this.ShouldIncludeRowSelection())
				{
					// The selection column header gets the plain prefix as a ThemeClass reference,
					// with no row class added.
					sb.AppendLine("&" + this.GetVariableName("ItemSelected") + ".ColumnHeaderClass = ThemeClass:" + this.GetSettingsProperties<WebPanelDesignerSettings>().ThemeClassPrefix);
				}
				foreach (AttributeNode attributeNode in cols.GetChildrenByType<AttributeNode>())
				{
					this.ProcessAttributeNodeInitCode(attributeNode, sb);
				}
				foreach (VariableNode variableNode in cols.GetChildrenByType<VariableNode>())
				{
					this.ProcessVariableNodeInitCode(variableNode, sb);
				}
				foreach (SDTVariableNode sdtvariableNode in cols.GetChildrenByType<SDTVariableNode>())
				{
					this.ProcessSDTVariableNodeInitCode(sdtvariableNode, sb);
				}
				foreach (ActionNode actionNode in cols.GetChildrenByType<ActionNode>())
				{
					this.ProcessActionNodeInitCode(actionNode, sb);
				}
			}
		}
		// Writes a title holding an HTML select-all checkbox whose onClick passes the ItemSelected
		// variable name to checkallgrid. The class attribute is filled with string.Empty. The
		// middle literal is double-quoted because it contains the single-quoted variable name.
		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", this.GetVariableName("ItemSelected")));
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableName("ItemSelected"), string.Empty));
		}
		// Runs the base aggregation code first, then points the totals control at the grid
		// control, clears the list, and adds one item per aggregated column.
		internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
		{
			base.AppendGridRefreshAggregationSpecificCode(sb);
			sb.AppendLine(this.GetControlName("GridTotalsUC") + ".GridControlName = " + this.GetControlName("Grid") + ".InternalName");
			sb.AppendLine("&" + this.GetVariableName("GridTotals") + ".Clear()");
			// Column indexes start at 1 over the children of the columns node; when row selection
			// is included they all shift up by one.
			int num = ShouldIncludeRowSelection() ? 2 : 1;
			// Every child advances num, including children that are not IGridItem or have no
			// aggregation, so ColumnIndex is the child's position. Example: with row selection and
			// children A (None) then B (Sum), A would be 2, and B is emitted with ColumnIndex 3
			// and the Sum caption.
			foreach (BaseDesignerNode columnNode in base.GetChildByType<GridColumnsNode>())
			{
				IGridItem gridItem = columnNode as IGridItem;
				if (gridItem != null && gridItem.IncludeAggregation_Prop != IncludeAggregation_Enum.None)
				{
					// Any aggregation other than None and Sum gets the average caption.
					string caption = "K2BT_ColumnAggregation_Average";
					if (gridItem.IncludeAggregation_Prop == IncludeAggregation_Enum.Sum)
					{
						caption = "K2BT_ColumnAggregation_Sum";
					}
					sb.AppendLine("&" + this.GetVariableName("GridTotal") + " = new()");
					sb.AppendLine(string.Format("&{0}.ColumnIndex = {1}", this.GetVariableName("GridTotal"), num));
					sb.AppendLine(string.Concat(new string[]
					{
						"&",
						this.GetVariableName("GridTotal"),
						".Caption = \"",
						caption,
						"\""
					}));
					// The ampersand is added here to AggregationVariableName, and the value is
					// rendered through ToFormattedString.
					sb.AppendLine(string.Concat(new string[]
					{
						"&",
						this.GetVariableName("GridTotal"),
						".Value = &",
						gridItem.AggregationVariableName,
						".ToFormattedString()"
					}));
					sb.AppendLine("&" + this.GetVariableName("GridTotals") + ".Add(&" + this.GetVariableName("GridTotal") + ")");
				}
				num++;
			}
		}
		// Yields lazily: nothing runs, and no child lists are read, until the sequence is
		// enumerated.
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Like the other checks in this class, this loop reads the row class list only when
			// the holder and list are present and non-empty.
			foreach (ConditionalThemeClass item in this.HasConditionalRowClasses() ? this.ConditionalRowClasses.ConditionalClasses : Enumerable.Empty<ConditionalThemeClass>())
			{
				// Per row class, this yields up to three variables, one for each column kind whose
				// GetConditionalClassesForThisControl contains the class. All three use the class
				// name as the variable name, so a name can repeat in the result; only the key
				// passed to VariablesGenerator.GetVariableName differs, such as
				// GridRowOdd_Attribute versus GridRowOdd_Variable.
				if (this.GridAttributes.Any(c => ((AttributeNode)c).GetConditionalClassesForThisControl().Contains(item)))
				{
					yield return new FormVariable(item.Name, KBObject.Get(base.Model, "Jalnora.Architecture.UI.Framework.Attribute:" + VariablesGenerator.GetVariableName("GridRow" + item.Name + "_Attribute")), VariablesGenerator.Scope, varPart);
				}
				if (this.GridVariables.Any(c => ((VariableNode)c).GetConditionalClassesForThisControl().Contains(item)))
				{
					yield return new FormVariable(item.Name, KBObject.Get(base.Model, "Jalnora.Architecture.UI.Framework.Attribute:" + VariablesGenerator.GetVariableName("GridRow" + item.Name + "_Variable")), VariablesGenerator.Scope, varPart);
				}
				if (this.GridSDTVariables.Any(c => ((SDTVariableNode)c).GetConditionalClassesForThisControl().Contains(item)))
				{
					yield return new FormVariable(item.Name, KBObject.Get(base.Model, "Jalnora.Architecture.UI.Framework.Attribute:" + VariablesGenerator.GetVariableName("GridRow" + item.Name + "_SDT")), VariablesGenerator.Scope, varPart);
				}
			}
			// Cell-level classes follow, with one variable per class of each action column that
			// has a non-empty list. For example, if GetFilteredActionName returns Edit and the
			// class is Red, the key is GridRowEditRed_Action.
			foreach (ActionNode action in from c in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>()
			where c.ConditionalClasses != null && c.ConditionalClasses.ConditionalClasses != null && !c.ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>()
			select c)
			{
				foreach (ConditionalThemeClass item in action.ConditionalClasses.ConditionalClasses)
				{
					yield return new FormVariable(item.Name, KBObject.Get(base.Model, "Jalnora.Architecture.UI.Framework.Attribute:" + VariablesGenerator.GetVariableName("GridRow" + action.GetFilteredActionName() + item.Name + "_Action")), VariablesGenerator.Scope, varPart);
				}
			}
			// Attribute keys include the connected attribute and the row index suffix, so two
			// columns on the same attribute with different suffixes get different keys.
			foreach (AttributeNode attribute in from c in base.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
			where c.ConditionalClasses != null && c.ConditionalClasses.ConditionalClasses != null && !c.ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>()
			select c)
			{
				foreach (ConditionalThemeClass item in attribute.ConditionalClasses.ConditionalClasses)
				{
					yield return new FormVariable(item.Name, KBObject.Get(base.Model, "Jalnora.Architecture.UI.Framework.Attribute:" + VariablesGenerator.GetVariableName(string.Concat(new string[]
					{
						"GridRow",
						attribute.ConnectedAttribute,
						item.Name,
						"_Attribute",
						attribute.GetRowIndexSuffix()
					}))), VariablesGenerator.Scope, varPart);
				}
			}
			// Variable keys use StaticValue as the middle part. Unlike
			// HasConditionalRowOrCellClasses, this loop does not skip hidden variable columns.
			foreach (VariableNode variable in from c in base.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
			where c.ConditionalClasses != null && c.ConditionalClasses.ConditionalClasses != null && !c.ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>()
			select c)
			{
				foreach (ConditionalThemeClass item in variable.ConditionalClasses.ConditionalClasses)
				{
					yield return new FormVariable(item.Name, KBObject.Get(base.Model, "Jalnora.Architecture.UI.Framework.Attribute:" + VariablesGenerator.GetVariableName(string.Concat(new string[]
					{
						"GridRow",
						variable.StaticValue,
						item.Name,
						"_Variable",
						variable.GetRowIndexSuffix()
					}))), VariablesGenerator.Scope, varPart);
				}
			}
			// SDT keys are GridRow + StaticValue + class name + _SDT + row index suffix.
			foreach (SDTVariableNode sdtvariable in from c in base.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
			where c.ConditionalClasses != null && c.ConditionalClasses.ConditionalClasses != null && !c.ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>()
			select c)
			{
				foreach (ConditionalThemeClass item in sdtvariable.ConditionalClasses.ConditionalClasses)
				{
					yield return new FormVariable(item.Name, KBObject.Get(base.Model, "Jalnora.Architecture.UI.Framework.Attribute:" + VariablesGenerator.GetVariableName(string.Concat(new string[]
					{
						"GridRow",
						sdtvariable.StaticValue,
						item.Name,
						"_SDT",
						sdtvariable.GetRowIndexSuffix()
					}))), VariablesGenerator.Scope, varPart);
				}
			}
		}
	}
}
