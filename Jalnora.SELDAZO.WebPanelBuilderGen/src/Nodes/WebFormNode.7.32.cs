/*
 * Produces the web form markup for a designer root node by editing the resolved layout form's XML
 * document. Each region is located by the id of a placeholder DIV, and is either filled with
 * markup parsed from a string or removed. The regions are the title, the error viewer, the
 * conditional confirm dialog, the grid container, the generated data and the hidden items. The
 * child nodes supply the data region. The class-level definitions register the controls, methods
 * and variables whose generated names GetWebForm looks up through GetControlName, GetVariableName
 * and GetMethodName. The document's inner XML is returned as the finished form.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Genexus.Common.Outputs;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Linq;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.AttributeSelectorGen;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Layout.RuleGenerators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Panels;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Artech.Common.Helpers.Types;
using Artech.Genexus.Common.Components;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Helpers.WebProperties;
using Jalnora.SELDAZO.Common.Compilers;
using LanviRa.CommonObjectInterfaces.Helpers;
using System.Linq.Expressions;
using LanviRa.WebComponents.Base.GxObjects.Functions;
using LanviRa.Base.Reflection;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Base.Collections.Generics;
using LanviRa.Genexus.Base.Extensions;
using LanviRa.Base.Extensions;
using LanviRa.Base.Constants;
using LanviRa.WebComponents.Base.GxObjects.Properties;
using Jalnora.SELDAZO.Common.Collections;
using Artech.Common.Framework.Properties;
using LanviRa.Base.Functions.Blocks.Statements;
using LanviRa.Base.Functions.Blocks;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each control, method and variable definition is the key that
    // GetWebForm passes to the name lookups, for example "TableConditionalConfirm",
    // "ConfirmationSubId" and "ConfirmYes".
    [ControlDef("ButtonConfirmYes", ControlType_Enum.RunTimeVisible, ControlVisibilityType_Enum.DesignTimeVisibleInPropertiesOnly, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.RunTimeVisible, ControlVisibilityType_Enum.DesignTimeVisibleInPropertiesOnly, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.RunTimeVisible, ControlVisibilityType_Enum.DesignTimeVisibleInPropertiesOnly, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.RunTimeVisible, ControlVisibilityType_Enum.DesignTimeVisibleInPropertiesOnly, "ContextHelpUserControl", true)]

    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.RunTimeVisible, ControlVisibilityType_Enum.DesignTimeVisibleInPropertiesOnly, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.RunTimeVisible, ControlVisibilityType_Enum.DesignTimeVisibleInPropertiesOnly, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.RunTimeVisible, ControlVisibilityType_Enum.DesignTimeVisibleInPropertiesOnly, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.RunTimeVisible, ControlVisibilityType_Enum.DesignTimeVisibleInPropertiesOnly, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.RunTimeVisible, ControlVisibilityType_Enum.DesignTimeVisibleInPropertiesOnly, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.RunTimeVisible, ControlVisibilityType_Enum.DesignTimeVisibleInPropertiesOnly, "TableConditionalConfirm", true)]
    
    [MethodDef("RefreshPage", MethodType_Enum.CommonFunction, MethodVisibilityType_Enum.UserFunctionsOnly, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.GlobalEventsOnly, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.CommonFunction, MethodVisibilityType_Enum.UserFunctionsOnly, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.CommonFunction, MethodVisibilityType_Enum.UserFunctionsOnly, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.GlobalEventsOnly, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.ProcedureCalls, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.ProcedureCalls, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.GlobalEventsOnly, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.CommonFunction, MethodVisibilityType_Enum.UserFunctionsOnly, "'U_WizardConfirm'", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.RunTimeVisible, ControlVisibilityType_Enum.DesignTimeVisibleInPropertiesOnly, "PopOver_UC", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.RunTimeVisible, ControlVisibilityType_Enum.DesignTimeVisibleInPropertiesOnly, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.ProcedureOnly, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.ProcedureOnly, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.ProcedureOnly, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.EventsOnly, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.EventsOnly, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ProcedureOnly, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ProcedureOnly, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ProcedureOnly, "ServerNowVariable", true)]

    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ProcedureOnly, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.ProcedureOnly, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.EventsOnly, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.EventsOnly, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.EventsOnly, "ActivityList", true)]

    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ProcedureOnly, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ProcedureOnly, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.EventsOnly, "ConfirmationSubId", true)]


    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ProcedureOnly, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.ProcedureOnly, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.EventsOnly, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.EventsOnly, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ProcedureOnly, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.ProcedureOnly, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.ProcedureOnly, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ProcedureOnly, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.ProcedureOnly, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.ProcedureOnly, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.ProcedureOnly, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.ProcedureOnly, "GridColumn", true)]
    [MethodDef("Start", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.ProcedureCalls, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.ProcedureCalls, "Refresh", false)]    
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ProcedureOnly, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.ProcedureOnly, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.ProcedureOnly, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.ProcedureOnly, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.ProcedureOnly, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.ProcedureOnly, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ProcedureOnly, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ProcedureOnly, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ProcedureOnly, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ProcedureOnly, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ProcedureOnly, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ProcedureOnly, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
                               IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
                               ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
        #region Public Methods

        #region Web Form

        // Runs a fixed sequence of checks and edits and returns the edited layout document as a
        // string. It first rejects a missing, unresolvable or erroneous layout form. It then edits
        // the title, error viewer and confirm regions, requires and removes the grid container,
        // and inserts the children's markup and the hidden items. Every fragment is parsed into
        // its own XmlDocument before insertion, so any generator that returns malformed markup
        // makes this method throw.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            XmlDocument document = null;
            StringBuilder strBuilder = null;
            // Each of these documents holds one fragment that is parsed from built markup and then
            // inserted into the main document at a placeholder.
            XmlDocument dataSectionDoc, hiddenItemsDoc, titleSectionDoc, errorViewerDoc;
            WebPanelDesignerSettings settings;
            StringBuilder confirmBuilder;
            Dictionary<string, object> attributes;
            XmlDocument confirmationSectionDoc;

            // A missing layout object and a layout form that cannot be resolved both throw with
            // the same resource message, so callers cannot tell the two cases apart by message.
            if (LayoutObject == null)
            {
                throw new WebPanelDesignerException(Resources.HTMLGridHasNoColumns);
            }

            // The layout's form reference is resolved against the KB object of this designer's
            // part, and a null result means there is nothing to edit.
            var layoutForm = LayoutObject.WebForm.Resolve(Part.KBObject);
            if (layoutForm == null)
            {
                throw new WebPanelDesignerException(Resources.HTMLGridHasNoColumns);
            }
            // A resolved form that reports errors is rejected before any placeholder is touched.
            if (layoutForm.HasErrors)
            {
                throw new WebPanelDesignerException(Resources.LayoutHasErrors);
            }
            // All later inserts and deletes act on this document object, and its InnerXml is what
            // the method returns.
            document = layoutForm.Document;

            // An empty or null Title removes the id ending in "Delete", while a non-empty one
            // fills the plain "K2BSection_TitleContainer" id. The two branches therefore target
            // different placeholder elements.
            if (string.IsNullOrEmpty(this.Title))
            {
                DocumentHelper.DeleteElementInXML("//DIV[@id=\"K2BSection_TitleContainerDelete\"]", document);
            }
            else
            {
                titleSectionDoc = new XmlDocument();
                // The title becomes a text block whose text is the node's Title, and it is parsed
                // into its own document before insertion.
                titleSectionDoc.InnerXml = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", this.Title);
                DocumentHelper.InsertElementInXML("//DIV[@id=\"K2BSection_TitleContainer\"]", titleSectionDoc, document, true);
            }

            // When NeedErrorView is true an error viewer is inserted. Otherwise the container
            // whose id ends in "Delete" is removed, which mirrors the pattern used for the title.
            if (this.NeedErrorView)
            {
                errorViewerDoc = new XmlDocument();
                errorViewerDoc.InnerXml = Jalnora.Genexus.Common.Helpers.WebForm.ErrorViewer("ErrorViewer", "ErrorViewer");
                DocumentHelper.InsertElementInXML("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", errorViewerDoc, document, true);
            }
            else
            {
                DocumentHelper.DeleteElementInXML("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]", document);
            }

            // The confirm dialog is built only when the node has a conditional confirm. Otherwise
            // the same placeholder id is deleted so that no empty container is left in the form.
            if (this.HasConditionalConfirm())
            {
                // The cast throws InvalidCastException if Part is not a FormDesignerPart. The
                // settings supply the captions and classes of the Yes and No buttons.
                settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

                confirmBuilder = new StringBuilder();
                // The outer table takes its name from the control name registered under
                // "TableConditionalConfirm", and its single centered cell holds the whole dialog.
                confirmBuilder.Append(LanviRa.Resources.HTMLHelper.GetTable(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                confirmBuilder.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // The ConfirmationSubId variable is emitted hidden, with visible set to false and
                // an empty class, inside the table but outside the dialog sections.
                attributes = new Dictionary<string, object>();
                attributes.Add("visible", false);
                confirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(
                    (string)GetVariableName("ConfirmationSubId"),
                    string.Empty,
                    null,
                    attributes));

                // A new dictionary is created rather than the previous one reused, so the message
                // variable gets only ReadOnly and does not inherit visible=false.
                attributes = new Dictionary<string, object>();
                attributes.Add("ReadOnly", true);

                // Three web controls are opened here in a nested order: the dialog, its inner
                // section and the buttons section. They are closed by the three EndSection calls
                // below.
                confirmBuilder.Append(LanviRa.Resources.ControlResourcesHelper.GetWebControl("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                confirmBuilder.Append(LanviRa.Resources.ControlResourcesHelper.GetWebControl("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                confirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(
                    (string)GetVariableName("ConfirmMessage"),
                    "Attribute_ConditionalConfirm",
                    null,
                    attributes));
                // The message variable sits in the inner section before the buttons section opens,
                // so the text renders above the buttons.
                confirmBuilder.Append(LanviRa.Resources.ControlResourcesHelper.GetWebControl("ConditionalConfirmButtons", "Section_CondConf_Buttons"));

                // Each button's event is the generated name of the ConfirmYes or ConfirmNo method
                // definition, and its caption and class come from the settings.
                confirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Control("I_ButtonConfirmYes", settings.ConfirmYesCaption, settings.ConfirmYesClass, GetMethodName("ConfirmYes")));
                confirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Control("I_ButtonConfirmNo", settings.ConfirmNoCaption, settings.ConfirmNoClass, GetMethodName("ConfirmNo")));

                // Exactly three closings match the three controls opened above. Removing one, or
                // adding an opener without a closer, leaves the markup unbalanced and makes the
                // InnerXml assignment below fail.
                confirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndSection());
                confirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndSection());
                confirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndSection());
                confirmBuilder.Append("</TD></TR>");
                confirmBuilder.Append(LanviRa.Resources.HTMLHelper.EndTable());

                confirmationSectionDoc = new XmlDocument();
                confirmationSectionDoc.InnerXml = confirmBuilder.ToString();
                // The confirm table is inserted with false as the last argument, as are the data
                // and hidden items regions, while the title and error viewer pass true.
                DocumentHelper.InsertElementInXML("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", confirmationSectionDoc, document, false);
            }
            else
            {
                DocumentHelper.DeleteElementInXML("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", document);
            }

            // The layout must contain the grid container placeholder, so a layout without it
            // throws here. By this point the title, error viewer and confirm edits have already
            // been made.
            if (document.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") == null)
            {
                throw new WebPanelDesignerException(Resources.LayoutGridContainerNotFound);
            }
            // Once its presence is confirmed, the grid container is removed, and the children's
            // markup is placed in "K2BSection_DataGen" instead.
            DocumentHelper.DeleteElementInXML("//DIV[@id=\"K2BSection_AllGridContainer\"]", document);

            strBuilder = new StringBuilder();
            // All children's markup is wrapped in one section. With no generating children, an
            // empty section is still inserted.
            strBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.StartSection());

            // Children are visited in their Nodes order and only those implementing
            // IWebFormGenerator contribute, so the order of nodes in the designer is the order of
            // their markup.
            foreach (BaseDesignerNode wnode in (BaseCollection<BaseDesignerNode>)this.Nodes)
            {
                if (wnode is IWebFormGenerator)
                {
                    // Each child receives the same webFormPart, and its returned string is
                    // concatenated as is, so it must be well-formed on its own within the section.
                    strBuilder.Append((wnode as IWebFormGenerator).GetWebForm(webFormPart));
                }
            }

            strBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndSection());

            dataSectionDoc = new XmlDocument();
            // The concatenated markup is parsed here, and a malformed fragment from any child
            // raises an XmlException at this point.
            dataSectionDoc.InnerXml = strBuilder.ToString();
            DocumentHelper.InsertElementInXML("//DIV[@id=\"K2BSection_DataGen\"]", dataSectionDoc, document, false);

            // A fresh builder is needed because the previous one already holds the data section
            // markup.
            strBuilder = new StringBuilder();
            hiddenItemsDoc = new XmlDocument();
            strBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.StartSection());

            // Plain variables and SDT variables are queried separately for a non-empty
            // ContextualHelpValue. Under XPath comparison rules, an element that lacks the
            // attribute does not match either expression.
            IBaseCollection<BaseDesignerNode> helpVariables = base.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            IBaseCollection<BaseDesignerNode> helpSdtVariables = base.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
            // Only the total count matters. For example, 0 plain variables and 2 SDT variables
            // give 2, which adds the help control once rather than once per variable.
            if (helpVariables.Count + helpSdtVariables.Count > 0)
            {
                // The contextual help user control is bound to the generated name of the
                // ContextualHelpControlsList variable.
                strBuilder.Append(LanviRa.Resources.ControlResourcesHelper.GetUserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
            }

            strBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndSection());

            // The hidden items section is always inserted, even when it contains only an empty
            // start and end section.
            hiddenItemsDoc.InnerXml = strBuilder.ToString();
            DocumentHelper.InsertElementInXML("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", hiddenItemsDoc, document, false);

            // The whole edited layout document is returned, not only the regions generated here.
            return document.InnerXml;
        }
        #endregion

        #endregion Public Methods
    }
}
