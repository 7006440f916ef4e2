/*
 * Generates source text for a designer grid on a web panel by appending lines to StringBuilders
 * the caller passes in. The save-settings step adds code to the base save code when runtime column
 * selection is on and at least one column can be hidden. That code loads the grid's stored column
 * list, copies each hideable column's visibility variable into it, saves the list and reapplies
 * hide/show. The load step writes conditional CSS class assignments for each column child, once
 * for each conditional row class. Column collections are rebuilt from child element paths on every
 * read.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing.Design;
using System.Collections;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Framework.Properties;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Framework.Commands;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Architecture.UI.Framework.Forms;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.AppExplorer;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.WindowFactory;
using Jalnora.Architecture.Common.Security;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Outline;
using Jalnora.Genexus.Common.Types;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Errors;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework.Exceptions;
using Jalnora.Common.Classes.Widgets;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Packages.Editors.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ApplicationIntegration;
using Jalnora.SELDAZO.Common.CSharpParser;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Types.Attributes;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Imports.WebTable;
using Jalnora.Common;
using Jalnora.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template below embeds {InternalName}, so the generated variables, controls and
	// events of two grids on one panel get names that differ by grid name.
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Public, "GridTotal_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Public, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EventDeclaration, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.EventDeclaration, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EventDeclaration, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.EventDeclaration, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.EventDeclaration, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// The base save code is emitted first, so the grid-specific lines below always follow
			// the common save code in the output.
			base.AppendSpecificSaveSettingsCode(sb);

			if (GetAllowRuntimeColumnSelectionValue())
			{
				// GridColumns and GridColumn are resolved through the parent form node, so every
				// grid on the same form writes into the same form-level collection variables.
				WebFormNode webFormNode = GetParentByType<WebFormNode>();

				GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars);

				// If no attribute, variable or SDT variable column is hideable, the whole load,
				// update and save block is skipped.
				if (!Jalnora.Common.Collections.Enumerable.IsEmpty(hideableAtts) || !Jalnora.Common.Collections.Enumerable.IsEmpty(hideableVars) || !Jalnora.Common.Collections.Enumerable.IsEmpty(hideableSDTVars))
				{
					sb.AppendLine($"Do {GetMethodName("LoadAvailableColumns")}");
					// Stored columns are keyed by the program name and the grid's Name, and are
					// loaded into the form's GridColumns collection before the loop updates them.
					sb.AppendLine($"SELDAZOLoadGridColumns.Call(&Pgmname, !\"{Name}\", &{webFormNode.GetPropertyValue("GridColumns")})");
					sb.AppendLine($"For &{webFormNode.GetPropertyValue("GridColumn")} In &{webFormNode.GetPropertyValue("GridColumns")}");
					sb.AppendLine("\tDo Case");
					foreach (AttributeNode hideableAtt in hideableAtts)
					{
						// Columns are matched by name in three forms: an attribute by its bare
						// name, a variable with an "&" prefix (a variable Total becomes "&Total"),
						// and an SDT variable with an "SDT:" prefix.
						sb.AppendLine($"\tCase &{webFormNode.GetPropertyValue("GridColumn")}.AttributeName = !\"{hideableAtt.Name}\"");
						sb.AppendLine($"\t\t&{webFormNode.GetPropertyValue("GridColumn")}.ShowAttribute = &{hideableAtt.GetPropertyValue("IsVisibleVariable")}");
					}
					foreach (VariableNode hideableVar in hideableVars)
					{
						sb.AppendLine($"\tCase &{webFormNode.GetPropertyValue("GridColumn")}.AttributeName = !\"&{hideableVar.Name}\"");
						sb.AppendLine($"\t\t&{webFormNode.GetPropertyValue("GridColumn")}.ShowAttribute = &{hideableVar.GetPropertyValue("IsVisibleVariable")}");
					}
					foreach (SDTVariableNode hideableSDTVar in hideableSDTVars)
					{
						sb.AppendLine($"\tCase &{webFormNode.GetPropertyValue("GridColumn")}.AttributeName = !\"SDT:{hideableSDTVar.Name}\"");
						// SDT columns read their visibility from IsVisibleSDTVariable rather than
						// IsVisibleVariable.
						sb.AppendLine($"\t\t&{webFormNode.GetPropertyValue("GridColumn")}.ShowAttribute = &{hideableSDTVar.GetPropertyValue("IsVisibleSDTVariable")}");
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
					// The updated list is saved with True, and HideShowColumns then applies the
					// new visibility to the grid.
					sb.AppendLine($"SELDAZOSaveGridColumns.Call(&Pgmname, !\"{Name}\",&{webFormNode.GetPropertyValue("GridColumns")}, True)");
					sb.AppendLine($"Do {GetMethodName("HideShowColumns")}");
				}
			}

			// Both checks must pass before the saved ordering in GridSettingsOrderedBy is copied
			// into the grid's SelectedOrderBy variable.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine($"&{GetVariableName("SelectedOrderBy")} = &{GetVariableName("GridSettingsOrderedBy")}");
			}
		}
		// The three results are deferred LINQ queries, so each enumeration re-reads the
		// GridColumnsNode children. A column counts as hideable only when its visibility-variable
		// property holds a string and its Visible property is true.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableAtts = from att in base.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
						   where att.GetPropertyValue("IsVisibleVariable") is string && (bool)att.GetPropertyValue("Visible")
						   select att;

			hideableSDTVars = from var in base.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
							  where var.GetPropertyValue("IsVisibleSDTVariable") is string && (bool)var.GetPropertyValue("Visible")
							  select var;

			// Variables that Variable.IsSDTAttribute flags are left out here, so they are not
			// listed among the plain variable columns.
			hideableVars = from var in base.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
						   where var.GetPropertyValue("IsVisibleVariable") is string && !Variable.IsSDTAttribute(var) && (bool)var.GetPropertyValue("Visible")
						   select var;
		}
		internal override void LoadComboActions(StringBuilder sb)
		{
			// Each combo under Columns contributes its Load-event initialization text, called with
			// an empty string and no extra argument.
			foreach (IInitialize combo in SelectElements("Columns/Combo"))
			{
				sb.Append(combo.Initialize(string.Empty, Event_Type.Load, null));
			}
		}
		// Lazily yields only grid variables whose type is a structured data type and also a
		// collection.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// GridVariables builds a new collection on every read, and this loop reads it for
			// Count and again for the indexer on each pass.
			for (int i = 0; i < GridVariables.Count; i++)
			{
				IGridVariableNode gridVariable = GridVariables[i];
				if (!Variable.IsStructuredDataType(gridVariable.Variable))
				{
					continue;
				}
				if (Variable.IsCollection(gridVariable.Variable))
				{
					yield return gridVariable;
				}
			}
		}
		// Each read wraps the VariableNode children found at Columns/Variable in a new collection,
		// kept in the order SelectElements returns them.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> baseCollection = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode item in SelectElements("Columns/Variable"))
				{
					baseCollection.Add(item);
				}
				return baseCollection;
			}
		}
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> baseCollection = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode item in SelectElements("Columns/SDTVariable"))
				{
					baseCollection.Add(item);
				}
				return baseCollection;
			}
		}
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> baseCollection = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode item in SelectElements("Columns/Attribute"))
				{
					baseCollection.Add(item);
				}
				return baseCollection;
			}
		}
		// The union path gathers Action and Combo columns into a single collection of
		// initializable items.
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> baseCollection = new BaseCollection<IInitialize>();
				foreach (IInitialize item in SelectElements("Columns/Action | Columns/Combo"))
				{
					baseCollection.Add(item);
				}
				return baseCollection;
			}
		}
		// Returning true tells the base grid logic that this grid handles order selection itself.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}
		// Emits nothing when there are no conditional classes, a single pass with no row class
		// when only cell classes exist, and otherwise a Do Case block with one branch per
		// conditional row class.
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode child = GetChildByType<GridColumnsNode>();

			if (HasConditionalRowOrCellClasses(child) == false)
			{
				return;
			}

			if (HasConditionalRowClasses() == false)
			{
				AppendChildConditionalClassCodeForRowClass(sb, null);
				return;
			}

			sb.AppendLine("Do Case");

			// Each conditional class becomes a Case line built from its string form, and its Name
			// is passed down so cell classes are combined with that row class.
			foreach (ConditionalThemeClass cls in ConditionalRowClasses.ConditionalClasses)
			{
				sb.AppendLine("Case " + cls);
				AppendChildConditionalClassCodeForRowClass(sb, cls.Name);
			}

			// The Otherwise branch repeats the column code without a row class for rows that match
			// no condition.
			sb.AppendLine("Otherwise");
			AppendChildConditionalClassCodeForRowClass(sb, null);

			sb.AppendLine("EndCase");
		}
		// Writes the row-selection column class first, then the code of each column child in a
		// fixed order: combos, actions, attributes, variables and SDT variables. A null rowClass
		// means no row class is appended.
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection() == true)
			{
				List<string> lstClasses = new List<string>();
				// The base column class comes from the web panel designer settings reached through
				// Part, which is cast to FormDesignerPart.
				lstClasses.Add((string)((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().GridColumnClassBaseClasses);

				if (!string.IsNullOrEmpty(rowClass))
				{
					lstClasses.Add(rowClass);
				}

				// Each class is quoted and joined with a space literal: base class GridCol and row
				// class Red give 'GridCol' + !" " + 'Red'.
				string classes = string.Join(" + !\" \" + ", lstClasses.Select(w => "'" + w + "'").ToArray());
				sb.AppendLine($"&{GetVariableName("ItemSelected")}.ColumnClass = {classes}");
			}

			foreach (ComboNode combo in GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
			{
				combo.AppendCode(sb, rowClass);
			}

			foreach (ActionNode node in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				node.AppendCode(sb, rowClass);
			}

			foreach (AttributeNode node in GridAttributes)
			{
				node.AppendCode(sb, rowClass);
			}

			foreach (VariableNode node in GridVariables)
			{
				node.AppendCode(sb, rowClass);
			}

			foreach (SDTVariableNode node in GridSDTVariables)
			{
				node.AppendCode(sb, rowClass);
			}
		}
	}
}
