/*
 * Builds the markup for a web panel's form by loading a layout XML document and filling or pruning
 * its named DIV sections. GetWebForm drives the work in a fixed order: it loads the layout, then
 * handles the title, error viewer and conditional-confirm sections, requires and removes the grid
 * container, appends every child node's fragment, and adds hidden items. Each fragment is built as
 * a string, parsed into its own XmlDocument, and merged into the shared layout document through
 * AddContent or pruned through RemoveElement, both located by XPath on a DIV id. The finished
 * layout document is returned as one XML string.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Common;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Collections;
using Artech.Common.Helpers.XML;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UserControl;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes register this node type and the controls, methods and variables it works
    // with, each pairing a key with a generated name. Some names carry an {InternalName} token.
    // The control names written into the markup below, such as I_ButtonConfirmYes and
    // Section_CondConf_Dialog, match names declared here.
    [NodeDefinition("WebForm", false, iconMethodOrProperty: "LanviRa.Resources.Icons, WebPanel", iconType: typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.STANDARD, ControlVisibilityType_Enum.GENERATED, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.STANDARD, ControlVisibilityType_Enum.GENERATED, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.STANDARD, ControlVisibilityType_Enum.GENERATED, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.STANDARD, ControlVisibilityType_Enum.GENERATED, "ContextHelpUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.STANDARD, MethodVisibilityType_Enum.DONT_GENERATE, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.STANDARD, MethodVisibilityType_Enum.GENERATED, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.EVENT, MethodVisibilityType_Enum.REDEFINED, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.STANDARD, MethodVisibilityType_Enum.DONT_GENERATE, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.STANDARD, ControlVisibilityType_Enum.GENERATED, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.STANDARD, ControlVisibilityType_Enum.GENERATED, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.STANDARD, ControlVisibilityType_Enum.GENERATED, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.STANDARD, ControlVisibilityType_Enum.GENERATED, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.STANDARD, ControlVisibilityType_Enum.GENERATED, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.STANDARD, ControlVisibilityType_Enum.GENERATED, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.STANDARD, ControlVisibilityType_Enum.GENERATED, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.STANDARD, ControlVisibilityType_Enum.GENERATED, "PopOver_UC", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.STANDARD, MethodVisibilityType_Enum.GENERATED, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.EVENT, MethodVisibilityType_Enum.REDEFINED, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.EVENT, MethodVisibilityType_Enum.REDEFINED, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.STANDARD, MethodVisibilityType_Enum.GENERATED, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.GENERATE, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.GENERATE, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.GENERATE, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.GENERATE, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.GENERATE, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.DONT_GENERATE, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.GENERATE, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.GENERATE, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.GENERATE, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.GENERATE, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.GENERATE, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.GENERATE, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.DONT_GENERATE, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.DONT_GENERATE, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.DONT_GENERATE, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.DONT_GENERATE, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.GENERATE, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.DONT_GENERATE, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.DONT_GENERATE, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.GENERATE, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.DONT_GENERATE, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.GENERATE, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.GENERATE, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.GENERATE, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.GENERATE, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.GENERATE, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.GENERATE, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.GENERATE, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.STANDARD, MethodVisibilityType_Enum.DONT_GENERATE, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.EVENT, MethodVisibilityType_Enum.REDEFINED, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.STANDARD, MethodVisibilityType_Enum.DONT_GENERATE, "Start", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.GENERATE, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.GENERATE, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.GENERATE, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.GENERATE, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.GENERATE, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.GENERATE, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.GENERATE, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.GENERATE, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.GENERATE, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.GENERATE, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.GENERATE, "PopOverSelectedUrl", true)]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IForm
    {
        #region Methods

        // Returns the form as the layout document's OuterXml after all sections are filled or
        // removed. Any step that cannot find a required layout or grid container throws
        // WebPanelDesignerException, and no partial markup is returned. The steps share one
        // layoutDoc, so each later XPath lookup sees the changes made by the earlier steps.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Assigned through the out parameter. The call either sets it or throws, so the code
            // below never sees it unassigned.
            XmlDocument layoutDoc;
            AddConfirmationControls(out layoutDoc);

            // A non-empty Title is written as a text block into the title container. With a null
            // or empty Title, the div whose id ends in "Delete" is removed instead. The two
            // branches target different ids.
            if (!String.IsNullOrEmpty(this.Title))
            {
                XmlDocument titleDoc = new XmlDocument();
                // AttributeWriteHTML returns a markup string, and AddXMLTo loads it into titleDoc
                // so that AddContent can merge it as a document.
                GeneratorHelpers.AddXMLTo(titleDoc, GeneratorHelpers.AttributeWriteHTML("ED_TB_Title", "TextBlock_Title", this.Title));
                AddContent("//DIV[@id=\"K2BSection_TitleContainer\"]", titleDoc, layoutDoc, true);
            }
            else
            {
                RemoveElement("//DIV[@id=\"K2BSection_TitleContainerDelete\"]", layoutDoc);
            }

            // Runs after the title step and before the confirm step. It either fills or removes
            // its own section, so the layout never keeps both the filled and the unused form of
            // that section.
            AddErrorViewer(layoutDoc);

            // When conditional confirmation applies, a nested table is built holding a hidden
            // sub-id variable, a read-only message variable and Yes/No buttons. Otherwise the
            // whole ConditionalConfirm div is removed.
            if (HasConditionalConfirm())
            {
                // Button captions and classes come from the part's designer settings. The cast
                // requires Part to be a FormDesignerPart, or the language throws
                // InvalidCastException.
                WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder confirmationBldr = new StringBuilder();

                confirmationBldr.Append(GeneratorHelpers.XHTMLTableStart(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                confirmationBldr.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                var conditionalConfirmVariableProperties = new Dictionary<string, object>();
                conditionalConfirmVariableProperties.Add("visible", false);
                // The sub-id variable is written with visible set to false and an empty class
                // string. It sits in the markup but is not shown.
                confirmationBldr.Append(WebForm.Variable(this.GetPropertyValueString("ConfirmationSubId"), string.Empty, null, conditionalConfirmVariableProperties));

                var variableProperties = new Dictionary<string, object>();
                variableProperties.Add("ReadOnly", true);

                confirmationBldr.Append(GeneratorHelpers.HTMLTableStart("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                confirmationBldr.Append(GeneratorHelpers.HTMLTableStart("Section_CondConf_Dialog_Inner", "Section_CondConf_DialogInner"));
                // The message variable takes the "Attribute_ConditionalConfirm" class and the
                // ReadOnly property, so the user can read it but not edit it.
                confirmationBldr.Append(WebForm.Variable(this.GetPropertyValueString("ConfirmMessage"), "Attribute_ConditionalConfirm", null, variableProperties));

                confirmationBldr.Append(GeneratorHelpers.HTMLTableStart("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                // Each button is bound to the method name that GetMethodName resolves for
                // ConfirmYes or ConfirmNo, so pressing it raises that generated event.
                confirmationBldr.Append(GeneratorHelpers.ButtonWriteHTML("I_ButtonConfirmYes", settings.ConfirmYesButtonCaption, settings.ConfirmYesButtonClass, GetMethodName("ConfirmYes")));
                confirmationBldr.Append(GeneratorHelpers.ButtonWriteHTML("I_ButtonConfirmNo", settings.ConfirmNoButtonCaption, settings.ConfirmNoButtonClass, GetMethodName("ConfirmNo")));
                // The three HTMLTableEnd calls close, in reverse order, the buttons, inner-dialog
                // and dialog tables opened above. The XHTMLTableEnd further down closes the outer
                // TableConditionalConfirm, keeping the fragment properly nested.
                confirmationBldr.Append(GeneratorHelpers.HTMLTableEnd());
                confirmationBldr.Append(GeneratorHelpers.HTMLTableEnd());
                confirmationBldr.Append(GeneratorHelpers.HTMLTableEnd());

                confirmationBldr.Append("</TD></TR>");
                confirmationBldr.Append(GeneratorHelpers.XHTMLTableEnd());

                XmlDocument confirmationDoc = new XmlDocument();
                GeneratorHelpers.AddXMLTo(confirmationDoc, confirmationBldr.ToString());
                // Here the fragment goes into the ConditionalConfirm div, whose id is the same one
                // the else branch removes.
                AddContent("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", confirmationDoc, layoutDoc, false);
            }
            else
            {
                RemoveElement("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", layoutDoc);
            }

            // The layout must contain the AllGridContainer div, and a layout without it throws.
            // The div is then removed, so it only serves as a required marker and does not reach
            // the output.
            if (layoutDoc.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") == null)
                throw new WebPanelDesignerException((Constants.WPExceptionTexts.ERROR_NO_GRID_CONTAINER));

            RemoveElement("//DIV[@id=\"K2BSection_AllGridContainer\"]", layoutDoc);

            StringBuilder controlsBuilder = new StringBuilder();
            controlsBuilder.Append(GeneratorHelpers.HTMLTableStart());

            // Only the children that implement IWebFormGenerator contribute, and they do so in
            // enumeration order. Other children are skipped. With no such children, an empty table
            // still goes into K2BSection_DataGen.
            foreach (BaseDesignerNode designerNode in this)
            {
                if (designerNode is IWebFormGenerator)
                    controlsBuilder.Append(((IWebFormGenerator)designerNode).GetWebForm(webFormPart));
            }

            controlsBuilder.Append(GeneratorHelpers.HTMLTableEnd());

            XmlDocument controlsDoc = new XmlDocument();
            GeneratorHelpers.AddXMLTo(controlsDoc, controlsBuilder.ToString());
            AddContent("//DIV[@id=\"K2BSection_DataGen\"]", controlsDoc, layoutDoc, false);

            // Hidden items are added last, after all visible sections are settled.
            AddHiddenElements(layoutDoc);

            return layoutDoc.OuterXml;
        }

        #endregion


        #region Hidden Elements Functions

        // Appends a table to the HiddenItemsContainer div. The table holds one contextual-help
        // user control when any Variable or SDTVariable node has a non-empty ContextualHelpValue.
        // For example, 2 matching variables and 0 SDT variables give a sum of 2, which is greater
        // than 0, so the control is written once. The control count never grows with the number of
        // matches, and with no matches an empty table is still added.
        private void AddHiddenElements(XmlDocument parentDoc)
        {
            StringBuilder hiddenItems = new StringBuilder();
            XmlDocument hiddenItemsDoc = new XmlDocument();

            hiddenItems.Append(GeneratorHelpers.HTMLTableStart());

            IBaseCollection<BaseDesignerNode> varNodeList = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            IBaseCollection<BaseDesignerNode> sdtVarNodeList = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");

            if ((varNodeList.Count + sdtVarNodeList.Count) > 0)
                hiddenItems.Append(GeneratorHelpers.UserControlWriteHTML("I_ContextualHelpUserContol", this.GetPropertyValueString("ContextualHelpControlsList")));

            hiddenItems.Append(GeneratorHelpers.HTMLTableEnd());

            GeneratorHelpers.AddXMLTo(hiddenItemsDoc, hiddenItems.ToString());
            AddContent("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", hiddenItemsDoc, parentDoc, false);
        }


        // Despite its name, this method only loads the design-time layout into layoutDoc. It
        // throws ERROR_NO_LAYOUT when LayoutObject is null or the part returns no layout body, and
        // ERROR_INVALID_LAYOUT when the body comes back as a string.
        private void AddConfirmationControls(out XmlDocument layoutDoc)
        {
            if (LayoutObject == null)
                throw new WebPanelDesignerException((Constants.WPExceptionTexts.ERROR_NO_LAYOUT));

            // The layout body is fetched from the part under the ID_LAYOUT status id. It arrives
            // as an object and is type-checked below.
            object layoutObj = Part.GetBodyFromDesignTimeObject(true, Status.ID_LAYOUT.ToString());

            if (layoutObj == null)
                throw new WebPanelDesignerException((Constants.WPExceptionTexts.ERROR_NO_LAYOUT));

            if (layoutObj is string)
                throw new WebPanelDesignerException((Constants.WPExceptionTexts.ERROR_INVALID_LAYOUT));

            // A body that is neither null nor a string is cast directly. Any type other than
            // XmlDocument would make the language throw InvalidCastException here.
            layoutDoc = (XmlDocument)layoutObj;
        }


        // Uses the NeedErrorView flag to fill the ErrorViewerContainer div with an ErrorViewer
        // control, or to remove the div whose id ends in "Delete". This follows the same
        // fill-or-remove pattern as the title section.
        private void AddErrorViewer(XmlDocument parentDoc)
        {
            bool needsErrorViewer = NeedErrorView;

            if (needsErrorViewer)
            {
                XmlDocument errorViewerDoc = new XmlDocument();
                // Control returns the ErrorViewer markup string, which is loaded into its own
                // document before merging.
                GeneratorHelpers.AddXMLTo(errorViewerDoc, Control("ErrorViewer", "ErrorViewer"));

                AddContent("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", errorViewerDoc, parentDoc, true);
            }
            else
            {
                // The removed id differs from the one filled above. The layout is expected to hold
                // a "Delete" variant of the container for the case where no error viewer is
                // needed.
                RemoveElement("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]", parentDoc);
            }
            
        }

        #endregion
    }
}
