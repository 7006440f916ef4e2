/*
 * Builds the source text for the events and subroutines of one grid on a web form, and declares
 * which hidden variables, controls and methods the grid needs. Each public generator returns a
 * code body as a string, or null when the grid's flags or children rule it out.
 * ApplyGridConfiguration emits calls to other generated routines, so the order of those calls
 * matters. The shared grid-configuration variable is named by the root WebFormNode's
 * "GridConfiguration" attribute and is read and saved by several generators. GetMethod routes the
 * SwitchToGridView method to GenerateSwitchGridViewCode and passes every other method to the base
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Parsers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Assets;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every variable, control and method name template contains {InternalName}, so two grids on
	// the same form get separate names, such as GridColumn_{InternalName} for each one.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true),
	VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn_{InternalName}", true), VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns_{InternalName}", true), VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Hidden, "SelectedOrderBy_{InternalName}", true), VariableDef("GridOrder", VariableVisibilityType_Enum.Hidden, "GridOrder_{InternalName}", true), VariableDef("GridTotals", VariableVisibilityType_Enum.Hidden, "GridTotals_{InternalName}", true), VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Hidden, "FreezeColumnTitles_{InternalName}", true), VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Hidden, "ExcelErr_{InternalName}", true), VariableDef("GridTotal", VariableVisibilityType_Enum.Hidden, "GridTotal_{InternalName}", true), VariableDef("GridOrders", VariableVisibilityType_Enum.Hidden, "GridOrders_{InternalName}", true),
	ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "GridTotalsUC_{InternalName}", false), ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "K2BSelectColumns{InternalName}", false), ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "OrderByUC_{InternalName}", false), ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "OverflowMenuUC_{InternalName}", false), ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "GridFiltersUC_{InternalName}", false), ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "Export_{InternalName}", false), ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "FreezeColumnTitlesContainer_{InternalName}", false), ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "ColumnFilterSections_{InternalName}", false),
	MethodDef("SwitchToGridView", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true), MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'E_HideShowColumns({InternalName})'", true), MethodDef("SelectColumns", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Hidden, "'E_SelectColumns({InternalName})'", true), MethodDef("OrderByUCClick", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Hidden, "OrderByUC_{InternalName}.OrderByChanged", true), MethodDef("ExportEvent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Hidden, "'Export_{InternalName}'", true), MethodDef("OnLineActivateEvent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Hidden, "{InternalName}.OnLineActivate", true), VariableDef("ExcelFileName", VariableVisibilityType_Enum.Hidden, "ExcelFileName_{InternalName}", true), MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'E_ApplyFreezeColumnTitles({InternalName})'", true), MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'E_ApplyGridConfiguration({InternalName})'", true), MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_OnLineActivate({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
		public string ApplyFreezeColumnTitles() {
			
			// Freezing titles is tied to row selection, so without selection no subroutine body is
			// produced.
			if (!this.AllowSelection)
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			WebFormNode webFormNode = base.RootAsDeepest as WebFormNode;
			// Copies the saved freeze setting into this grid's own variable. For example,
			// attribute values FreezeColumnTitles_Grid1 and GridConfig give
			// "&FreezeColumnTitles_Grid1 = &GridConfig.FreezeColumnTitles".
			stringBuilder.AppendLine("&" + this.GetAttributeValue("FreezeColumnTitles") + " = &" + webFormNode.GetAttributeValue("GridConfiguration") + ".FreezeColumnTitles");
			return stringBuilder.ToString();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
		public string ApplyGridConfiguration() {
			// If this check fails, the whole subroutine is null, including the freeze and column
			// steps below.
			bool flag = this.ShouldGenerateGridConfiguration();
			string result;
			if (flag)
			{
				WebFormNode webFormNode = ((base.RootAsDeepest as WebFormNode));
				StringBuilder stringBuilder = new StringBuilder();
				bool flag2 = this.ShouldGenerateAllowRuntimeColumnSelection();
				if (flag2)
				{
					// Available columns are loaded before the saved configuration, so the
					// configuration can be matched against the current column list.
					stringBuilder.AppendLine("Do " + this.CreateMethodCall("LoadAvailableColumns"));
				}
				// Loads the saved configuration for this program and this grid name into the
				// form-level configuration variable. The freeze and hide/show steps below read
				// from that variable, so this line must come before them.
				stringBuilder.AppendLine(string.Concat(new string[]
				{
					"K2BLoadGridConfiguration.Call(&Pgmname,!\"",
					this.InternalName,
					"\",&",
					webFormNode.GetAttributeValue("GridConfiguration"),
					")"
				}));
				if (this.AllowSelection)
				{
					stringBuilder.AppendLine("Do " + this.CreateMethodCall("ApplyFreezeColumnTitles"));
				}
				// Same condition as above; the hide/show call is emitted last so that visibility
				// is applied after the configuration has been loaded.
				flag2 = this.ShouldGenerateAllowRuntimeColumnSelection();
				if (flag2)
				{
					stringBuilder.AppendLine("Do " + this.CreateMethodCall("HideShowColumns"));
				}
				result = stringBuilder.ToString();
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod() {
			
			// The runtime-selection flag is checked first; the second check below also reports
			// which columns take part.
			if (!this.GetAllowRuntimeColumnSelectionValue())
			{
				return null;
			}
			IEnumerable<AttributeNode> attributesArray;
			IEnumerable<VariableNode> variablesArray;
			IEnumerable<SDTVariableNode> sDTVariables;
			// Returns the attribute, variable and SDT-member columns in three separate sequences,
			// each handled by its own loop below.
			bool runtimeColumnSelection = this.ShouldGenerateRuntimeColumnSelection(out attributesArray, out variablesArray, out sDTVariables);
			if (!runtimeColumnSelection)
			{
				return null;
			}
			// stringBuilder gets the code that runs in order, starting with every column made
			// visible. stringBuilder2 collects Case branches that are inserted later inside the Do
			// Case block.
			StringBuilder stringBuilder = new StringBuilder();
			WebFormNode webFormNode = base.RootAsDeepest as WebFormNode;
			stringBuilder.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
			StringBuilder stringBuilder2 = new StringBuilder();
			foreach (AttributeNode current in attributesArray)
			{
				stringBuilder.AppendLine(current.GetAttributeValue("Name") + ".Visible = true");
				// When implicit remoting is on, each column also has an IsVisible variable that is
				// kept in step with its Visible property.
				if (this.GetImplicitRemotedAttributeValue())
				{
					stringBuilder.AppendLine("&" + current.GetAttributeValue("IsVisibleVariable") + " = true");
				}
				// Case keys differ by column kind: attributes use the bare name, variables add a
				// "&" prefix (a variable Total matches "&Total"), and SDT members add a "SDT:"
				// prefix. These keys must match the AttributeName values stored in the
				// configuration.
				stringBuilder2.AppendLine("Case &" + webFormNode.GetAttributeValue("GridColumn") + ".AttributeName =!\"" + current.GetPropertyValue("Name") + "\"");
				stringBuilder2.AppendLine(current.GetAttributeValue("Name") + ".Visible = False");
				if (this.GetImplicitRemotedAttributeValue())
				{
					stringBuilder2.AppendLine("&" + current.GetAttributeValue("IsVisibleVariable") + " = false");
				}
			}
			foreach (VariableNode current2 in variablesArray)
			{
				stringBuilder.AppendLine("&" + current2.GetAttributeValue("Name") + ".Visible = true");
				if (this.GetImplicitRemotedAttributeValue())
				{
					stringBuilder.AppendLine("&" + current2.GetAttributeValue("IsVisibleVariable") + " = true");
				}
				// The "&" inside the quoted key tells a variable column apart from an attribute
				// column with the same name.
				stringBuilder2.AppendLine("Case &" + webFormNode.GetAttributeValue("GridColumn") + ".AttributeName =!\"&" + current2.GetPropertyValue("Name") + "\"");
				stringBuilder2.AppendLine("&" + current2.GetAttributeValue("Name") + ".Visible = False");
				if (this.GetImplicitRemotedAttributeValue())
				{
					stringBuilder2.AppendLine("&" + current2.GetAttributeValue("IsVisibleVariable") + " = false");
				}
			}
			foreach (SDTVariableNode current3 in sDTVariables)
			{
				stringBuilder.AppendLine(current3.GetAttributeValue("Variable") + ".Visible = true");
				if (this.GetImplicitRemotedAttributeValue())
				{
					stringBuilder.AppendLine("&" + current3.GetAttributeValue("IsVisibleSDTVariable") + " = true");
				}
				// SDT columns set Visible on the node's "Variable" attribute value, not on "Name",
				// and use IsVisibleSDTVariable as their mirror.
				stringBuilder2.AppendLine("Case &" + webFormNode.GetAttributeValue("GridColumn") + ".AttributeName =!\"SDT:" + current3.GetPropertyValue("Name") + "\"");
				stringBuilder2.AppendLine(current3.GetAttributeValue("Variable") + ".Visible = False");
				if (this.GetImplicitRemotedAttributeValue())
				{
					stringBuilder2.AppendLine("&" + current3.GetAttributeValue("IsVisibleSDTVariable") + " = false");
				}
			}
			// Saves the configuration after the columns are synced and before hidden columns are
			// applied, passing false as the last argument.
			stringBuilder.AppendLine("K2BSaveGridConfiguration.Call(&Pgmname, !\"" + this.InternalName + "\",&" + webFormNode.GetAttributeValue("GridConfiguration") + ", false)");
			// For each saved column whose ShowAttribute is False, the Do Case picks the matching
			// branch and hides that column. Columns whose keys have no branch are left visible.
			stringBuilder.AppendLine("For &" + webFormNode.GetAttributeValue("GridColumn") + " in &" + webFormNode.GetAttributeValue("GridConfiguration") + ".GridColumns");
			stringBuilder.AppendLine("If &" + webFormNode.GetAttributeValue("GridColumn") + ".ShowAttribute = False");
			stringBuilder.AppendLine("Do Case");
			stringBuilder.AppendLine(stringBuilder2.ToString());
			stringBuilder.AppendLine("EndCase");
			stringBuilder.AppendLine("EndIf");
			stringBuilder.AppendLine("EndFor");
			return stringBuilder.ToString();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod() {
			// The popup is generated only when runtime column selection is allowed, implicit
			// remoting is off, and the shared generation check passes. With implicit remoting on,
			// this method returns null.
			bool flag = this.GetAllowRuntimeColumnSelectionValue() && !this.GetImplicitRemotedAttributeValue() && this.ShouldGenerateAllowRuntimeColumnSelection();
			string result;
			if (flag)
			{
				StringBuilder stringBuilder = new StringBuilder();
				// Opens the column-selection popup for this program and grid, then emits refresh
				// so the grid redraws after the user's choice. Both lines end in "\n" rather than
				// the platform newline.
				stringBuilder.AppendFormat("K2BSelectColumns.Popup(&Pgmname,!\"{0}\")\n", this.InternalName);
				stringBuilder.AppendFormat("refresh\n", new object[0]);
				result = stringBuilder.ToString();
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine() {
			// Returns an empty body, not null, when selection and GenerateOnLineActivateEvent are
			// both set. The same two flags gate GenerateOnLineActivateEventCode, which calls this
			// subroutine.
			bool allowSelection = this.AllowSelection;
			string empty;
			if (allowSelection)
			{
				bool generateOnLineActivateEvent = this.GenerateOnLineActivateEvent;
				if (generateOnLineActivateEvent)
				{
					empty = string.Empty;
					return empty;
				}
			}
			empty = null;
			return empty;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode() {
			bool allowSelection = this.AllowSelection;
			string empty;
			if (allowSelection)
			{
				bool generateOnLineActivateEvent = this.GenerateOnLineActivateEvent;
				if (generateOnLineActivateEvent)
				{
					// The event body is a single "Do" of the OnLineActivateSubroutine call text,
					// so the event and the subroutine depend on the same two flags.
					empty = string.Format("Do {0}", this.CreateMethodCall("OnLineActivateSubroutine"));
					return empty;
				}
			}
			empty = null;
			return empty;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetMethod(MethodDefAttribute method) {
			// Only SwitchToGridView is handled here. It has no implementer attribute, so it is
			// matched by name and yields null when grid views are unavailable.
			bool flag = method.Name == "SwitchToGridView";
			string result;
			if (flag)
			{
				bool gridViewsAvailable = this.GridViewsAvailable;
				if (gridViewsAvailable)
				{
					result = this.GenerateSwitchGridViewCode();
				}
				else
				{
					result = null;
				}
			}
			else
			{
				result = base.GetMethod(method);
			}
			return result;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateSwitchGridViewCode() {
			// Without a GridColumnsNode child there are no columns to switch between, so no code
			// is produced.
			GridColumnsNode gridColumnsNode = base.GetChildByType<GridColumnsNode>();
			if (gridColumnsNode == null)
			{
				return null;
			}
			
			StringBuilder stringBuilder = new StringBuilder();
			// Grid.AddSwitchGridViewCode writes the switch logic into the builder, using the
			// content-view options that Grid.GetAvailableContentViewOptions returns for this node.
			Grid.AddSwitchGridViewCode(gridColumnsNode, this.InternalName, Grid.GetAvailableContentViewOptions(this), stringBuilder);
			return stringBuilder.ToString();
		}
	}
}
