/*
 * Builds the text of generated event code for a web form node by appending lines to a
 * caller-supplied StringBuilder, which is the only state these methods share. One helper writes
 * grid display settings, but only when the form is generated as HTML. Others write pop-over
 * controls and the setup of each attributes section. Event code comes from the layout object's
 * events source: the matching method's body is copied with certain marked regions removed. The
 * code that every grid and collection view node contributes for the same method id is then added
 * after it. Because of that order, layout-written lines always come before node-contributed lines
 * in the output.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

using Jalnora.SELDAZO.Common.Forms;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Forms;
using ObjectDesigner = Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.LanviRa.Utils.Collections;
using Jalnora.Common.Properties.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Actions;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Enums;
using Jalnora.Udm.Framework.PropertyGrid;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Forms.Templates;
using Jalnora.SELDAZO.WebPanelBuilderGen.Forms.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Common.Helpers;
using ObjectDesignerIcons = Jalnora.SELDAZO.ObjectDesigner.Icons;
using LanviRaResources = LanviRa.Resources.PropertyNames;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Forms.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Forms.Layout.Support;
using Jalnora.SELDAZO.Common.Helpers.Console;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes register the node under the id "WebForm" and list the variables, controls
	// and methods it declares, each with an id and a name in the generated object. A few names
	// carry an "{InternalName}" placeholder; the rest are fixed names.
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PropertyAccess, @"PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PropertyAccess, @"PopOver_UC", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "ModalWindowOrigin", true)]
	[ControlDef("ModalWindow", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PropertyAccess, @"K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PropertyAccess, @"K2BT_ModalWindowComponent", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PropertyAccess, @"LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PropertyAccess, @"K2BT_ConfirmDialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PropertyAccess, "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PropertyAccess, @"PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PropertyAccess, @"Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("Guid")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ResourceAccess, "MultiRowCurrentIndex", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[MethodDef("Start", MethodType_Enum.Procedure, MethodVisibilityType_Enum.OnlyMethod, "Start")]
	[MethodDef("Refresh", MethodType_Enum.Procedure, MethodVisibilityType_Enum.OnlyMethod, "Refresh")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.OnlyMethod, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.OnlyMethod, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.OnlyMethod, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.OnlyMethod, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.OnlyMethod, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("OpenPage", MethodType_Enum.WebPanelEvent, MethodVisibilityType_Enum.PropertyAccess, "'U_OpenPage'")]
	[MethodDef("StartPage", MethodType_Enum.WebPanelEvent, MethodVisibilityType_Enum.PropertyAccess, "'U_StartPage'")]
	[MethodDef("RefreshPage", MethodType_Enum.WebPanelEvent, MethodVisibilityType_Enum.PropertyAccess, "'U_RefreshPage'")]
	[MethodDef("ConfirmYes", MethodType_Enum.Procedure, MethodVisibilityType_Enum.ResourceAccess, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Procedure, MethodVisibilityType_Enum.ResourceAccess, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Procedure, MethodVisibilityType_Enum.ResourceAccess, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Procedure, MethodVisibilityType_Enum.ResourceAccess, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Procedure, MethodVisibilityType_Enum.ResourceAccess, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.WebPanelEvent, MethodVisibilityType_Enum.PropertyAccess, "'U_WizardConfirm'", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "FoundColumn", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.ResourceAccess, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.ResourceAccess, "ActivityList", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.ResourceAccess, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "GridStateFilterValue", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "SavedGridView", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.ResourceAccess, "InCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "WizardItemInCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "Window", false)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "GridColumn", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "GridColumnSelectedByDefault", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "ColumnTitle", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "ControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ResourceAccess, "ControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ResourceAccess, "LineSeparatorControlsList", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "TrnContext")]
	[VariableDef("Message", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "Message")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "TrnContextAtt")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "ModalEventReturnValues", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ResourceAccess, "ConfirmationSubId", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "ServerDateVariable", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "AttributeName", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PropertyAccess | VariableVisibilityType_Enum.LocalPublic, "PopOverControlsItem", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Writes the display setup lines for each grid returned by SelectGrids. When
		// WebFormGenerator is not HTML, every grid is skipped and nothing at all is appended. For
		// example, given a settings title "Settings" and link "L", an emptied settings table
		// produces a line of the form `<GridSettingsLabel>.Caption = "Settings" + !" L"`.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridSettingsInitializationCode(StringBuilder sb)
        {
	        // The settings are read once, before the loop, and shared by every grid.
	        WebPanelDesignerSettings settings = this.GetSettingsProperties<WebPanelDesignerSettings>();

	        foreach (BaseGridNode gridNode in SelectGrids())
	        {
		        // This test does not depend on the grid, so its result is the same on every pass
		        // of the loop.
		        if (WebFormGenerator != WebFormGenerators_Enum.HTML)
			        continue;

		        // Each grid's block starts with a blank line, which separates consecutive grids in
		        // the output.
		        sb.AppendLine();
		        // The style value is written as the literal 3 for every grid, whatever its own
		        // settings.
		        AppendLine(sb, String.Format("{0}.BackColorStyle = {1}", gridNode.NodeName("Grid"), 3));

		        // The outer settings table is hidden only when RemoveGridSettingsTableIfEmpty
		        // returns true for this grid; otherwise no further line is written for it.
		        if (RemoveGridSettingsTableIfEmpty(gridNode))
		        {
			        AppendLine(sb, gridNode.NodeName("GridSettingsContentOuterTable") + ".Visible = False");

			        // The caption is replaced only when a settings link is configured (not blank
			        // or whitespace) and GridHasViewSettings is true for the grid. The title and
			        // link are pasted into the string as they are, with no escaping of quote
			        // characters.
			        if (!String.IsNullOrWhiteSpace(settings.GridSettingsLink) && GridHasViewSettings(gridNode))
			        {
				        AppendLine(sb, gridNode.NodeName("GridSettingsLabel") + ".Caption = \"" + settings.GridSettingsTitleText + "\" + !\" " + settings.GridSettingsLink + "\"");
			        }
		        }
	        }
		}

		// Passes this node as the root for the pop-over control code. The false flag is passed
		// through unchanged to AppendPopOverControls.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			AppendPopOverControls(sb, this, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			// The "//Attributes" path is used with the base SelectElements, so matching is not
			// limited to this node's direct children. Each section's setup code is appended in the
			// order the matches are returned; with no matches, nothing is written.
			foreach (AttributesNode attributesNode in base.SelectElements<AttributesNode>("//Attributes"))
			{
				AppendAttributesSectionInitializationCode(attributesNode, sb);
			}
		}

		/// <summary>
		/// Appends the event code from layout. The event code is retrieved from methodId in the event region.
		/// </summary>
		/// <param name="sb">The sb.</param>
		/// <param name="methodId">The method id.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// Every early return still calls AppendGridRelatedEventCodeFromLayout. As a result,
			// grid and collection view code is emitted even when there is no layout object, no
			// events source, or no matching method.
			if (GetLayoutObject() == null)
			{
				AppendGridRelatedEventCodeFromLayout(sb, methodId);
				return;
			}

			// A source that is null, empty or only whitespace is treated like a missing layout.
			string eventsSource = GetLayoutObject().Get<EventsPart>().Source;

			if (String.IsNullOrWhiteSpace(eventsSource))
			{
				AppendGridRelatedEventCodeFromLayout(sb, methodId);
				return;
			}

			// The source is parsed into event lines, and the first MethodCode whose Name equals
			// methodId is taken. The comparison uses ==, so it is ordinal and case-sensitive:
			// "Start" does not match a method named "start". If two methods share a name, the
			// later one is ignored.
			MethodCode currentMethod = CodeFragment.GetParsedEventLines(eventsSource).FirstOrDefault(l => l is MethodCode && (l as MethodCode).Name == methodId) as MethodCode;

			if (currentMethod == null)
			{
				AppendGridRelatedEventCodeFromLayout(sb, methodId);
				return;
			}

			// The layout method's own code is written first and the node-contributed code second.
			// Swapping these calls would reverse their order in the generated event.
			AppendUnconditionalEventCodeFromLayout(sb, currentMethod);
			AppendGridRelatedEventCodeFromLayout(sb, methodId);
		}

		/// <summary>
		/// Appends the grid related event code from layout.
		/// </summary>
		/// <param name="sb">The sb.</param>
		/// <param name="methodId">The method id.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            // Grids are visited before collection views, so all grid code precedes all collection
            // view code for the same methodId. Each node decides for itself what, if anything, it
            // adds for that id.
            foreach (BaseGridNode gridNode in this.SelectGrids())
            {
                gridNode.AppendEventProcedureCodeFromResources(sb, methodId);
            }

            // The ".//CollectionView" path is relative to this node, so collection views anywhere
            // below it are included.
            foreach (CollectionViewNode collectionNode in SelectElements<CollectionViewNode>(".//CollectionView"))
            {
                collectionNode.AppendEventProcedureCodeFromResources(sb, methodId);
            }

        }

		/// <summary>
		/// Appends the unconditional event code from layout.
		/// </summary>
		/// <param name="sb">The sb.</param>
		/// <param name="currentMethod">The current method.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
		{
			// The parser works on the method's full text as returned by ToString, so any region
			// markers written inside it are visible to RemoveRegions.
			BasicParser methodParser = new BasicParser(currentMethod.ToString());
			string methodCode;

			// Blocks that open with "//+ If.Grid" and close at "//-" are stripped from the copied
			// text. The grid-related output is written separately, by the call made after this
			// method returns.
			methodParser.RemoveRegions(new string[] { "//+ If.Grid" }, new string[] { "//-" });

			// Each action region named by the layout object is stripped the same way, each ending
			// at the next "//-" marker. With no regions listed, only the grid blocks are removed.
			foreach (string structureRegion in GetLayoutObject().AvailableActionsRegions)
			{
				methodParser.RemoveRegions(new string[] { structureRegion }, new string[] { "//-" });
			}

			// The text left after all removals is what counts as the method's unconditional code.
			methodCode = methodParser.ToString();

			// If removal leaves nothing but whitespace, no line is appended, so an empty layout
			// method adds nothing to the output.
			if (!String.IsNullOrWhiteSpace(methodCode))
				AppendLine(sb, methodCode);
		}
    }
}
