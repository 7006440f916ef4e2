/*
 * Builds the code bodies for a grid's column show/hide, column picker, row activation and saved
 * settings, as text in the generated program's own syntax. Each generator marked with
 * BaseDesignerNodeMethodImplementer returns the body for the method of the same name declared on
 * the class, or null when its feature flags are off. The column generators share
 * GetHideableColumns and emit nothing when all three column lists are empty. The save-settings
 * code writes visibility variables into the column collection, saves it, then runs the
 * HideShowColumns subroutine, so both must use the same column keys.
 */
using Jalnora.Architecture.UI.Framework.Forms;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.TreeValidation;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Threading;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilder;
using Jalnora.SELDAZO.WebPanelBuilder.Nodes;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Connector;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Names in these definitions carry an {InternalName} placeholder so several grids on one form
	// get distinct members; a grid named Grid1 would yield a control named OrderByUC_Grid1.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("SelectColumns", ControlType_Enum.Button, ControlVisibilityType_Enum.PrivateStatic, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Button, ControlVisibilityType_Enum.PrivateStatic, "OrderByUC_{InternalName}", false)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateStatic, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateStatic, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicStatic, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateStatic, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateStatic, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PrivateStatic, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.PrivateStatic, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.PrivateStatic, "GridOrder_{InternalName}", true)]

	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{		
		#region Method generators
		
		// Emits the HideShowColumns subroutine: make every hideable column visible, load the saved
		// column list, save it back, then hide each column whose ShowAttribute is False.
		[MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			// With runtime column selection off, no body is produced at all.
			if (!AllowRuntimeColumnSelection)
			{
				return null;
			}
			StringBuilder builder = new StringBuilder();
			IEnumerable<AttributeNode> attributeVars;
			IEnumerable<VariableNode> genericVars;
			IEnumerable<SDTVariableNode> sdtVars;
			// Hideable columns come in three kinds (attributes, plain variables, SDT variables),
			// and each kind builds its column key and control name differently below.
			GetHideableColumns(out attributeVars, out genericVars, out sdtVars);

			//Only generates HideShow Columns method if needed
			if (!attributeVars.IsEmpty() || !genericVars.IsEmpty() || (!sdtVars.IsEmpty()))
			{
				// GridColumn and GridColumns are named from the parent web form, not from this
				// grid.
				WebFormNode webform = GetParent(typeof(WebFormNode)) as WebFormNode;
				string gridColumn = VariableDefGenerator.GetFullVariableName(webform, "GridColumn");
				string gridColumns = VariableDefGenerator.GetFullVariableName(webform, "GridColumns");
				builder.AppendLine("Do " + MethodDefGenerator.GetFullMethodName(this, "LoadAvailableColumns"));
				builder.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname,\"" + this.InternalName + "\",&" + gridColumns + ")");
				builder.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
				// Case branches collect in a separate builder because they must land inside the Do
				// Case written after the loop header, while the reset-to-visible lines go straight
				// into the main builder first.
				StringBuilder code = new StringBuilder();
				foreach (AttributeNode attr in attributeVars)
				{
					string controlName = attr.Attribute.GetControlName(Instance.Model);
					builder.AppendLine(controlName + ".Visible = true");
					if (UseColumnVisibilityVariables)
					{
						builder.AppendLine("&" + VariableDefGenerator.GetFullVariableName(attr, "IsVisibleVariable") + " = true");
					}
					// Attribute columns are keyed by CompleteName; AppendSpecificSaveSettingsCode
					// matches the same keys, so a change here must be made there too.
					code.AppendLine("Case &" + gridColumn + ".AttributeName =!\"" + attr.CompleteName + "\"");
					code.AppendLine(controlName + ".Visible = False");
					if (UseColumnVisibilityVariables)
					{
						code.AppendLine("&" + VariableDefGenerator.GetFullVariableName(attr, "IsVisibleVariable") + " = false");
					}
				}
				foreach (VariableNode var in genericVars)
				{
					builder.AppendLine("&" + var.VariableName + ".Visible = true");
					if (UseColumnVisibilityVariables)
					{
						builder.AppendLine("&" + VariableDefGenerator.GetFullVariableName(var, "IsVisibleVariable") + " = true");
					}
					// Plain variable columns are keyed by "&" plus InternalName, e.g. "&Total" for
					// a variable whose InternalName is Total.
					code.AppendLine("Case &" + gridColumn + ".AttributeName =!\"&" + var.InternalName + "\"");
					code.AppendLine("&" + var.VariableName + ".Visible = False");
					if (UseColumnVisibilityVariables)
					{
						code.AppendLine("&" + VariableDefGenerator.GetFullVariableName(var, "IsVisibleVariable") + " = false");
					}
				}
				foreach (SDTVariableNode sdtVarNode in sdtVars)
				{
					string controlName = ControlDefGenerator.GetFullControlName(sdtVarNode, "Variable");
					builder.AppendLine(controlName + ".Visible = true");
					if (UseColumnVisibilityVariables)
					{
						builder.AppendLine("&" + VariableDefGenerator.GetFullVariableName(sdtVarNode, "IsVisibleSDTVariable") + " = true");
					}
					// SDT columns are keyed by "SDT:" plus VariableString, which keeps them apart
					// from attribute and variable keys.
					code.AppendLine("Case &" + gridColumn + ".AttributeName =!\"SDT:" + sdtVarNode.VariableString + "\"");
					code.AppendLine(controlName + ".Visible = False");
					if (UseColumnVisibilityVariables)
					{
						code.AppendLine("&" + VariableDefGenerator.GetFullVariableName(sdtVarNode, "IsVisibleSDTVariable") + " = false");
					}
				}
				// The save call passes false here, while the save-settings code passes True.
				builder.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname,\"" + this.InternalName + "\",&" + gridColumns + ", false)");
				builder.AppendLine("For &" + gridColumn + " in &" + gridColumns);
				builder.AppendLine("If &" + gridColumn + ".ShowAttribute = False");
				builder.AppendLine("Do Case");
				// code ends with a newline from AppendLine, and AppendLine adds another, so a
				// blank line precedes EndCase.
				builder.AppendLine(code.ToString());
				builder.AppendLine("EndCase");
				builder.AppendLine("EndIf");
				builder.AppendLine("EndFor");
				return builder.ToString();
			}
			return null;
		}

		// Emits the column picker event: a popup for this grid followed by a refresh. It is
		// skipped when visibility variables are in use, as well as when runtime selection is off.
		[MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (!AllowRuntimeColumnSelection || UseColumnVisibilityVariables)
			{
				return null;
			}
			StringBuilder builder = new StringBuilder();
			IEnumerable<AttributeNode> attributeVars;
			IEnumerable<VariableNode> genericVars;
			IEnumerable<SDTVariableNode> sdtVars;
			GetHideableColumns(out attributeVars, out genericVars, out sdtVars);
			if (!attributeVars.IsEmpty() || !genericVars.IsEmpty() || !sdtVars.IsEmpty())
			{
				// Lines end with a literal "\n" here rather than AppendLine's platform newline.
				builder.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.InternalName);
				builder.AppendFormat("refresh\n");
				return builder.ToString();
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			// Returns an empty string, not null, when selection and the activate event are both
			// enabled; the event below uses the same test, so the subroutine it calls is produced
			// exactly when the event is.
			return (AllowSelection && GenerateOnLineActivateEvent) ? string.Empty : null;
		}

		[MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			// The event body is a single Do of the subroutine's generated name.
			return (AllowSelection && GenerateOnLineActivateEvent) ? "Do {0}".Fmt(MethodDefGenerator.GetFullMethodName(this, "OnLineActivateSubroutine")) : null;
		}
		
		#endregion

		#region Code block Generator
		// Appends the grid's extra save-settings code after the base class's lines.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			base.AppendSpecificSaveSettingsCode(sb);
			// Only the visibility-variable mode copies column state here; the other mode relies on
			// the popup and HideShowColumns.
			if (AllowRuntimeColumnSelection && UseColumnVisibilityVariables)
			{
				WebFormNode webform = GetParent(typeof(WebFormNode)) as WebFormNode;
				IEnumerable<AttributeNode> attributeVars;
				IEnumerable<VariableNode> genericVars;
				IEnumerable<SDTVariableNode> sdtVars;
				GetHideableColumns(out attributeVars, out genericVars, out sdtVars);
				if (!attributeVars.IsEmpty() || !genericVars.IsEmpty() || !sdtVars.IsEmpty())
				{
					string gridColumn = VariableDefGenerator.GetFullVariableName(webform, "GridColumn");
					string gridColumns = VariableDefGenerator.GetFullVariableName(webform, "GridColumns");
					sb.AppendLine("Do " + MethodDefGenerator.GetFullMethodName(this, "LoadAvailableColumns"));
					// Format arguments are in reverse order: {1} is the grid's InternalName and
					// {0} the GridColumns collection.
					sb.AppendLine(string.Format("SELDAZOLoadGridColumns.Call(&Pgmname, \"{1}\", &{0})", gridColumns, this.InternalName));
					sb.AppendLine(string.Format("For &{0} In &{1}", gridColumn, gridColumns));
					sb.AppendLine("\tDo Case");
					// Each Case copies a column's visibility variable into ShowAttribute, using
					// the same keys HideShowColumns tests.
					foreach (AttributeNode attr in attributeVars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = \"{0}\"", attr.CompleteName, gridColumn));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", VariableDefGenerator.GetFullVariableName(attr, "IsVisibleVariable"), gridColumn));
					}
					foreach (VariableNode var in genericVars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = \"&{0}\"", var.InternalName, gridColumn));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", VariableDefGenerator.GetFullVariableName(var, "IsVisibleVariable"), gridColumn));
					}
					foreach (SDTVariableNode sdtVar in sdtVars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = \"SDT:{0}\"", sdtVar.VariableString, gridColumn));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", VariableDefGenerator.GetFullVariableName(sdtVar, "IsVisibleSDTVariable"), gridColumn));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
					// Saves with True, then runs HideShowColumns so the controls reflect the saved
					// flags.
					sb.AppendLine(string.Format("SELDAZOSaveGridColumns.Call(&Pgmname, \"{1}\",&{0}, True)", gridColumns, this.InternalName));
					sb.AppendLine("Do {0}".Fmt(MethodDefGenerator.GetFullMethodName(this, "HideShowColumns")));
				}
			}
			// Both order-by checks must pass before the selected order is set.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				// Copies the grid settings' order into this grid's SelectedOrderBy variable; both
				// names come from NameGenerator, not VariableDefGenerator.
				sb.AppendLine("&" + NameGenerator.GetVariableName(this, "SelectedOrderBy") + " = &" + NameGenerator.GetVariableName(this, "GridSettingsOrderedBy"));
			}
		}
		#endregion
	}
}
