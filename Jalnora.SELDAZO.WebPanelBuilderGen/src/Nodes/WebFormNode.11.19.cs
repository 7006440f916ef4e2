/*
 * Rewrites a master-page XmlDocument for the web form's abstract layout. It finds marker elements
 * by XPath on their controlName attribute and swaps them for generated content. Most update
 * methods follow the same path. They build an XPath expression and throw WebPanelDesignerException
 * when the marker is absent. They then either hand the marker to ReplaceInnerXML, or parse
 * generated markup, import it into the target document and pass it to SetNewXml. Which sections
 * get content depends on node state read here: NeedErrorView, UseResponsiveLayout,
 * HasConditionalConfirm and HasPopOverControls.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Text;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception.Strings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Texts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Block;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Column;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Data;
using Jalnora.SELDAZO.WebPanelBuilderGen.Forms.StrongTyped;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Utils.Helper;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Gradient;
using LanviRa.WebPreview;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attribute list declares the methods, controls and variables this node contributes, each
    // pairing a key with a generated name or event. Keys looked up below through rN and Method,
    // such as ButtonConfirmYes, Section_CondConf_Dialog and ConfirmYes, are declared here. Some
    // variable names carry an {InternalName} token, for example MultipleFilterItem_{InternalName},
    // while others such as GridColumn are fixed.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    
    [MethodDef("PopOverClearComponent", MethodType_Enum.Sub, MethodVisibilityType_Enum.WebPanelComponentsCode, "PopOver_UC.ClearComponent")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Sub, MethodVisibilityType_Enum.WebPanelComponentsCode, "PopOver_UC.ActivateComponent")]
    [MethodDef("OpenPage", MethodType_Enum.MainMethod_Sub, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.WebPanelMainObjects, "MultipleFilterItem_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.WebPanelMainObjects, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.WebPanelMainObjects, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl")]
    [MethodDef("UserWizardConfirm", MethodType_Enum.MainMethod_Sub, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'")]
    [MethodDef("RefreshPage", MethodType_Enum.MainMethod_Sub, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.MainMethod_Sub, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.WebPanelPrivateCode, "'ConfirmNo'")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Sub, MethodVisibilityType_Enum.WebPanelPrivateCode, "GlobalEvents.SELDAZO_WizardConfirm")]
    [MethodDef("ConfirmYes", MethodType_Enum.Sub, MethodVisibilityType_Enum.WebPanelPrivateCode, "'ConfirmYes'")]
    [MethodDef("Start", MethodType_Enum.Sub, MethodVisibilityType_Enum.WebPanelComponentsCode, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Sub, MethodVisibilityType_Enum.WebPanelComponentsCode, "Refresh", false)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo")]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes")]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog")]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable")]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner")]
    
    
    [VariableDef("GridColumn", VariableVisibilityType_Enum.WebPanelMainObjects, "GridColumn")]
    [VariableDef("Message", VariableVisibilityType_Enum.WebPanelMainObjects, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.WebPanelMainObjects, "TrnContext", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ClientSideLevel, "MultiRowCurrentIndex")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.ClientSideLevel, "InCollection")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.WebPanelMainObjects, "TrnContextAtt", false)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.WebPanelMainObjects, "GridStateFilterValue")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.WebPanelMainObjects, "ServerDateVariable")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.WebPanelMainObjects, "GridStateKey")]
    [VariableDef("GridState", VariableVisibilityType_Enum.ClientSideLevel, "GridState")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.WebPanelMainObjects, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.WebPanelMainObjects, "ConfirmationRequired")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ClientSideLevel, "ConfirmationSubId")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.ClientSideLevel, "ActivityList")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.ClientSideLevel, "ActivityListItem")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.WebPanelMainObjects, "ConfirmMessage")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ClientSideLevel, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.WebPanelMainObjects, "LineSeparatorControlsListItem")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ClientSideLevel, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.WebPanelMainObjects, "ControlsListItem")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.WebPanelMainObjects, "ServerNowVariable")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.WebPanelMainObjects, "GridColumns")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.WebPanelMainObjects, "CurrentColumn")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.WebPanelMainObjects, "FoundColumn")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.WebPanelMainObjects, "PopOverControlsItem")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.WebPanelMainObjects, "PopOverSelectedUrl")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TableConditionalConfirm")]
    [VariableDef("Window", VariableVisibilityType_Enum.WebPanelMainObjects, "Window", false)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.WebPanelMainObjects, "GridColumnSelectedByDefault")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.WebPanelMainObjects, "AttributeName")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.WebPanelMainObjects, "ColumnTitle")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.WebPanelMainObjects, "WizardItemInCollection")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.WebPanelMainObjects, "WizardItemIndex")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.WebPanelMainObjects, "WizardMainSDT")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.WebPanelMainObjects, "WizardData")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.WebPanelMainObjects, "WizardStepCompleted")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.WebPanelMainObjects, "PopOverControls")]

    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator,
        IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue,
        IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        /// <summary>
        /// NoInlining stops the JIT from folding this method into its caller, so it keeps its own
        /// stack frame; every method below carries the same attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
        {
            // When no error view is needed the method returns without touching the document, so
            // the SELDAZOErrorViewer marker is neither checked nor replaced.
            if (NeedErrorView)
            {
                // The expression matches an errorviewer element anywhere in the document by its
                // controlName attribute, and the same expression serves both the existence check
                // and the replacement.
                XPathExpression xpathToErrorViewMarker = GetXPathNavigable("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");

                // The master page must contain the SELDAZOErrorViewer marker, or the design stops
                // with an explicit error rather than silently dropping error display.
                if (ExistNavigableDocument(xmlDocument, GatherItems(xpathToErrorViewMarker)) == 0)
                {
                    throw new WebPanelDesignerException(Messages.ErrorViewerInMasterNotFound());
                }

                ReplaceInnerXML(xpathToErrorViewMarker, xmlDocument);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
        {
            // Children render into the table whose controlName is ContentTable; GetNode yields
            // null when no such table exists, and that is turned into an explicit designer error.
            XPathExpression markerXPNav = GetXPathNavigable("//table[@controlName=\"ContentTable\"]");
            XmlNode nodeContentTable = GetNode(xmlDocument, GatherItems(markerXPNav));
            if (nodeContentTable == null)
            {
                throw new WebPanelDesignerException(Messages.ContentTableInMasterNotFound());
            }
            StringBuilder stringBuilder = new StringBuilder();
            // Child nodes are visited in their stored order, so the generated blocks follow the
            // tree order; children that do not implement IAbstractWebFormGenerator contribute
            // nothing.
            foreach (BaseDesignerNode baseNode in Nodes)
            {
                if (baseNode is IAbstractWebFormGenerator)
                {
                    // Each child's output gets its own div, with a row wrapper inside it when
                    // responsive layout is on. Example: two generating children with
                    // UseResponsiveLayout true yield IDivBegin, DIVRowStart, child one, DIVRowEnd,
                    // IDivEnd, then the same five pieces for child two.
                    stringBuilder.Append(IDivBegin());
                    if (UseResponsiveLayout)
                        stringBuilder.Append(DIVRowStart());
                    // Every child receives the same webFormPart that was passed to this method.
                    stringBuilder.Append(((IAbstractWebFormGenerator)baseNode).GenerateAbstractForm(webFormPart));
                    if (UseResponsiveLayout)
                        stringBuilder.Append(DIVRowEnd());
                    stringBuilder.Append(IDivEnd());
                }
            }
            // The whole concatenation becomes the table's inner text, and the updated node is then
            // written back at the marker through SetNewXml; with no generating children the text
            // is empty.
            ReplaceInnerText(nodeContentTable, stringBuilder.ToString());
            SetNewXml(markerXPNav, nodeContentTable, xmlDocument);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateConditionalConfirmHiddenAbstractForm()
        {
            // Returns null when there is no conditional confirm, which the caller takes as the
            // signal to clear the marker instead of inserting markup.
            if (HasConditionalConfirm())
            {
                ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

                StringBuilder sb = new StringBuilder();
                // The resolved names of the confirm table, dialog sections, hidden actions table
                // and Yes/No buttons are passed in one positional call, together with the
                // ConfirmMessage property and the ConfirmYes and ConfirmNo method names.
                // ConfirmMessage is cast to string, so a null value passes through as null, while
                // a non-string value throws InvalidCastException.
                sb.Append(GenDynamicVarsScriptVariablesAssignments(
                                rN("TableConditionalConfirm"),
                                rN("Section_CondConf_Dialog"),
                                rN("Section_CondConf_DialogInner"),
                                (string)GetProperty("ConfirmMessage"),
                                rN("Confirm_Hidden_ActionsTable"),
                                rN("ButtonConfirmYes"),
                                rN("ButtonConfirmNo"),
                                Method("ConfirmYes"),
                                Method("ConfirmNo")));

                return sb.ToString();
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
        {
            // The markup is generated before the marker check, so a missing ConditionalConfirm
            // marker still throws even when there is nothing to insert.
            var generated = GenerateConditionalConfirmHiddenAbstractForm();
            XPathExpression markerXPNav = GetXPathNavigable("//textblock[@controlName=\"ConditionalConfirm\"]");
            if (ExistNavigableDocument(xmlDocument, GatherItems(markerXPNav)) == 0)
            {
                throw new WebPanelDesignerException(Messages.ErrorOnUpdatingNotFound("ConditionalConfirmation"));
            }
            // Both null and an empty string fall to the else branch, which clears the marker
            // through ReplaceInnerXML.
            if (!String.IsNullOrEmpty(generated))
            {
                XmlDocument newDoc = new XmlDocument();
                // Assigning InnerXml parses the generated text and needs well-formed XML with a
                // single root element; otherwise an XmlException propagates to the caller.
                newDoc.InnerXml = generated;
                // A node owned by newDoc cannot be inserted into xmlDocument directly, so a deep
                // ImportNode first copies it, with all descendants, into the target document.
                XmlNode node = xmlDocument.ImportNode(newDoc.DocumentElement, true);
                SetNewXml(markerXPNav, node, xmlDocument);
            }
            else
            {
                ReplaceInnerXML(markerXPNav, xmlDocument);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldGenerateHiddenItemsAbstractForm()
        {
            // Hidden items are produced only for pop-over controls, so this flag alone decides
            // whether the hidden container is built.
            return HasPopOverControls;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
        {
            // The marker is checked first, so a master page without the HiddenItems textblock
            // fails even when no hidden items would be generated.
            XPathExpression markerXPNav = GetXPathNavigable("//textblock[@controlName=\"HiddenItems\"]");
            if (ExistNavigableDocument(xmlDocument, GatherItems(markerXPNav)) == 0)
            {
                throw new WebPanelDesignerException(Messages.ErrorOnUpdatingNotFound("HiddenItems"));
            }
            else if (!ShouldGenerateHiddenItemsAbstractForm())
            {
                // With no pop-over controls the marker goes through ReplaceInnerXML and no
                // container div is emitted.
                ReplaceInnerXML(markerXPNav, xmlDocument);
                return;
            }
            StringBuilder sb = new StringBuilder();
            // The container takes the resolved name of Table_LineSeparator_ContextHelp_Container
            // as its id and the LanviRaTable_Invisible class, and it encloses the pop-over markup.
            sb.Append(String.Format("<div id=\"{0}\" class=\"{1}\">", rN("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));
            if (HasPopOverControls)
                sb.Append(GetAbstractPopOverControls());
            sb.Append("</div>");
            // As in the conditional-confirm path, the built string is parsed, deep-imported into
            // the target document and placed at the marker via SetNewXml; the outer div supplies
            // the single root element the parse requires.
            XmlDocument newDoc = new XmlDocument();
            newDoc.InnerXml = sb.ToString();
            XmlNode node = xmlDocument.ImportNode(newDoc.DocumentElement, true);
            SetNewXml(markerXPNav, node, xmlDocument);
        }
    }
}
