/*
 * Turns a template XML form into this web panel's abstract form by editing the XmlDocument in
 * place. Each Update method finds its target node by an XPath match on controlName. It then sets
 * the node's caption, replaces it or removes it, and throws WebPanelDesignerException when a node
 * it needs is missing. The content table is refilled with the XML that child nodes implementing
 * IAbstractWebFormGenerator produce. The conditional confirm placeholder is swapped for
 * hidden-input markup, or removed when the panel has no conditional confirm.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Artech.Architecture.Common.Types;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.GXplorer.Common;
using System.Drawing.Design;
using Artech.Architecture.UI.Framework.DesignNodes;
using Artech.Core.Types;
using Artech.Common.Collections;
using Artech.Udm.Framework;
using Artech.Common.Objects;
using System.Xml;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Stamps;
using Jalnora.SELDAZO.ObjectDesigner.UI.PropertyManagers;
using Artech.Common.UI.Framework;
using Artech.Genexus.Common.Parts.UI;
using System.Xml.XPath;
using Artech.Common;
using Artech.Common.Exceptions;
using Artech.Genexus.Common.Parts.Grid;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.LayoutEnum;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerNodes.StampsMgr;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerNodes.FeaturesMgr;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerNodes;
using Jalnora.SELDAZO.Common.IDEU;
using Jalnora.SELDAZO.WebPanelBuilderGen.EnumTypes;
using Jalnora.SELDAZO.Common.KBObject;
using Jalnora.SELDAZO.Common.Helpers.CSharpToJavascript;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Helpers.Text.Errors;
using Artech.Common.Helpers.Text.Paths;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.CommandLine;
using Artech.Common.Helpers.Text.CommandLine;
using Jalnora.SELDAZO.Common.Command.CommandActions;
using Artech.Architecture.Common.Helpers.Command;
using Jalnora.SELDAZO.Common.Errors;
using Jalnora.SELDAZO.Common.Helpers.Overlap;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Framework;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.WebWidget;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef, ControlDef and VariableDef attribute pairs a logical key with a type, a
	// visibility and a generated name. A few generated names embed "{InternalName}", and some pass
	// a trailing false flag. The attributes are grouped loosely, and their order in the source
	// carries no meaning in C#.
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.ReadWrite, "GlobalEvents.K2BT_ModalCancelled")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Global, MethodVisibilityType_Enum.ReadWrite, "PopOver_UC.ClearComponent")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.ReadWrite, "GlobalEvents.K2BT_ModalConfirmed")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.ReadWrite, "K2BT_ModalWindow.OnClose")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "ContextHelpUserControl")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Global, MethodVisibilityType_Enum.ReadWrite, "PopOver_UC.ActivateComponent")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Global, MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDef("RefreshPage", MethodType_Enum.Login, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Global, MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDef("ConfirmNo", MethodType_Enum.Global, MethodVisibilityType_Enum.None, "'ConfirmNo'")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Login, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Global, MethodVisibilityType_Enum.None, "GlobalEvents.K2B_WizardConfirm")]
	[MethodDef("ConfirmYes", MethodType_Enum.Global, MethodVisibilityType_Enum.None, "'ConfirmYes'")]

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
			   InternalNameVisible = false,
			   CaptionProperties = "Title"
	)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "PopOver_WC")]
	[ControlDef("ModalWindow", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow")]
	[ControlDef("ModalWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("PopOverSection", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "PopOver_Section")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "PopOver_UC")]

	[MethodDef("StartPage", MethodType_Enum.Login, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]

	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Web, "ServerDateVariable")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Web, "ServerNowVariable")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Web, "WizardData")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Web, "GridStateFilterValue")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Web, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Web, "GridStateKey")]
	[VariableDef("GridState", VariableVisibilityType_Enum.None, "GridState")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Web, "SavedGridView")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]

	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Web, "WizardItemIndex")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Web, "WizardStepCompleted")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Web, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Web, "WizardItemInCollection")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Web, "TrnContext", false)]

	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Web, "ConfirmMessage")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.None, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Web, "ControlsListItem")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.None, "ConfirmationSubId")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.None, "ActivityList")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.None, "ActivityListItem")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Web, "ConfirmationRequired")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.None, "InCollection")]
	[VariableDef("Window", VariableVisibilityType_Enum.Web, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Web, "Message", false)]

	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.None, "MultiRowCurrentIndex")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.None, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Web, "LineSeparatorControlsListItem")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Web, "HttpRequest", false)]
	[VariableDef("Guid")]

	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Web, "K2BFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Web, "MultipleFilterItem_{InternalName}")]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Web, "K2BFilterValuesSDT_{InternalName}")]

	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Web, "GridColumnSelectedByDefault")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Web, "GridColumn")]

	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Web, "ModalWindowOrigin")]

	[MethodDef("Refresh", MethodType_Enum.Global, MethodVisibilityType_Enum.ReadWrite, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Login, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Global, MethodVisibilityType_Enum.ReadWrite, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Web, "ModalEventReturnValues")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Web, "ModalEventProgramName")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Web, "GridConfiguration")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Web, "CurrentColumn")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Web, "GridColumns")]

	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Web, "PopOverSelectedUrl")]

	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Web, "FoundColumn")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Web, "AttributeName")]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Web, "ColumnTitle")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Web, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Web, "PopOverControlsItem")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator,  IPopOverGenerator, IForm{

        // Holds null until something assigns it, because nothing in this class initializes it.
        public List<string> NonDeletableTables { get; set; }
        // ToArray returns a new array, so callers can change the result without touching the list.
        // If NonDeletableTables was never assigned, this throws NullReferenceException.
        private string[] GetNonDeletableTables()
        {
            return NonDeletableTables.ToArray();
        }

		// When Title is null or empty, the title textblock is dropped, and a template without one
		// is accepted. Otherwise the textblock must exist, and its caption attribute is
		// overwritten with Title.
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			// Only the Expression string of the compiled XPath is passed on, so SelectSingleNode
			// parses it again. In both branches it returns the first match in document order.
			XPathExpression xPathExpression = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
			if(string.IsNullOrEmpty(Title))
			{
				XmlNode titleNode = xmlDocument.SelectSingleNode(xPathExpression.Expression);
				// A missing node is tolerated here because an empty title needs nothing to remove.
				if(titleNode != null)
					titleNode.ParentNode.RemoveChild(titleNode);
				// This return stops the required-node check below from throwing when no title is
				// wanted.
				return;
			}
			XmlNode xmlNode = xmlDocument.SelectSingleNode(xPathExpression.Expression);
			if(xmlNode == null)
				throw new WebPanelDesignerException(K2BResources.MissingControlInformation);
			// The code assumes the matched node carries a caption attribute; the indexer returns
			// null when it doesn't.
			xmlNode.Attributes["caption"].Value = Title;
		}

		// The error viewer stays when NeedErrorView is true. Otherwise it is removed, and the
		// template must contain it.
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			// The early return skips the lookup, so a template without an error viewer only fails
			// when the viewer is not needed.
			if(NeedErrorView)
				return;
			XPathExpression xPathExpression = XPathExpression.Compile("//errorviewer[@controlName=\"K2BErrorViewer\"]");
			XmlNode errorViewerNode = xmlDocument.SelectSingleNode(xPathExpression.Expression);
			// A missing viewer is an error only on the removal path, unlike the title, where
			// absence is accepted.
			if(errorViewerNode == null)
				throw new WebPanelDesignerException(K2BResources.MissingControlInformation);
			// Removing the node through its parent drops the viewer together with all of its child
			// markup.
			errorViewerNode.ParentNode.RemoveChild(errorViewerNode);
		}

		// The content table's existing inner markup is discarded and rebuilt from the child nodes.
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			// The error raised here is specific to the content table, not the generic
			// missing-control message used by the other updates.
			XPathExpression xPathExpression = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			XmlNode xmlNode = xmlDocument.SelectSingleNode(xPathExpression.Expression);
			if(xmlNode == null)
				throw new WebPanelDesignerException(AbstractFormsV2Messages.ERR_MissingContentTable);

			// Fragments are joined in the order of Children, and children that are not generators
			// are skipped. With no generating children, the table ends up empty.
			StringBuilder stringBuilder = new StringBuilder();
			// Each generator receives the same webFormPart, so all fragments are built against one
			// form part.
			foreach(BaseDesignerNode baseDesignerNode in Children)
				if(baseDesignerNode is IAbstractWebFormGenerator)
					stringBuilder.Append(((IAbstractWebFormGenerator)baseDesignerNode).GenerateAbstractForm(webFormPart));
			((XmlElement)xmlNode).InnerXml = stringBuilder.ToString();
		}

		// Returns the markup for a hidden input, keyed by this node's control id and carrying the
		// conditional confirm dialog value. It returns null when HasConditionalConfirm is false,
		// and callers treat that null as "nothing to emit".
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if(HasConditionalConfirm())
			{
				StringBuilder stringBuilder = new StringBuilder();
				// GenModelResolver.GetControlId supplies the id of this root node, not the id of
				// any child control.
				HtmlHelper.Input(stringBuilder, GenModelResolver.GetControlId(this), GetConditionalConfirmDialog());
				return stringBuilder.ToString();
			}
			return null;
		}

		// The ConditionalConfirm textblock is a placeholder that is either replaced by the hidden
		// input or removed.
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			// Despite the variable's name, it holds the whole input markup or null, not just an
			// id.
			string controlId = GenerateConditionalConfirmHiddenAbstractForm();
			XPathExpression xPathExpression = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			XmlNode conditionalConfirmNode = xmlDocument.SelectSingleNode(xPathExpression.Expression);
			// The lookup runs before the null check, so the template must contain the placeholder
			// even when no conditional confirm is generated.
			if(conditionalConfirmNode == null)
				throw new WebPanelDesignerException(K2BResources.MissingControlInformation);
			// A null or empty result means there is no conditional confirm, so the placeholder is
			// removed rather than left in the form.
			if(string.IsNullOrEmpty(controlId))
			{
				conditionalConfirmNode.ParentNode.RemoveChild(conditionalConfirmNode);
				return;
			}
			// The markup is parsed in a separate document because LoadXml needs a single root
			// element. ImportNode then copies the parsed element, with its subtree (deep=true),
			// into xmlDocument. A node owned by another document cannot be inserted directly.
			XmlDocument xmlDocument2 = new XmlDocument();
			xmlDocument2.LoadXml(controlId);
			XmlNode node = xmlDocument.ImportNode(xmlDocument2.DocumentElement, true);
			// ReplaceChild keeps the hidden input at the placeholder's exact position among its
			// siblings.
			conditionalConfirmNode.ParentNode.ReplaceChild(node, conditionalConfirmNode);
		}

		// Hidden items are needed for web panels, and also for any form that holds a K2B control
		// with an add item.
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			// The || short-circuits, so ContainsK2BControlWithAddItem only runs when
			// IsWebPanel(this) is false.
			return IsWebPanel(this) || ContainsK2BControlWithAddItem();
		}
	}
}
