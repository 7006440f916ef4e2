/*
 * Builds, as strings, the generated code for a grid node's designer methods: column hide/show
 * logic, a column-selection popup call, an on-line-activate event and subroutine pair, and a
 * grid-view toggle. Each generator returns null when its feature is switched off. The hide/show
 * and select-columns generators both return null when GetHideableColumns finds no hideable column.
 * Methods tagged with the implementer attribute carry the name of a method declared on the class.
 * GetMethod routes only SwitchToGridView itself and hands every other name to the base class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.ObjectDesigner.ServiceHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Models;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Networks;
using Jalnora.Architecture.Common.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class attributes declare the controls, variables and methods each grid needs, and every
	// name template embeds {InternalName}. Two grids named Orders and Lines on one form therefore
	// get separate names such as GridTotal_Orders and GridTotal_Lines.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GridFiltersUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ErrorMesasge", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ExcelFileName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridTotal", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridTotals", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedInternal, "'ToggleContentView_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GridTotalsUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ColumnFilterSections", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("OrderByUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedOrderBy", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ExportControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateSubroutine", MethodType_Enum.SubroutineAndEvent, MethodVisibilityType_Enum.Internal, "'U_OnLineActivate({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("HideShowColumns", MethodType_Enum.SubroutineAndEvent, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridOrders", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.IGrid, IGenerateObject
	{
		// Emits a body that loads the available and saved columns and marks every hideable column
		// visible. It then saves the synced list and loops over it, hiding each column whose entry
		// has ShowAttribute False.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			// Disabled paths return null, while an enabled but empty body is returned as
			// string.Empty, as in the on-line-activate subroutine below.
			if (!this.AllowRuntimeColumnSelection)
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			IEnumerable<AttributeNode> byBaseTable;
			IEnumerable<VariableNode> byType;
			IEnumerable<SDTVariableNode> sDTTypePrefixed;
			// The three sequences are base-table attributes, plain variables and SDT variables.
			// Each gets its own loop, because each kind is referenced and matched by a different
			// name pattern.
			GetHideableColumns(out byBaseTable, out byType, out sDTTypePrefixed);
			if (byBaseTable.IsEmpty<AttributeNode>() && byType.IsEmpty<VariableNode>() && sDTTypePrefixed.IsEmpty<SDTVariableNode>())
			{
				return null;
			}
			// The column list and loop variables are looked up on the root form node, not on this
			// grid, so the lines below assume the root is a WebFormNode.
			WebFormNode webFormNode = this.Instance.RootNode as WebFormNode;
			stringBuilder.AppendLine("Do " + this.GetMethodName("LoadAvailableColumns"));
			// The program name and the grid's internal name are passed as a literal, so the saved
			// column settings are looked up per program and per grid.
			stringBuilder.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname,\"" + this.InternalName + "\",&" + webFormNode.GetVariableName("GridColumns") + ")");
			stringBuilder.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
			// A second builder collects the Case branches during the same pass that emits the
			// reset-to-visible lines. Its text is spliced into the Do Case block only after the
			// save call.
			StringBuilder caseBuilder = new StringBuilder();
			foreach (AttributeNode current in byBaseTable)
			{
				// Every column is first forced visible, because the later loop only ever hides
				// columns. Without this reset, a column hidden earlier would stay hidden after the
				// user shows it again.
				stringBuilder.AppendLine(current.Attribute.GetQualifiedName(this.Instance.KBObject) + ".Visible = true");
				if (this.UseIsVisibleVariables)
				{
					stringBuilder.AppendLine("&" + current.GetVariableName("IsVisibleVariable") + " = true");
				}
				// The Case key differs by kind. Attributes match by their bare name, variables by
				// "&" plus the name, and SDT variables by "SDT:" plus the name. For a variable
				// named Total, the branch tests AttributeName against "&Total".
				caseBuilder.AppendLine("Case &" + webFormNode.GetVariableName("GridColumn") + ".AttributeName =!\"" + current.Name + "\"");
				caseBuilder.AppendLine(current.Attribute.GetQualifiedName(this.Instance.KBObject) + ".Visible = False");
				if (this.UseIsVisibleVariables)
				{
					caseBuilder.AppendLine("&" + current.GetVariableName("IsVisibleVariable") + " = false");
				}
			}
			foreach (VariableNode current in byType)
			{
				stringBuilder.AppendLine("&" + current.VariableName + ".Visible = true");
				if (this.UseIsVisibleVariables)
				{
					stringBuilder.AppendLine("&" + current.GetVariableName("IsVisibleVariable") + " = true");
				}
				caseBuilder.AppendLine("Case &" + webFormNode.GetVariableName("GridColumn") + ".AttributeName =!\"&" + current.Name + "\"");
				caseBuilder.AppendLine("&" + current.VariableName + ".Visible = False");
				if (this.UseIsVisibleVariables)
				{
					caseBuilder.AppendLine("&" + current.GetVariableName("IsVisibleVariable") + " = false");
				}
			}
			foreach (SDTVariableNode current in sDTTypePrefixed)
			{
				// SDT columns are referenced through GetVariableExpression("Variable") rather than
				// an "&" name, and their flag uses the IsVisibleSDTVariable name instead of
				// IsVisibleVariable.
				stringBuilder.AppendLine(current.GetVariableExpression("Variable") + ".Visible = true");
				if (this.UseIsVisibleVariables)
				{
					stringBuilder.AppendLine("&" + current.GetVariableName("IsVisibleSDTVariable") + " = true");
				}
				caseBuilder.AppendLine("Case &" + webFormNode.GetVariableName("GridColumn") + ".AttributeName =!\"SDT:" + current.Name + "\"");
				caseBuilder.AppendLine(current.GetVariableExpression("Variable") + ".Visible = False");
				if (this.UseIsVisibleVariables)
				{
					caseBuilder.AppendLine("&" + current.GetVariableName("IsVisibleSDTVariable") + " = false");
				}
			}
			// The saved list is written back before the loop reads ShowAttribute, so the loop
			// works on the list after the program's current columns were synced in.
			stringBuilder.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname,\"" + this.InternalName + "\",&" + webFormNode.GetVariableName("GridColumns") + ", false)");
			// Only entries with ShowAttribute False enter the Case. An entry that matches no
			// branch, for example a column that is no longer hideable, hides nothing.
			stringBuilder.AppendLine("For &" + webFormNode.GetVariableName("GridColumn") + " in &" + webFormNode.GetVariableName("GridColumns"));
			stringBuilder.AppendLine("If &" + webFormNode.GetVariableName("GridColumn") + ".ShowAttribute = False");
			stringBuilder.AppendLine("Do Case");
			stringBuilder.AppendLine(caseBuilder.ToString());
			stringBuilder.AppendLine("EndCase");
			stringBuilder.AppendLine("EndIf");
			stringBuilder.AppendLine("EndFor");
			return stringBuilder.ToString();
		}

		// Emits a call that opens the column-selection popup for this grid by program name and
		// internal name, followed by a refresh.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			// This method is skipped whenever IsVisible variables are in use, even when runtime
			// column selection is allowed. Otherwise it applies the same hideable-column test as
			// the hide/show method, so both are generated only when some column can be hidden.
			if (!this.AllowRuntimeColumnSelection || this.UseIsVisibleVariables)
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			IEnumerable<AttributeNode> byBaseTable;
			IEnumerable<VariableNode> byType;
			IEnumerable<SDTVariableNode> sDTTypePrefixed;
			GetHideableColumns(out byBaseTable, out byType, out sDTTypePrefixed);
			if (byBaseTable.IsEmpty<AttributeNode>() && byType.IsEmpty<VariableNode>() && sDTTypePrefixed.IsEmpty<SDTVariableNode>())
			{
				return null;
			}
			stringBuilder.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.InternalName);
			stringBuilder.AppendFormat("refresh\n");
			return stringBuilder.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			// string.Empty declares the subroutine with an empty body. The event below guards on
			// the same two flags, so it only emits a Do for this subroutine when the subroutine
			// itself is generated.
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
			{
				return string.Empty;
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			// The event body is a single Do of the subroutine's resolved name. For example, if
			// GetMethodName resolves to U_OnLineActivate(Grid1), it emits "Do
			// U_OnLineActivate(Grid1)".
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
			{
				return string.Format("Do {0}", this.GetMethodName("OnLineActivateSubroutine"));
			}
			return null;
		}

		// Only SwitchToGridView is handled here, and it yields code only when the
		// switch-content-view button is used; every other method name goes to the base class's
		// GetMethod.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.Name == "SwitchToGridView")
			{
				if (this.SwitchContentViewButtonUsed)
				{
					return this.GenerateSwitchGridViewCode();
				}
				return null;
			}
			return base.GetMethod(method);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateSwitchGridViewCode()
		{
			// Without a GridColumns child there are no columns to build the view switch from, so
			// the method returns null, just as when the feature is off.
			GridColumnsNode childByType = base.GetChildByType<GridColumnsNode>();
			if (childByType == null)
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// Grid.AddSwitchGridViewCode writes the toggle code into the builder, using the
			// content-view options that Grid.GetAvailableContentViewOptions reports for this node.
			Grid.AddSwitchGridViewCode(childByType, this.InternalName, Grid.GetAvailableContentViewOptions(this), stringBuilder);
			return stringBuilder.ToString();
		}
	}
}
