/*
 * Rewrites an abstract web form template, held as an XmlDocument, by filling or removing three
 * placeholder regions for the WebFormNode root node. The content table gets one xsl:if branch for
 * each child node that can produce an abstract form, keyed on that child's control name. The
 * ConditionalConfirm text block is replaced by confirm dialog markup or dropped, and the
 * HiddenItems text block is replaced by line separator, pop-over and modal window markup or
 * dropped. Each update finds its placeholder by a compiled XPath on the controlName attribute and
 * throws WebPanelDesignerException when it is absent, so the template must carry all three
 * placeholders even when they end up removed. Replacement fragments are built as strings, parsed
 * into a separate XmlDocument and imported before ReplaceNode swaps them in.
 */
using System;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.CodeParser;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using KB = Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using LanviRaUtils = Jalnora.SELDAZO.ObjectDesigner.Common.Utils;
using Artech.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Common.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIParts;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIParts.UIPartsLayoutItems;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.LanviRaUtils;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Xml.XPath;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.DynamicMerge;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIParts.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIParts.UIPartsInputItems;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Action;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIParts.CombinedGridLayoutItems;
using Artech.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the variables, controls, events and subroutines this node
	// contributes, each with a visibility and a target name; some variable names carry an
	// {InternalName} token in the target name.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("Guid")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("OutFile")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("Session")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]

	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]

	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]

	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Webcomponent, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Webcomponent, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Webcomponent, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	
	[ControlDef("ModalWebComponent", ControlType_Enum.Webcomponent, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Webcomponent, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Webcomponent, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Webcomponent, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Webcomponent, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Webcomponent, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]

    [MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDefAttribute("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDefAttribute("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]

    [MethodDefAttribute("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDefAttribute("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDefAttribute("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]


	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
        #region AbstractForm

        // Rebuilds the ContentTable placeholder so the transform emits one branch for each child
        // that implements IAbstractWebFormGenerator; the control name used for a branch depends on
        // the web form part passed in.
        private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
        {
            XPathExpression contentTableExpression = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
            // SelectSingleNode returns the first matching table in document order; the
            // null-coalescing throw stops generation when the template has no ContentTable at all.
            XmlNode contentTable = xmlDocument.SelectSingleNode(contentTableExpression.Expression) ?? throw new WebPanelDesignerException("Can not find content table");
            StringBuilder sb = new StringBuilder();

            // Children that don't implement IAbstractWebFormGenerator add nothing, so with no such
            // children the table's inner content becomes empty.
            foreach (BaseDesignerNode node in Children)
            {
                if (node is IAbstractWebFormGenerator abstractWebFormNode)
                {
                    // A branch is chosen by the XSL $controlname parameter: a child whose control
                    // name is Grid1 yields an xsl:if testing $controlname='Grid1' that wraps an
                    // empty table.
                    sb.Append("\t\t\t<xsl:if test=\"$controlname='" + abstractWebFormNode.GetControlName(webFormPart) + "'\">\r\n" +
                              "			  <table>\r\n");
                    // These two appends close the table and xsl:if opened above, so every child
                    // contributes one balanced pair and the fragments can be parsed as sibling
                    // elements.
                    sb.Append("				</table>\r\n");
                    sb.Append("			</xsl:if>\r\n");
                }
            }
			// Setting InnerXml parses the xsl:if fragments into child elements of the content
			// table rather than storing them as escaped text.
			contentTable.InnerXml = sb.ToString();
			// The edited node goes back to ReplaceNode together with the same expression that
			// located it.
			ReplaceNode(contentTableExpression, contentTable, xmlDocument);
		}

		// Returns null when no conditional confirm exists; the caller treats null and empty alike
		// as a request to remove the placeholder.
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (HasConditionalConfirm())
			{
				StringBuilder sb = new StringBuilder();
				// The dialog markup is written into the builder for the root attribute; it has to
				// be a single well-formed element because the caller loads it with LoadXml and
				// imports only the document element.
				GetContentInputComponent(sb, this.RootAttribute, GetControl("ConditionalConfirmDialog"));
				return sb.ToString();
			}
			return null;
		}

		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			string properties = GenerateConditionalConfirmHiddenAbstractForm();
			XPathExpression contentTable = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			// SelectNodes is used only for its count, and the throw makes the ConditionalConfirm
			// text block mandatory in the template even when it is about to be removed.
			if (xmlDocument.SelectNodes(contentTable.Expression).Count == 0)
			{
				throw new WebPanelDesignerException("Can not find content table");
			}
			if (string.IsNullOrEmpty(properties))
			{
				// With nothing to show, the placeholder is removed rather than left behind as an
				// empty text block.
				RemoveNode(contentTable, xmlDocument);
				return;
			}
			// The string is parsed in its own document and ImportNode deep-copies its root into
			// xmlDocument, because a node owned by another XmlDocument can't be inserted directly.
			XmlDocument propertiesDocument = new XmlDocument();
			propertiesDocument.LoadXml(properties);
			XmlNode table = xmlDocument.ImportNode(propertiesDocument.DocumentElement, true);
			ReplaceNode(contentTable, table, xmlDocument);
			return;
		}

		// True when pop-over controls or a SELDAZO control with add item are present; each
		// condition is checked again separately while building the markup, so each section appears
		// only when its own condition holds.
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			return HasPopOverControls() || ContainsSELDAZOControlWithAddItem();
		}

		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			// Same placeholder pattern as ConditionalConfirm: the HiddenItems text block must
			// exist, and it is either replaced or removed.
			XPathExpression hiddenItemsExpression = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
			if (xmlDocument.SelectNodes(hiddenItemsExpression.Expression).Count == 0)
			{
				throw new WebPanelDesignerException("Can not find content table");
			}

			// When neither pop-overs nor add-item controls exist, the placeholder is removed and
			// no hidden markup, not even the line separator container, is emitted.
			if (!ShouldGenerateHiddenItemsAbstractForm())
			{
				RemoveNode(hiddenItemsExpression, xmlDocument);
				return;
			}

			StringBuilder sb = new StringBuilder();
			// The line separator and context help container leads the fragment whenever hidden
			// items are generated, passing LanviRaTable_Invisible for the
			// Table_LineSeparator_ContextHelp_Container control.
			sb.Append(GetLineSeparatorContextPropertiesControl(GetControl("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));

			if (HasPopOverControls())
			{
				// Pop-over markup follows the container and is added only when the node has
				// pop-over controls.
				sb.Append(GetAbstractPopOverControls());
			}
			if (ContainsSELDAZOControlWithAddItem())
			{
				// The modal window and its web component sit inside an xsl:if on controlname
				// HiddenItems, so they render only for that branch of the transform.
				sb.Append("			<xsl:if test=\"$controlname='HiddenItems'\">\r\n");
				GetInputModalComponent(sb, this.RootAttribute, GetControl("ModalWindow"), GetControl("ModalWebComponent"));
				sb.Append("			</xsl:if>\r\n");
			}
			// The closing table tag has no opening counterpart in this method; it has to pair with
			// a table opened in the markup appended above, or LoadXml rejects the fragment.
			sb.Append("				</table>\r\n");

			XmlDocument hiddenItemsDocument = new XmlDocument();
			// LoadXml needs the whole builder text to be one well-formed root element; if it
			// isn't, an XmlException is thrown and xmlDocument is left unchanged.
			hiddenItemsDocument.LoadXml(sb.ToString());
			XmlNode hiddenItems = xmlDocument.ImportNode(hiddenItemsDocument.DocumentElement, true);
			ReplaceNode(hiddenItemsExpression, hiddenItems, xmlDocument);
			return;
		}
        #endregion

    }
}
