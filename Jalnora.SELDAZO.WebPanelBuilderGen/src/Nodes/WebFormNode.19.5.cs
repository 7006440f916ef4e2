/*
 * Produces the web form markup for a designer root node by taking the web form document of a
 * linked layout object and filling its placeholder DIV sections. GetWebForm first checks that the
 * layout object has a non-default part of the same type. It then sets or removes the title, error
 * viewer and conditional confirmation sections, and removes the grid container section. Next it
 * replaces the data section with the joined output of child generators, and fills the hidden items
 * section with a contextual help control when any variable carries help text. Each fragment is
 * built as an HTML string, parsed into its own XmlDocument and spliced into the layout document,
 * whose outer XML is returned.
 */
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using System.Collections.Generic;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Linq;
using System;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.SDTControlsSupport;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.LineSeparatorControlItemHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.ActivityLogHelper;
using Jalnora.SELDAZO.Common.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node under the name WebForm, with its caption taken from Title. The attributes
	// declare the variables, controls and event or subroutine methods the node contributes. Each
	// one pairs a key used in code, such as ConfirmationSubId or ConditionalConfirmDialog, with a
	// visibility and a generated name, and some of those names contain an {InternalName} token.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Protected, "ConfirmMessage", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.Protected, "ModalEventProgramName", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Protected, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType.Protected, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Protected, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Protected, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.Protected, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.Protected, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Protected, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Protected, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Protected, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType.Protected, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Protected, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType.Protected, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Protected, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType.Protected, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Protected, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType.Protected, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType.Protected, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Protected, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType.Protected, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.Protected, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.Protected, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.Protected, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.Protected, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Protected, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType.Protected, "PopOverSelectedUrl", isKBObjectProperty: true)]
    [VariableDef("CurrentColumn", VariableVisibilityType.Protected, "CurrentColumn", isKBObjectProperty: true)]
    [VariableDef("AttributeName", VariableVisibilityType.Protected, "AttributeName", isKBObjectProperty: true)]
    [VariableDef("GridConfiguration", VariableVisibilityType.Protected, "GridConfiguration", isKBObjectProperty: true)]
    [VariableDef("FoundColumn", VariableVisibilityType.Protected, "FoundColumn", isKBObjectProperty: true)]
    [VariableDef("GridColumns", VariableVisibilityType.Protected, "GridColumns", isKBObjectProperty: true)]
    [ControlDef("PopOverSection", ControlType.Grid, ControlVisibilityType.Protected, "PopOver_Section", isKBObjectProperty: true)]
	[ControlDef("PopOverUserControlName", ControlType.Grid, ControlVisibilityType.Protected, "PopOver_UC", isKBObjectProperty: true)]
	[ControlDef("PopOverWebComponent", ControlType.Grid, ControlVisibilityType.Protected, "PopOver_WC", isKBObjectProperty: true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Grid, ControlVisibilityType.Protected, "Table_LineSeparator_ContextHelp_Container", isKBObjectProperty: true)]
	[ControlDef("ConditionalConfirmDialog", ControlType.Grid, ControlVisibilityType.Protected, "K2BT_ConfirmDialog", isKBObjectProperty: true)]
	[ControlDef("LineSeparatorUserControl", ControlType.Grid, ControlVisibilityType.Protected, "LineSeparatorUserControl", isKBObjectProperty: true)]
	[ControlDef("ContextHelpUserControl", ControlType.Grid, ControlVisibilityType.Protected, "ContextHelpUserControl", isKBObjectProperty: true)]
	[ControlDef("ModalWindow", ControlType.Grid, ControlVisibilityType.Protected, "K2BT_ModalWindow", isKBObjectProperty: true)]
	[ControlDef("ModalWebComponent", ControlType.Grid, ControlVisibilityType.Protected, "K2BT_ModalWindowComponent", isKBObjectProperty: true)]
	[MethodDef("Refresh", MethodType.StandardEventMethod, MethodVisibilityType.Private, "Refresh", isKBObjectProperty: false)]
	[MethodDef("GlobalWizardConfirm", MethodType.StandardEventMethod, MethodVisibilityType.Protected, "GlobalEvents.SELDAZO_WizardConfirm", isKBObjectProperty: true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.StandardEventMethod, MethodVisibilityType.Private, "GlobalEvents.K2BT_ModalCancelled", isKBObjectProperty: true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.StandardEventMethod, MethodVisibilityType.Private, "GlobalEvents.K2BT_ModalConfirmed", isKBObjectProperty: true)]
	[MethodDef("PopOverActivateComponent", MethodType.StandardEventMethod, MethodVisibilityType.Private, "PopOver_UC.ActivateComponent", isKBObjectProperty: true)]
	[MethodDef("UserWizardConfirm", MethodType.ActionSubRoutine, MethodVisibilityType.Public, "'U_WizardConfirm'", isKBObjectProperty: true)]
	[MethodDef("PopOverClearComponent", MethodType.StandardEventMethod, MethodVisibilityType.Private, "PopOver_UC.ClearComponent", isKBObjectProperty: true)]
	[MethodDef("ConfirmYes", MethodType.StandardEventMethod, MethodVisibilityType.Protected, "'ConfirmYes'", isKBObjectProperty: true)]
	[MethodDef("RefreshPage", MethodType.ActionSubRoutine, MethodVisibilityType.Public, "'U_RefreshPage'", isKBObjectProperty: false)]
	[MethodDef("ConfirmDialogOK", MethodType.StandardEventMethod, MethodVisibilityType.Protected, "K2BT_ConfirmDialog.OnOKClicked", isKBObjectProperty: true)]
	[MethodDef("OpenPage", MethodType.ActionSubRoutine, MethodVisibilityType.Public, "'U_OpenPage'", isKBObjectProperty: false)]
	[MethodDef("StartPage", MethodType.ActionSubRoutine, MethodVisibilityType.Public, "'U_StartPage'", isKBObjectProperty: false)]
	[MethodDef("ConfirmDialogCancel", MethodType.StandardEventMethod, MethodVisibilityType.Protected, "K2BT_ConfirmDialog.OnCancelClicked", isKBObjectProperty: true)]
	[MethodDef("ConfirmNo", MethodType.StandardEventMethod, MethodVisibilityType.Protected, "'ConfirmNo'", isKBObjectProperty: true)]
	[MethodDef("Start", MethodType.StandardEventMethod, MethodVisibilityType.Private, "Start", isKBObjectProperty: false)]
	[MethodDef("ModalWindowCloseEvent", MethodType.StandardEventMethod, MethodVisibilityType.Private, "K2BT_ModalWindow.OnClose", isKBObjectProperty: true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Returns the finished form markup. A missing layout object, a missing part, a default
		// part or a missing grid container each abort generation with a WebPanelDesignerException
		// that carries its own message, so no partly edited document is returned.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Without a layout object there is no template document to fill.
			if (LayoutObject == null)
			{
				throw new WebPanelDesignerException(Messages.LayoutObjectNotFound);
			}

			// Looks up the part in the layout object whose type matches this node's own part, so
			// the template belongs to the kind of part being generated.
			KBObjectPart layoutPart = LayoutObject.Parts.Get(Part.Type);

			if (layoutPart == null)
			{
				throw new WebPanelDesignerException(Messages.LayoutObjectNotFound);
			}

			// A layout part still marked Default is rejected with a message distinct from the
			// missing-layout one.
			if (layoutPart.Default)
			{
				throw new WebPanelDesignerException(Messages.LayoutWebFormIsDefault);
			}

			// The cast assumes the matched part is a WebFormPart; any other part type would raise
			// InvalidCastException here. All later edits act on this document.
			XmlDocument doc = ((WebFormPart)layoutPart).Document;

			// With a title set, the title placeholder is replaced by a text block showing it; with
			// a null or empty title, the container marked for deletion is dropped instead.
			if (!string.IsNullOrEmpty(Title))
			{
				XmlDocument titleContent = new XmlDocument();

				titleContent.InnerXml = WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", Title);

				FindAndReplaceElement(XPathExpression.Compile("//DIV[@id=\"SELDAZOSection_TitleContainer\"]"), titleContent, doc, true);
			}
			else
			{
				RemoveElement(XPathExpression.Compile("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]"), doc);
			}

			if (NeedErrorView)
			{
				// The error viewer is inserted only when the node needs one; otherwise its
				// deletable container is removed, so the page carries no empty viewer.
				XmlDocument errorViewerContent = new XmlDocument();

				errorViewerContent.InnerXml = WebForm.ErrorViewer("ErrorViewer", "ErrorViewer");

				FindAndReplaceElement(XPathExpression.Compile("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]"), errorViewerContent, doc, true);
			}
			else
			{
				RemoveElement(XPathExpression.Compile("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]"), doc);
			}

			// When conditional confirmation is needed, the confirmation placeholder is replaced by
			// a table holding a hidden sub-id variable, a read-only message and yes/no image
			// buttons.
			if(HasConditionalConfirm())
			{
				// The images and tooltips for the two buttons come from the web panel designer
				// settings of this node's part; the cast requires Part to be a FormDesignerPart.
				WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

				StringBuilder contentHtml = new StringBuilder();

                contentHtml.Append(WebForm.BeginTable(GetControlName("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));

                // The single cell is centred both ways so the nested dialog sections sit in the
                // middle of the table.
                contentHtml.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				Dictionary<string, object> subIdParams = new Dictionary<string, object>();
				// The sub-id variable goes into the form but is not shown to the user.
				subIdParams.Add("visible", false);

				contentHtml.Append(WebForm.Variable(GetVariableName("ConfirmationSubId"), "", null, subIdParams));

				Dictionary<string, object> confMsgParams = new Dictionary<string, object>();
				// ReadOnly makes the message variable render as displayed text rather than as an
				// editable field.
				confMsgParams.Add("ReadOnly", true);

				// Three sections open here (dialog, inner and buttons), and the three EndSection
				// calls below close them innermost first. The markup must stay balanced because it
				// is parsed as XML below, where unbalanced tags raise XmlException.
				contentHtml.Append(WebForm.BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));

				contentHtml.Append(WebForm.BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));

				contentHtml.Append(WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, confMsgParams));

				contentHtml.Append(WebForm.BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));

				// Each image is bound to the event named by GetMethodName for ConfirmYes or
				// ConfirmNo, so clicking it raises that event.
				contentHtml.Append(WebForm.Image("I_ButtonConfirmYes", settings.ConfirmYesImage, settings.ConfirmYesTooltip, GetMethodName("ConfirmYes")));
				contentHtml.Append(WebForm.Image("I_ButtonConfirmNo", settings.ConfirmNoImage, settings.ConfirmNoTooltip, GetMethodName("ConfirmNo")));

				contentHtml.Append(WebForm.EndSection());

				contentHtml.Append(WebForm.EndSection());

				contentHtml.Append(WebForm.EndSection());

				contentHtml.Append("</TD></TR>");

				// Closing the table makes it the single root element that InnerXml below requires.
				contentHtml.Append(WebForm.EndTable());

				XmlDocument content = new XmlDocument();

				content.InnerXml = contentHtml.ToString();

				// The confirmation branch and its else branch target the same id,
				// "SELDAZOSection_ConditionalConfirm". This one id is either replaced or removed.
				FindAndReplaceElement(XPathExpression.Compile("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), content, doc, false);
			}
			else
			{
				RemoveElement(XPathExpression.Compile("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), doc);
			}

			// The grid container placeholder is mandatory: a template without it is rejected
			// before any child output is generated, and the container is then removed.
			if (doc.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
			{
				throw new WebPanelDesignerException(Messages.LayoutWithoutGridContainer);
			}

			RemoveElement(XPathExpression.Compile("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]"), doc);

			StringBuilder dataGenHtml = new StringBuilder();

			// Child output is wrapped in one section because InnerXml needs exactly one root
			// element; without the wrapper, two children would produce two roots and fail to
			// parse.
			dataGenHtml.Append(WebForm.BeginSection());

            // Children are visited in order, and only those implementing IWebFormGenerator
            // contribute, each receiving the same webFormPart. With no such child, the data
            // placeholder becomes an empty section.
            foreach( BaseDesignerNode child in Children)
            {
                if(child is IWebFormGenerator)
                {
                    dataGenHtml.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
                }
            }

			dataGenHtml.Append(WebForm.EndSection());

			XmlDocument dataGenContent = new XmlDocument();

			dataGenContent.InnerXml = dataGenHtml.ToString();

			FindAndReplaceElement(XPathExpression.Compile("//DIV[@id=\"SELDAZOSection_DataGen\"]"), dataGenContent, doc, false);

            StringBuilder tmpCondConfirmIncludedContentHtml = new StringBuilder();

            // The hidden items section is always written, even when empty, so its placeholder is
            // replaced in every case.
            tmpCondConfirmIncludedContentHtml.Append(WebForm.BeginSection());

			// Both plain and SDT variables are searched for a non-empty ContextualHelpValue. One
			// match from either list is enough to add the contextual help control bound to
			// ContextualHelpControlsList.
			IEnumerable<BaseDesignerNode> helpVariables = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			IEnumerable<BaseDesignerNode> helpSdtVariables = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");

			if (helpVariables.Union(helpSdtVariables).Any())
			{
                tmpCondConfirmIncludedContentHtml.Append(WebForm.UserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
			}

			tmpCondConfirmIncludedContentHtml.Append(WebForm.EndSection());

			XmlDocument tmpCondConfirmIncludedContentDoc = new XmlDocument();

            tmpCondConfirmIncludedContentDoc.InnerXml = tmpCondConfirmIncludedContentHtml.ToString();

            FindAndReplaceElement(XPathExpression.Compile("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]"), tmpCondConfirmIncludedContentDoc, doc, false);

			// Returns the whole edited layout document serialized as XML text.
			return doc.OuterXml;
		}
		
	}
}
