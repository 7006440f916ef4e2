/*
 * Builds a web panel's HTML form by loading the editable form of a referenced layout web panel as
 * an XML template and then filling or deleting its placeholder DIV sections, which it finds by id.
 * The title, the error viewer, the conditional-confirm dialog, the controls generated by child
 * nodes and a hidden contextual-help container are each either swapped in or removed. The grid
 * container section is copied into GridLayout before it is removed from the template. Child nodes
 * that implement IWebFormGenerator add their markup in ChildNodes order. A
 * WebPanelDesignerException is raised if the layout cannot be resolved, if it is a multiple form,
 * or if it has no grid container section.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Session;
using Jalnora.SELDAZO.Common.Helpers.Session.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers.QuickActionsToolbar.Types;
using Jalnora.SELDAZO.ObjectDesigner.Descriptors;
using Jalnora.SELDAZO.Common.Helpers.PopOver;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the methods, controls and variables this node contributes. Their
	// first argument is the key that the code below passes to GetMethodName, GetControlName and
	// GetVariableName, for example "TableConditionalConfirm" and "ConfirmMessage".
	[MethodDef("PopOverClearComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Private, ControlVisibilityType_Enum.Always, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Always, "LineSeparatorUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Private, ControlVisibilityType_Enum.Always, "Section_CondConf_Dialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Always, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Private, ControlVisibilityType_Enum.Always, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Private, ControlVisibilityType_Enum.Always, "TableConditionalConfirm", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Private, ControlVisibilityType_Enum.Always, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Private, ControlVisibilityType_Enum.Always, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Private, ControlVisibilityType_Enum.Always, "Confirm_Hidden_ActionsTable", true)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.RuleOnly, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.RuleOnly, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.RuleOnly, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.RuleOnly, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Always, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Private, MethodVisibilityType_Enum.Always, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Private, MethodVisibilityType_Enum.Always, "'ConfirmYes'", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Private, ControlVisibilityType_Enum.Always, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Private, ControlVisibilityType_Enum.Always, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Always, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Always, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Always, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Always, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Always, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Always, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Always, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Always, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Always, "ControlsList", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
    {
        #region IWebFormGenerator Members

        // Returns the template's outer XML after every substitution has been applied. The result
        // is one string, and this node's children are folded into it by calling their own
        // GetWebForm with the same webFormPart.
        public string GetWebForm(WebFormPart webFormPart)
        {
            // A missing layout reference and a reference that does not resolve to a web panel both
            // raise the same exception message.
            KBObjectReference layoutObject = LayoutObject;
            if (layoutObject == null)
            {
                throw new WebPanelDesignerException("The layout object of the web panel could not be found.");
            }
            // The reference is resolved against the model of the part being generated. The "as"
            // cast yields null for any other object type, which is then rejected below.
            Jalnora.Genexus.Common.Objects.WebPanel webPanel = layoutObject.Resolve(webFormPart.Model) as Jalnora.Genexus.Common.Objects.WebPanel;
            if (webPanel == null)
            {
                throw new WebPanelDesignerException("The layout object of the web panel could not be found.");
            }

            XmlDocument htmlXmlDocAllGridContainer = new XmlDocument();
            // EditableContent is parsed as XML, so the template must be well-formed XML. Otherwise
            // the XmlDocument setter throws before any placeholder is touched.
            htmlXmlDocAllGridContainer.InnerXml = webPanel.WebForm.EditableContent;
            // Only a single-form layout is accepted. A root element named GxMultiForm stops
            // generation here.
            if (htmlXmlDocAllGridContainer.DocumentElement.Name == "GxMultiForm")
            {
                throw new WebPanelDesignerException("The layout object must not use a multiple form.");
            }

			// A non-empty Title replaces the title container with a text block. An empty or null
			// Title removes a DIV with a different id, the one ending in "Delete". Each branch
			// therefore leaves the other id's DIV in the template unchanged.
			if (!string.IsNullOrEmpty(Title))
			{
				XmlDocument htmlXmlDocTitle = new XmlDocument();
				htmlXmlDocTitle.InnerXml = Jalnora.Genexus.Common.Helpers.WebForm.Text("ED_TB_Title", "TextBlock_Title", Title);
                ReplaceNode("//DIV[@id=\"K2BSection_TitleContainer\"]", htmlXmlDocTitle, htmlXmlDocAllGridContainer, true);
			}
			else
			{
                RemoveNode("//DIV[@id=\"K2BSection_TitleContainerDelete\"]", htmlXmlDocAllGridContainer);
			}
			
			// Follows the same pattern as the title. NeedErrorView picks between inserting an
			// error viewer control and removing the DIV whose id ends in "Delete".
			if(NeedErrorView)
			{
				XmlDocument htmlXmlDocErrorViewer = new XmlDocument();
				htmlXmlDocErrorViewer.InnerXml = Jalnora.Genexus.Common.Helpers.WebForm.ErrorViewer("ErrorViewer", "ErrorViewer");
				ReplaceNode("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", htmlXmlDocErrorViewer, htmlXmlDocAllGridContainer, true);
			}
			else
			{
				RemoveNode("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]", htmlXmlDocAllGridContainer);
			}

			//Confirm dialog
            if (HasConditionalConfirm())
            {
                // The designer settings supply the captions and positions of the Yes and No
                // buttons. This step assumes Part is a FormDesignerPart, and the cast throws if it
                // is not.
                WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder confirmHtml = new StringBuilder();
                // The dialog is a one-cell table that holds a hidden sub-id variable, two nested
                // containers, the read-only message and a button container.
                confirmHtml.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				confirmHtml.Append("<TR align=\"center\" valign=\"middle\"><TD>");
                Dictionary<string, object> dic = new Dictionary<string, object>();
                // The ConfirmationSubId variable is emitted with visible set to false. It takes
                // part in the form without being displayed.
                dic.Add("visible", false);
                confirmHtml.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableName("ConfirmationSubId"), string.Empty, null, dic));
                // A fresh dictionary is used so that the "visible" false setting above does not
                // carry over to the message variable. The message variable receives only ReadOnly
                // true.
                dic = new Dictionary<string, object>();
                dic.Add("ReadOnly", true);
                confirmHtml.Append(Jalnora.Genexus.Common.Helpers.WebForm.Container("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                confirmHtml.Append(Jalnora.Genexus.Common.Helpers.WebForm.Container(GetControlName("Section_CondConf_DialogInner"), "Section_CondConf_DialogInner"));
                confirmHtml.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, dic));
                confirmHtml.Append(Jalnora.Genexus.Common.Helpers.WebForm.Container("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                // Each button is bound to the generated name of its ConfirmYes or ConfirmNo
                // method, so clicking it fires that event.
                confirmHtml.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button("I_ButtonConfirmYes", settings.UIButtonsConfirmYes, settings.UIButtonsConfirmYesPos, GetMethodName("ConfirmYes")));
                confirmHtml.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button("I_ButtonConfirmNo", settings.UIButtonsConfirmNo, settings.UIButtonsConfirmNoPos, GetMethodName("ConfirmNo")));
                // These three EndContainer calls close, in reverse order, the button container,
                // the inner dialog section and the outer dialog section opened above. Removing one
                // would leave the markup unbalanced and make the parse below fail.
                confirmHtml.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndContainer());
                confirmHtml.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndContainer());
                confirmHtml.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndContainer());
                confirmHtml.Append("</TD></TR>");
                confirmHtml.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
                XmlDocument htmlXmlDocConditionalConfirm = new XmlDocument();
                // The assembled string must be a single well-formed element, here the table,
                // because it is loaded into its own XmlDocument before substitution.
                htmlXmlDocConditionalConfirm.InnerXml = confirmHtml.ToString();
                ReplaceNode("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", htmlXmlDocConditionalConfirm, htmlXmlDocAllGridContainer, false);
            }
            else
            {
                RemoveNode("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", htmlXmlDocAllGridContainer);
            }

            // The grid container section is required. If it is absent the method throws instead of
            // silently producing a form without a grid area.
            XmlNode allGridContainerXmlNode = htmlXmlDocAllGridContainer.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]");
            if (allGridContainerXmlNode == null)
            {
                throw new WebPanelDesignerException("The layout object has no grid container section.");
            }
            // OuterXml keeps the section's own DIV together with its contents. It must be captured
            // before the removal on the next step, or the content would be lost.
            GridLayout = allGridContainerXmlNode.OuterXml;
            RemoveNode("//DIV[@id=\"K2BSection_AllGridContainer\"]", htmlXmlDocAllGridContainer);

            //Agregar los controles de cada nodo específico
            StringBuilder html = new StringBuilder();
            // Child output is wrapped in one container so that the concatenated fragments have a
            // single root element, which XmlDocument needs when parsing. With no generating
            // children the container is simply empty.
            html.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginContainer());
            // Children that do not implement IWebFormGenerator are skipped. An exception thrown by
            // a child's GetWebForm propagates out of this method.
            foreach (BaseDesignerNode node in ChildNodes)
            {
                if (node is IWebFormGenerator)
                {
                	html.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
                }
            }
            html.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndContainer());
            XmlDocument htmlXmlDocNodes = new XmlDocument();
            htmlXmlDocNodes.InnerXml = html.ToString();
            // The generated controls take the place of the data section of the template.
            ReplaceNode("//DIV[@id=\"K2BSection_DataGen\"]", htmlXmlDocNodes, htmlXmlDocAllGridContainer, false);

			// The builder is reset so that the hidden section contains only its own markup and
			// nothing left over from the child controls.
			html = new StringBuilder();
			XmlDocument htmlXmlDocHidden = new XmlDocument();
            html.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginContainer());
            // The XPath != "" test on a node with no ContextualHelpValue attribute compares an
            // empty node-set, which is false. Only Variable and SDTVariable nodes whose attribute
            // is actually non-empty are selected.
            Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> contextualHelpVariables = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> contextualHelpSDTVariables = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
            // The two counts are added together. For example, 0 plain variables plus 2 SDT
            // variables gives 2, which is greater than 0, so one contextual-help user control
            // bound to the ContextualHelpControlsList variable is added. With 0 and 0 the hidden
            // section is still replaced, just by an empty container.
            if (contextualHelpVariables.Count + contextualHelpSDTVariables.Count > 0)
            {
                html.Append(Jalnora.Genexus.Common.Helpers.WebForm.UserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
            }
            html.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndContainer());
			htmlXmlDocHidden.InnerXml = html.ToString();
            // The hidden items placeholder is always replaced, never removed, whether or not any
            // contextual help exists.
            ReplaceNode("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", htmlXmlDocHidden, htmlXmlDocAllGridContainer, false);

            // The modified template document is returned as a string, and GridLayout has already
            // been updated as a side effect of this call.
            return htmlXmlDocAllGridContainer.OuterXml;
		}

        #endregion
	}
}
