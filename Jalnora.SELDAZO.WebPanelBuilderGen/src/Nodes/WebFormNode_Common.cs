/*
 * Fills placeholder elements in a base abstract web form XmlDocument for the WebForm node. The
 * ContentTable table receives the concatenated abstract form of each child item that implements
 * IAbstractWebFormGenerator. The textblocks named ConditionalConfirm and HiddenItems are each
 * either removed or joined by generated control markup, depending on whether the node has a
 * conditional confirm, uses a modal form, or contains a control with add item. Each step expects
 * its placeholder in the base XML and throws WebPanelDesignerException when it is missing.
 * Fragments are built as strings, parsed into a scratch XmlDocument and imported before they are
 * inserted into the target document.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class attributes register the WebForm node and the variables, controls and methods it
	// declares; each VariableDef, ControlDef and MethodDef pairs a key with a name string, and
	// code such as GetReferencedObjectName("ModalWebComponent") looks entries up by that key.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("Session")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Precondition: the base XML holds a table whose controlName is ContentTable, otherwise
		// WebPanelDesignerException is thrown. The table's existing inner content is replaced, not
		// extended, by the children's fragments; if no child implements IAbstractWebFormGenerator
		// the table ends up empty.
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			XmlNode targetNode;
			XPathExpression tableExp = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			StringBuilder stringBuilder;

			// SelectSingleNode is given the expression text rather than the compiled object and
			// returns the first match in document order, so a second ContentTable table would be
			// left untouched.
			targetNode = xmlDocument.SelectSingleNode(tableExp.Expression);

			if (targetNode == null)
				throw new WebPanelDesignerException("Controlname [ContentTable] not found in base Xml");

			// Get children content
			stringBuilder = new StringBuilder();
			// Fragments are appended in Items order, so reordering the child items reorders the
			// generated content; children that do not implement the interface contribute nothing.
			foreach (BaseDesignerNode node in Items)
			{
				if (node is IAbstractWebFormGenerator)
					stringBuilder.Append(((IAbstractWebFormGenerator)node).GetXmlAbstractForm(webFormPart));
			}

			// Assigning InnerXml parses the whole concatenation at once, so every child fragment
			// must be well-formed XML or XmlDocument throws here.
			targetNode.InnerXml = stringBuilder.ToString();

			tableExp.InsertAfter(targetNode, xmlDocument);
		}

		// Returns null when HasConditionalConfirm is false, which
		// UpdateConditionalConfirmAbstractForm treats as a signal to remove the placeholder.
		// Otherwise it wraps the ConditionalConfirmDialog inner content in a content element
		// inside a control element carrying ControlId.
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (HasConditionalConfirm())
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append(this.getOpenTag(Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGeneratorNames.Control, ControlId));
				stringBuilder.Append(this.getOpenTag(IAbstractWebFormNames.Content));

				stringBuilder.Append(this.getInnerContentXmlFor("ConditionalConfirmDialog"));
				// Closing tags are written by hand in the reverse order of the opening tags so
				// that the string has a single root element, which LoadXml in the caller requires.
				stringBuilder.Append("</" + IAbstractWebFormNames.Content + ">");
				stringBuilder.Append("</" + Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGeneratorNames.Control + ">");
				
				return stringBuilder.ToString();
			}

			return null;
		}

		// The fragment is generated before the placeholder is checked, so HasConditionalConfirm
		// still runs when the method goes on to throw. Three outcomes: no ConditionalConfirm
		// textblock throws; a null or empty fragment removes the textblock and returns; otherwise
		// the parsed control element is inserted.
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			string conditionalControlId = GenerateConditionalConfirmHiddenAbstractForm();			
			XPathExpression tableExp = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");

			// SelectNodes is used only to count matches; any count above zero counts as found.
			if (xmlDocument.SelectNodes(tableExp.Expression).Count != 0)
			{
				XmlDocument document;
				XmlNode controlsNode;

				// IsNullOrEmpty covers the null returned when there is no conditional confirm.
				if (string.IsNullOrEmpty(conditionalControlId))
				{
					tableExp.RemoveNode(xmlDocument);
					return;
				}

				document = new XmlDocument();
				// The scratch document exists only to turn the string into nodes; its
				// DocumentElement is the outer control element built by
				// GenerateConditionalConfirmHiddenAbstractForm.
				document.LoadXml(conditionalControlId);

				// ImportNode with deep set to true copies the whole subtree into xmlDocument's
				// ownership. Nodes created by the scratch document cannot be inserted into
				// xmlDocument directly.
				controlsNode = xmlDocument.ImportNode(document.DocumentElement, true);

				tableExp.InsertAfter(controlsNode, xmlDocument);
			}
			else
				throw new WebPanelDesignerException("Controlname [ConditionalConfirm] not found in base Xml.");
		}


		// Must stay in step with the two checks inside UpdateHiddenItemsAbstractForm. When both
		// are false the hidden container would have no children, so the placeholder is removed
		// instead.
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			return UseModalForm() || ContainsSELDAZOControlWithAddItem();
		}

		// Builds control > hidden container > optional pop over controls > optional pair of web
		// component controls. For example, with UseModalForm true and
		// ContainsSELDAZOControlWithAddItem false, the container holds only the pop over markup.
		// With only the add item case true, it holds just the two web component blocks.
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XmlNode				controlsNode;
			XPathExpression tableExp;
			StringBuilder stringBuilder;
			XmlDocument document;

			tableExp = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
			// A missing HiddenItems textblock throws even when nothing would be generated, because
			// the check comes before ShouldGenerateHiddenItemsAbstractForm.
			if (xmlDocument.SelectNodes(tableExp.Expression).Count != 0)
			{
				if (!ShouldGenerateHiddenItemsAbstractForm())
				{
					tableExp.RemoveNode(xmlDocument);
					return;
				}

				stringBuilder = new StringBuilder();

				stringBuilder.Append(this.getOpenTag(Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGeneratorNames.Control,
					this.ControlId));
				stringBuilder.Append(this.getOpenTag(IAbstractWebFormNames.Container,
					IAbstractWebFormValues.Controls_Hidden_Container));

				// The pop over markup goes first inside the container, ahead of the web component
				// blocks.
				if (UseModalForm())
					stringBuilder.Append(GetAbstractPopOverControls());

				// For Web Component
				if (ContainsSELDAZOControlWithAddItem())
				{
					// Two blocks with the same shape follow: the first refers to the object
					// registered for the ModalWebComponent control, the second to the one
					// registered for ModalWindow. Each is a control element with DL-mode content
					// holding one dt/dd pair.
					stringBuilder.Append(this.getOpenTag(Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGeneratorNames.Control,
						this.ControlId));
					stringBuilder.Append(this.getOpenTag(IAbstractWebFormNames.Content, IAbstractWebFormValues.Mode_DL));
					// The dt element's name and dataref attributes come from the referenced
					// object's part and guid, looked up through ReferencedObjects by the name
					// GetReferencedObjectName returns for the control key.
					stringBuilder.Append(this.attributedTag("dt", 
						this.attribute("element", "WebComponent"),
						this.attribute("name", ReferencedObjects.GetReferencedObjectPart(this.GetReferencedObjectName("ModalWebComponent"))),
						this.attribute("dataref", ReferencedObjects.GetReferencedObjectGuid(this.GetReferencedObjectName("ModalWebComponent")))));
					// The dd element carries the display text from StringResources for the modal
					// window component.
					stringBuilder.Append(this.getTagWithInnerContent("dd", StringResources.Message_K2BT_ModalWindowComponent));
					stringBuilder.Append("</" + IAbstractWebFormNames.Content + ">");
					stringBuilder.Append("</" + Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGeneratorNames.Control + ">");
					stringBuilder.Append(this.getOpenTag(Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGeneratorNames.Control,
						this.ControlId));
					stringBuilder.Append(this.getOpenTag(IAbstractWebFormNames.Content, IAbstractWebFormValues.Mode_DL));
					stringBuilder.Append(this.attributedTag("dt", 
						this.attribute("element", "WebComponent"),
						this.attribute("name", ReferencedObjects.GetReferencedObjectPart(this.GetReferencedObjectName("ModalWindow"))),
						this.attribute("dataref", ReferencedObjects.GetReferencedObjectGuid(this.GetReferencedObjectName("ModalWindow")))));
					stringBuilder.Append(this.getTagWithInnerContent("dd", StringResources.Message_ModalWindow));
					stringBuilder.Append("</" + IAbstractWebFormNames.Content + ">");
					stringBuilder.Append("</" + Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGeneratorNames.Control + ">");
				}

				// These close the hidden container and the outer control opened before the
				// branches; the string then has one root element for LoadXml.
				stringBuilder.Append("</" + IAbstractWebFormNames.Container + ">");
				stringBuilder.Append("</" + Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGeneratorNames.Control + ">");

				document = new XmlDocument();
				document.LoadXml(stringBuilder.ToString());

				// Importing is needed for the same reason as in the conditional confirm step,
				// because the control element belongs to the scratch document until it is
				// imported.
				controlsNode = xmlDocument.ImportNode(document.DocumentElement, true);

				tableExp.InsertAfter(controlsNode, xmlDocument);
			}
			else
				throw new Exception.WebPanelDesignerException("Controlname [HiddenItems] not found in base Xml.");
		}
	}
}
