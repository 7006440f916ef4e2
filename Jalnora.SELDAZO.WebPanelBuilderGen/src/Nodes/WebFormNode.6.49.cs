/*
 * Builds layout fragments for a web form and splices them into the form's layout XML. The
 * generators assemble markup strings with WebLayoutHelper: a conditional-confirm dialog, and a
 * hidden-items table that holds a line separator user control and popover controls. The update
 * methods find a placeholder textblock element by its controlName attribute, then either remove it
 * or replace it with the parsed fragment, imported into the layout document.
 * UpdateHtmlFormSections appends each stored section string to the document root. Every fragment
 * is loaded into a temporary XmlDocument, so it must be one well-formed element, and ReplaceNode
 * and RemoveNode need the caller to have checked that a match exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.Genexus.Common;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Layout;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutProcessors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Editor;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Editors.Helpers;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region NodeAttribute
    // Each VariableDef declares a variable the node contributes, with a visibility of CanReference
    // or MustDefine and the name used in generated code; three names carry an {InternalName} token
    // and two entries give only a name. The MethodDef and ControlDef entries below follow the same
    // shape, and the ConfirmYes and ConfirmNo methods, the conditional-confirm controls and the
    // line separator controls are the ones this file's generators name when they build markup.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", VariableVisibilityType_Enum.CanReference, "Message", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", VariableVisibilityType_Enum.CanReference, "TrnContext", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", VariableVisibilityType_Enum.CanReference, "Window", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.MustDefine, "MultiRowCurrentIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", VariableVisibilityType_Enum.MustDefine, "InCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.CanReference, "GridStateFilterValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", VariableVisibilityType_Enum.CanReference, "ServerDateVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", VariableVisibilityType_Enum.MustDefine, "GridState", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", VariableVisibilityType_Enum.CanReference, "TrnContextAtt", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", VariableVisibilityType_Enum.CanReference, "GridStateKey", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", VariableVisibilityType_Enum.CanReference, "HttpRequest", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.CanReference, "ConfirmationRequired", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.MustDefine, "ConfirmationSubId", true)]
    // workflow variables
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", VariableVisibilityType_Enum.MustDefine, "ActivityListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", VariableVisibilityType_Enum.MustDefine, "ActivityList", true)]
    // line separator variables
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.MustDefine, "LineSeparatorControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.CanReference, "LineSeparatorControlsListItem", true)]
    // contextual help variables
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.CanReference, "ControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", VariableVisibilityType_Enum.CanReference, "ConfirmMessage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.MustDefine, "ControlsList", true)]
    // RowColor variables
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", VariableVisibilityType_Enum.CanReference, "CurrentColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", VariableVisibilityType_Enum.CanReference, "AttributeName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", VariableVisibilityType_Enum.CanReference, "GridColumns", true)]
    // PopOver variables
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.CanReference, "PopOverSelectedUrl", true)]
    // FilterControls variables
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", VariableVisibilityType_Enum.CanReference, "FoundColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", VariableVisibilityType_Enum.CanReference, "ColumnTitle", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.CanReference, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.CanReference, "MultipleFilterItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.CanReference, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", VariableVisibilityType_Enum.CanReference, "GridColumnSelectedByDefault", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", VariableVisibilityType_Enum.CanReference, "GridColumn", true)]
    // ConditionalConfirm variables
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", VariableVisibilityType_Enum.CanReference, "ServerNowVariable", true)]
    // Wizard variables
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.CanReference, "WizardItemInCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", VariableVisibilityType_Enum.CanReference, "WizardMainSDT", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", VariableVisibilityType_Enum.CanReference, "WizardData", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", VariableVisibilityType_Enum.CanReference, "WizardStepCompleted", true)]
    // PopOver variables
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.CanReference, "PopOverControls", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.CanReference, "PopOverControlsItem", true)]
    // ActivityLog variables
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", VariableVisibilityType_Enum.CanReference, "WizardItemIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
    #endregion
    #region NodeMethod
    // popover methods.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("PopOverClearComponent", MethodType_Enum.FixedCode, MethodVisibilityType_Enum.FormCode, "PopOver_UC.ClearComponent", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("PopOverActivateComponent", MethodType_Enum.FixedCode, MethodVisibilityType_Enum.FormCode, "PopOver_UC.ActivateComponent", true)]
    // workflow methods init and refresh
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Start", MethodType_Enum.FixedCode, MethodVisibilityType_Enum.FormCode, "Start", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Refresh", MethodType_Enum.FixedCode, MethodVisibilityType_Enum.FormCode, "Refresh", false)]
    // user code methods
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("StartPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("RefreshPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OpenPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    // Hide the node function, but preserve backward compatibility
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("GlobalWizardConfirm", MethodType_Enum.FixedCode, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("UserWizardConfirm", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    // conditional confirm specific fixed code methods (don't call user code)
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ConfirmNo", MethodType_Enum.FixedCode, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ConfirmYes", MethodType_Enum.FixedCode, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    #endregion
    #region NodeControl
    // line separator node controls
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    // condconfirm node controls
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableConditionalConfirm", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    // context help node controls
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    // condconfirm node controls
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmYes", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmNo", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_Dialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    #endregion
    #region PopOver controls
    // PopOver controls
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    #endregion
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
        Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview,
        Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator,
        Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator
    {
        // Builds the conditional-confirm dialog as nested tables. The outer
        // Table_ConditionalConfirm holds Section_CondConf_Dialog, which holds
        // Section_CondConf_DialogInner. The inner section has one row with the message variable
        // and a second row with the actions table, which has a Yes cell and a No cell. Returns
        // null when HasConditionalConfirm() is false, and UpdateConditionalConfirmAbstractForm
        // then deletes the placeholder.
        private string GenerateConditionalConfirmHiddenAbstractForm()
        {
            // Every open below has a matching close, so the returned string is a single outer
            // table element; UpdateConditionalConfirmAbstractForm parses it as a whole XML
            // document, which fails on unbalanced tags or more than one root.
            if (HasConditionalConfirm())
            {
                // Both action buttons take their width and button type from this one settings
                // object, so changing those settings changes Yes and No together.
                WebPanelDesignerSettings webPanelSettings = FormDesigner.GetSettingsProperties<WebPanelDesignerSettings>();

                StringBuilder abstractForm = new StringBuilder();

                // The control-name calls here and below have the same names as the ControlDef
                // declarations on the class.
                abstractForm.Append(WebLayoutHelper.TableOpen(TableConditionalConfirm(), "Table_ConditionalConfirm"));
                abstractForm.Append(WebLayoutHelper.TableRowOpen());
                abstractForm.Append(WebLayoutHelper.TableCellOpen());

                // dialog section.
                abstractForm.Append(WebLayoutHelper.TableOpen(Section_CondConf_Dialog(), "Section_CondConf_Dialog"));
                // Each nested table is opened with a row and a cell so the next table or control
                // sits inside that cell; the closes at the end unwind them in reverse.
                abstractForm.Append(WebLayoutHelper.TableRowOpen());
                abstractForm.Append(WebLayoutHelper.TableCellOpen());

                // section inner.
                abstractForm.Append(WebLayoutHelper.TableOpen(Section_CondConf_DialogInner(), "Section_CondConf_DialogInner"));
                abstractForm.Append(WebLayoutHelper.TableRowOpen());
                abstractForm.Append(WebLayoutHelper.TableCellOpen());

                // The ConfirmMessage variable is emitted with visible and enabled set to false,
                // ReadOnly set to true and no label position; nothing else in this method changes
                // these flags.
                Dictionary<string, object> nameValuePairsConfirmMessage = new Dictionary<string, object>();
                nameValuePairsConfirmMessage["visible"] = false;
                nameValuePairsConfirmMessage["labelPosition"] = "None";
                nameValuePairsConfirmMessage["enabled"] = false;
                nameValuePairsConfirmMessage["ReadOnly"] = true;
                abstractForm.Append(WebLayoutHelper.Variable(ConfirmMessage, "Attribute_ConditionalConfirm", nameValuePairs: nameValuePairsConfirmMessage));

                // Closing this cell and row ends the message row, and a second row in the same
                // inner-section table then holds the actions table.
                abstractForm.Append(WebLayoutHelper.TableCellClose());
                abstractForm.Append(WebLayoutHelper.TableRowClose());
                abstractForm.Append(WebLayoutHelper.TableRowOpen());
                abstractForm.Append(WebLayoutHelper.TableCellOpen());
                // The actions table gets one row with two cells, Yes first and No second, so the
                // order of the cells sets the order of the buttons.
                abstractForm.Append(WebLayoutHelper.TableOpen(Confirm_Hidden_ActionsTable()));
                abstractForm.Append(WebLayoutHelper.TableRowOpen());
                abstractForm.Append(WebLayoutHelper.TableCellOpen());

                // BUTTON CONFIRM YES
                Dictionary<string, object> buttonYesProperties = new Dictionary<string, object>();
                buttonYesProperties[WebPanelPropertyNames.Width] = webPanelSettings.ConditionalConfirmActionButtonWidth;
                buttonYesProperties[WebPanelPropertyNames.ButtonType] = webPanelSettings.ConditionalConfirmActionButtonType;
                // The onclick value comes from thisMethodCall("ConfirmYes"), matching the
                // ConfirmYes method declared among the MethodDef attributes; the No button below
                // does the same with ConfirmNo.
                buttonYesProperties["onclick"] = thisMethodCall("ConfirmYes");
                abstractForm.Append(WebLayoutHelper.Button(ButtonConfirmYes(), DefaultControlNames.ButtonConfirmYes, nameValuePairs: buttonYesProperties));

                abstractForm.Append(WebLayoutHelper.TableCellClose());
                abstractForm.Append(WebLayoutHelper.TableCellOpen());


                // BUTTON CONFIRM NO
                Dictionary<string, object> buttonNoProperties = new Dictionary<string, object>();
                buttonNoProperties[WebPanelPropertyNames.Width] = webPanelSettings.ConditionalConfirmActionButtonWidth;
                buttonNoProperties[WebPanelPropertyNames.ButtonType] = webPanelSettings.ConditionalConfirmActionButtonType;
                buttonNoProperties["onclick"] = thisMethodCall("ConfirmNo");

                abstractForm.Append(WebLayoutHelper.Button(ButtonConfirmNo(), DefaultControlNames.ButtonConfirmNo, nameValuePairs: buttonNoProperties));

                // Four close triples follow, in reverse order of opening: the actions table, then
                // the inner section, then the dialog section, and last the outer
                // Table_ConditionalConfirm. Dropping or reordering any of them leaves the XML
                // unbalanced, and the parse in UpdateConditionalConfirmAbstractForm throws.
                abstractForm.Append(WebLayoutHelper.TableCellClose());
                abstractForm.Append(WebLayoutHelper.TableRowClose());
                abstractForm.Append(WebLayoutHelper.TableClose());

                abstractForm.Append(WebLayoutHelper.TableCellClose());
                abstractForm.Append(WebLayoutHelper.TableRowClose());
                abstractForm.Append(WebLayoutHelper.TableClose());

                abstractForm.Append(WebLayoutHelper.TableCellClose());
                abstractForm.Append(WebLayoutHelper.TableRowClose());
                abstractForm.Append(WebLayoutHelper.TableClose());

                abstractForm.Append(WebLayoutHelper.TableCellClose());
                abstractForm.Append(WebLayoutHelper.TableRowClose());
                abstractForm.Append(WebLayoutHelper.TableClose());

                return abstractForm.ToString();
            }

            // Null means there is nothing to generate; the caller tests with string.IsNullOrEmpty,
            // so an empty string would be handled the same way.
            return null;
        }

        // Returns a single table cell holding the line separator user control, not a table, so the
        // fragment is not a standalone XML element. It is appended only inside the row that
        // UpdateHiddenItemsAbstractForm opens. Returns null when
        // ShouldGenerateLineSeparatorUserControl() is false.
        private string GenerateLineSeparatorHiddenAbstractForm()
        {
            if (ShouldGenerateLineSeparatorUserControl())
            {
                StringBuilder abstractForm = new StringBuilder();
                abstractForm.Append(WebLayoutHelper.TableCellOpen());

                // VARIABLES
                Dictionary<string, object> layoutBaseProps = new Dictionary<string, object>();
                // The ListControls property is set to "&" followed by the name returned by
                // LineSeparatorControlsList().
                layoutBaseProps["ListControls"] = "&" + LineSeparatorControlsList();

                abstractForm.Append(WebLayoutHelper.UserControl(FormDesigner.Model, LineSeparatorUserControl(), "SELDAZOLineSeparator",
                    layoutBaseProps));
                
                abstractForm.Append(WebLayoutHelper.TableCellClose());

                return abstractForm.ToString();
            }

            return null;
        }

        // Replaces the ConditionalConfirm placeholder text block with the generated dialog, or
        // removes the block when no dialog is generated. The placeholder is required in both
        // cases: a layout without it throws WebPanelDesignerException even when no dialog would be
        // produced.
        private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
        {
            string generatedAbstractForm = GenerateConditionalConfirmHiddenAbstractForm();

            XPathExpression xpath = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");

            // This check means RemoveNode and ReplaceNode below always find a node. They use
            // SelectSingleNode and act only on the first match, so if the layout has two matching
            // text blocks, the second one stays.
            if (xmlDocument.SelectNodes(xpath.Expression).Count <= 0)
            {
                throw new WebPanelDesignerException("The layout has no ConditionalConfirm text block.");
            }

            if (string.IsNullOrEmpty(generatedAbstractForm))
            {
                RemoveNode(xpath, xmlDocument); // Delete ConditionalConfirm element
                return;
            }

            // The fragment is parsed into its own document and then deep-imported, because a node
            // owned by one XmlDocument cannot be inserted into another; ReplaceChild with a node
            // that has not been imported throws ArgumentException.
            XmlDocument documentTmp = new XmlDocument();
            documentTmp.InnerXml = generatedAbstractForm;
            XmlNode newNode = xmlDocument.ImportNode(documentTmp.DocumentElement, true);
            ReplaceNode(xpath, newNode, xmlDocument);
        }

        // True when either the line separator or the scanners feature needs a hidden control.
        // UpdateHiddenItemsAbstractForm uses it to choose between building the hidden table and
        // deleting its placeholder. For example, with the line separator off and scanners on, the
        // result is true and the table holds only the popover controls.
        private bool ShouldGenerateHiddenItemsAbstractForm()
        {
            return ShouldGenerateLineSeparatorUserControl() || IsScannersEnabled();
        }

        // Replaces the HiddenItems placeholder with a container table whose single row holds the
        // line separator cell and the popover controls, each added only when its own flag is set.
        // As in the conditional-confirm update, a missing placeholder throws
        // WebPanelDesignerException, and the placeholder is removed when neither part applies.
        private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
        {
            XPathExpression xpath = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");

            if (xmlDocument.SelectNodes(xpath.Expression).Count <= 0)
            {
                throw new WebPanelDesignerException("The layout has no HiddenItems text block.");
            }

            if (!ShouldGenerateHiddenItemsAbstractForm())
            {
                RemoveNode(xpath, xmlDocument); // Delete Hidden items element

                return;
            }

            {
                StringBuilder abstractForm = new StringBuilder();

                // The table and its row are opened first so the cell fragments below have a
                // parent; the row and table are closed after both optional parts.
                abstractForm.Append(WebLayoutHelper.TableOpen(Table_LineSeparator_ContextHelp_Container(), "LanviRaTable_Invisible"));
                abstractForm.Append(WebLayoutHelper.TableRowOpen());

                // ShouldGenerateLineSeparatorUserControl() is checked here and again inside
                // GenerateLineSeparatorHiddenAbstractForm, which returns null when it is false;
                // StringBuilder.Append with a null string appends nothing.
                if (ShouldGenerateLineSeparatorUserControl())
                {
                    abstractForm.Append(GenerateLineSeparatorHiddenAbstractForm());
                }

                if (IsScannersEnabled())
                {
                    // Whatever GetAbstractPopOverControls returns is placed inside the open row,
                    // so it must fit there for the final string to parse.
                    abstractForm.Append(GetAbstractPopOverControls());
                }

                abstractForm.Append(WebLayoutHelper.TableRowClose());
                abstractForm.Append(WebLayoutHelper.TableClose());

                // The assembled string is parsed as a whole document, so it needs exactly one root
                // element, which is the container table opened above.
                XmlDocument documentTmp = new XmlDocument();

                documentTmp.InnerXml = abstractForm.ToString();

                XmlNode newNode = xmlDocument.ImportNode(documentTmp.DocumentElement, true);
                ReplaceNode(xpath, newNode, xmlDocument);
            }
        }

        // Parses each string in htmlFormSections into its own document, imports it, and appends it
        // as the new last child of the layout root, in collection order. Each string must be one
        // well-formed XML element, and an empty collection leaves the document unchanged. Nothing
        // is replaced or checked for existing content, so calling this twice appends the sections
        // twice.
        private void UpdateHtmlFormSections(XmlDocument xmlDocument)
        {
            foreach (string section in htmlFormSections)
            {
                XmlDocument documentTmp = new XmlDocument();

                documentTmp.InnerXml = section;

                XmlNode newNode = xmlDocument.ImportNode(documentTmp.DocumentElement, true);
                xmlDocument.DocumentElement.AppendChild(newNode);
            }
        }

        // Swaps the first node matching xpath, in document order, for newNode, which must already
        // belong to xmlDocument. The caller must make sure a match exists: SelectSingleNode
        // returns null when nothing matches, and the ParentNode access then throws
        // NullReferenceException.
        private static void ReplaceNode(XPathExpression xpath, XmlNode newNode, XmlDocument xmlDocument)
        {
            XmlNode oldNode = xmlDocument.SelectSingleNode(xpath.Expression);
            oldNode.ParentNode.ReplaceChild(newNode, oldNode);
        }

        // Deletes the first node matching xpath from its parent. Like ReplaceNode, it needs a
        // match to exist, and both update methods check for one before calling it.
        private static void RemoveNode(XPathExpression xpath, XmlDocument xmlDocument)
        {
            XmlNode oldNode = xmlDocument.SelectSingleNode(xpath.Expression);
            oldNode.ParentNode.RemoveChild(oldNode);
        }

    }
}
