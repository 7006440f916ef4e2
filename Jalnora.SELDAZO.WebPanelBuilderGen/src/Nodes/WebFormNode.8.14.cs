/*
 * Builds the finished web form XML for a web panel root node by taking a layout document from the
 * UI service and filling or removing named DIV sections in it. GetWebForm first validates the
 * layout. It then fills or removes the title, error viewer and conditional confirm sections. Next
 * it joins the markup of every child node that implements IWebFormGenerator into the data section.
 * Last, it adds a contextual help user control to the hidden items section when some variable has
 * help text. Each step edits the same controlsDoc in place, and the method returns that document
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Xml;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The logical names that GetWebForm passes to GetMethodName, GetVariableName and
	// GetControlName appear in these lists, such as ConfirmYes, ConfirmNo, ConfirmationSubId,
	// ConfirmMessage, ConditionalConfirmDialog and ContextualHelpControlsList.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("RefreshPage", MethodType_Enum.Nothing, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Edit, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Edit, MethodVisibilityType_Enum.Static, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[ControlDef("PopOverSection", ControlType_Enum.JSMetod, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.JSMetod, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.JSMetod, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.JSMetod, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Edit, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Edit, MethodVisibilityType_Enum.Static, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Edit, MethodVisibilityType_Enum.Static, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Edit, MethodVisibilityType_Enum.Static, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Nothing, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Edit, MethodVisibilityType_Enum.Static, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Edit, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.JSMetod, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[MethodDef("OpenPage", MethodType_Enum.Nothing, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Edit, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("StartPage", MethodType_Enum.Nothing, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("Start", MethodType_Enum.Edit, MethodVisibilityType_Enum.Static, "Start", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Edit, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.JSMetod, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.JSMetod, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.JSMetod, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.JSMetod, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[MethodDef("Refresh", MethodType_Enum.Edit, MethodVisibilityType_Enum.Static, "Refresh", false)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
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
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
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
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Returns the layout document as an XML string after all section edits. Throws
		// WebPanelDesignerException when there is no layout, when the layout generator yields null
		// or a null-exception node, or when the layout has no SELDAZOSection_AllGridContainer DIV.
		public string GetWebForm(WebFormPart webFormPart)
		{
			System.Xml.XmlDocument controlsDoc;
			System.Text.StringBuilder outputWindow;
			System.Xml.XmlDocument gridGenDoc;
			System.Xml.XmlDocument errorViewerDoc;
			System.Xml.XmlDocument hiddenItemsDoc;
			WebPanelDesignerSettings settings = null;
			System.Text.StringBuilder outputConfirmDialog;
			System.Collections.Generic.Dictionary<string, object> postRequestToConfirmAttributes;
			System.Xml.XmlDocument conditionalConfirmDoc;
			System.Xml.XmlDocument titleContainerDoc;
			System.Collections.Generic.IEnumerator<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode> e;
			// A missing layout and a null generator result both report the corrupt-layout resource
			// text.
			if (LayoutObject == null)
			{
				throw new WebPanelDesignerException(FunctionsHelper.GetEmbeddedResourceText("GX.SELDAZO.WebPanel.Resources.Error_CorruptLayout"));
			}
			// The service turns LayoutObject into a layout document typed as object, so it is
			// checked twice before the cast. A null-exception node gets the separate
			// invalid-layout message instead of the corrupt-layout one.
			object doc = ((WebPanelBuilderUIService)this.UIContext.GetService(typeof(WebPanelBuilderUIService))).GetLayoutGenerator(this.LayoutObject);
			if (doc == null)
			{
				throw new WebPanelDesignerException(FunctionsHelper.GetEmbeddedResourceText("GX.SELDAZO.WebPanel.Resources.Error_CorruptLayout"));
			}
			if (BaseNode.IsNullExceptionNode(doc))
			{
				throw new WebPanelDesignerException(FunctionsHelper.GetEmbeddedResourceText("GX.SELDAZO.WebPanel.Resources.Generate_InvalidLayout"));
			}
			// From here on, every insert and remove call works on this one document, so the order
			// of the steps decides the final markup.
			controlsDoc = (XmlDocument)doc;
			// A non-empty Title, for example "Customers", inserts a text block into the
			// TitleContainer DIV. A null or empty Title removes the DIV whose id ends in "Delete",
			// which is a different id from the insertion target.
			if (!string.IsNullOrEmpty(Title))
			{
				titleContainerDoc = new XmlDocument();
				// Each generated fragment is parsed into its own XmlDocument before insertion, so
				// the helper's string must be well-formed XML. The title and error viewer inserts
				// pass true as the last argument, while the confirm dialog, data and hidden items
				// inserts pass false.
				XmlHelper.SetXml(titleContainerDoc, GetTextBlockGxml("ED_TB_Title", "TextBlock_Title", Title));
				InsertGeneratedGXMLAt(CreateSectionLocator("//DIV[@id=\"SELDAZOSection_TitleContainer\"]"), titleContainerDoc, controlsDoc, true);
			}
			else
			{
				RemoveSection(CreateSectionLocator("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]"), controlsDoc);
			}
			// Same pattern as the title: insert into ErrorViewerContainer, or remove the matching
			// id ending in "Delete" when no error view is needed.
			if (NeedErrorView)
			{
				errorViewerDoc = new XmlDocument();
				XmlHelper.SetXml(errorViewerDoc, GetErrorViewerGxml("ErrorViewer", "ErrorViewer"));
				InsertGeneratedGXMLAt(CreateSectionLocator("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]"), errorViewerDoc, controlsDoc, true);
			}
			else
			{
				RemoveSection(CreateSectionLocator("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]"), controlsDoc);
			}
			// The designer settings are loaded only on this branch, because only the confirm
			// buttons use them. Outside it, settings stays null.
			if (HasConditionalConfirm())
			{
				settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
				outputConfirmDialog = new StringBuilder();
				// Builds the nested markup: a table, then a row, then a cell. The cell holds a
				// hidden ConfirmationSubId variable and three nested sections: dialog, inner and
				// buttons. The read-only message sits in the inner section and the two buttons in
				// the buttons section. Each start must be matched by an end in reverse order, or
				// SetXml fails to parse the string.
				outputConfirmDialog.Append(GetTableStart(GetControlName("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
				outputConfirmDialog.Append("<TR align=\"center\" valign=\"middle\"><TD>");
				// The hidden ConfirmationSubId field gets only visible=false.
				postRequestToConfirmAttributes = new Dictionary<string, object>();
				postRequestToConfirmAttributes.Add("visible", false);
				outputConfirmDialog.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableName("ConfirmationSubId"), string.Empty, (ControlInfo)null, postRequestToConfirmAttributes));
				// A new dictionary is created instead of adding to the old one. This gives the
				// message variable only ReadOnly=true and not the visible=false setting of the
				// hidden field.
				postRequestToConfirmAttributes = new Dictionary<string, object>();
				postRequestToConfirmAttributes.Add("ReadOnly", true);
				outputConfirmDialog.Append(GetSectionStart("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				outputConfirmDialog.Append(GetSectionStart("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				outputConfirmDialog.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", (ControlInfo)null, postRequestToConfirmAttributes));
				outputConfirmDialog.Append(GetSectionStart("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// The Yes and No buttons take their CSS and event classes from the settings, and
				// fire the logical methods ConfirmYes and ConfirmNo.
				outputConfirmDialog.Append(GetButtonGxml(
					"I_ButtonConfirmYes",
					settings.ConfirmYesButtonClass,
					settings.ConfirmYesButtonEventClass,
					GetMethodName("ConfirmYes")));
				outputConfirmDialog.Append(GetButtonGxml(
					"I_ButtonConfirmNo",
					settings.ConfirmNoButtonClass,
					settings.ConfirmNoButtonEventClass,
					GetMethodName("ConfirmNo")));
				// These three ends close, in order, the buttons section, the inner section and the
				// dialog section opened above.
				outputConfirmDialog.Append(GetContainerEnd());
				outputConfirmDialog.Append(GetContainerEnd());
				outputConfirmDialog.Append(GetContainerEnd());
				outputConfirmDialog.Append("</TD></TR>");
				outputConfirmDialog.Append(GetTableEnd());
				conditionalConfirmDoc = new XmlDocument();
				XmlHelper.SetXml(conditionalConfirmDoc, outputConfirmDialog.ToString());
				InsertGeneratedGXMLAt(CreateSectionLocator("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), conditionalConfirmDoc, controlsDoc, false);
			}
			else
			{
				// Unlike the title and error viewer, removal here uses the same DIV id as
				// insertion.
				RemoveSection(CreateSectionLocator("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), controlsDoc);
			}
			// A layout without the all-grid container DIV is rejected before any child output is
			// generated. The DIV is then removed, and the child markup goes into the DataGen
			// section instead.
			if (controlsDoc.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
			{
				throw new WebPanelDesignerException(FunctionsHelper.GetEmbeddedResourceText("GX.SELDAZO.WebPanel.Resources.Error_GridContainerNotFound"));
			}
			RemoveSection(CreateSectionLocator("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]"), controlsDoc);

			// Child fragments are joined in the order of Children inside one container. Children
			// that do not implement IWebFormGenerator add nothing. With no generating child, an
			// empty container is still inserted.
			outputWindow = new StringBuilder();
			outputWindow.Append(GetContainerStart());
			// This explicit enumerator loop with a finally that disposes it behaves like a foreach
			// over Children. Disposal runs even when a child's GetWebForm throws.
			e = ((BaseCollection<BaseDesignerNode>)this.Children).GetEnumerator();
			try
			{
				while (e.MoveNext())
				{
					BaseDesignerNode node = e.Current;
					if (node is IWebFormGenerator)
					{
						outputWindow.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
					}
				}
			}
			finally
			{
				if (e != null)
				{
					e.Dispose();
				}
			}
			outputWindow.Append(GetContainerEnd());
			gridGenDoc = new XmlDocument();
			XmlHelper.SetXml(gridGenDoc, outputWindow.ToString());
			InsertGeneratedGXMLAt(CreateSectionLocator("//DIV[@id=\"SELDAZOSection_DataGen\"]"), gridGenDoc, controlsDoc, false);

			// A fresh builder is used because outputWindow already holds the data section's
			// markup.
			outputWindow = new StringBuilder();
			hiddenItemsDoc = new XmlDocument();
			outputWindow.Append(GetContainerStart());
			// Under XPath comparison rules, != "" is false for an element that lacks the
			// ContextualHelpValue attribute. So only Variable or SDTVariable elements carrying a
			// non-empty value match.
			IEnumerable<BaseDesignerNode> helpVariables = base.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			IEnumerable<BaseDesignerNode> helpSdtVariables = base.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
			// One help user control is added whether one variable or many have help text. Union
			// removes duplicates, and Any stops at the first match.
			if (helpVariables.Union(helpSdtVariables).Any())
			{
				outputWindow.Append(GetUserControlGxml("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
			}
			outputWindow.Append(GetContainerEnd());
			XmlHelper.SetXml(hiddenItemsDoc, outputWindow.ToString());
			// The hidden items container is always inserted, even when it holds no user control.
			InsertGeneratedGXMLAt(CreateSectionLocator("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]"), hiddenItemsDoc, controlsDoc, false);
			// The edited layout, with every section filled or removed, is returned as one XML
			// string.
			return controlsDoc.OuterXml;
		}
	}
}
