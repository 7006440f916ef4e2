/*
 * Builds generated event source for a web form root node by appending lines to a StringBuilder.
 * Grid settings initialization runs only when the form generator is WebPanel. It writes each
 * grid's back-color style and, for visible grids, hides the settings table and may set the
 * settings label caption from designer settings. Layout event code comes from the first method in
 * the layout object's Events part, with grid and action regions stripped out; each grid and
 * collection view then adds its own layout code for the same method id. Attribute-section and
 * pop-over code are handed to overloads that take an explicit node.
 */
using System.Linq;
using System.Text;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Utils.Helpers;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, VariableDef, MethodDef and NodeDefinition attributes declare the controls,
	// variables and events this root node contributes, each paired with the name it carries in
	// generated code; the trailing boolean differs between entries, so a new entry should copy the
	// value of a similar existing one.
	[ControlDef("ModalWebComponent", ControlType_Enum.Undefined, ControlVisibilityType_Enum.InXpath, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Undefined, ControlVisibilityType_Enum.InXpath, "K2BT_ModalWindow", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Undefined, ControlVisibilityType_Enum.InXpath, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Undefined, ControlVisibilityType_Enum.InXpath, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Undefined, ControlVisibilityType_Enum.InXpath, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Undefined, ControlVisibilityType_Enum.InXpath, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Undefined, ControlVisibilityType_Enum.InXpath, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Undefined, ControlVisibilityType_Enum.InXpath, "PopOver_Section", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hierarchical, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hierarchical, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Hierarchical, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hierarchical, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Hierarchical, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hierarchical, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Hierarchical, "ModalWindowOrigin", true)]
	[MethodDef("Start", MethodType_Enum.Main, MethodVisibilityType_Enum.Protected, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Hierarchical, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Hierarchical, "ModalEventReturnValues", true)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Main, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Main, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Main, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Main, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Undefined, ControlVisibilityType_Enum.InXpath, "K2BT_ConfirmDialog", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Main, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Main, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Main, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Main, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Main, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Main, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Main, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hierarchical, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hierarchical, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hierarchical, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hierarchical, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.InXpath, "GridState", true)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("Message", VariableVisibilityType_Enum.Hierarchical, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Hierarchical, "Window", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hierarchical, "ServerDateVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Hierarchical, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hierarchical, "WizardItemIndex", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.InXpath, "ControlsList", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hierarchical, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hierarchical, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hierarchical, "WizardStepCompleted", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hierarchical, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hierarchical, "WizardMainSDT", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hierarchical, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.InXpath, "ActivityListItem", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hierarchical, "AttributeName", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hierarchical, "ControlsListItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hierarchical, "CurrentColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.InXpath, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hierarchical, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.InXpath, "LineSeparatorControlsList", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.InXpath, "ActivityList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hierarchical, "ConfirmMessage", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hierarchical, "PopOverControlsItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.InXpath, "InCollection", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hierarchical, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hierarchical, "FoundColumn", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.InXpath, "ConfirmationSubId", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hierarchical, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hierarchical, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Hierarchical, "GridConfiguration", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		private void AppendGridSettingsInitializationCode(StringBuilder sb)
		{
			// Settings are read once and shared by every grid in the loop; the cast requires the
			// node's part to be a FormDesignerPart, otherwise it throws before any text is
			// appended.
			WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)base.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			foreach (BaseGridNode current in SelectGrids())
			{
				// The generator check does not depend on the grid, so with any other generator all
				// grids are enumerated but nothing is appended.
				if (WebFormGenerator != WebFormGenerators_Enum.WebPanel)
				{
					continue;
				}
				// A blank line separates each grid's block from the previous text.
				sb.AppendLine();
				// SingleNode("Grid") supplies the grid control's name, so a grid named GridOrders
				// yields the line "GridOrders.BackColorStyle = 3".
				sb.AppendLine(string.Format("{0}.BackColorStyle = {1}", current.SingleNode("Grid"), 3));
				if (current.Visible)
				{
					// Only grids whose Visible flag is set get this line, and the settings content
					// table of such a grid starts hidden.
					sb.AppendLine(current.SingleNode("GridSettingsContentOuterTable") + ".Visible = False");
					// The caption line is written only when the accessible text is non-empty and
					// this grid enables the settings modal window; an empty label with non-empty
					// accessible text still produces the line.
					if (!string.IsNullOrEmpty(webPanelDesignerSettings.SettingsButtonAccessibleText) && current.InstanceEnableSettingsModalWindow)
					{
						// With SettingsLabel "Settings" and accessible text "Open" the output is:
						// label.Caption = "Settings" + !" Open". The accessible part goes inside a
						// !"..." literal with a leading space, and both values are inserted
						// between the quotes exactly as stored.
						sb.AppendLine(current.SingleNode("GridSettingsLabel") + ".Caption = \"" + webPanelDesignerSettings.SettingsLabel + "\" + !\" " + webPanelDesignerSettings.SettingsButtonAccessibleText + "\"");
					}
				}
			}
		}
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			// Uses this root node as the starting node for the shared overload, passing false for
			// its flag.
			AppendPopOverControlsCode(sb, this, false);
		}
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			// The "//Attributes" expression selects Attributes nodes at any depth. Each is
			// initialized in document order by the overload taking the node.
			foreach (AttributesNode current in base.SelectElements<AttributesNode>("//Attributes"))
			{
				AppendAttributesSectionsInitializationCode(current, sb);
			}
		}
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// With no layout object, only the grid and collection-view layout code further down is
			// appended.
			if (this.GetLayoutObject() != null)
			{
				// A null or non-string Events source becomes empty, and whitespace-only source is
				// then skipped by the Trim check.
				string text = (this.GetLayoutObject().GetPart<EventsPart>().Source as string) ?? string.Empty;
				if (!string.IsNullOrEmpty(text.Trim()))
				{
					// Only the first MethodCode fragment in the parsed source is used; any later
					// methods in the Events part are ignored. The cast cannot fail because the
					// predicate already matched the type.
					MethodCode methodCode = (MethodCode)CodeFragment.GetParsedEventLines(text).FirstOrDefault((CodeFragment f) => f is MethodCode);
					if (methodCode != null)
					{
						this.AppendUnconditionalEventCodeFromLayout(sb, methodCode);
					}
				}
			}
			// Runs whether or not the layout object or its Events source exists, so grid-related
			// code is appended in every case.
			this.AppendGridRelatedEventCodeFromLayout(sb, methodId);
		}
		private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// Grids append first, then collection views, so their code appears in that order after
			// the unconditional layout text.
			foreach (BaseGridNode current in this.SelectGrids())
			{
				current.AppendEventCodeFromLayout(sb, methodId);
			}
			// The ".//CollectionView" path is relative, so only collection views below this node
			// are visited.
			foreach (CollectionViewNode current in base.SelectElements<CollectionViewNode>(".//CollectionView"))
			{
				current.AppendEventCodeFromLayout(sb, methodId);
			}
		}
		private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
		{
			// The parser works on the method's generated code, not on the raw Events source.
			BasicParser basicParser = new BasicParser(currentMethod.GeneratedCode);
			// Text between a "//+ If.Grid" marker and the next "//-" is extracted, which keeps it
			// out of the UnparsedText read at the end.
			basicParser.ExtractRegion(new string[]
			{
				"//+ If.Grid"
			}, new string[]
			{
				"//-"
			});
			// Reset is called once, after the grid pass; the per-action extractions that follow
			// run without resetting in between.
			basicParser.Reset();
			// Each available action region name becomes a start marker such as "//+ Name", closed
			// by "//-", so code tagged for an action is also left out of the appended text.
			foreach (string current in GetLayoutObject().AvailableActionsRegions)
			{
				basicParser.ExtractRegion(new string[]
				{
					"//+ " + current
				}, new string[]
				{
					"//-"
				});
			}
			// Whatever the extractions left, which is the code not tied to grids or actions, is
			// appended as a single block; when nothing is left, no line is added.
			string text = basicParser.UnparsedText;
			if (!string.IsNullOrEmpty(text))
			{
				sb.AppendLine(text);
			}
		}
	}
}
