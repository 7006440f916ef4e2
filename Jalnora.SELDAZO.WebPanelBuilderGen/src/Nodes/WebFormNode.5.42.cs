/*
 * Builds the web form markup for a web panel root node by loading a template XML document and
 * replacing its placeholder DIV sections, found by id, with generated content. GetWebForm works
 * through the sections in a fixed order: title, error viewer, conditional confirmation dialog,
 * grid container, child data, then hidden items. The node's Title, NeedErrorView and
 * HasConditionalConfirm, and whether any variable has contextual help text, decide which sections
 * get content. Child nodes that implement the web form generator interface supply the body markup,
 * and the finished document is returned as a single XML string.
 */
using System.Xml;
using System.Collections.Generic;
using System.Text;

using Jalnora.Architecture.Common.Entities;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Entities.DataProviders;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects.Structure;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common.Services;
using PackageHelper = Jalnora.SELDAZO.Common.PackageHelpers;
using Jalnora.Common.Exceptions;
using Jalnora.SELDAZO.Common.ConfigurationService;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Activity;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormVar;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef attribute pairs a key with a name used in the
	// generated object. Keys such as TableConditionalConfirm, ConfirmYes, ConfirmNo,
	// ConfirmationSubId, ConfirmMessage and ContextualHelpControlsList are looked up by the same
	// strings in GetWebForm, so a key renamed here has to be renamed there too.
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[NodeDefinition("WebForm", false, @"LanviRa.Resources.Icons, WebPanel",typeof(LanviRa.Resources.Icons),InternalNameVisible=false,CaptionProperties="Title")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Visible, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Visible, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Visible, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Visible, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Visible, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Internal, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Visible, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Visible, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Visible, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Visible, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Visible, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Visible, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Internal, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Internal, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Visible, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Internal, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Internal, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Visible, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Visible, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Visible, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Visible, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Visible, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Visible, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Visible, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "Refresh", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Visible, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Visible, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Visible, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Visible, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Visible, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Visible, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Visible, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Visible, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Visible, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Visible, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Visible, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode,
	IVariablesGenerator, 
	IMethodsGenerator, 
	IWebFormGenerator,
    IRulesGenerator,
    IGetCommands,
    INodeGetDefaultValue,
	IAbstractWebFormGenerator,
    ISelectWebFormGenerator,
	INodeIsVisibleProperty,
	ILanviRaPreview,
	IHTMLFormProcessor,
    IDynamicVariablesGenerator,
	Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator,
	IForm
	{
		#region IWebFormGenerator Members
		
		// Returns the template document's InnerXml after every placeholder has been handled.
		// webFormPart is not read here; it is only passed on to each child generator. Each section
		// is located through an XPath match on its DIV id, so the template must keep these ids for
		// the substitutions to find their targets.
		public string GetWebForm(WebFormPart webFormPart)
		{			
			XmlDocument doc;
						
			// All later selectNode calls search this document, which is built from this node and
			// its LayoutObject.
			doc = WebFormTemplateValues.getWebForm(this,this.LayoutObject);

			// A non-empty Title replaces the title container with a text block. An empty or null
			// Title instead targets the container whose id ends in Delete. The two branches work
			// on different ids, so each leaves the other placeholder as the template has it.
			if (!string.IsNullOrEmpty(Title))
			{
				XmlDocument oDoc;
				oDoc = new XmlDocument();
				// Setting InnerXml parses the generated string, so DivControl must return
				// well-formed XML with one root element or an XmlException is thrown.
				oDoc.InnerXml = WebFormTemplateValues.DivControl("ED_TB_Title", "TextBlock_Title", Title);
				WebFormTemplateHelper.sustituteNode(WebFormTemplateHelper.selectNode(doc, "//DIV[@id=\"SELDAZOSection_TitleContainer\"]"), oDoc);               
			}
			else
			{
				// An empty XmlDocument is passed as the replacement. This method uses the same
				// pattern wherever a section gets no content.
				WebFormTemplateHelper.sustituteNode(WebFormTemplateHelper.selectNode(doc, "//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]"), new XmlDocument());
			}

			// Declared once here and reassigned in the confirmation branch, so each generated
			// variable gets its own attribute set.
			Dictionary<string, object> attributes;

			// The error viewer is rendered only when NeedErrorView is true. Otherwise the
			// Delete-suffixed container is targeted, mirroring the title handling above.
			if (NeedErrorView)
			{
				XmlDocument oDoc = new XmlDocument();
				oDoc.InnerXml = WebFormTemplateValues.ErrorViewer("ErrorViewer", "ErrorViewer");
				WebFormTemplateHelper.sustituteNode(WebFormTemplateHelper.selectNode(doc, "//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]"), oDoc);
			}
			else
			{
				WebFormTemplateHelper.sustituteNode(WebFormTemplateHelper.selectNode(doc, "//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]"),new XmlDocument());
			}

			// The confirmation dialog is built as one string and parsed only at the end. Every
			// element opened in the buffer must therefore be closed before the InnerXml assignment
			// below.
			if (HasConditionalConfirm()) 
			{
                // The cast requires LayoutObject to be a FormDesignerPart, otherwise an
                // InvalidCastException is thrown. The settings supply the control names and skins
                // for the Yes and No buttons.
                var o_Designer = (WebPanelDesignerSettings)((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)LayoutObject).GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder confirmBuffer = new StringBuilder();
                confirmBuffer.Append(WebFormTemplateValues.OpenRenderingTable(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                confirmBuffer.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // The ConfirmationSubId variable is emitted hidden (visible false) and with an
                // empty class string.
                attributes = new Dictionary<string, object>();
                attributes.Add("visible", false);
                confirmBuffer.Append(WebForm.Variable((string)GetVariableInternalName("ConfirmationSubId"), string.Empty, null, attributes));

                // A fresh dictionary ensures the ConfirmMessage variable gets only ReadOnly and
                // does not inherit visible false from the hidden variable above.
                attributes = new Dictionary<string, object>();
                attributes.Add("ReadOnly", true);

                confirmBuffer.Append(WebFormTemplateValues.ControlInstanceNode("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                confirmBuffer.Append(WebFormTemplateValues.ControlInstanceNode("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                confirmBuffer.Append(WebForm.Variable((string)GetVariableInternalName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, attributes));
                confirmBuffer.Append(WebFormTemplateValues.ControlInstanceNode("ConditionalConfirmButtons", "Section_CondConf_Buttons"));

                // The Yes button id matches the ButtonConfirmYes control declared on the class.
                // Its event name comes from getMethodName("ConfirmYes"), which is declared as the
                // 'ConfirmYes' event, so clicking it reaches that event's code.
                confirmBuffer.Append(WebFormTemplateValues.TableButton(
                    "I_ButtonConfirmYes",
                    o_Designer.YesButtonControlName,
                    o_Designer.YesButtonControlSkin,
                    getMethodName("ConfirmYes")));

                // Same as the Yes button, but tied to the ButtonConfirmNo control and the
                // 'ConfirmNo' event.
                confirmBuffer.Append(WebFormTemplateValues.TableButton(
                    "I_ButtonConfirmNo",
                    o_Designer.NoButtonControlName,
                    o_Designer.NoButtonControlSkin,
                    getMethodName("ConfirmNo")));

                // Three CloseDiv calls follow the three ControlInstanceNode calls above. After
                // them the row, the cell and the rendering table are closed, so the buffer ends
                // with the table that opened it.
                confirmBuffer.Append(WebFormTemplateValues.CloseDiv());
                confirmBuffer.Append(WebFormTemplateValues.CloseDiv());
                confirmBuffer.Append(WebFormTemplateValues.CloseDiv());
                confirmBuffer.Append("</TD></TR>");
                confirmBuffer.Append(WebFormTemplateValues.CloseRenderingTable());

                XmlDocument oDoc = new XmlDocument();
                oDoc.InnerXml = confirmBuffer.ToString();
                // The finished dialog replaces the ConditionalConfirm placeholder. The else branch
                // passes an empty document for the same id.
                WebFormTemplateHelper.sustituteNode(WebFormTemplateHelper.selectNode(doc, "//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), oDoc);
			}
			else
			{
				WebFormTemplateHelper.sustituteNode(WebFormTemplateHelper.selectNode(doc, "//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), new XmlDocument());
			}

			// The grid container is checked before anything is done with it, so a template without
			// that section fails here with a WebPanelDesignerException that names the missing
			// section.
			if (WebFormTemplateHelper.selectNode(doc, "//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
				throw new WebPanelDesignerException("The web form template has no SELDAZOSection_AllGridContainer section.");

			// The grid container is emptied. The generated body content goes to the DataGen
			// section instead.
			WebFormTemplateHelper.sustituteNode(WebFormTemplateHelper.selectNode(doc, "//DIV[@id=\"SELDAZOSection_AllGridContainer\"]"), new XmlDocument());

			StringBuilder txtBuffer = new StringBuilder();
			// The child output is wrapped in one outer div because an XmlDocument allows only one
			// root element. Several children concatenated without it would fail to parse. With no
			// generating children, the result is an empty div.
			txtBuffer.Append(WebFormTemplateValues.OpenDiv());
			// Only direct children are visited, in their stored order. Nodes that do not generate
			// web forms contribute nothing.
			foreach (BaseDesignerNode oNode in Nodes)
				if (oNode is IWebFormGenerator)
					txtBuffer.Append(((Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator)oNode).GetWebForm(webFormPart));
			txtBuffer.Append(WebFormTemplateValues.CloseDiv());

			XmlDocument oDocBody = new XmlDocument();
			oDocBody.InnerXml = txtBuffer.ToString();
			// The wrapped child markup replaces the DataGen placeholder.
			WebFormTemplateHelper.sustituteNode(WebFormTemplateHelper.selectNode(doc, "//DIV[@id=\"SELDAZOSection_DataGen\"]"), oDocBody);

			txtBuffer = new StringBuilder();
			XmlDocument oDocHidden = new XmlDocument();
			txtBuffer.Append(WebFormTemplateValues.OpenDiv());
			// In XPath, @ContextualHelpValue!="" matches only elements that have the attribute
			// with a non-empty value, so elements without the attribute are not counted. For
			// example, one Variable with help text and no such SDTVariable gives 1 + 0 = 1, which
			// is greater than 0, so the control is added.
			if (SelectElements("//Variable[@ContextualHelpValue!=\"\"]").Count + SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]").Count > 0)
			{
				// The contextual help user control is bound to the internal name of the
				// ContextualHelpControlsList variable.
				txtBuffer.Append(WebFormTemplateValues.UserControl("I_ContextualHelpUserContol", GetVariableInternalName("ContextualHelpControlsList")));
			}
			// The div is closed whether or not the control was added, so when there is no
			// contextual help the hidden items section becomes an empty div rather than an empty
			// document.
			txtBuffer.Append(WebFormTemplateValues.CloseDiv());

			oDocHidden.InnerXml = txtBuffer.ToString();
			WebFormTemplateHelper.sustituteNode(WebFormTemplateHelper.selectNode(doc, "//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]"), oDocHidden);
			// Serializes the whole template document, with all substitutions applied, as the web
			// form markup.
			return doc.InnerXml;
		}
		#endregion
	}	
}
