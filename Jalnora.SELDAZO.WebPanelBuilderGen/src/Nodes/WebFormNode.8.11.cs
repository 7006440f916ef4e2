/*
 * Rewrites an abstract web form, held as an XmlDocument, by swapping placeholder elements for
 * markup built from this node and its children. Each placeholder is found by an XPath query on its
 * controlName attribute: the ContentTable table, the ConditionalConfirm textblock and the
 * HiddenItems textblock. The content table is filled from child nodes that implement
 * IAbstractWebFormGenerator. The other two placeholders are replaced with generated markup when
 * the node's state calls for it, and deleted otherwise. A missing placeholder raises
 * WebPanelDesignerException. The update methods share nothing but the document passed in, so this
 * code sets no order among them.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Ext;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.Export.Metadata;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Logging;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Nodes.Avanced;
using Jalnora.SELDAZO.Common.Nodes.Interop;
using Jalnora.SELDAZO.Common.Nodes.Variables;
using Jalnora.SELDAZO.Common.Resources.Properties;
using Jalnora.SELDAZO.Common.Serialization;
using Jalnora.SELDAZO.Common.Serialization.Serializer;
using Jalnora.SELDAZO.Common.Services.Model;
using Jalnora.SELDAZO.DocumentationHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CSharp;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Serializer;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutGeneration;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Lib;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using LanviRa.Objects;
using LanviRa.Resources;
using LanviRa.UserControlsUtils;
using LanviRa.UserControlsUtils.CodeParseHelper;
using LanviRa.Utils;
using LanviRa.Utils.HTMLParser;
using LanviRa.Utils.HTMLParser.ClassDefinitions;
using LanviRa.Utils.Objects;
using LanviRa.Utils.UI;
using Microsoft.CSharp;
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Clase que permite la generación de WebForms y la generación de variables y métodos del objeto
	/// </summary>
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]

	[MethodDef("Start", MethodType_Enum.Object, MethodVisibilityType_Enum.Protected, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Object, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Block, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Block, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Block, "'U_RefreshPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Block, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Object, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Object, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Object, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Object, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Object, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Object, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Object, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Object, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]

	[MethodDef("PopOverActivateComponent", MethodType_Enum.Object, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Object, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]

	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Object, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Object, "ServerNowVariable", true)]

	[VariableDef("WizardData", VariableVisibilityType_Enum.Object, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Object, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Object, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Object, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Block, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Object, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]

	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Object, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Object, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Object, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Object, "WizardItemInCollection", true)]

	[VariableDef("TrnContext", VariableVisibilityType_Enum.Object, "TrnContext", false)]

	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Object, "ConfirmMessage", true)]

	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Block, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Object, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Block, "ConfirmationSubId", true)]

	[VariableDef("ActivityList", VariableVisibilityType_Enum.Block, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Block, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Object, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Block, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Object, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Object, "Message", false)]

	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Block, "MultiRowCurrentIndex", true)]

	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Block, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Object, "LineSeparatorControlsListItem", true)]

	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Object, "HttpRequest", false)]

	[VariableDef("Guid")]

	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Object, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Object, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Object, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Object, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Object, "GridColumn", true)]

	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Object, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Object, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Object, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Object, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Object, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Object, "GridColumns", true)]

	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Object, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Object, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Object, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Object, "ColumnTitle", true)]

	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Object, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Object, "PopOverControlsItem", true)]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Abstract form handling
		// Fills the ContentTable placeholder with one row per child generator. The table's
		// existing inner content is discarded, the new markup is set as its inner XML, and the
		// table is then put back into the document through HTMLUtils.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			// The compiled expression is used twice: its Expression text drives the lookup below,
			// and the compiled object itself is passed to ReplaceNodeInDocument at the end.
			XPathExpression contentTableExpression = xmlDocument.CreateNavigator().Compile("//table[@controlName=\"ContentTable\"]");
			XmlNode nodeToAppendChild = null;
			StringBuilder htmlBuilder;
			nodeToAppendChild = xmlDocument.SelectSingleNode(contentTableExpression.Expression);
			// A form without a ContentTable placeholder cannot take child content, so it is
			// reported as an error rather than skipped.
			if (nodeToAppendChild == null)
				throw new WebPanelDesignerException(WebPanelDesignerMessages.NODE_CHILDREN_ERROR);
			htmlBuilder = new StringBuilder();
			// Children are visited in enumeration order, so rows come out in child order. Children
			// that are not abstract-form generators add nothing. For example, with three children
			// of which two are generators, the table gets two rows.
			foreach (BaseDesignerNode node in this)
			{
				if (node is IAbstractWebFormGenerator)
				{
					// we need to extract html for tables
					htmlBuilder.AppendLine(HTMLUtils.ROW_START);
					// Each child's markup sits alone in a single cell of its own row, so children
					// are stacked vertically.
					htmlBuilder.AppendLine(HTMLUtils.CELL_START);
					htmlBuilder.AppendLine(((IAbstractWebFormGenerator)node).GetContentAbstractForm(webFormPart));
					htmlBuilder.AppendLine(HTMLUtils.CELL_END);
					htmlBuilder.AppendLine(HTMLUtils.ROW_END);
				}
			}
			// Setting InnerXml parses the text as an XML fragment, so a child returning malformed
			// markup makes this line throw. With no generator children the string is empty, and
			// the table is left with no rows.
			nodeToAppendChild.InnerXml = htmlBuilder.ToString();
			HTMLUtils.ReplaceNodeInDocument(contentTableExpression, nodeToAppendChild, xmlDocument);
		}
		// Returns markup for the conditional confirm dialog only when the form has a conditional
		// confirm. The result is built from the node's name followed by the dialog's control
		// variable, one per line. It returns null otherwise, which the caller reads as "delete the
		// placeholder".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (HasConditionalConfirm())
			{
				StringBuilder builder = new StringBuilder();
				builder.AppendLine(this.Name);
				builder.AppendLine(this.Variable("ConditionalConfirmDialog"));
				return builder.ToString();
			}
			return null;
		}
		// Replaces or removes the ConditionalConfirm textblock. The placeholder must exist either
		// way; its presence is checked before any change is made.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			// The markup is built before the placeholder check, so HasConditionalConfirm runs even
			// on forms that then fail with the missing-placeholder exception.
			string text = GenerateConditionalConfirmHiddenAbstractForm();
			XPathExpression existingConditionalConfirmExpression = xmlDocument.CreateNavigator().Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			XmlDocument tempDocument = null;
			XmlNode nodeToAppendChild = null;
			if (xmlDocument.SelectNodes(existingConditionalConfirmExpression.Expression).Count != 0)
			{
				if (!string.IsNullOrWhiteSpace(text))
				{
					tempDocument = new XmlDocument();
					// LoadXml needs well-formed XML with a single root element. Only that root is
					// carried over, by a deep ImportNode, because a node owned by the temporary
					// document cannot be inserted into xmlDocument directly.
					tempDocument.LoadXml(text);
					nodeToAppendChild = xmlDocument.ImportNode(tempDocument.DocumentElement, true);
					HTMLUtils.ReplaceNodeInDocument(existingConditionalConfirmExpression, nodeToAppendChild, xmlDocument);
				}
				else
				{
					// A null or whitespace-only result means there is no conditional confirm, so
					// the placeholder is removed instead of being left empty.
					HTMLUtils.DeleteNodeInDocument(existingConditionalConfirmExpression, xmlDocument);
				}
			}
			else
			{
				// A missing ConditionalConfirm textblock is treated as a malformed form, even when
				// no confirm markup would have been generated.
				throw new WebPanelDesignerException(WebPanelDesignerMessages.NODE_CONDITIONAL_CONFIRM_ERROR);
			}
		}
		// Hidden items are needed when the form has timers or contains a SELDAZO control with an
		// add-item action. UpdateHiddenItemsAbstractForm tests the same two conditions again to
		// pick the blocks it emits.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			return HasTimers(this) || ContainsSELDAZOControlWithAddItem();
		}

		// Builds an invisible container table of hidden controls and puts it in place of the
		// HiddenItems textblock. It deletes the textblock when there is nothing to hide, and
		// throws when the textblock is absent.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression existingHiddenItemsExpression = xmlDocument.CreateNavigator().Compile("//textblock[@controlName=\"HiddenItems\"]");
			StringBuilder hiddenItemsHtml;
			XmlDocument tempXmlDocument = null;
			XmlNode nodeToAppendChild = null;


			if (xmlDocument.SelectNodes(existingHiddenItemsExpression.Expression).Count != 0)
			{
				if (ShouldGenerateHiddenItemsAbstractForm())
				{
					hiddenItemsHtml = new StringBuilder();
					// Opens the invisible container table. It is closed by TABLE_END below, so
					// every block appended between the two lines lands inside it.
					hiddenItemsHtml.AppendLine(this.Variable("Table_LineSeparator_ContextHelp_Container") + "LanviRaTable_Invisible");
					// Because the decision above is true, at least one of the two blocks below is
					// emitted. For example, a form with timers but no add-item control gets the
					// container start, the pop-over controls and the table end.
					if (HasTimers(this))
					{
						hiddenItemsHtml.AppendLine(GetAbstractPopOverControls());
					}
					if (ContainsSELDAZOControlWithAddItem())
					{
						// The DAD start and end markers enclose the node's name and the two modal
						// window control variables, which the add-item action needs on the page.
						hiddenItemsHtml.AppendLine(PreviewParser.DADStart);
						hiddenItemsHtml.AppendLine(this.Name);
						hiddenItemsHtml.AppendLine(this.Variable("ModalWindow"));
						hiddenItemsHtml.AppendLine(this.Variable("ModalWebComponent"));
						hiddenItemsHtml.AppendLine(PreviewParser.DADEnd);
					}
					hiddenItemsHtml.AppendLine(HTMLUtils.TABLE_END);
					tempXmlDocument = new XmlDocument();
					// The whole table text is parsed as one document, so it needs a single root.
					// Its root element is then deep-imported into xmlDocument before the
					// replacement.
					tempXmlDocument.LoadXml(hiddenItemsHtml.ToString());
					nodeToAppendChild = xmlDocument.ImportNode(tempXmlDocument.DocumentElement, true);
					HTMLUtils.ReplaceNodeInDocument(existingHiddenItemsExpression, nodeToAppendChild, xmlDocument);
				}
				else
				{
					// Neither timers nor add-item controls are present, so the placeholder is
					// removed rather than replaced with an empty table.
					HTMLUtils.DeleteNodeInDocument(existingHiddenItemsExpression, xmlDocument);
				}
			}
			else
			{
				// As with the conditional confirm, a missing HiddenItems textblock is an error
				// whether or not hidden items would have been generated.
				throw new WebPanelDesignerException(WebPanelDesignerMessages.NODE_HIDDEN_ITEMS_ERROR);
			}
		}
		#endregion
	}
}
