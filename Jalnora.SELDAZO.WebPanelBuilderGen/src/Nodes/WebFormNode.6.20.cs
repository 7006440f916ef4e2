/*
 * Fills the placeholder elements of a web form's abstract-form XML document with markup built from
 * this node and its children. The content table gets one row per child that can render an abstract
 * form. The "ConditionalConfirm" and "HiddenItems" textblocks are either replaced with generated
 * markup or removed, depending on whether a conditional confirm, popovers or add-item controls are
 * present. Each update method first finds its placeholder by XPath and throws
 * WebPanelDesignerException if it is absent, so the document passed in must already contain those
 * placeholders. Generated fragments are parsed into a separate XmlDocument and imported before
 * they replace the placeholder.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Resources;

using VariableDefAttribute = Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute;
using ControlDefAttribute = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute;
using ControlType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum;
using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Several keys passed to GetControlName in this file ("ConditionalConfirmDialog",
	// "ModalWindow", "ModalWebComponent", "Table_LineSeparator_ContextHelp_Container") are
	// ControlDef entries declared here. Renaming one side without the other breaks those lookups.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.CONTAINER, ControlVisibilityType_Enum.Designer, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDefAttribute("ModalWebComponent", ControlType_Enum.CONTAINER, ControlVisibilityType_Enum.Designer, "K2BT_ModalWindowComponent")]
	[ControlDefAttribute("ModalWindow", ControlType_Enum.CONTAINER, ControlVisibilityType_Enum.Designer, "K2BT_ModalWindow")]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.CONTAINER, ControlVisibilityType_Enum.Designer, "PopOver_WC")]
	[ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.CONTAINER, ControlVisibilityType_Enum.Designer, "K2BT_ConfirmDialog")]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.CONTAINER, ControlVisibilityType_Enum.Designer, "LineSeparatorUserControl")]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.CONTAINER, ControlVisibilityType_Enum.Designer, "ContextHelpUserControl")]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.CONTAINER, ControlVisibilityType_Enum.Designer, "PopOver_Section")]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.CONTAINER, ControlVisibilityType_Enum.Designer, "PopOver_UC")]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage")]
	[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName")]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable")]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Internal, "WizardData")]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable")]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Global, "GridState")]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue")]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted")]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView")]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex")]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT")]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection")]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey")]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem")]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Global, "LineSeparatorControlsList")]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Global, "ControlsList")]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem")]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Global, "MultiRowCurrentIndex")]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Global, "InCollection")]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired")]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Global, "ActivityListItem")]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Global, "ConfirmationSubId")]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault")]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn")]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Global, "ActivityList")]
	[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin")]
	[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues")]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}")]
	[VariableDefAttribute("K2BFilterValuesSDT", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}")]
	[VariableDefAttribute("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}")]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle")]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls")]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem")]
	[VariableDefAttribute("Session")]
	[VariableDefAttribute("Guid")]
	[VariableDefAttribute("OutFile")]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl")]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn")]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName")]
	[VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration")]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn")]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.CODE, MethodVisibilityType_Enum.Designer, "GlobalEvents.K2B_WizardConfirm", insertPragma: true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.CODE, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", insertPragma: true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.CODE, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", insertPragma: true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.CODE, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", insertPragma: true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", insertPragma: true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.CODE, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", insertPragma: true)]
	[MethodDef("ConfirmYes", MethodType_Enum.CODE, MethodVisibilityType_Enum.Designer, "'ConfirmYes'", insertPragma: true)]
	[MethodDef("RefreshPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Private, "'U_RefreshPage'")]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.CODE, MethodVisibilityType_Enum.Designer, "K2BT_ConfirmDialog.OnOKClicked", insertPragma: true)]
	[MethodDef("OpenPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Private, "'U_OpenPage'")]
	[MethodDef("StartPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Private, "'U_StartPage'")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.CODE, MethodVisibilityType_Enum.Designer, "K2BT_ConfirmDialog.OnCancelClicked", insertPragma: true)]
	[MethodDef("Refresh", MethodType_Enum.CODE, MethodVisibilityType_Enum.Public, "Refresh")]
	[MethodDef("ConfirmNo", MethodType_Enum.CODE, MethodVisibilityType_Enum.Designer, "'ConfirmNo'", insertPragma: true)]
	[MethodDef("Start", MethodType_Enum.CODE, MethodVisibilityType_Enum.Public, "Start")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.CODE, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", insertPragma: true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Rebuilds the body of the table whose controlName is "ContentTable" from the abstract
		// forms of the direct children, keeping the order of base.Children.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			// Only the expression's string form is used for the lookup; the compiled object is
			// passed on to ReplaceNode.
			XPathExpression expression = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			XmlNode node = xmlDocument.SelectSingleNode(expression.Expression);
			// A document without the content table is treated as corrupt, and the method throws
			// before changing anything.
			if (node == null)
			{
				throw new WebPanelDesignerException("Error loading the child.");
			}
			// Each child that implements IAbstractWebFormGenerator gets exactly one
			// <tr><td>…</td></tr>, and other children are skipped; for example, two generator
			// children and one plain child give two rows.
			StringBuilder sb = new StringBuilder();
			foreach (BaseDesignerNode child in base.Children)
			{
				if (!(child is IAbstractWebFormGenerator generator))
				{
					continue;
				}
				sb.Append("<tr>");
				sb.Append("<td>");
				sb.Append(generator.GetAbstractWebForm(webFormPart));
				sb.Append("</td>");
				sb.Append("</tr>");
			}
			// Assigning InnerXml discards the table's previous rows and parses the concatenated
			// text, so a child fragment that is not well-formed XML makes this throw. With no
			// generator children the table is left empty.
			node.InnerXml = sb.ToString();
			ReplaceNode(expression, node, xmlDocument);
		}

		// Returns the confirm-dialog markup only when HasConditionalConfirm() is true; otherwise
		// returns null, which the caller reads as "remove the placeholder".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (HasConditionalConfirm())
			{
				StringBuilder stringBuilder = new StringBuilder();
				GenerateConfirmDialogAbstractForm(stringBuilder, KBObject, GetControlName("ConditionalConfirmDialog"));
				return stringBuilder.ToString();
			}
			return null;
		}

		// Swaps the "ConditionalConfirm" textblock for the confirm-dialog markup, or deletes it
		// when there is no conditional confirm.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			// The markup is built before the placeholder check, so it is generated even when the
			// method then throws.
			string text = GenerateConditionalConfirmHiddenAbstractForm();
			XPathExpression expression = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			// Only a missing placeholder is an error; several matches are accepted and left to
			// ReplaceNode or RemoveNode.
			if (xmlDocument.SelectNodes(expression.Expression).Count == 0)
			{
				throw new WebPanelDesignerException("Error loading the abstract form of control with an conditional confirm dialog.");
			}
			// Null and empty strings are handled alike, so a generator returning "" also removes
			// the placeholder instead of failing in LoadXml.
			if (string.IsNullOrEmpty(text))
			{
				RemoveNode(expression, xmlDocument);
				return;
			}
			// The fragment is parsed on its own, so it must have exactly one root element or
			// LoadXml throws.
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(text);
			// ImportNode copies the parsed tree into xmlDocument, because a node owned by another
			// XmlDocument cannot be inserted directly.
			XmlNode node = xmlDocument.ImportNode(xml.DocumentElement, deep: true);
			ReplaceNode(expression, node, xmlDocument);
		}

		// Hidden items are needed when the node has popovers or any control qualifies under
		// ContainsK2BControlWithAddItem; both conditions are checked again separately when the
		// markup is built.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			return PopOverHTMLHelper.HasPopOvers(this) || ContainsK2BControlWithAddItem();
		}

		// Replaces the "HiddenItems" textblock with a single invisible block holding the support
		// controls, or removes the placeholder when none are needed.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression expression = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
			if (xmlDocument.SelectNodes(expression.Expression).Count == 0)
			{
				throw new WebPanelDesignerException("Error loading the abstract form of hidden items.");
			}
			// With neither popovers nor add-item controls, the placeholder is removed rather than
			// left empty.
			if (!ShouldGenerateHiddenItemsAbstractForm())
			{
				RemoveNode(expression, xmlDocument);
				return;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// Wrapping all pieces in one <textblock> gives LoadXml a single root element, even
			// when the line-separator table, popover controls and modal window are all appended.
			stringBuilder.Append("<textblock>");
			// Whenever hidden items are generated, the line-separator and context-help container
			// is always included, with the "LanviRaTable_Invisible" value passed as its second
			// argument.
			stringBuilder.Append(GetLineSeparatorContextHelpAbstractForm(GetControlName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));
			if (PopOverHTMLHelper.HasPopOvers(this))
			{
				stringBuilder.Append(GetAbstractPopOverControls());
			}
			// The modal window markup is placed in a full-width table with zero spacing, padding
			// and border, and is added only when an add-item control exists.
			if (ContainsK2BControlWithAddItem())
			{
				stringBuilder.Append("<table style=\"width: 100%\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\"><tr><td>");
				GenerateModalWindowAbstractForm(stringBuilder, KBObject, GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
				stringBuilder.Append(" </td></tr></table>");
			}
			stringBuilder.Append("</textblock>");
			// Same parse-and-import sequence as for the conditional confirm. Any piece that is not
			// well-formed XML fails here, before the document is touched.
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(stringBuilder.ToString());
			XmlNode node = xmlDocument.ImportNode(xml.DocumentElement, deep: true);
			ReplaceNode(expression, node, xmlDocument);
		}

		// Searches every ControlInfo node selected by "//ControlInfo" for one whose ControlType is
		// 401 or 403 and whose AddItem flag is set.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ContainsK2BControlWithAddItem()
		{
			// The enum is cast to int so it can be compared with the raw values 401 and 403. Any()
			// stops at the first match and returns false when no ControlInfo nodes are found.
			return Enumerable.Any<ControlInfoNode>(base.SelectElements<ControlInfoNode>("//ControlInfo"), (ControlInfoNode c) => ((int)c.ControlType == 401 || (int)c.ControlType == 403) && c.AddItem);
		}
	}
}
