/*
 * Builds the abstract (design-time) web form for a web panel node by filling placeholders in an
 * XmlDocument. UpdateChildrenContentAbstractForm replaces the contents of the ContentTable element
 * with the HTML that each generator child produces. UpdateConditionalConfirmAbstractForm either
 * replaces or removes the ConditionalConfirm textblock, depending on whether
 * GenerateConditionalConfirmHiddenAbstractForm returns markup. Both methods change the caller's
 * document in place, and both throw WebPanelDesignerException when their placeholder is missing.
 * ShouldGenerateHiddenItemsAbstractForm is a separate predicate that combines the GO flag with a
 * check for dynamic combo controls.
 */
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes register the variables, events and controls that the generated web panel
	// declares, mapping each logical name to the name emitted in the object. Entries whose last
	// argument is true are marked differently from those with false. The class is partial, so the
	// methods here share state with the other parts of WebFormNode.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof (Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Session")]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("OutFile")]
	[VariableDef("Guid")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[MethodDef("Start", MethodType_Enum.Visual, MethodVisibilityType_Enum.Hidden, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Visual, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
	[MethodDef("StartPage", MethodType_Enum.Collection, MethodVisibilityType_Enum.Collection, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Collection, MethodVisibilityType_Enum.Collection, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Collection, MethodVisibilityType_Enum.Collection, "'U_OpenPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Collection, MethodVisibilityType_Enum.Collection, "'U_WizardConfirm'",true)]
	[ControlDef("PopOverSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Visual, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Visual, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Visual, MethodVisibilityType_Enum.Public, "'ConfirmNo'",true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Visual, MethodVisibilityType_Enum.Hidden, "K2BT_ModalWindow.OnClose",true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Visual, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Visual, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Visual, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Visual, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Visual, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent",true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Visual, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent",true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Placeholder lookup, child rendering and substitution happen in one pass, so the document
		// must already contain the ContentTable placeholder from the template.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			// The leading // searches the whole document, and SelectSingleNode returns only the
			// first match if several tables carry this controlName.
			XPathExpression contentTableXPath = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			XmlNode contentTableNode = xmlDocument.SelectSingleNode(contentTableXPath.Expression);
			// Nothing can be rendered without the target, so a template lacking ContentTable fails
			// loudly instead of silently producing an empty form.
			if (contentTableNode == null)
			{
				throw new WebPanelDesignerException(InfrastructureCities.MsgTableContentIsNull);
			}
			StringBuilder stringBuilder = new StringBuilder();
			// Child order decides the order of the blocks in the form. Children that do not
			// implement IAbstractWebFormGenerator contribute nothing.
			foreach (BaseDesignerNode child in Children)
			{
				IAbstractWebFormGenerator generator = child as IAbstractWebFormGenerator;
				if (generator == null)
				{
					continue;
				}
				// Every generator child gets its own pair of wrapper divs. Three generator
				// children therefore produce three FormContainer blocks, all with the same id
				// attribute.
				stringBuilder.Append("<div id=\"FormContainer\" class=\"FormContainer\">");
				stringBuilder.Append("<div class=\"ContentField\">");
				stringBuilder.Append(generator.GenerateHTMLForm(webFormPart));
				stringBuilder.Append("</div>");
				stringBuilder.Append("</div>");
			}
			// The InnerXml setter parses the text as XML, so each child's GenerateHTMLForm output
			// must be well-formed XML or an XmlException is thrown here. If no child is a
			// generator, the string is empty and the table's previous contents are cleared.
			contentTableNode.InnerXml = stringBuilder.ToString();
			// The filled node is handed back to ReplaceInDocument with the same expression that
			// located it, so the expression and the node must stay in step.
			contentTableXPath.ReplaceInDocument(contentTableNode, xmlDocument);
		}

		// Returns markup for a hidden item only when the node has a conditional confirm, and null
		// otherwise. The caller treats null and empty alike as meaning no dialog.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (this.HasConditionalConfirm())
			{
				StringBuilder stringBuilder = new StringBuilder();
				// The hidden item is written for the knowledge base's language id and for the form
				// element name derived from the ConditionalConfirmDialog control definition
				// declared on the class.
				stringBuilder.WriteHiddenItem(this.KnowledgeBase.Language.Id, this.GetElementNameAbstractForm("ConditionalConfirmDialog"));
				return stringBuilder.ToString();
			}
			return null;
		}

		// Resolves the ConditionalConfirm placeholder: it is removed when no confirm applies, or
		// replaced with the parsed hidden-item markup.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			string text = this.GenerateConditionalConfirmHiddenAbstractForm();
			// The existence check below runs before the null check, so a template without this
			// textblock throws even when the node has no conditional confirm.
			XPathExpression xP = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			if (xmlDocument.SelectNodes(xP.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(InfrastructureCities.MsgTagNotFoundInWebform);
			}
			if (string.IsNullOrEmpty(text))
			{
				// With no markup to insert, the placeholder textblock is taken out so it does not
				// remain in the generated form.
				xP.RemoveFromDocument(xmlDocument);
				return;
			}
			XmlDocument hiddenDocument = new XmlDocument();
			// The generated text is parsed in its own document first. LoadXml throws if the
			// hidden-item markup is not well-formed or has more than one root element.
			hiddenDocument.LoadXml(text);
			// ImportNode with deep set to true copies the root and all its descendants into
			// xmlDocument's context. A node owned by hiddenDocument could not be inserted directly
			// into xmlDocument.
			XmlNode xmlNode = xmlDocument.ImportNode(hiddenDocument.DocumentElement, true);
			xP.ReplaceInDocument(xmlNode, xmlDocument);
		}

		// Returns true when the GO flag is set or when the node contains a dynamic combo control
		// with add-item enabled. It makes no changes and reads only these two conditions.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			return this.GO || this.ContainsK2BDynamiccomboControlWithAddItem();
		}
	}
}
