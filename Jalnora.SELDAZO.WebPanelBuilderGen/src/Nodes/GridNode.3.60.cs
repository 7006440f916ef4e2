/*
 * Builds generated source text for a grid node. It produces a subroutine that shows or hides
 * columns from column settings stored per program and grid, an event that opens a column-selection
 * popup, a paired on-line-activate event and subroutine, and extra save-settings code. The class
 * attributes declare the methods, controls and variables the grid adds, each named from a template
 * filled with InternalName. The BaseDesignerNodeMethodImplementer attributes tie each Generate
 * method to one of those declarations. Each column generator first asks GetHideableColumns for
 * attribute, variable and SDT-variable columns, and returns null or emits nothing when runtime
 * selection is off or no column is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Common.Framework;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common;
using Jalnora.Common.Collections;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Templates are filled with InternalName, so for a grid named Orders, HideShowColumns becomes
	/// 'E_HideShowColumns(Orders)' and GridOrders becomes GridOrders_Orders, giving each grid on a
	/// panel its own members.
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			// Null is returned when runtime column selection is off, and again below when no
			// column can be hidden.
			if (!AllowRuntimeColumnSelection)
				return null;

			IEnumerable<AttributeNode> allAttributeColumns;
			IEnumerable<VariableNode> allVariableColumns;
			IEnumerable<SDTVariableNode> allSdtVariableColumns;
			GetHideableColumns(out allAttributeColumns, out allVariableColumns, out allSdtVariableColumns);

			if (allAttributeColumns.IsEmpty() && allVariableColumns.IsEmpty() && allSdtVariableColumns.IsEmpty())
				return null;

			// The collection and item variable names used in the emitted loops come from the
			// enclosing web form.
			WebFormNode webform = this.ActualWebPanel as WebFormNode;
			StringBuilder builder = new StringBuilder();

			// The emitted code loads the available columns, then reads this program and grid's
			// stored column list into the form's GridColumns collection.
			builder.Append("Do " + this.LoadAvailableColumns + Environment.NewLine);
			builder.AppendFormat("SELDAZOLoadGridColumns.Call(&Pgmname,\"{0}\",&{1}){2}", this.InternalName, webform.GridColumns, Environment.NewLine);
			builder.Append("// Snyc columns (important if the program changed from the last time the columns were saved)" + Environment.NewLine);

			// showvariable collects one Case branch per column that hides that column. The
			// branches are placed in a Do Case after the loops, so the emitted code first makes
			// every column visible and then turns off the hidden ones.
			StringBuilder showvariable = new StringBuilder();

			foreach (AttributeNode columnAtt in allAttributeColumns)
			{
				builder.Append(_Settings.ReferencedAttribute(this.AttributeLomPath + columnAtt) + ".Visible = true" + Environment.NewLine);
				if (UseIsVisibleVariables)
					builder.Append("&" + columnAtt.IsVisibleVariable + " = true" + Environment.NewLine);

				// Attribute columns are keyed by the plain value from _Settings.Attribute.
				// Variable columns get a leading & and SDT columns an SDT: prefix.
				// AppendSpecificSaveSettingsCode writes the same keys, so a change to one must be
				// made in the other.
				showvariable.Append("Case &" + webform.GridColumn + ".AttributeName =!\"" + _Settings.Attribute(columnAtt) + "\"" + Environment.NewLine);
				showvariable.Append(_Settings.ReferencedAttribute(this.AttributeLomPath + columnAtt) + ".Visible = False" + Environment.NewLine);
				if (UseIsVisibleVariables)
					showvariable.Append("&" + columnAtt.IsVisibleVariable + " = false" + Environment.NewLine);
			}

			foreach (var oldcolumn in allVariableColumns)
			{
				builder.AppendFormat("&{0}.Visible = true" + Environment.NewLine, oldcolumn.Variable);
				if (UseIsVisibleVariables)
					builder.AppendFormat("&{0} = true" + Environment.NewLine, oldcolumn.IsVisibleVariable);

				showvariable.Append("Case &" + webform.GridColumn + ".AttributeName =!\"&" + _Settings.Attribute(oldcolumn) + "\"" + Environment.NewLine);
				showvariable.AppendFormat("&{0}.Visible = False" + Environment.NewLine, oldcolumn.Variable);
				if (UseIsVisibleVariables)
					showvariable.AppendFormat("&{0} = false" + Environment.NewLine, oldcolumn.IsVisibleVariable);
			}

			foreach (SDTVariableNode sdtcolumn in allSdtVariableColumns)
			{
				// Unlike the other two kinds, the SDT column's Variable is written without a
				// leading &.
				builder.Append(sdtcolumn.Variable + ".Visible = true" + Environment.NewLine);
				if (UseIsVisibleVariables)
					builder.AppendFormat("&{0} = true" + Environment.NewLine, sdtcolumn.IsVisibleSDTVariable);

				showvariable.Append("Case &" + webform.GridColumn + ".AttributeName =!\"SDT:" + _Settings.Attribute(sdtcolumn) + "\"" + Environment.NewLine);
				showvariable.Append(sdtcolumn.Variable + ".Visible = False" + Environment.NewLine);
				if (UseIsVisibleVariables)
					showvariable.AppendFormat("&{0} = false" + Environment.NewLine, sdtcolumn.IsVisibleSDTVariable);
			}

			// The synced list is saved back with false here, before the loop. The save-settings
			// path passes True instead.
			builder.AppendFormat("SELDAZOSaveGridColumns.Call(&Pgmname,\"{0}\",&{1}, false){2}", this.InternalName, webform.GridColumns, Environment.NewLine);

			// Only entries whose ShowAttribute is False reach the Do Case, so a column missing
			// from the saved list stays visible from the earlier lines.
			builder.AppendFormat("For &{0} in &{1}" + Environment.NewLine, webform.GridColumn, webform.GridColumns);
			builder.AppendFormat("If &{0}.ShowAttribute = False" + Environment.NewLine, webform.GridColumn);
			builder.Append("Do Case" + Environment.NewLine);
			builder.AppendLine(showvariable.ToString());
			builder.Append("EndCase" + Environment.NewLine);
			builder.Append("EndIf" + Environment.NewLine);
			builder.Append("EndFor" + Environment.NewLine);

			return builder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			// No popup event is generated while IsVisible variables are in use, even if some
			// columns could be hidden.
			if (!AllowRuntimeColumnSelection || UseIsVisibleVariables)
				return null;

			IEnumerable<AttributeNode> allAttributeColumns;
			IEnumerable<VariableNode> allVariableColumns;
			IEnumerable<SDTVariableNode> allSdtVariableColumns;
			GetHideableColumns(out allAttributeColumns, out allVariableColumns, out allSdtVariableColumns);

			if (allAttributeColumns.IsEmpty() && allVariableColumns.IsEmpty() && allSdtVariableColumns.IsEmpty())
				return null;	

			var builder = new StringBuilder();
			builder.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.InternalName);
			builder.AppendFormat("refresh\n");
			return builder.ToString();
		}

		// Returns an empty body rather than null under exactly the condition in which
		// GenerateOnLineActivateEventCode emits a Do of this subroutine, which keeps the two
		// paired.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine() => AllowSelection && GenerateOnLineActivateEvent? string.Empty : null;
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			// The Do targets the subroutine declared as OnLineActivateSubroutine, so this method
			// and that one share one condition.
			return AllowSelection && GenerateOnLineActivateEvent ? $"Do {this.OnLineActivateSubroutine}" : null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// The base save code comes first, and the grid's column and order-by lines are
			// appended after it.
			base.AppendSpecificSaveSettingsCode(sb);

			if (AllowRuntimeColumnSelection)
			{
				WebFormNode webform = this.ActualWebPanel as WebFormNode;

				IEnumerable<AttributeNode> allAttributeColumns;
				IEnumerable<VariableNode> allVariableColumns;
				IEnumerable<SDTVariableNode> allSDTVariableColumns;
				GetHideableColumns(out allAttributeColumns, out allVariableColumns, out allSDTVariableColumns);

				if (!allAttributeColumns.IsEmpty() || !allVariableColumns.IsEmpty() || !allSDTVariableColumns.IsEmpty())
				{
					// The emitted block reloads the stored columns and copies each column's
					// IsVisible variable into ShowAttribute. It then saves with True and runs
					// HideShowColumns so the grid shows what was stored.
					sb.AppendLine("Do " + this.LoadAvailableColumns);
					sb.AppendLine(string.Format("SELDAZOLoadGridColumns.Call(&Pgmname, \"{1}\", &{0})", webform.GridColumns, this.InternalName));

					sb.AppendLine(string.Format("For &{0} In &{1}", webform.GridColumn, webform.GridColumns));
					sb.AppendLine("\tDo Case");
					foreach (AttributeNode columnAtt in allAttributeColumns)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = \"{0}\"", _Settings.Attribute(columnAtt), webform.GridColumn));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", columnAtt.IsVisibleVariable, webform.GridColumn));
					}
					foreach (var columnVar in allVariableColumns)
					{
						// The keys match those in GenerateHideShowColumnsMethod. If
						// _Settings.Attribute gives Total for a variable column, this branch tests
						// AttributeName = "&Total".
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = \"&{0}\"", _Settings.Attribute(columnVar), webform.GridColumn));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", columnVar.IsVisibleVariable, webform.GridColumn));
					}
					foreach (var columnVar in allSDTVariableColumns)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = \"SDT:{0}\"", _Settings.Attribute(columnVar), webform.GridColumn));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", columnVar.IsVisibleSDTVariable, webform.GridColumn));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");

					sb.AppendLine(string.Format("SELDAZOSaveGridColumns.Call(&Pgmname, \"{1}\",&{0}, True)", webform.GridColumns, InternalName));
					sb.AppendLine(string.Format("Do {0}", this.HideShowColumns));
				}
			}

			// The selected order is copied from the saved grid settings only when both the
			// order-by user control and its UI are generated.
			if (ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUI())
				{
					sb.AppendLine("&" + this.SelectedOrderBy + " = &" + this.GridSettingsOrderedBy);
				}
			}
		}
	}
}
