/*
 * Generates source-code text for a grid node in a web panel designer. Each method tagged with
 * BaseDesignerNodeMethodImplementer returns the body of one method declared on the class, or null
 * when that method should not be produced. The hide/show, select-columns and save-settings
 * generators all call GetHideableColumns to get attribute, variable and SDT-variable columns. Each
 * of them matches a column by its AttributeName: the bare name for an attribute, "&name" for a
 * variable and "SDT:name" for an SDT variable. UsesColumnVisibilityVariables decides which
 * generators emit code. The save-settings code ends by calling the hide/show routine.
 */
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.TypeDescriptor;
using Jalnora.GXplorer.Common;

using LanviRa.Resources;

using BlockType = Jalnora.SELDAZO.Common.TypeDescriptor.BlockDescriptor.BlockType_Enum;
using SELDAZOResources = LanviRa.Resources.Resources;
using Jalnora.Common.Helpers;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Framework;
using Jalnora.GXplorer.Supports.FillProperties;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each MethodDef, ControlDef and VariableDef pairs a logical name with a name pattern built on
	/// {InternalName`}. The method names HideShowColumns, SelectColumns, OnLineActivateSubroutine
	/// and OnLineActivateEvent match the BaseDesignerNodeMethodImplementer tags below.
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
		 InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{

		// Returns null, so no routine is produced, when runtime column selection is off or the
		// grid has no hideable columns.
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			if (!AllowRuntimeColumnSelection)
			{
				return null;
			}

			StringBuilder outString = new StringBuilder();
			IEnumerable<AttributeNode> generatedAttributeColumns;
			IEnumerable<VariableNode> generatedVariables;
			IEnumerable<SDTVariableNode> generatedSDTVariables;
			// The same three lists drive both passes below: making each column visible, and
			// building the cases that hide it again.
			GetHideableColumns(out generatedAttributeColumns, out generatedVariables, out generatedSDTVariables);

			if (Enumerable.IsEmpty<AttributeNode>(generatedAttributeColumns) &&
				Enumerable.IsEmpty<VariableNode>(generatedVariables) &&
				Enumerable.IsEmpty<SDTVariableNode>(generatedSDTVariables))
			{
				return null;
			}

			// The web form's GridColumns and GridColumn name the collection variable and its loop
			// item in the emitted code.
			WebFormNode webForm = this.GetDesigner() as WebFormNode;

			// The available columns are loaded and merged with the saved ones before any
			// visibility is changed.
			outString.AppendLine("Do " + LoadAvailableColumnsMethodName);
			outString.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname,\"" + this.InternalName + "\",&" + webForm.GridColumns + ")");
			outString.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

			// Case branches are collected here while the visible-reset lines go straight to
			// outString, so one loop per column kind builds both sections.
			StringBuilder hiddenColumnCases = new StringBuilder();

			foreach (AttributeNode col in generatedAttributeColumns)
			{
				// Every hideable column is first made visible, so a column whose saved entry is
				// not flagged hidden ends up shown.
				outString.AppendLine(AttrUtil.GetControlIdName(Owner, col) + ".Visible = true");
				if (UsesColumnVisibilityVariables)
				{
					outString.AppendLine("&" + col.IsVisibleVariable + " = true");
				}
				// For an attribute named CustomerName this emits Case &<GridColumn>.AttributeName
				// =!"CustomerName"; variables add a leading & and SDT variables a leading SDT:,
				// matching the keys written by AppendSpecificSaveSettingsCode.
				hiddenColumnCases.AppendLine("Case &" + webForm.GridColumn + ".AttributeName =!\"" + col.Name + "\"");
				hiddenColumnCases.AppendLine(AttrUtil.GetControlIdName(Owner, col) + ".Visible = False");
				if (UsesColumnVisibilityVariables)
				{
					hiddenColumnCases.AppendLine("&" + col.IsVisibleVariable + " = false");
				}
			}

			foreach (VariableNode col in generatedVariables)
			{
				outString.AppendLine("&" + col.Name + ".Visible = true");
				if (UsesColumnVisibilityVariables)
				{
					outString.AppendLine("&" + col.IsVisibleVariable + " = true");
				}
				hiddenColumnCases.AppendLine("Case &" + webForm.GridColumn + ".AttributeName =!\"&" + col.Name + "\"");
				hiddenColumnCases.AppendLine("&" + col.Name + ".Visible = False");
				if (UsesColumnVisibilityVariables)
				{
					hiddenColumnCases.AppendLine("&" + col.IsVisibleVariable + " = false");
				}
			}

			foreach (SDTVariableNode col in generatedSDTVariables)
			{
				outString.AppendLine(col.Variable + ".Visible = true");
				if (UsesColumnVisibilityVariables)
				{
					outString.AppendLine("&" + col.IsVisibleSDTVariable + " = true");
				}
				hiddenColumnCases.AppendLine("Case &" + webForm.GridColumn + ".AttributeName =!\"SDT:" + col.Name + "\"");
				hiddenColumnCases.AppendLine(col.Variable + ".Visible = False");
				if (UsesColumnVisibilityVariables)
				{
					hiddenColumnCases.AppendLine("&" + col.IsVisibleSDTVariable + " = false");
				}
			}

			// The merged list is saved before the loop, passing False as the last argument, where
			// the save-settings code passes True.
			outString.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname,\"" + this.InternalName + "\",&" + webForm.GridColumns + ", false)");
			outString.AppendLine("For &" + webForm.GridColumn + " in &" + webForm.GridColumns);
			// Only columns flagged ShowAttribute = False enter the Do Case, and a name with no
			// matching Case is left visible.
			outString.AppendLine("If &" + webForm.GridColumn + ".ShowAttribute = False");
			outString.AppendLine("Do Case");
			outString.AppendLine(hiddenColumnCases.ToString());
			outString.AppendLine("EndCase");
			outString.AppendLine("EndIf");
			outString.AppendLine("EndFor");
			return outString.ToString();
		}

		// Emitted only when runtime selection is on and visibility variables are not in use.
		// Otherwise the columns are handled through the save-settings code.
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (!AllowRuntimeColumnSelection || UsesColumnVisibilityVariables)
			{
				return null;
			}

			StringBuilder outString = new StringBuilder();
			IEnumerable<AttributeNode> generatedAttributeColumns;
			IEnumerable<VariableNode> generatedVariables;
			IEnumerable<SDTVariableNode> generatedSDTVariables;
			GetHideableColumns(out generatedAttributeColumns, out generatedVariables, out generatedSDTVariables);

			if (Enumerable.IsEmpty<AttributeNode>(generatedAttributeColumns) &&
				Enumerable.IsEmpty<VariableNode>(generatedVariables) &&
				Enumerable.IsEmpty<SDTVariableNode>(generatedSDTVariables))
			{
				return null;
			}

			// Uses "\n" rather than AppendLine, so these lines always end with a bare line feed.
			// The refresh follows the popup so the grid redraws after the user's choice.
			outString.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.InternalName);
			outString.Append("refresh\n");
			return outString.ToString();
		}


		// When both flags hold, this returns an empty body rather than null, so the subroutine is
		// declared but has no statements.
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if (AllowSelection && GenerateOnLineActivateEvent)
			{
				return "";
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			// Uses the same condition as the subroutine above, so the event and the subroutine it
			// calls are always produced together.
			if (AllowSelection && GenerateOnLineActivateEvent)
			{
				return "Do " + this.OnLineActivateSubroutine;
			}
			return null;
		}


		// The base settings code is written first, then the column visibility sync, then the
		// order-by sync.
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			base.AppendSpecificSaveSettingsCode(sb);

			// This branch covers the visibility-variable mode that GenerateSelectColumnsMethod
			// skips.
			if (AllowRuntimeColumnSelection && UsesColumnVisibilityVariables)
			{
				WebFormNode webForm = this.GetDesigner() as WebFormNode;
				IEnumerable<AttributeNode> generatedAttributeColumns;
				IEnumerable<VariableNode> generatedVariables;
				IEnumerable<SDTVariableNode> generatedSDTVariables;
				GetHideableColumns(out generatedAttributeColumns, out generatedVariables, out generatedSDTVariables);

				if (!Enumerable.IsEmpty<AttributeNode>(generatedAttributeColumns) ||
					!Enumerable.IsEmpty<VariableNode>(generatedVariables) ||
					!Enumerable.IsEmpty<SDTVariableNode>(generatedSDTVariables))
				{
					sb.AppendLine("Do " + LoadAvailableColumnsMethodName);
					sb.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})".FormatStr(webForm.GridColumns, InternalName));
					// Each saved column takes its ShowAttribute from the visibility variable of
					// the column whose key matches, using the same key forms as the hide/show
					// routine.
					sb.AppendLine("For &{0} In &{1}".FormatStr(webForm.GridColumn, webForm.GridColumns));
					sb.AppendLine("\tDo Case");

					foreach (AttributeNode col in generatedAttributeColumns)
					{
						// In FormatStr, {0} is the column name and {1} is the loop item, so the
						// placeholders appear in the reverse of argument order.
						sb.AppendLine("\tCase &{1}.AttributeName = !\"{0}\"".FormatStr((string)col.Name, webForm.GridColumn));
						sb.AppendLine("\t\t&{1}.ShowAttribute = &{0}".FormatStr((string)col.IsVisibleVariable, webForm.GridColumn));
					}

					foreach (VariableNode col in generatedVariables)
					{
						sb.AppendLine("\tCase &{1}.AttributeName = !\"&{0}\"".FormatStr((string)col.Name, webForm.GridColumn));
						sb.AppendLine("\t\t&{1}.ShowAttribute = &{0}".FormatStr((string)col.IsVisibleVariable, webForm.GridColumn));
					}

					foreach (SDTVariableNode col in generatedSDTVariables)
					{
						sb.AppendLine("\tCase &{1}.AttributeName = !\"SDT:{0}\"".FormatStr((string)col.Name, webForm.GridColumn));
						sb.AppendLine("\t\t&{1}.ShowAttribute = &{0}".FormatStr((string)col.IsVisibleSDTVariable, webForm.GridColumn));
					}

					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
					// After saving with True, the hide/show routine is called so the controls
					// reflect the flags just stored.
					sb.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)".FormatStr(webForm.GridColumns, InternalName));
					sb.AppendLine("Do {0}".FormatStr(HideShowColumnsMethodName));
				}
			}

			// The selected order-by variable is refreshed from the saved settings only when both
			// order-by checks pass.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine("&" + SelectedOrderBy + " = &" + GridSettingsOrderedBy);
			}
		}
	}
}
