/*
 * Generates source text for a grid node's methods: the hide/show-columns routine, the
 * select-columns popup call, the on-line-activate subroutine and event, and the switch-grid-view
 * logic. Each generator returns null when its conditions fail and a string otherwise. The
 * hide/show and select-columns generators both fetch the hideable attributes, variables and SDT
 * variables through GetHideableColumns, and emit code only if at least one of those lists has
 * items. GetMethod handles the SwitchToGridView id itself and passes every other id to the base
 * class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Helpers.Errors;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Widgets.Grid;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.XML;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework.Models;
using Jalnora.Udm.Framework.Structured.Serialization;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Generated, "GridTotal_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Generated, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Generated, "GridOrders_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.InnerControl, ControlVisibilityType_Enum.Generated, "ColumnFilterSections_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Generated, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Generated, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Generated, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Generated, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Generated, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Generated, "ExcelFileName_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.InnerControl, ControlVisibilityType_Enum.Generated, "Export_{InternalName}")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("HideShowColumns", MethodType_Enum.Private, MethodVisibilityType_Enum.Generated, "'E_HideShowColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateSubroutine", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Generated, "{InternalName}.OnLineActivate", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SelectColumns", MethodType_Enum.Public, MethodVisibilityType_Enum.Generated, "'E_SelectColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OrderByUCClick", MethodType_Enum.Public, MethodVisibilityType_Enum.Generated, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.InnerControl, ControlVisibilityType_Enum.Generated, "OrderByUC_{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType_Enum.InnerControl, ControlVisibilityType_Enum.Generated, "GridTotalsUC_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType_Enum.InnerControl, ControlVisibilityType_Enum.Generated, "GridFiltersUC_{InternalName}")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ExportEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Generated, "'Export_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SwitchToGridView", MethodType_Enum.Public, MethodVisibilityType_Enum.Logic, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.InnerControl, ControlVisibilityType_Enum.Generated, "SELDAZOSelectColumns{InternalName}")]

	public class GridNode: BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{


		// Builds the HideShowColumns body. It first resets every hideable column to visible, then
		// loads the saved column list and writes it back. Last, it loops over that list and hides
		// each column whose ShowAttribute is False.
		[BaseDesignerNodeMethodImplementerAttribute("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			// With runtime column selection turned off, the method falls through to return null.
			if (GetAllowRuntimeColumnSelectionValue())
			{
				StringBuilder sb = new StringBuilder();
				IEnumerable<AttributeNode> hideableAttributes;
				IEnumerable<VariableNode> hideableVariables;
				IEnumerable<SDTVariableNode> hideableSDTVariables;
				GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDTVariables);
				// If all three hideable lists are empty there is nothing to toggle, so no code is
				// produced.
				if (!Jalnora.Common.Collections.Enumerable.IsEmpty<AttributeNode>(hideableAttributes) || !Jalnora.Common.Collections.Enumerable.IsEmpty<VariableNode>(hideableVariables) || !Jalnora.Common.Collections.Enumerable.IsEmpty<SDTVariableNode>(hideableSDTVariables))
				{
					// The web form node supplies the names of the GridColumns collection and the
					// GridColumn item variable that the generated code uses.
					WebFormNode webFormNode = this.First<WebFormNode>();
					// The generated code runs the LoadAvailableColumns subroutine first, then
					// loads the saved columns for this program and grid name into the collection.
					sb.AppendLine("Do " + base.GetTag("LoadAvailableColumns"));
					sb.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname,\"" + base.Name + "\",&" + webFormNode.GridColumns + ")");
					sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
					// Case branches are gathered apart from sb, because they must sit inside the
					// Do Case block written after the save and For lines.
					StringBuilder caseSB = new StringBuilder();
					foreach (AttributeNode attribute in hideableAttributes)
					{
						sb.AppendLine(attribute.AbsoluteName + ".Visible = true");
						// When grid settings are in use, each column's IsVisible variable is kept
						// in step with the control's Visible property.
						if (UsesGridSettings)
						{
							sb.AppendLine("&" + attribute.IsVisibleVariable + " = true");
						}
						// The key a column is matched on depends on its kind: attributes use their
						// plain name, variables are prefixed with "&" and SDT variables with
						// "SDT:". A variable named Total, for example, matches "&Total".
						caseSB.AppendLine("Case &" + webFormNode.GridColumn + ".AttributeName =!\"" + attribute.Name + "\"");
						caseSB.AppendLine(attribute.AbsoluteName + ".Visible = False");
						if (UsesGridSettings)
						{
							caseSB.AppendLine("&" + attribute.IsVisibleVariable + " = false");
						}
					}
					foreach (VariableNode variable in hideableVariables)
					{
						// Variables are referenced with a leading "&", while attributes use
						// AbsoluteName and SDT variables use their Variable text as is.
						sb.AppendLine("&" + variable.Name + ".Visible = true");
						if (UsesGridSettings)
						{
							sb.AppendLine("&" + variable.IsVisibleVariable + " = true");
						}
						caseSB.AppendLine("Case &" + webFormNode.GridColumn + ".AttributeName =!\"&" + variable.Name + "\"");
						caseSB.AppendLine("&" + variable.Name + ".Visible = False");
						if (UsesGridSettings)
						{
							caseSB.AppendLine("&" + variable.IsVisibleVariable + " = false");
						}
					}
					foreach (SDTVariableNode variable in hideableSDTVariables)
					{
						sb.AppendLine(variable.Variable + ".Visible = true");
						if (UsesGridSettings)
						{
							sb.AppendLine("&" + variable.IsVisibleSDTVariable + " = true");
						}
						// The "SDT:" prefix keeps SDT column keys apart from attribute and
						// variable keys that share a name.
						caseSB.AppendLine("Case &" + webFormNode.GridColumn + ".AttributeName =!\"SDT:" + variable.Name + "\"");
						caseSB.AppendLine(variable.Variable + ".Visible = False");
						if (UsesGridSettings)
						{
							caseSB.AppendLine("&" + variable.IsVisibleSDTVariable + " = false");
						}
					}
					// The collection is saved back with false as the last argument before the
					// loop. Then the For/If/Do Case block hides only the entries whose
					// ShowAttribute is False.
					sb.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname,\"" + base.Name + "\",&" + webFormNode.GridColumns + ", false)");
					sb.AppendLine("For &" + webFormNode.GridColumn + " in &" + webFormNode.GridColumns);
					sb.AppendLine("If &" + webFormNode.GridColumn + ".ShowAttribute = False");
					sb.AppendLine("Do Case");
					sb.AppendLine(caseSB.ToString());
					sb.AppendLine("EndCase");
					sb.AppendLine("EndIf");
					sb.AppendLine("EndFor");
					return sb.ToString();
				}
			}
			return null;
		}

		// Emits a popup call for the column selector followed by refresh. It is produced only when
		// runtime selection is allowed and grid settings are not used, and only if some column can
		// be hidden.
		[BaseDesignerNodeMethodImplementerAttribute("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (GetAllowRuntimeColumnSelectionValue() && !UsesGridSettings)
			{
				StringBuilder sb = new StringBuilder();
				IEnumerable<AttributeNode> hideableAttributes;
				IEnumerable<VariableNode> hideableVariables;
				IEnumerable<SDTVariableNode> hideableSDTVariables;
				GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDTVariables);
				if (!Jalnora.Common.Collections.Enumerable.IsEmpty<AttributeNode>(hideableAttributes) || !Jalnora.Common.Collections.Enumerable.IsEmpty<VariableNode>(hideableVariables) || !Jalnora.Common.Collections.Enumerable.IsEmpty<SDTVariableNode>(hideableSDTVariables))
				{
					// Lines end with a literal "\n" here, not with AppendLine.
					sb.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", base.Name);
					sb.AppendFormat("refresh\n");
					return sb.ToString();
				}
			}
			return null;
		}


		// When selection and the on-line-activate event are both enabled, this returns an empty
		// string; otherwise it returns null.
		[BaseDesignerNodeMethodImplementerAttribute("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
				return string.Empty;
			return null;
		}
		// Uses the same condition as the subroutine generator, so the event's "Do" call is emitted
		// only when the subroutine's tag also gets a non-null result.
		[BaseDesignerNodeMethodImplementerAttribute("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
				return string.Format("Do {0}", this.GetTag("OnLineActivateSubroutine"));
			return null;
		}
		// SwitchToGridView is intercepted here and returns null unless the node is a public
		// method. All other method ids go to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.Id == "SwitchToGridView")
			{
				if (!this.IsPublicMethod)
					return null;
				return GenerateSwitchGridViewCode();
			}
			return base.GetMethod(method);
		}

		// Needs a GridColumnsNode child and returns null without one. The Grid helper writes the
		// toggle code into sb from the columns, the node's name and the content view options
		// available to this node.
		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode columns = this.GetChildByType<GridColumnsNode>();
			if (columns == null)
				return null;
			StringBuilder sb = new StringBuilder();
			Grid.AddSwitchGridViewCode(columns, this.GetName(), Grid.GetAvailableContentViewOptions(this), sb);
			return sb.ToString();

		}

	}
	}
