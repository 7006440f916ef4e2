/*
 * Builds the HTML web form for a web panel from its layout, returning it as an XML string.
 * GetWebForm converts the node's LayoutObject into an XmlDocument template and then edits it in
 * place by locating DIV sections by id. Each section is either filled from a markup string or
 * deleted: the title, the error viewer, a conditional confirm dialog, the markup of the child
 * nodes, and a hidden items area for contextual help. Each child node that implements
 * IWebFormGenerator is asked for its own markup, so the children control what appears inside the
 * data section. The template must contain an all-grid container, or generation stops with an
 * exception.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml; //To Load Xml.


using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.TP.Processed;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Visualizer.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.DialogHelpers;

using LanviRa.Resources;

using Artech.Common.Framework.JsonDataAccess;

using LanviRa.ObjectUtils.ExtendObjectProperties;
using LanviRa.Utils;
using LanviRa.Utils.DataSetXml;
using Jalnora.SELDAZO.Common.Helpers.SDT;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The VariableDef, ControlDef and MethodDef attributes list the variables, controls and
	// methods tied to this node. GetWebForm looks up several of them by these keys:
	// ConditionalConfirmDialog, ConfirmYes, ConfirmNo, ConfirmationSubId, ConfirmMessage and
	// ContextualHelpControlsList. The NodeDefinition names Title as its caption property, and the
	// method also reads Title.
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Application, "WizardStepCompleted", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Application, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Application, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Application, "PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Application, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Application, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Application, "GridColumns", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Application, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Application, "AttributeName", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Application, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Application, "WizardItemIndex", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Application, "SavedGridView", true)]
	[VariableDef("Session")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Application, "ColumnTitle", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Application, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Application, "WizardMainSDT", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Both, "K2BT_ModalWindowComponent", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Application, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Application, "GridConfiguration", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Application, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Application, "GridColumn", true)]
	[ControlDef("ModalWindow", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Both, "K2BT_ModalWindow", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Unused, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Unused, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Unused, "PopOver_UC.ClearComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.WebService, MethodVisibilityType_Enum.Always, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Unused, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Unused, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Application, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Application, "ConfirmMessage", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Both, "K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Application, "ConfirmationRequired", true)]
	[MethodDef("OpenPage", MethodType_Enum.WebService, MethodVisibilityType_Enum.Always, "'U_OpenPage'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Unused, "Refresh", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[MethodDef("StartPage", MethodType_Enum.WebService, MethodVisibilityType_Enum.Always, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.WebService, MethodVisibilityType_Enum.Always, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Both, "PopOver_WC", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Unused, "Start", false)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Both, "PopOver_UC", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Both, "PopOver_Section", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Application, "ModalEventProgramName", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Application, "WizardData", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Application, "ModalEventReturnValues", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Application, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Application, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Application, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Application, "GridStateKey", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Both, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Both, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Application, "HttpRequest", false)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Both, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Application, "LineSeparatorControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Application, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Application, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Application, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Application, "Window", false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Application, "PopOverControls", true)]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
		IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
		ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
		// NoInlining keeps the JIT from inlining this method. The result is the template's
		// OuterXml after every section has been filled or deleted, so the order of the steps below
		// only matters where a later XPath looks for a section that an earlier step touched.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
            // Each generated block is loaded into its own XmlDocument before it is merged into
            // xmlDoc. That way, malformed markup fails at LoadXml with an XmlException rather than
            // corrupting the template.
            XmlDocument xmlDoc, xmlErrorViewer, xmlConditionalConfirm, xmlTitle, xmlHidenItems, xmlDataGen;

			// A missing LayoutObject and a null conversion result raise the same error, with
			// Owner.Type placed in front of the message text.
			if(LayoutObject != null)
			{
				// Part.KBObject is cast to WebPanel, so a part whose object is not a web panel
				// fails here with an InvalidCastException.
				object layoutXmlObject = LayoutObject.ConvertPartToWebPanel((WebPanel)Part.KBObject);

				if (layoutXmlObject == null)
				{
					throw new WebPanelDesignerException(Owner.Type + MsgGetText("is a unknown node."));
				}

				// The converter can return a LayoutError object instead of a document; it is
				// checked before the cast below so that it surfaces as a designer exception.
				if (layoutXmlObject is LayoutError)
				{
					throw new WebPanelDesignerException(MsgGetText("LayoutErrorMessage"));
				}

				// xmlDoc is the template that every later step edits in place and that the method
				// finally serializes.
				xmlDoc = (XmlDocument)layoutXmlObject;
			}
			else
			{
				throw new WebPanelDesignerException(Owner.Type + MsgGetText("is a unknown node."));
			}

			// The delete and fill branches select different ids, K2BSection_TitleContainerDelete
			// and K2BSection_TitleContainer. The template therefore needs both DIVs for either
			// branch to find its target.
			if (string.IsNullOrEmpty(Title))
			{
				HTMLFormHelper.DeleteSection(HTMLFormHelper.Section("//DIV[@id=\"K2BSection_TitleContainerDelete\"]"), xmlDoc);
			}
			else
			{
				xmlTitle = new XmlDocument();
				// The title text is embedded in the markup string that LoadXml parses, so that
				// string must come out as well-formed XML.
				xmlTitle.LoadXml(WebFormHelper.Block("ED_TB_Title", "TextBlock_Title", Title));
				HTMLFormHelper.FillSection(HTMLFormHelper.Section("//DIV[@id=\"K2BSection_TitleContainer\"]"), xmlTitle, xmlDoc, true);
			}

			// As with the title, filling and deleting use different ids: ErrorViewerContainer and
			// ErrorViewerContainerDelete.
			if (NeedErrorView)
			{
				xmlErrorViewer = new XmlDocument();
				xmlErrorViewer.LoadXml(WebFormHelper.Block("ErrorViewer", "ErrorViewer"));
				HTMLFormHelper.FillSection(HTMLFormHelper.Section("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]"), xmlErrorViewer, xmlDoc, true);
			}
			else
			{
				HTMLFormHelper.DeleteSection(HTMLFormHelper.Section("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]"), xmlDoc);
			}

			// The dialog is a table with one cell. That cell holds a hidden ConfirmationSubId
			// variable, then a read-only message variable and the Yes and No buttons inside three
			// nested sections.
			if (HasConditionalConfirm())
			{
				// The captions and CSS classes of the Yes and No buttons come from the designer
				// settings stored on the part.
				WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder confirmSb = new StringBuilder();

				confirmSb.Append(WebFormHelper.BeginTable(GetControlName("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
				confirmSb.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				// The variableProperties dictionary is replaced before the message variable is
				// added, so the hidden flag applies only to ConfirmationSubId and ReadOnly applies
				// only to ConfirmMessage.
				Dictionary<string, object> variableProperties = new Dictionary<string, object> { { "visible", false } };
				confirmSb.Append(WebForm.Variable(this.GetPropertyValue<string>("ConfirmationSubId"), string.Empty, null, variableProperties));

				variableProperties = new Dictionary<string, object> { { "ReadOnly", true } };
				confirmSb.Append(WebPanelHelper.BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				confirmSb.Append(WebPanelHelper.BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				confirmSb.Append(WebForm.Variable(this.GetPropertyValue<string>("ConfirmMessage"), "Attribute_ConditionalConfirm", null, variableProperties));

				confirmSb.Append(WebPanelHelper.BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// Each button is bound to the generated name of the ConfirmYes or ConfirmNo event
				// method.
				confirmSb.Append(WebFormHelper.Button("I_ButtonConfirmYes", settings.ConfirmYesCaption, settings.ConfirmYesClass, GetMethodName("ConfirmYes")));
				confirmSb.Append(WebFormHelper.Button("I_ButtonConfirmNo", settings.ConfirmNoCaption, settings.ConfirmNoClass, GetMethodName("ConfirmNo")));
				// These three EndSection calls close, in order, the buttons section,
				// Section_CondConf_DialogInner and Section_CondConf_Dialog. Adding or removing a
				// BeginSection without a matching EndSection leaves unbalanced markup, and LoadXml
				// below then rejects it.
				confirmSb.Append(WebPanelHelper.EndSection());
				confirmSb.Append(WebPanelHelper.EndSection());
				confirmSb.Append(WebPanelHelper.EndSection());

				confirmSb.Append("</TD></TR>");
				confirmSb.Append(WebFormHelper.EndTable());

				xmlConditionalConfirm = new XmlDocument();
				xmlConditionalConfirm.LoadXml(confirmSb.ToString());
				HTMLFormHelper.FillSection(HTMLFormHelper.Section("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), xmlConditionalConfirm, xmlDoc, false);
			}
			else
			{
				// Without a conditional confirm, the same K2BSection_ConditionalConfirm DIV that
				// the other branch fills is removed.
				HTMLFormHelper.DeleteSection(HTMLFormHelper.Section("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), xmlDoc);
			}

			// The all-grid container is only checked for presence and then deleted. A template
			// that lacks it is rejected instead of producing a form without it.
			bool hasAllGridContainer = xmlDoc.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") != null;
			if (!hasAllGridContainer)
			{
				throw new WebPanelDesignerException(MsgGetText("AllGridContainerMissingMessage"));
			}
			HTMLFormHelper.DeleteSection(HTMLFormHelper.Section("//DIV[@id=\"K2BSection_AllGridContainer\"]"), xmlDoc);

			// LoadXml needs a single root element, so the children's fragments are placed between
			// one BeginSection and EndSection pair rather than appended bare.
			StringBuilder sb = new StringBuilder();
			sb.Append(WebPanelHelper.BeginSection());

			// Children appear in the output in collection order, and every child receives the same
			// webFormPart. Nodes that do not implement IWebFormGenerator are skipped and add
			// nothing. With no children, only the empty wrapping section is inserted.
			foreach (BaseDesignerNode node in ((BaseCollection<BaseDesignerNode>)Nodes))
			{
				IWebFormGenerator iWebFormNode = node as IWebFormGenerator;

				if (iWebFormNode != null)
				{
					sb.Append(iWebFormNode.GetWebForm(webFormPart));
				}
			}

			sb.Append(WebPanelHelper.EndSection());

			xmlDataGen = new XmlDocument();
			xmlDataGen.LoadXml(sb.ToString());
			HTMLFormHelper.FillSection(HTMLFormHelper.Section("//DIV[@id=\"K2BSection_DataGen\"]"), xmlDataGen, xmlDoc, false);

			// The builder is replaced, so the hidden items markup does not repeat the child markup
			// already inserted.
			sb = new StringBuilder();
			xmlHidenItems = new XmlDocument();
			sb.Append(WebPanelHelper.BeginSection());

			// In XPath, @ContextualHelpValue!="" holds only for elements that have the attribute
			// with a non-empty value. Variables without the attribute are therefore not selected.
			// The two queries cover plain and SDT variables.
			IEnumerable<VariableNode> helpVariables = base.SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]");
			IEnumerable<BaseDesignerNode> helpSdtVariables = base.SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]");
			// Any() only tests whether at least one help variable exists, so a single user control
			// is emitted however many variables there are. For example, two Variable matches and
			// one SDTVariable match still add one control.
			if (helpVariables.Union<BaseDesignerNode>(helpSdtVariables).Any())
			{
				// The contextual help user control is bound to the variable named by the
				// ContextualHelpControlsList property.
				sb.Append(WebFormHelper.UserControl("I_ContextualHelpUserContol", this.GetPropertyValue<string>("ContextualHelpControlsList")));
			}

			// When no help variables exist, the hidden items section is still filled, with just
			// the empty wrapping section.
			sb.Append(WebPanelHelper.EndSection());

			xmlHidenItems.LoadXml(sb.ToString());
			HTMLFormHelper.FillSection(HTMLFormHelper.Section("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]"), xmlHidenItems, xmlDoc, false);

			// The whole template, including sections that no branch touched, is returned as one
			// XML string.
			return xmlDoc.OuterXml;
		}

	}
}
