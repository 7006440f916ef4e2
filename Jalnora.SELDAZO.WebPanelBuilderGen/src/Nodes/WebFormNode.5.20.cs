/*
 * Builds the web form markup for a designer root node by loading a layout XmlDocument and filling
 * or removing its placeholder DIVs, each identified by id. GetWebForm gets the layout from
 * WebFormMvp.CreateComponentGlobal and then runs a fixed sequence over it: title, error viewer,
 * conditional confirm dialog, grid container, generated data and contextual help. In each step
 * DomProcessor finds a DIV by XPath, and the code either merges in a fragment built with the
 * WebForm helpers or removes the DIV. Child nodes that implement IWebFormGenerator add their own
 * markup to the data section. The finished document is returned as its OuterXml string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node as "WebForm" with its icon and uses the Title property as its caption.
	// The MethodDef, ControlDef and VariableDef attributes that follow declare the events,
	// subroutines, controls and variables the node exposes, each under a key. GetWebForm looks up
	// several of these keys through GetPropertyValueString, such as ConfirmYes, ConfirmNo,
	// ConfirmMessage, ConfirmationSubId and ContextualHelpControlsList.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Non_public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Non_public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Non_public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Non_public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Non_public, "Refresh", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Non_public, "Start", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Non_public, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Other, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Other, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Other, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Other, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Other, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Other, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Other, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Other, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Other, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	public partial class WebFormNode : BaseDesignerRootNode,IVariablesGenerator,IMethodsGenerator,IWebFormGenerator,IRulesGenerator,IVariablesDefinitionGenerator,IGetCommands,
		INodeGetDefaultValue,IAbstractWebFormGenerator,ISelectWebFormGenerator, INodeIsVisibleProperty,ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator,IPopOverGenerator,
		IForm
	{
		// Returns the complete form as an XML string. Every fragment built here is parsed by
		// assigning it to InnerXml, so each must be well-formed XML with a single root element;
		// otherwise the assignment throws. The steps all edit the same layoutDocument in a fixed
		// order.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			XmlDocument layoutDocument;
			StringBuilder sb;
			XmlDocument headerDoc;
			XmlDocument dataDoc;
			XmlDocument controlsDoc;
			XmlDocument conditionalConfirmContainerDoc;
			XmlDocument hiddenItemsContainer;
			WebPanelDesignerSettings settings;
			Dictionary<string,object> varAttributes;

			// A new DomProcessor is built over layoutDocument.DocumentElement before each query,
			// so every lookup runs against the document as earlier steps left it.
			DomProcessor dom;
			DomProcessor.XMLNodeList nodeList;

			// Without a layout object there is nothing to build the form from, so generation stops
			// before any work with the generic unexpected-error message.
			if (LayoutObject == null)
			{
				throw new WebPanelDesignerException(MessageCatalog.GetMessage("DesignerMVPUnexpectedError"));
			}

			// The layout is created from the layout object's full name in the context of the
			// part's KB object. The result is typed as object, so it is checked before the cast.
			object aux = WebFormMvp.CreateComponentGlobal(LayoutObject.GetFullName(), this.Part.KBObject);
			if (aux == null)
			{
				// A null result gets the generic unexpected-error message, while a result of any
				// other type gets the bad-node message. This lets the two failures be told apart.
				throw new WebPanelDesignerException(MessageCatalog.GetMessage("DesignerMVPUnexpectedError"));
			}
			else if (!(aux is XmlDocument))
			{
				throw new WebPanelDesignerException(MessageCatalog.GetMessage("DesignerMVPBadNode"));
			}
			// This cast cannot fail, because the checks above have already ruled out null and
			// every non-XmlDocument result.
			layoutDocument = (XmlDocument)aux;

			// Title
			if (!string.IsNullOrEmpty(this.Title))
			{
				// With a non-empty Title, a text block holding the title is parsed as its own
				// document and merged into the title container DIV.
				headerDoc = new System.Xml.XmlDocument();
				headerDoc.InnerXml = WebForm.TextBlock ("ED_TB_Title", "TextBlock_Title", this.Title);
				dom = new DomProcessor(layoutDocument.DocumentElement);
				nodeList = dom.ExecuteList("//DIV[@id=\"SELDAZOSection_TitleContainer\"]");
				DomProcessor.XMLCombine(nodeList, headerDoc, layoutDocument, true);
			}
			else
			{
				dom = new DomProcessor(layoutDocument.DocumentElement);
				// With no title, the DIV with the "Delete" suffix is removed instead. Its id
				// differs from the container that is filled in the other branch.
				dom.Execute("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]").Remove();
			}

			// Error viewer
			if (this.NeedErrorView)
			{
				controlsDoc = new System.Xml.XmlDocument();
				// The error viewer markup is parsed and merged into its container only when
				// NeedErrorView is set. Otherwise the matching "Delete" DIV is dropped.
				controlsDoc.InnerXml = Jalnora.SELDAZO.Common.Helpers.Errors.ErrorViewerSection("ErrorViewer", "ErrorViewer");
				dom = new DomProcessor(layoutDocument.DocumentElement);
				nodeList = dom.ExecuteList("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]");
				DomProcessor.XMLCombine(nodeList, controlsDoc, layoutDocument, true);
			}
			else
			{
				dom = new DomProcessor(layoutDocument.DocumentElement);
				dom.Execute("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]").Remove();
			}

			// Conditional Confirm
			if (HasConditionalConfirm())
			{
				// The designer settings provide the captions and styles for the Yes and No
				// buttons. The cast requires Part to be a FormDesignerPart.
				settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
				sb = new StringBuilder();
				// The table id comes from the node's default value for ConditionalConfirmDialog.
				// The dialog is then placed inside a single centred table cell.
				sb.Append(WebForm.Table(this.NodeGetDefaultValue("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
				sb.Append("<TR align=\"center\" valign=\"middle\"><TD>");
				varAttributes = new Dictionary<string, object>();
				varAttributes.Add("visible", false);
				// The ConfirmationSubId variable is rendered with visible set to false, so it is
				// in the form but not shown.
				sb.Append(WebForm.Variable(this.GetPropertyValueString("ConfirmationSubId"), string.Empty, null, varAttributes));
				// A new dictionary is created here so that the visible flag set above does not
				// carry over to the message variable, which is rendered ReadOnly.
				varAttributes = new Dictionary<string, object>();
				varAttributes.Add("ReadOnly", true);
				// Three sections are opened here: the outer dialog, the inner dialog and the
				// button row. The three EndSection calls below close them in reverse order, and
				// then the cell, row and table are closed, so the fragment stays well-formed.
				sb.Append(WebForm.Section("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				sb.Append(WebForm.Section("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				sb.Append(WebForm.Variable(this.GetPropertyValueString("ConfirmMessage"), "Attribute_ConditionalConfirm", null, varAttributes));
				sb.Append(WebForm.Section("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// Each button's event comes from the ConfirmYes or ConfirmNo property.
				sb.Append(WebForm.Button("I_ButtonConfirmYes", settings.AcceptButtonStyle, settings.AcceptButtonCaption, this.GetPropertyValueString("ConfirmYes")));
				sb.Append(WebForm.Button("I_ButtonConfirmNo", settings.CancelButtonStyle, settings.CancelButtonCaption, this.GetPropertyValueString("ConfirmNo")));
				sb.Append(WebForm.EndSection());
				sb.Append(WebForm.EndSection());
				sb.Append(WebForm.EndSection());
				sb.Append("</TD></TR>");
				sb.Append(WebForm.EndTable());
				conditionalConfirmContainerDoc = new System.Xml.XmlDocument();
				conditionalConfirmContainerDoc.InnerXml = sb.ToString();
				dom = new DomProcessor(layoutDocument.DocumentElement);
				nodeList = dom.ExecuteList("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]");
				// The dialog is merged into the same DIV id that the else branch removes. The last
				// XMLCombine argument is false here, whereas the title and error viewer merges
				// pass true.
				DomProcessor.XMLCombine(nodeList, conditionalConfirmContainerDoc, layoutDocument, false);
			}
			else
			{
				dom = new DomProcessor(layoutDocument.DocumentElement);
				dom.Execute("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]").Remove();
			}

			// Grid container
			if (layoutDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
			{
				throw new WebPanelDesignerException(MessageCatalog.GetMessage("DesignerLayoutMissingGridContainer"));
			}
			dom = new DomProcessor(layoutDocument.DocumentElement);
			dom.Execute("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]").Remove();

			// Data
			sb = new StringBuilder();
			// The child fragments are wrapped in one section so that the data document always has
			// a single root. With no generating children it is just an empty section.
			sb.Append(WebForm.Section());
			// Only the nodes this root enumerates that implement IWebFormGenerator add markup, and
			// each is given the same webFormPart. Their output is appended in enumeration order.
			foreach (BaseDesignerNode cNode in this)
			{
				if (cNode is IWebFormGenerator)
				{
					sb.Append(((IWebFormGenerator)cNode).GetWebForm(webFormPart));
				}
			}
			sb.Append(WebForm.EndSection());
			dataDoc = new System.Xml.XmlDocument();
			dataDoc.InnerXml = sb.ToString();
			dom = new DomProcessor(layoutDocument.DocumentElement);
			nodeList = dom.ExecuteList("//DIV[@id=\"SELDAZOSection_DataGen\"]");
			// The generated data replaces the SELDAZOSection_DataGen placeholder.
			DomProcessor.XMLCombine(nodeList, dataDoc, layoutDocument, false);

			// Contextual Help
			sb = new StringBuilder();
			hiddenItemsContainer = new System.Xml.XmlDocument();
			sb.Append(WebForm.Section());
			// Finds Variable and SDTVariable nodes whose ContextualHelpValue attribute is not
			// empty.
			IEnumerable<BaseDesignerNode> helpVariables = base.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			IEnumerable<BaseDesignerNode> helpSDTVariables = base.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
			// The help user control is added only when at least one such variable exists. For
			// example, a single SDTVariable with help text is enough to add it once.
			if (helpVariables.Union(helpSDTVariables).Any())
			{
				sb.Append(WebForm.UserControl("I_ContextualHelpUserContol", this.GetPropertyValueString("ContextualHelpControlsList")));
			}
			// The wrapping section is always written, so the hidden items container is filled even
			// when it holds no help control.
			sb.Append(WebForm.EndSection());
			hiddenItemsContainer.InnerXml = sb.ToString();
			dom = new DomProcessor(layoutDocument.DocumentElement);
			nodeList = dom.ExecuteList("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]");
			DomProcessor.XMLCombine(nodeList, hiddenItemsContainer, layoutDocument, false);

			// The serialized layout, now with every placeholder filled or removed, is the method's
			// result.
			return layoutDocument.OuterXml;
		}
	}
}
