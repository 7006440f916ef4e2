/*
 * Builds the HTML form of a web panel designer root node. It loads a template XmlDocument for the
 * layout and form factor, then edits that document in place. Placeholder DIVs found by id are
 * either replaced with generated markup or removed: the title, the error viewer, the conditional
 * confirm dialog, the grid container, the data area filled by child nodes, and a hidden items
 * area. Each generated fragment is built as a string, parsed into its own XmlDocument and spliced
 * into the template, so every fragment must be well-formed XML. The result is the template's
 * OuterXml after all edits.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Parts;
using System.Xml;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Support;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Resources;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Navigation;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Language.Services.DataRequest;
using Artech.Architecture.Language.Services;
using Artech.Genexus.Common.Artech.Genexus.Common.Facade.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using SELDAZO.Packages.Editors.UI.ContextualHelp;
using SELDAZO.Packages.Editors.UI.ContextualHelpEmail;
using Artech.Genexus.Common.Platforms.Generic.Rules;
using Artech.Udm.Framework.Features;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.TemplateTags;
using Artech.Genexus.Common.Enums;
using System.Diagnostics;
using Artech.Genexus.Common.Layout;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Screens;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DynamicEvent;
using LanviRa.Resources.WebPanel;
using Jalnora.SELDAZO.WebPanelBuilderGen.SDT.StructureNotificationMessage;
using SELDAZO.Packages.Editors.UI.StructureNotificationMessage;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Artech.Genexus.Common.Ops;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using SELDAZO.Packages.Editors.UI.PopOver;
using SELDAZO.Packages.Editors.UI.ActionsParameters;
using Artech.Genexus.Common.Exceptions;
using Artech.Core.Common.Objects;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These class attributes declare the variables, events, subroutines and controls the node
    // works with. The first argument is the key that GetVariableName, GetControlName and
    // GetMethodName are called with below, for example "ConfirmationSubId",
    // "TableConditionalConfirm" and "ConfirmYes". The later string gives the generated name, and
    // some of those names carry an {InternalName} placeholder.
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Named, "Refresh", false)]
    [VariableDef("TrnContextAtt",VariableVisibilityType_Enum.None, "TrnContextAtt", false)]
	[VariableDef("GridStateKey",VariableVisibilityType_Enum.None, "GridStateKey")]
	[VariableDef("TrnContext",VariableVisibilityType_Enum.None, "TrnContext", false)]
	[VariableDef("Window",VariableVisibilityType_Enum.None, "Window", false)]
	[VariableDef("Message",VariableVisibilityType_Enum.None, "Message", false)]
    [VariableDef("GridState",VariableVisibilityType_Enum.Public, "GridState")]
    [VariableDef("WizardData",VariableVisibilityType_Enum.None, "WizardData")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.None, "WizardStepCompleted")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.None, "ServerNowVariable")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.None, "GridStateFilterValue")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.None, "ServerDateVariable")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.None, "ConfirmMessage")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
	[VariableDef("ConfirmationSubId",VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.None, "ControlsListItem")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.None, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.None, "LineSeparatorControlsListItem")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.None, "GridColumn")]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.None, "K2BFilterValuesSDT_{InternalName}")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.None, "GridColumnSelectedByDefault")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.None, "AttributeName")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.None, "ColumnTitle")]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.None, "K2BFilterValuesSDTItem_{InternalName}")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.None, "MultipleFilterItem_{InternalName}")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.None, "ConfirmationRequired")]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Named, "Start", false)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.None, "WizardItemIndex")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.None, "WizardMainSDT")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.None, "WizardItemInCollection")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.None, "PopOverControls")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.None, "GridColumns")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.None, "CurrentColumn")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.None, "FoundColumn")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.None, "PopOverControlsItem")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.None, "PopOverSelectedUrl")]

    [NodeDefinition("WebForm",ins_internalName: false,
        strImageLocator: "LanviRa.Resources.Icons, WebPanel",
        typeResourceLocator: typeof(Icons),
        InternalNameVisible = false,
        CaptionProperties = "Title")]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Available, "Section_CondConf_Dialog")]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Section, ControlVisibilityType_Enum.Available, "Section_CondConf_Dialog_Inner")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Section, ControlVisibilityType_Enum.Available, "TableConditionalConfirm")]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Section, ControlVisibilityType_Enum.Available, "I_ButtonConfirmYes")]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Section, ControlVisibilityType_Enum.Available, "I_ButtonConfirmNo")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Available, "LineSeparatorUserControl")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Available, "ContextHelpUserControl")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Section, ControlVisibilityType_Enum.Available, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Section, ControlVisibilityType_Enum.Available, "Confirm_Hidden_ActionsTable")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Section, ControlVisibilityType_Enum.Available, "PopOver_UC")]
    [ControlDef("PopOverSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Available, "PopOver_Section")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Section, ControlVisibilityType_Enum.Available, "PopOver_WC")]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'ConfirmYes'")]


    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Event, "'U_RefreshPage'", false)]

    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Event, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Event, "'U_StartPage'", false)]

    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Named, "PopOver_UC.ClearComponent")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Named, "PopOver_UC.ActivateComponent")]

    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'ConfirmNo'")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "GlobalEvents.K2B_WizardConfirm")]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Event, "'U_WizardConfirm'")]

    
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
                                IWebFormGenerator,IRulesGenerator ,
                                Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
                                IAbstractWebFormGenerator,
                                ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
                                ILanviRaPreview,
                                Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator,
                                IPopOverGenerator,
                                Jalnora.SELDAZO.Common.IForm
    {

        #region " Generators "
        // NoInlining makes the JIT keep this method as its own call rather than folding its body
        // into callers.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
		{
            XmlDocument htmlDocument = null;
            // VariablesStringBuilder is used for two separate fragments and is replaced by a new
            // instance before the second one, so nothing from the data area leaks into the hidden
            // items area.
            StringBuilder VariablesStringBuilder = null;

            // A node without a layout object has no name to look up a template with, so generation
            // stops with the generic design-output error before any lookup.
            if (LayoutObject == null)
            {
                throw new WebPanelDesignerException(Resources.EC_ErrorGeneratingDesignOuput);
            }

            // The template is looked up by the layout's internal name together with the current
            // form factor; a null result is reported with the same generic error as a missing
            // layout.
            object o = Jalnora.SELDAZO.Common.ObjectOperations.GetObject(LayoutObject.InternalName, GetFormFactor());

            if (o == null)
            {
                throw new WebPanelDesignerException(Resources.EC_ErrorGeneratingDesignOuput);
            }

            // An EmptyPartGenerator result is checked before the cast so that it gets its own
            // error message.
            if (o is EmptyPartGenerator)
            {
                throw new WebPanelDesignerException(Resources.EC_EmptyPartGenerator);
            }

            // Any other result that is not an XmlDocument makes this cast throw
            // InvalidCastException; from here on htmlDocument is modified in place, and its final
            // text is what the method returns.
            htmlDocument = (XmlDocument)o;

            // When there is a title, the title container DIV is swapped for a TextBlock showing
            // it; without a title, the element removed is the one whose id ends in "Delete", not
            // the title container itself.
            if (Title.IsNotNullOrEmpty())
            {
                XmlDocument htmlTitleDocument = new XmlDocument();
                htmlTitleDocument.LoadXml(WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", Title));
                HTMLFormHelper.ReplaceElement(HTMLFormHelper.NormalizeXPath("//DIV[@id=\"K2BSection_TitleContainer\"]"), htmlTitleDocument, htmlDocument, true);
            }
            else
            {
                HTMLFormHelper.RemoveElement(HTMLFormHelper.NormalizeXPath("//DIV[@id=\"K2BSection_TitleContainerDelete\"]"), htmlDocument);
            }

            // The error viewer follows the same pattern: NeedErrorView decides between inserting
            // an ErrorViewer control into its container and removing the DIV whose id ends in
            // "ContainerDelete".
            if (NeedErrorView)
            {
                XmlDocument errorViewerDocument = new XmlDocument();
                errorViewerDocument.LoadXml(WebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
                HTMLFormHelper.ReplaceElement(HTMLFormHelper.NormalizeXPath("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]"), errorViewerDocument, htmlDocument, true);
            }
            else
            {
                HTMLFormHelper.RemoveElement(HTMLFormHelper.NormalizeXPath("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]"), htmlDocument);
            }

            // The dialog is built only when the form uses conditional confirmation; otherwise its
            // placeholder DIV is removed, so no empty dialog section remains in the output.
            if (HasConditionalConfirm())
            {
                // Settings are read from the form designer part only in this branch, since the
                // dialog's button captions and CSS classes are the only values this method takes
                // from them.
                WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder dialogHtmlDocumentInner = new StringBuilder();

                // The dialog is one table with a single centered row and cell. That cell holds a
                // hidden subid variable and three nested sections: the outer dialog section, its
                // inner section with the message, and the buttons section.
                dialogHtmlDocumentInner.Append(WebForm.BeginTable(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                dialogHtmlDocumentInner.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // Hidden confirmation id
                Dictionary<string, object> parms = new Dictionary<string, object>();
                // With visible set to false, the ConfirmationSubId variable is written into the
                // form but not shown.
                parms.Add("visible", false);
                dialogHtmlDocumentInner.Append(WebForm.Variable(GetVariableName("ConfirmationSubId"), string.Empty, null, parms));

                // Read only confirmation message
                parms = new Dictionary<string, object>();
                // A fresh dictionary is created so the message variable gets only ReadOnly=true
                // and does not inherit visible=false from the previous call.
                parms.Add("ReadOnly", true);
                dialogHtmlDocumentInner.Append(HTMLFormHelper.BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                dialogHtmlDocumentInner.Append(HTMLFormHelper.BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                dialogHtmlDocumentInner.Append(WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, parms));

                // Conditional confirm dialog buttons
                dialogHtmlDocumentInner.Append(HTMLFormHelper.BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                // Each button is bound to the event name that GetMethodName returns for the
                // ConfirmYes or ConfirmNo key, with caption and class taken from the settings.
                dialogHtmlDocumentInner.Append(WebForm.Button("I_ButtonConfirmYes", settings.ConfirmYesCaption, settings.ConfirmYesClass, GetMethodName("ConfirmYes")));
                dialogHtmlDocumentInner.Append(WebForm.Button("I_ButtonConfirmNo", settings.ConfirmNoCaption, settings.ConfirmNoClass, GetMethodName("ConfirmNo")));
                // The three EndSection calls close, in order, the buttons section, the inner
                // section and the outer dialog section; dropping one would leave an element
                // unclosed, and LoadXml below would throw.
                dialogHtmlDocumentInner.Append(HTMLFormHelper.EndSection());
                dialogHtmlDocumentInner.Append(HTMLFormHelper.EndSection());
                dialogHtmlDocumentInner.Append(HTMLFormHelper.EndSection());

                dialogHtmlDocumentInner.Append("</TD></TR>");
                dialogHtmlDocumentInner.Append(WebForm.EndTable());

                XmlDocument dialogHtmlDocument = new XmlDocument();
                // The dialog string is parsed on its own, so a malformed fragment raises an
                // XmlException here before anything is spliced into the template.
                dialogHtmlDocument.LoadXml(dialogHtmlDocumentInner.ToString());
                HTMLFormHelper.ReplaceElement(HTMLFormHelper.NormalizeXPath("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), dialogHtmlDocument, htmlDocument, false);
            }
            else
            {
                HTMLFormHelper.RemoveElement(HTMLFormHelper.NormalizeXPath("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), htmlDocument);
            }

            // The template must contain the AllGridContainer DIV; a template without it is
            // rejected with its own error rather than passing unnoticed.
            if (htmlDocument.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") == null)
            {
                throw new WebPanelDesignerException(Resources.EC_AllGridContainerNotFound);
            }

            // Once its presence is confirmed, that DIV is removed, so it never appears in the
            // returned HTML.
            HTMLFormHelper.RemoveElement(HTMLFormHelper.NormalizeXPath("//DIV[@id=\"K2BSection_AllGridContainer\"]"), htmlDocument);

            // Controls of the child nodes
            VariablesStringBuilder = new StringBuilder();
            // Child fragments are joined between BeginSection and EndSection, so the string parsed
            // below has one enclosing element, as LoadXml requires when two or more children
            // contribute markup.
            VariablesStringBuilder.Append(HTMLFormHelper.BeginSection());

            // Only nodes that implement IWebFormGenerator contribute, each receiving the same
            // webFormPart. Their output appears in the order GetAllBaseDesignerNodes returns them.
            // With no such nodes, the data area is just an empty section.
            foreach (BaseDesignerNode node in GetAllBaseDesignerNodes())
            {
                if (node is IWebFormGenerator)
                {
                    VariablesStringBuilder.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
                }
            }

            VariablesStringBuilder.Append(HTMLFormHelper.EndSection());

            XmlDocument dataGenDocument = new XmlDocument();
            dataGenDocument.LoadXml(VariablesStringBuilder.ToString());
            // The generated data area replaces the DataGen placeholder DIV, so the child nodes'
            // controls land where the template put that DIV.
            HTMLFormHelper.ReplaceElement(HTMLFormHelper.NormalizeXPath("//DIV[@id=\"K2BSection_DataGen\"]"), dataGenDocument, htmlDocument, false);

            // Hidden items
            VariablesStringBuilder = new StringBuilder();
            // The hidden items area always replaces its placeholder, even when nothing goes inside
            // it and it is an empty section.
            XmlDocument hiddenItemsDocument = new XmlDocument();
            VariablesStringBuilder.Append(HTMLFormHelper.BeginSection());

            // In XPath, @ContextualHelpValue!="" matches only elements that have the attribute
            // with a non-empty value; for an element lacking the attribute the comparison is
            // against an empty node-set, so it is not selected. Both plain and SDT variables are
            // searched.
            var variablesWithHelp = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            var sdtVariablesWithHelp = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");

            // One help user control serves all variables with help. With 2 matching Variable
            // elements and 0 SDTVariable elements the sum is 2 > 0, and the control is added once,
            // bound to the ContextualHelpControlsList variable; with 0 and 0 nothing is added.
            if (variablesWithHelp.Count + sdtVariablesWithHelp.Count > 0)
            {
                VariablesStringBuilder.Append(WebForm.UserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
            }

            VariablesStringBuilder.Append(HTMLFormHelper.EndSection());
            // The hidden items string is parsed only after EndSection has closed it;
            // hiddenItemsDocument was created earlier but is filled only here.
            hiddenItemsDocument.LoadXml(VariablesStringBuilder.ToString());
            HTMLFormHelper.ReplaceElement(HTMLFormHelper.NormalizeXPath("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]"), hiddenItemsDocument, htmlDocument, false);

            // OuterXml serializes the whole edited template, including every replacement and
            // removal made above.
            return htmlDocument.OuterXml;
		}
        #endregion
    }
}
