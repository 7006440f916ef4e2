namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Xml;
	using System.Text;
	using System.Collections.Generic;
	using Artech.Common.Collections;
	using Artech.Architecture.Common.Objects;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using LanviRa.Resources;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.HTML, ControlVisibilityType_Enum.Continue, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.HTML, ControlVisibilityType_Enum.Continue, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.HTML, ControlVisibilityType_Enum.Continue, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.HTML, ControlVisibilityType_Enum.Continue, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.Continue, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HTML, ControlVisibilityType_Enum.Continue, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Continue, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.HTML, MethodVisibilityType_Enum.Continue, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.HTML, MethodVisibilityType_Enum.Continue, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Rule, MethodVisibilityType_Enum.Rule, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Rule, MethodVisibilityType_Enum.Rule, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.HTML, ControlVisibilityType_Enum.Continue, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Continue, "LineSeparatorUserControl", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.HTML, MethodVisibilityType_Enum.Continue, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Rule, MethodVisibilityType_Enum.Rule, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Window", VariableVisibilityType_Enum.PrivateVariable, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.PrivateVariable, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Continue, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Continue, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PrivateVariable, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Continue, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PrivateVariable, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PrivateVariable, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PrivateVariable, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PrivateVariable, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PrivateVariable, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Continue, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PrivateVariable, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Continue, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Continue, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Continue, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PrivateVariable, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Continue, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PrivateVariable, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PrivateVariable, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PrivateVariable, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.PrivateVariable, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PrivateVariable, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PrivateVariable, "GridColumnSelectedByDefault", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.PrivateVariable, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.HTML, MethodVisibilityType_Enum.Standard, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Rule, MethodVisibilityType_Enum.Rule, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PrivateVariable, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.HTML, MethodVisibilityType_Enum.Standard, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PrivateVariable, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PrivateVariable, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PrivateVariable, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PrivateVariable, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PrivateVariable, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PrivateVariable, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PrivateVariable, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PrivateVariable, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PrivateVariable, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PrivateVariable, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		// Builds the page markup by filling the layout template. Each optional section is either
		// filled or removed, so the returned markup contains only the sections this node needs.
		// Throws WebPanelDesignerException when the layout object is missing or is not a web
		// panel, or the template does not fit the expected layout.
		public string GetWebForm(WebFormPart webFormPart)
		{
			XmlDocument m_xmlDoc = null;
			XmlDocument titleXmlDoc = null;
			XmlDocument errorViewerXmlDoc = null;
			XmlNode gridTitleNode = null;
			XmlDocument confirmXmlDoc = null;
			XmlDocument contentXmlDoc = null;
			XmlDocument hiddenElementsXmlDoc = null;
			StringBuilder variableCollector = null;
			StringBuilder replacementContent = null;
			KBObjectReference layoutObject = this.LayoutObject;
			if(layoutObject == null)
				throw new WebPanelDesignerException("Object layout is null");
			WebPanel wpObject = layoutObject.GetObject(webFormPart.Model) as WebPanel;
			if(wpObject == null)
				throw new WebPanelDesignerException("Object layout is null");

			// The template is parsed from the layout object's editable web form; a multi-form root
			// (GxMultiForm) is rejected, since the section lookups below expect a single form.
			m_xmlDoc = new XmlDocument();
			m_xmlDoc.LoadXml(wpObject.WebForm.EditableContent);
			if(m_xmlDoc.DocumentElement.Name.Equals("GxMultiForm"))
				throw new WebPanelDesignerException(ErrorType.LayoutError.GetDescription());

			#region Load Title
			// With no title, the section marked for deletion is dropped; otherwise the title text
			// block is inserted into the title container. The two branches address different DIV
			// ids.
			if(string.IsNullOrEmpty(this.Title))
			{
				RemoveElement("//DIV[@id=\"K2BSection_TitleContainerDelete\"]", m_xmlDoc);
			}
			else
			{
				titleXmlDoc = new XmlDocument();
				titleXmlDoc.LoadXml(WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", this.Title));
				InsertElement("//DIV[@id=\"K2BSection_TitleContainer\"]", titleXmlDoc, m_xmlDoc, true);
			}
			#endregion

			// The error viewer follows the same rule as the title: it is inserted when needed,
			// otherwise its deletion-marked container is removed.
			if(NeedErrorView)
			{
				errorViewerXmlDoc = new XmlDocument();
				errorViewerXmlDoc.LoadXml(WebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
				InsertElement("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", errorViewerXmlDoc, m_xmlDoc, true);
			}
			else
			{
				RemoveElement("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]", m_xmlDoc);
			}

			#region Load Confirm
			// The confirmation dialog is built as one string and parsed once, so every DivBegin
			// must be matched by a DivEnd and the table must be closed, or LoadXml throws.
			if(HasConditionalConfirm())
			{
				WebPanelDesignerSettings graphicOptions = ((FormDesignerPart)this.DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				variableCollector = new StringBuilder();
				variableCollector.Append(WebForm.TableBegin(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				variableCollector.Append("<TR align=\"center\" valign=\"middle\"><TD>");
				// ConfirmationSubId is added as a hidden variable, so it lives in the form without
				// being shown.
				Dictionary<string, object> @params = new Dictionary<string, object>();
				@params.Add("visible", false);
				variableCollector.Append(WebForm.Variable(GetVariableName("ConfirmationSubId"), string.Empty, null, @params));
				// A new dictionary is made because the hidden variable above still holds the first
				// one; the confirmation message is rendered read-only.
				@params = new Dictionary<string, object>();
				@params.Add("ReadOnly", true);
				variableCollector.Append(WebForm.DivBegin("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				variableCollector.Append(WebForm.DivBegin("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				variableCollector.Append(WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, @params));
				variableCollector.Append(WebForm.DivBegin("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// The Yes/No images and tooltips come from the designer settings, and clicking
				// them raises the ConfirmYes and ConfirmNo events.
				variableCollector.Append(WebForm.Image("I_ButtonConfirmYes", graphicOptions.ConfirmYesImage, graphicOptions.ConfirmYesTooltip, GetMethodName("ConfirmYes")));
				variableCollector.Append(WebForm.Image("I_ButtonConfirmNo", graphicOptions.ConfirmNoImage, graphicOptions.ConfirmNoTooltip, GetMethodName("ConfirmNo")));
				variableCollector.Append(WebForm.DivEnd());
				variableCollector.Append(WebForm.DivEnd());
				variableCollector.Append(WebForm.DivEnd());
				variableCollector.Append("</TD></TR>");
				variableCollector.Append(WebForm.TableEnd());

				confirmXmlDoc = new XmlDocument();
				confirmXmlDoc.LoadXml(variableCollector.ToString());
				InsertElement("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", confirmXmlDoc, m_xmlDoc, false);
			}
			else
			{
				// Without a conditional confirm, the whole confirmation section is removed from
				// the template.
				RemoveElement("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", m_xmlDoc);
			}
			#endregion

			#region Load Grid
			// The grid section is required: a template without the K2BSection_AllGridContainer DIV
			// fails here with a layout error instead of producing a page with no grid.
			gridTitleNode = m_xmlDoc.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]");
			if (gridTitleNode == null) throw new WebPanelDesignerException(ErrorType.LayoutError.GetDescription());
			// The grid markup is captured before removal so it can be generated separately later;
			// the order matters, because after RemoveElement the node is no longer in the
			// document.
			this.GridLayout = gridTitleNode.OuterXml;
			RemoveElement("//DIV[@id=\"K2BSection_AllGridContainer\"]", m_xmlDoc);
			#endregion

			#region Content
			// The child output is wrapped in one DIV so the fragments form a single root element
			// that LoadXml can parse, even when there are no children.
			replacementContent = new StringBuilder();
			replacementContent.Append(WebForm.DivBegin());
			foreach(BaseDesignerNode child in this.Childs)
			{
				// Only children that generate web form markup contribute; all other children are
				// skipped.
				if(child is IWebFormGenerator)
					replacementContent.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
			}
			replacementContent.Append(WebForm.DivEnd());
			contentXmlDoc = new XmlDocument();
			contentXmlDoc.LoadXml(replacementContent.ToString());
			InsertElement("//DIV[@id=\"K2BSection_DataGen\"]", contentXmlDoc, m_xmlDoc, false);
			#endregion

			#region Get the hidden elements
			// The hidden items wrapper is always inserted. It only holds the help control when at
			// least one variable or SDT variable has a non-empty ContextualHelpValue; otherwise it
			// stays as an empty DIV.
			replacementContent = new StringBuilder();
			hiddenElementsXmlDoc = new XmlDocument();
			replacementContent.Append(WebForm.DivBegin());
			IBaseCollection<BaseDesignerNode> helpVariables = base.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			IBaseCollection<BaseDesignerNode> helpSdtVariables = base.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
			if(helpVariables.Count + helpSdtVariables.Count > 0)
				replacementContent.Append(WebForm.UserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
			replacementContent.Append(WebForm.DivEnd());
			hiddenElementsXmlDoc.LoadXml(replacementContent.ToString());
			InsertElement("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", hiddenElementsXmlDoc, m_xmlDoc, false);
			#endregion

			return m_xmlDoc.OuterXml;
		}
	}
}
