/*
 * Fills the placeholders of an abstract web form XML document from this designer node and its
 * children. UpdateChildrenContentAbstractForm rebuilds the table named ContentTable with one row
 * per child that can render abstract content. UpdateConditionalConfirmAbstractForm and
 * UpdateHiddenItemsAbstractForm each look for a textblock placeholder. They either remove it, or
 * build markup as text, parse it into a separate XmlDocument, import it and swap it in. Each of
 * the three update methods throws WebPanelDesignerException with Constants.GeneralError when its
 * placeholder is absent, so the template must always contain all three. The only inputs are the
 * node tree and the document passed in.
 */
using System;
using System.Text;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Udm;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using System.Xml.XPath;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, ControlDef and MethodDef attribute pairs a key with a visibility and a
    // second name, and some carry further flags. Names such as
    // SELDAZOFilterValuesSDT_{InternalName} hold a braced placeholder. The NodeDefinition
    // attribute names the node WebForm and uses Title as its caption property.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridConfiguration", VariableVisibilityType_Enum.Public, "GridConfiguration")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Session")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Guid")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("OutFile")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle")]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}")]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Public, "ModalWindowOrigin")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Public, "ModalEventReturnValues")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, "SavedGridView")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWebComponent", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWindow", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "ContextHelpUserControl")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl")]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ConditionalConfirmDialog", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "PopOver_WC")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "PopOver_UC")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "PopOver_Section")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ModalEventProgramName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    //METHODS
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalWindowCloseEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogOK", MethodType_Enum.Global, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogCancel", MethodType_Enum.Global, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", MethodType_Enum.Global, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", MethodType_Enum.Global, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", MethodType_Enum.Global, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes", MethodType_Enum.Global, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", MethodType_Enum.Global, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", MethodType_Enum.Global, MethodVisibilityType_Enum.Protected, "Start", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", MethodType_Enum.Global, MethodVisibilityType_Enum.Protected, "Refresh", false)]
    public partial class WebFormNode : BaseDesignerRootNode,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator,
        ISelectWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
        Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview,
        IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        IPopOverGenerator,
        IForm
    {
        #region IAbstractWebFormGenerator Members - Abstract Forms
        // The rows are built from this node's children in enumeration order, and only children
        // implementing IAbstractWebFormGenerator contribute; the rest are skipped. For example,
        // with three children of which the first and third implement the interface, the table ends
        // up with exactly two rows, each wrapping one child's content in a single cell. If no
        // child qualifies, the table's content is set to an empty string and it keeps no rows.
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
        {
            // The compiled expression is used only for its Expression string, which is passed both
            // to SelectSingleNode and to ReplaceNode. With the leading // the whole document is
            // searched, and SelectSingleNode returns the first match.
            XPathExpression expression = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
            XmlNode tableWrapper = xmlDocument.SelectSingleNode(expression.Expression);
            // A missing ContentTable stops generation before anything in the document is changed.
            if (tableWrapper == null)
                throw new WebPanelDesignerException(Constants.GeneralError);
            StringBuilder stringBuilder = new StringBuilder();
            foreach (BaseDesignerNode c in this)
            {
                if (c is IAbstractWebFormGenerator)
                {
                    stringBuilder.AppendLine("<tr>");
                    stringBuilder.AppendLine("<td>");
                    // The child's content is appended as raw text. It must be a well-formed XML
                    // fragment, because the InnerXml setter below parses the whole string and
                    // throws XmlException otherwise.
                    stringBuilder.Append(((IAbstractWebFormGenerator)c).GetAbstractFormContent(webFormPart));
                    stringBuilder.AppendLine("</td>");
                    stringBuilder.AppendLine("</tr>");

                }
            }
            // Assigning InnerXml discards every child the template table had and keeps only the
            // generated rows.
            tableWrapper.InnerXml = stringBuilder.ToString();
            ReplaceNode(expression, tableWrapper, xmlDocument);
        }

        // Returns markup only when HasConditionalConfirm reports true, built from the child named
        // ConditionalConfirmDialog. Otherwise it returns null, which the caller reads as a request
        // to remove the placeholder.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateConditionalConfirmHiddenAbstractForm()
        {
            if (HasConditionalConfirm() == true)
            {
                StringBuilder stringBuilder = new StringBuilder();
                BuildModalConditionalConfirmHiddenControl(stringBuilder, GetChildByName("ConditionalConfirmDialog"));
                return stringBuilder.ToString();
            }
            return null;
        }

        // The content is generated before the placeholder check, but the check still runs whenever
        // no confirm is needed. A template without the ConditionalConfirm textblock therefore
        // fails even for forms that would have removed it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
        {
            string generationContent = GenerateConditionalConfirmHiddenAbstractForm();
            XPathExpression expression = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");

            // SelectNodes is used here only to count matches. Zero matches is an error, and more
            // than one is not rejected.
            if (xmlDocument.SelectNodes(expression.Expression).Count == 0)
            {
                throw new WebPanelDesignerException(Constants.GeneralError);
            }

            // Both null and an empty string lead to removal, so an empty build result behaves the
            // same as having no conditional confirm.
            if (string.IsNullOrEmpty(generationContent))
            {
                RemoveNode(expression, xmlDocument);
            }
            else
            {
                XmlDocument document = new XmlDocument();
                // Parsing into a fresh document requires the generated markup to have exactly one
                // root element. Text with two top-level elements, or none, throws at this
                // assignment.
                document.InnerXml = generationContent;
                // ImportNode with deep set to true copies the root and all its descendants into
                // xmlDocument. Inserting the node from the temporary document directly would fail,
                // because a node can only be inserted into the document that owns it.
                XmlNode toReplaceNode = xmlDocument.ImportNode(document.DocumentElement, true);
                ReplaceNode(expression, toReplaceNode, xmlDocument);
            }
        }

        // Hidden items are needed when either the default pop-over is in use or an add-item
        // control exists. Because of the short-circuit, the control query is skipped when
        // UseDefaultPopOver already returns true.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldGenerateHiddenItemsAbstractForm()
        {
            return UseDefaultPopOver() || ContainsSELDAZOControlWithAddItem();
        }

        // Scans every ControlInfo element returned by SelectElements and stops at the first match.
        // A control counts only if it is SELDAZOTabs or SELDAZOListView and has AddItemEnabled set
        // to true. For example, a ListView with AddItemEnabled false and a Tabs control with it
        // true gives true. Other control types never count, whatever their flag, and an empty
        // selection gives false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ContainsSELDAZOControlWithAddItem()
        {
            return SelectElements<ControlInfoNode>("//ControlInfo").Any(c =>
                (c.Type == ControlType_Enum.SELDAZOTabs || c.Type == ControlType_Enum.SELDAZOListView) &&
                c.AddItemEnabled == true
            );
        }

        // Follows the same check, remove-or-replace order as the conditional confirm update. The
        // replacement is an invisible table holding pop-over controls and, when needed, a modal
        // window row. Both conditions tested by ShouldGenerateHiddenItemsAbstractForm are
        // evaluated again below to decide which parts to emit, so each query can run twice per
        // call.
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
        {
            XPathExpression expression = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");

            if (xmlDocument.SelectNodes(expression.Expression).Count == 0)
            {
                throw new WebPanelDesignerException(Constants.GeneralError);
            }

            // When neither part is needed, the placeholder is removed and no table is built.
            if (!ShouldGenerateHiddenItemsAbstractForm())
            {
                RemoveNode(expression, xmlDocument);
                return;
            }

            StringBuilder stringBuilder = new StringBuilder();
            // The table is opened here with the LanviRaTable_Invisible class and the child named
            // Table_LineSeparator_ContextHelp_Container. The literal closing tag appended below
            // must stay paired with this opening, or parsing fails.
            stringBuilder.Append(GetTableStart(GetChildByName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));

            // The pop-over controls are written first and the modal window row second. This fixes
            // their order in the generated table.
            if (UseDefaultPopOver())
            {
                stringBuilder.Append(GetAbstractPopOverControls());
            }

            // Unlike the pop-over controls, the modal window markup is wrapped here in its own row
            // and cell, so it sits as a single cell inside the invisible table.
            if (ContainsSELDAZOControlWithAddItem())
            {
                stringBuilder.Append("<tr><td>");
                // The modal window and its web component are taken from the children named
                // ModalWindow and ModalWebComponent, and both are rendered into the same cell.
                BuildModalWindowHiddenControl(stringBuilder, GetChildByName("ModalWindow"), GetChildByName("ModalWebComponent"));
                stringBuilder.Append("</td></tr>");
            }

            stringBuilder.Append("</table>");

            XmlDocument document = new XmlDocument();
            // The opening tag, the optional parts and the closing tag must together form one
            // well-formed root element. Otherwise this assignment throws before the placeholder is
            // touched.
            document.InnerXml = stringBuilder.ToString();

            XmlNode toReplaceNode = xmlDocument.ImportNode(document.DocumentElement, true);
            // The imported table replaces the HiddenItems textblock that the same expression
            // located above.
            ReplaceNode(expression, toReplaceNode, xmlDocument);
        }

        #endregion
    }
}
