/*
 * Generates the HTML form for the WebForm designer node by taking the XML view of the layout's
 * static-contents node and rewriting its marked DIV sections in place. The page title, error
 * viewer and conditional confirm dialog are each either filled or removed, depending on the node's
 * own settings. The output of every child that can generate a form is wrapped in one DIV and
 * placed in the DataGen section. A contextual help user control goes into the hidden-items
 * section, and the edited document is returned as a single XML string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Core.UI.Framework;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Reorg;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebPanel;
using Jalnora.Genexus.Common.Parts.WebPanel.Adm;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Forms.Templates;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Actions;
using Jalnora.SELDAZO.ObjectDesigner.UDM.WebFormPanels;
using Jalnora.SELDAZO.ObjectDesigner.Visualization;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Nyxodus;
using Jalnora.K2BT.Helpers.Controls.AttributeTemplates;
using Jalnora.K2BT.Helpers.Layout;
using Jalnora.SELDAZO.Common.GenericLayout;
using Jalnora.SELDAZO.CommonGeneratorMethods.GenericLayout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Visualizations;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions.Rules;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.K2BT.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.GenericLayout.Behaviour;
using Jalnora.SELDAZO.CommonGeneratorMethods.Layout;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Nyxodus.Data;
using Jalnora.SELDAZO.Common.NodesInterfaces;
using Jalnora.SELDAZO.Common.Cache;
using Jalnora.SELDAZO.Common.IntegratedVersionControl;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Interop.RuleProperties;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The names that GetWebForm looks up through GetControlName, GetPropertyValueStr and
	// GetRuleActionMethod all appear among these declarations: ConditionalConfirmDialog,
	// ConfirmationSubId, ConfirmMessage, ConfirmYes, ConfirmNo and ContextualHelpControlsList.
	// Renaming any of them here means changing the matching string literal in GetWebForm as well.
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Data, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Data, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'ConfirmYes'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[MethodDef("StartPage", MethodType_Enum.Data, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]

	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.SaveAndLoad, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.SaveAndLoad, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.SaveAndLoad, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.SaveAndLoad, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.SaveAndLoad, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.SaveAndLoad, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Static, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.SaveAndLoad, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.SaveAndLoad, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.SaveAndLoad, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.SaveAndLoad, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.SaveAndLoad, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.SaveAndLoad, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.SaveAndLoad, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Static, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.SaveAndLoad, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Static, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Static, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Static, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.SaveAndLoad, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Static, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.SaveAndLoad, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.SaveAndLoad, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Static, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Static, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.SaveAndLoad, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.SaveAndLoad, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.SaveAndLoad, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.SaveAndLoad, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.SaveAndLoad, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.SaveAndLoad, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.SaveAndLoad, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.SaveAndLoad, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Data, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.SaveAndLoad, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.SaveAndLoad, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.SaveAndLoad, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.SaveAndLoad, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.SaveAndLoad, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.SaveAndLoad, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.SaveAndLoad, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.SaveAndLoad, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.SaveAndLoad, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.SaveAndLoad, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.SaveAndLoad, "PopOverControlsItem", true)]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// Builds the page's HTML form by editing the layout template's XML view in place and
		// returns its outer XML. Sections are filled or removed by their DIV id, so the template
		// must carry SELDAZOSection_TitleContainer, _TitleContainerDelete, _ErrorViewerContainer,
		// _ErrorViewerContainerDelete, _ConditionalConfirm, _AllGridContainer, _DataGen and
		// _HiddenItemsContainer; any of these other than AllGridContainer, if absent, makes
		// SelectSingleNode return null and the chained call fails.
		public string GetWebForm(WebFormPart webFormPart)
		{
			// A missing layout object is reported with the same resource message as a missing
			// static-contents node, so both cases look the same to the user.
			if (LayoutObject == null)
				throw new WebPanelDesignerException(Resources.HTMLFormNoStatic);
			// The static contents are looked up by the HTMLContentsName key directly under the
			// layout's root node. Everything below edits the XML view of that node.
			INode staticContents = this.LayoutObject.RootNode.GetNode(HTMLContentsName);

			if (staticContents == null)
				throw new WebPanelDesignerException(Resources.HTMLFormNoStatic);
			// A ReferenceNode is rejected with its own message before the INodeView cast on the
			// next line is tried.
			if (staticContents is ReferenceNode)
				throw new WebPanelDesignerException(Resources.HTMLFormNoStaticStructure);
			// The cast assumes GetView(ViewType.XML) returns an XmlDocument. Any other view type
			// would throw InvalidCastException here rather than a designer exception.
			XmlDocument staticHtmlDocument = (XmlDocument)((INodeView)staticContents).GetView(ViewType.XML);

			#region Set the Page title

			// A null or empty Title removes the element whose id ends in "Delete". The plain
			// TitleContainer is only looked up and filled when a title exists.
			if (string.IsNullOrEmpty(Title))
			{
				staticHtmlDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]").RemoveNode(staticHtmlDocument);
			}
			else
			{
				XmlDocument controlPageTitlesHtmlDocument = new XmlDocument();
				// The text block markup must be well-formed XML, because LoadXml throws
				// XmlException on anything else.
				controlPageTitlesHtmlDocument.LoadXml(CommonWebForm.TextBlock("ED_TB_Title", "TextBlock_Title", Title));
				// The title and error viewer pass true as the last argument to
				// ReplaceChildWithHTMLContent. The conditional confirm, child and hidden-item
				// sections pass false.
				staticHtmlDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_TitleContainer\"]").ReplaceChildWithHTMLContent(controlPageTitlesHtmlDocument, staticHtmlDocument, true);
			}
			#endregion

			#region Set the Error Viewer

			// Same pattern as the title: when no error view is needed, the Delete-suffixed element
			// is removed and the error viewer markup is never built.
			if (!NeedErrorView)
			{
				staticHtmlDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]").RemoveNode(staticHtmlDocument);
			}
			else
			{
				XmlDocument errorViewerHtmlDocument = new XmlDocument();
				errorViewerHtmlDocument.LoadXml(CommonWebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
				staticHtmlDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]").ReplaceChildWithHTMLContent(errorViewerHtmlDocument, staticHtmlDocument, true);
			}
			#endregion

			#region Set the Conditional Confirm Dialog User Control

			if (HasConditionalConfirm())
			{
				// The settings supply the captions and CSS classes for the Yes and No buttons. The
				// cast assumes Design is a FormDesignerPart.
				WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)this.Design).GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder usercontrolsStringBuilder = new StringBuilder();
				// The dialog is one table named after the ConditionalConfirmDialog control, with a
				// single centered cell. That cell holds the hidden id variable, the message and
				// the buttons.
				usercontrolsStringBuilder.Append(CommonWebForm.Table(this.GetControlName("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
				usercontrolsStringBuilder.Append("<TR align=\"center\" valign=\"middle\"><TD>");
				// The ConfirmationSubId variable is emitted with visible set to false. It is
				// present in the form but not shown.
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				attributes.Add("visible", false);
				usercontrolsStringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetPropertyValueStr("ConfirmationSubId"), string.Empty, null, attributes));
				// The confirmation message variable is emitted read-only, so the user sees the
				// text but cannot edit it.
				Dictionary<string, object> readOnlyAttributes = new Dictionary<string, object>();
				readOnlyAttributes.Add("ReadOnly", true);
				// Three DIVs are opened here and below (Section_CondConf_Dialog,
				// Section_CondConf_DialogInner and ConditionalConfirmButtons). The three EndDiv
				// calls after the buttons close them innermost first. Adding or removing a Div
				// without a matching EndDiv makes LoadXml throw.
				usercontrolsStringBuilder.Append(CommonWebForm.Div("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				usercontrolsStringBuilder.Append(CommonWebForm.Div("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				usercontrolsStringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetPropertyValueStr("ConfirmMessage"), 
																								"Attribute_ConditionalConfirm", 
																								null, readOnlyAttributes));
				usercontrolsStringBuilder.Append(CommonWebForm.Div("ConditionalConfirmButtons", "Section_CondConf_Buttons"));

				// Each button's action is the rule action method for the declared ConfirmYes or
				// ConfirmNo event. Yes is appended first, so it comes first in the button section.
				usercontrolsStringBuilder.Append(CommonWebForm.Button("I_ButtonConfirmYes", settingsProperties.ConfirmYesButtonCaption, settingsProperties.ConfirmYesButtonClass, this.GetRuleActionMethod("ConfirmYes")));
				usercontrolsStringBuilder.Append(CommonWebForm.Button("I_ButtonConfirmNo", settingsProperties.ConfirmNoButtonCaption, settingsProperties.ConfirmNoButtonClass, this.GetRuleActionMethod("ConfirmNo")));
				usercontrolsStringBuilder.Append(CommonWebForm.EndDiv());
				usercontrolsStringBuilder.Append(CommonWebForm.EndDiv());
				usercontrolsStringBuilder.Append(CommonWebForm.EndDiv());

				#region Close the user controls
				// The cell and row must be closed before EndTable so that the fragment nests
				// correctly: table, row, cell, then the three DIVs.
				usercontrolsStringBuilder.Append("</TD></TR>");
				usercontrolsStringBuilder.Append(CommonWebForm.EndTable());
				#endregion

				XmlDocument conditionalConfirmHtmlDocument = new XmlDocument();
				conditionalConfirmHtmlDocument.LoadXml(usercontrolsStringBuilder.ToString());
				// False is passed here, unlike the title and error viewer replacements.
				staticHtmlDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]").ReplaceChildWithHTMLContent(conditionalConfirmHtmlDocument, staticHtmlDocument, false);
			}
			else
			{
				// Without a conditional confirm, the whole section is removed rather than left
				// empty.
				staticHtmlDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]").RemoveNode(staticHtmlDocument);
			}
			#endregion

			#region Set the child sections

			// This is the only section that is checked before use. A missing AllGridContainer
			// raises a designer exception with its own message instead of failing on a null node.
			if (staticHtmlDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
				throw new WebPanelDesignerException(Resources.HTMLFormNoAllGridContainer);
			// The AllGridContainer section is always removed, never filled. Child output goes into
			// DataGen instead.
			staticHtmlDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]").RemoveNode(staticHtmlDocument);

			// LoadXml needs exactly one root element, so the children's fragments are wrapped in
			// one DIV. For two generating children, the string is the opening DIV, the first
			// child's markup, the second child's markup, then the closing DIV. Without the
			// wrapper, two sibling roots would make LoadXml throw.
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(CommonWebForm.Div());
			// Children are visited in the node's own enumeration order, which becomes their order
			// in the form. Nodes that do not implement IWebFormGenerator add nothing. With no
			// generating children, DataGen receives an empty DIV.
			foreach (BaseDesignerNode baseDesignerNode in this)
			{
				IWebFormGenerator webFormGenerator = baseDesignerNode as IWebFormGenerator;
				if (webFormGenerator != null)
				{
					// Each child receives the same WebFormPart and returns a markup string. A
					// child's output that is not well-formed breaks the LoadXml call below for the
					// whole form.
					stringBuilder.Append(webFormGenerator.GetWebForm(webFormPart));
				}
			}
			stringBuilder.Append(CommonWebForm.EndDiv());

			XmlDocument childrenHtmlDocument = new XmlDocument();
			childrenHtmlDocument.LoadXml(stringBuilder.ToString());
			staticHtmlDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_DataGen\"]").ReplaceChildWithHTMLContent(childrenHtmlDocument, staticHtmlDocument, false);
			#endregion

			#region Set the Context Help User Control

			XmlDocument contextHelpHtmlDocument = new XmlDocument();

			StringBuilder stringBuilderContextHelp = new StringBuilder();
			// The same single-root wrapper is used here, so the fragment stays loadable even when
			// no user control is added and the DIV is empty.
			stringBuilderContextHelp.Append(CommonWebForm.Div());

			// Both queries start with "//", so matches can be anywhere below this node, not just
			// among direct children. Under XPath 1.0 rules, a Variable without a
			// ContextualHelpValue attribute does not match, because comparing an empty node-set
			// with a string yields false.
			IEnumerable<BaseDesignerNode> contextualHelpVariables = this.SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]");
			IEnumerable<BaseDesignerNode> contextualHelpSDTVariables = this.SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]");
			// Union combines the plain and SDT variable matches. Any then asks only whether at
			// least one exists. The user control is added once however many variables carry help
			// text, for example once for three matching variables.
			if (contextualHelpVariables.Union(contextualHelpSDTVariables).Any())
			{
				// The user control is bound to the value of the ContextualHelpControlsList
				// property, whose declaration maps to the ControlsList variable.
				stringBuilderContextHelp.Append(CommonWebForm.UserControl("I_ContextualHelpUserContol", this.GetPropertyValueStr("ContextualHelpControlsList")));
			}
			stringBuilderContextHelp.Append(CommonWebForm.EndDiv());

			contextHelpHtmlDocument.LoadXml(stringBuilderContextHelp.ToString());
			// The HiddenItemsContainer section is replaced in every case, even with just the empty
			// wrapper DIV when no variable has contextual help.
			staticHtmlDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]")
				.ReplaceChildWithHTMLContent(contextHelpHtmlDocument, staticHtmlDocument, false);
			#endregion

			// OuterXml serializes the whole edited document, including every section filled,
			// removed or replaced above.
			return staticHtmlDocument.OuterXml;
		}
	}
}
