/*
 * Builds the web form markup for a web panel designer node from a separate layout web panel, whose
 * form is loaded as XML and used as a template of DIV sections found by id. Depending on the
 * node's state, each section is either filled with generated controls or removed: title, error
 * viewer and conditional confirmation dialog. The grid container section is cut out of the
 * template, and its inner markup is stored in GridLayout as a side effect. The web forms of child
 * elements go into the data section, and a contextual help control goes into the hidden items
 * section. The class attributes declare the named variables, methods and controls the node works
 * with, each with a visibility setting.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using Artech.Common.Classes.Package;
using Artech.Common.Framework.Package;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.UI;
using Artech.Common.Helpers.XML;
using Artech.Common.Properties;
using Artech.GXplorer.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Params;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common;
using Artech.Common.Constants;
using Artech.Common.Helpers.Variables;
using Artech.Common.Util.StructureParameters;
using Artech.Common.Util;
using Artech.Common.Util.IO;
using Jalnora.SELDAZO.ObjectDesigner.Vars;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects.WebPanel;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Common.Messages;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Localization;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Common.Diagnostics;
using Artech.Common.DataAccess;
using Jalnora.SELDAZO.ObjectDesigner.Settings;
using Artech.Genexus.Common.InteropServices.Network;
using Artech.Genexus.Common.InteropServices.WebForms;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Actions;
using Artech.Common.Helpers.Accessors;
using Artech.Udm.Framework.Services.Actions;
using Artech.Genexus.Common.Entities.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using IO = System.IO;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node under "WebForm" with its caption taken from Title, then lists the
    // controls, variables and methods the node declares; some variable names carry an
    // {InternalName} token in their generated name, for example K2BFilterValuesSDT_{InternalName},
    // and the remaining arguments set visibility and a flag per entry.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
    InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Extended, ControlVisibilityType_Enum.None, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Extended, ControlVisibilityType_Enum.None, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Extended, ControlVisibilityType_Enum.None, "PopOver_Section", true)]
    
    //Variables
    [VariableDef("Message", VariableVisibilityType_Enum.ProcessingOnly, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.ProcessingOnly, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.ProcessingOnly, "Window", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ProcessingOnly, "TrnContextAtt", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Internal, "MultiRowCurrentIndex")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Internal, "InCollection")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Internal, "GridState")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ProcessingOnly, "GridStateFilterValue")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.ProcessingOnly, "GridStateKey")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ProcessingOnly, "ServerDateVariable")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.ProcessingOnly, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ProcessingOnly, "ConfirmationRequired")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Internal, "ConfirmationSubId")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, "ActivityListItem")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, "ActivityList")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ProcessingOnly, "LineSeparatorControlsListItem")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ProcessingOnly, "ControlsListItem")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ProcessingOnly, "ConfirmMessage")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Internal, "ControlsList")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.ProcessingOnly, "CurrentColumn")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.ProcessingOnly, "AttributeName")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.ProcessingOnly, "GridColumns")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ProcessingOnly, "PopOverSelectedUrl")]
    [VariableDef("FoundColumn",VariableVisibilityType_Enum.ProcessingOnly, "FoundColumn")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.ProcessingOnly, "ColumnTitle")]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.ProcessingOnly, "K2BFilterValuesSDTItem_{InternalName}")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ProcessingOnly, "MultipleFilterItem_{InternalName}")]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.ProcessingOnly, "K2BFilterValuesSDT_{InternalName}")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ProcessingOnly, "GridColumnSelectedByDefault")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.ProcessingOnly, "GridColumn")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ProcessingOnly, "ServerNowVariable")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ProcessingOnly, "WizardItemInCollection")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ProcessingOnly, "WizardMainSDT")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.ProcessingOnly, "WizardData")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.ProcessingOnly, "WizardStepCompleted")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ProcessingOnly, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ProcessingOnly, "PopOverControlsItem")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ProcessingOnly, "WizardItemIndex")]
    [VariableDef("ActivityLogProperties")]

    //Methods
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.WebGXOnly, 
        "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.WebGXOnly, 
        "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.WebGXOnly, 
        "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, 
        "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, 
        "Refresh", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, 
        "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public,
        "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public,
        "PopOver_UC.ClearComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.WebGXOnly, 
        "'U_WizardConfirm'")]
    [MethodDef("ConfirmYes", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private,
        "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private,
        "'ConfirmNo'", true)]

    //Controls
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Extended, ControlVisibilityType_Enum.None,
"ContextHelpUserControl", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Extended, ControlVisibilityType_Enum.None,
"I_ButtonConfirmYes", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Extended, ControlVisibilityType_Enum.None,
"LineSeparatorUserControl", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Extended, ControlVisibilityType_Enum.None,
"TableConditionalConfirm", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Extended, ControlVisibilityType_Enum.None,
"Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Extended, ControlVisibilityType_Enum.None,
"Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Extended, ControlVisibilityType_Enum.None,
"Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Extended, ControlVisibilityType_Enum.None,
"I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Extended, ControlVisibilityType_Enum.None,
"Section_CondConf_Dialog", true)]
    public partial class WebFormNode : BaseDesignerRootNode, 
                                                        IRulesGenerator, 
                                                        IVariablesGenerator, 
                                                        IMethodsGenerator,
                                                        IWebFormGenerator,
                                                        IGetCommands,
                                                        INodeGetDefaultValue,
                                                        IAbstractWebFormGenerator,
                                                        ISelectWebFormGenerator,
                                                        INodeIsVisibleProperty,
                                                        ILanviRaPreview,
                                                        IHTMLFormProcessor,
#pragma warning disable CS0618
                                                        IDynamicVariablesGenerator,
#pragma warning restore CS0618
                                                        IPopOverGenerator
    {
        // Produces the form as one XML string by editing a copy of the layout object's form, and
        // sets GridLayout before returning; each section edit works on the same xmlDoc, so the
        // steps build on one another in order.
        public string GetWebForm(WebFormPart webFormPart)
        {
            WebPanel layoutWebPanel;
            XmlDocument xmlDoc;
            XmlNode leftGridLayout; 
            StringBuilder formLayout;
            XmlDocument styleSectionXml, hiddenSectionXml, divGridLayout, errorViewer;
            WebPanelDesignerSettings settings;
            StringBuilder confirmLayout;
            Dictionary<string, object> helperlocalVars;
            XmlDocument confirmSectionXml;

            // A missing layout object and a layout object that cannot be resolved both end in the
            // same WEBFORM_NULL_LAYOUT_OBJECT exception, so callers cannot tell the two cases
            // apart by message.
            if (LayoutObject == null)
                throw new WebPanelDesignerException(WebForm.WEBFORM_NULL_LAYOUT_OBJECT);
            
            // The web panel is looked up for the UI platform of the given part, so the same
            // LayoutObject can resolve to a different panel per platform, or to null.
            layoutWebPanel = KBManager.Get<WebPanel>(LayoutObject, WebFormPart.GetCurrentUIPlatform(webFormPart));
            if (layoutWebPanel == null)
                throw new WebPanelDesignerException(WebForm.WEBFORM_NULL_LAYOUT_OBJECT);

            xmlDoc = new XmlDocument();
            // RealHtml turns the stored web form into text that LoadXml must accept as well-formed
            // XML, otherwise an XmlException leaves this method before any section is touched.
            xmlDoc.LoadXml(RealHtml(layoutWebPanel.WebForm));
            // A form whose root element is GxMultiForm holds several forms, and the section
            // lookups below work on a single form only, so it is rejected here.
            if (xmlDoc.DocumentElement.Name == "GxMultiForm")
                throw new WebPanelDesignerException(WebForm.WEBFORM_MULTIFORM_NOT_SUPPORTED);

            // With a title, a title text block is inserted into the K2BSection_TitleContainer DIV;
            // with a null or empty title, the DIV whose id ends in "Delete" is removed instead.
            if (!String.IsNullOrEmpty(Title))
            {
                styleSectionXml = new XmlDocument();
                // The title text is passed as the third argument, so the generated text block
                // carries the node's Title, for example "Customers".
                styleSectionXml.LoadXml(CreateGxComponent("ED_TB_Title", "TextBlock_Title", Title));
                addControlToSection("//DIV[@id=\"K2BSection_TitleContainer\"]", styleSectionXml, xmlDoc, true);
            }
            else
            {
                removeSection("//DIV[@id=\"K2BSection_TitleContainerDelete\"]", xmlDoc);
            }

            // The error viewer follows the same pattern as the title: it is inserted when
            // NeedErrorView is true, and the "...Delete" container is removed otherwise.
            if (NeedErrorView)
            {
                errorViewer = new XmlDocument();
                errorViewer.LoadXml(CreateGxComponent("ErrorViewer", "ErrorViewer"));
                addControlToSection("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", errorViewer, xmlDoc, true);
            }
            else
            {
                removeSection("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]", xmlDoc);
            }
            
            // The confirmation dialog is built as a string and parsed afterwards, so every helper
            // call below must emit markup that, put together, forms one well-formed element rooted
            // at the table.
            if (HasConditionalConfirm())
            {
                // Part is cast to FormDesignerPart to read the designer settings; these supply the
                // captions and CSS classes of the two confirmation buttons.
                settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

                confirmLayout = new StringBuilder();

                confirmLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.TableBegin(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                confirmLayout.AppendLine("<TR align=\"center\" valign=\"middle\"><TD>");

                // ConfirmationSubId is emitted as a variable with visible set to false, so it
                // takes part in the form without being shown.
                helperlocalVars = new Dictionary<string, object>();
                helperlocalVars.Add("visible", false);
                confirmLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableName("ConfirmationSubId"), string.Empty, null, helperlocalVars));

                // A fresh dictionary is created so that the "visible" entry above is not applied
                // to the confirm message, which only gets ReadOnly.
                helperlocalVars = new Dictionary<string, object>();
                helperlocalVars.Add("ReadOnly", true);

                // Three DIVs are opened here, nested as dialog, inner and buttons, and the three
                // DivEnd calls below close them in reverse order.
                confirmLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.DivBegin("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                confirmLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.DivBegin("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                confirmLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, helperlocalVars));
                confirmLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.DivBegin("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                // The Yes and No buttons call the methods declared as ConfirmYes and ConfirmNo,
                // resolved through GetMethodName so that they match the generated method names.
                confirmLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.Button("I_ButtonConfirmYes", settings.ConfirmationButtonConfirm, settings.ConfirmationButtonConfirmClass, GetMethodName("ConfirmYes")));
                confirmLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.Button("I_ButtonConfirmNo", settings.ConfirmationButtonCancel, settings.ConfirmationButtonCancelClass, GetMethodName("ConfirmNo")));
                confirmLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.DivEnd());
                confirmLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.DivEnd());
                confirmLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.DivEnd());

                // The single cell and row opened after TableBegin are closed before TableEnd so
                // that the table element nests correctly.
                confirmLayout.AppendLine("</TD></TR>");
                confirmLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.TableEnd());

                confirmSectionXml = new XmlDocument();
                confirmSectionXml.LoadXml(confirmLayout.ToString());

                // When there is no conditional confirmation, the same
                // K2BSection_ConditionalConfirm DIV is removed, so the template never keeps an
                // empty dialog placeholder.
                addControlToSection("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", confirmSectionXml, xmlDoc, false);
            }
            else
            {
                removeSection("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", xmlDoc);
            }

            // The grid container is required: its inner XML becomes GridLayout, and a template
            // without it fails with WEBFORM_WITHOUT_GRID_LAYOUT.
            leftGridLayout = xmlDoc.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]");

            if (leftGridLayout != null)
            {
                GridLayout = leftGridLayout.InnerXml;
            }
            else
            {
                throw new WebPanelDesignerException(WebForm.WEBFORM_WITHOUT_GRID_LAYOUT);
            }

            // The grid container is removed only after its markup has been copied, so the returned
            // form does not contain the grid while GridLayout still does.
            removeSection("//DIV[@id=\"K2BSection_AllGridContainer\"]", xmlDoc);

            // Child elements are visited in Elements order, and only those that implement
            // IWebFormGenerator add markup. Others are skipped, so with no such children the
            // section gets an empty DIV.
            formLayout = new StringBuilder();
            formLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.DivBegin());
            foreach (BaseDesignerNode child in Elements)
            {
                if (child is IWebFormGenerator)
                {
                    formLayout.AppendLine(((IWebFormGenerator)child).GetWebForm(webFormPart));
                }
            }
            // The outer DIV gives the concatenated child forms a single root element, which
            // LoadXml requires; two sibling child forms without it would fail to parse.
            formLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.DivEnd());

            divGridLayout = new XmlDocument();
            divGridLayout.LoadXml(formLayout.ToString());
            addControlToSection("//DIV[@id=\"K2BSection_DataGen\"]", divGridLayout, xmlDoc, false);

            // A new builder and document are used for the hidden items section, so none of the
            // data section markup carries over.
            formLayout = new StringBuilder();
            hiddenSectionXml = new XmlDocument();
            formLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.DivBegin());

            // Both queries pick designer elements, plain variables and SDT variables, whose
            // ContextualHelpValue attribute is not empty. If either query finds any, one
            // contextual help control is added, bound to the ContextualHelpControlsList variable.
            Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> variablesWithHelp = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> sdtVariablesOfType = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
            // For example, two variables with help and zero SDT variables give a sum of 2, so the
            // control is added; with none, the hidden section gets only an empty DIV.
            if ((variablesWithHelp.Count + sdtVariablesOfType.Count) > 0)
            {
                formLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.ContextualHelpUserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
            }

            formLayout.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.DivEnd());
            hiddenSectionXml.LoadXml(formLayout.ToString());
            // The hidden section content is inserted even when the DIV is empty, unlike the title,
            // error viewer and confirmation sections, which are removed when unused.
            addControlToSection("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", hiddenSectionXml, xmlDoc, false);

            // InnerXml of the whole document is returned: the template with every section edit
            // applied, and without the grid container.
            return xmlDoc.InnerXml;
        }
    }
}
