/*
 * Represents a web panel's form inside the designer tree and produces most of what the panel
 * generator needs from it. The class first pins the form part, and its abstract form, to the web
 * target. It then builds and rearranges the form's XML layout from the user-or-default layout
 * object: loading its content, placing the header, title and content table, and detaching data
 * providers. It also translates the form into HTML for preview and translation. Finally it emits
 * variable definitions and code lines into StringBuilders for events and controls. Most methods
 * read the same shared state: UserAndDefaultWebFormLayoutObject, WebFormContent, Part and
 * ConditionEvaluation.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Exceptions;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.UserControl;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Layout;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Architecture.UI.Framework.Explorer;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.CommonViews;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Explorer;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.LayoutItems;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.GeneralSettings;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.ActivityLog;
using Jalnora.SELDAZO.Common.WorkWithHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.HTML;
using Jalnora.SELDAZO.Common.HTML.Js;
using Jalnora.SELDAZO.Common.HTML.Css;
using Jalnora.SELDAZO.Common.Helpers.Wizard;
using Jalnora.SELDAZO.Common.Helpers.Wizard.WizardCompilationConditions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.SecurityWrappers;
using Jalnora.GXplorer.Common.Helpers.Hyperlink;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, ControlDef and MethodDef attribute on the class pairs a key, its first
    // argument, with a visibility and a generated name. Methods further down carry attributes with
    // the same key, such as PopOverActivateComponent, ModalWindow or GlobalWizardConfirm. Names
    // containing {InternalName} line up with the per-data-view names that GetVariablesDefinition
    // builds. There the placeholder becomes the data view's InternalName; a view named Grid1, for
    // example, yields SELDAZOFilterValuesSDT_Grid1.
    [VariableDefAttribute("ActivityList"                , VariableVisibilityType_Enum.Private     , "ActivityList", true)]
    [VariableDefAttribute("TrnContext"                  , VariableVisibilityType_Enum.LocalVariable, "TrnContext", false)]
    [VariableDefAttribute("Message"                     , VariableVisibilityType_Enum.LocalVariable, "Message", false)]
    [VariableDefAttribute("TrnContextAtt"               , VariableVisibilityType_Enum.LocalVariable, "TrnContextAtt", false)]
    [VariableDefAttribute("GridState"                   , VariableVisibilityType_Enum.Private     , "GridState", true)]
    [VariableDefAttribute("GridStateKey"                , VariableVisibilityType_Enum.LocalVariable, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem"        , VariableVisibilityType_Enum.LocalVariable, "LineSeparatorControlsListItem", true)]
    [VariableDef("Guid")]
    [VariableDefAttribute("MultiRowCurrentIndex"        , VariableVisibilityType_Enum.Private     , "MultiRowCurrentIndex", true)]
    [VariableDefAttribute("Window"                      , VariableVisibilityType_Enum.LocalVariable, "Window", false)]
    [VariableDefAttribute("InCollection"                , VariableVisibilityType_Enum.Private     , "InCollection", true)]
    [VariableDefAttribute("GridStateFilterValue"        , VariableVisibilityType_Enum.LocalVariable, "GridStateFilterValue", true)]
    [VariableDefAttribute("WizardItemIndex"             , VariableVisibilityType_Enum.LocalVariable, "WizardItemIndex", true)]
    [VariableDefAttribute("WizardItemInCollection"      , VariableVisibilityType_Enum.LocalVariable, "WizardItemInCollection", true)]
    [VariableDefAttribute("SavedGridView"               , VariableVisibilityType_Enum.LocalVariable, "SavedGridView", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDefAttribute("ServerNowVariable"           , VariableVisibilityType_Enum.LocalVariable, "ServerNowVariable", true)]
    [VariableDefAttribute("ServerDateVariable"          , VariableVisibilityType_Enum.LocalVariable, "ServerDateVariable", true)]
    [VariableDefAttribute("WizardData"                  , VariableVisibilityType_Enum.LocalVariable, "WizardData", true)]
    [VariableDefAttribute("WizardMainSDT"               , VariableVisibilityType_Enum.LocalVariable, "WizardMainSDT", true)]
    [VariableDefAttribute("StepCompleted"               , VariableVisibilityType_Enum.LocalVariable, "WizardStepCompleted", true)]
    [VariableDefAttribute("LineSeparatorControlsList"   , VariableVisibilityType_Enum.Private     , "LineSeparatorControlsList", true)]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.LocalVariable, "ControlsListItem", true)]
    [VariableDefAttribute("GridColumn"                  , VariableVisibilityType_Enum.LocalVariable, "GridColumn", true)]
    [VariableDefAttribute("ColumnTitle"                 , VariableVisibilityType_Enum.LocalVariable, "ColumnTitle", true)]
    [VariableDefAttribute("SelectedByDefault"           , VariableVisibilityType_Enum.LocalVariable, "GridColumnSelectedByDefault", true)]
    [VariableDefAttribute("ConfirmationRequired"        , VariableVisibilityType_Enum.LocalVariable, "ConfirmationRequired", true)]
    [VariableDefAttribute("ActivityListItem"            , VariableVisibilityType_Enum.Private     , "ActivityListItem", true)]
    [VariableDefAttribute("ConfirmationSubId"           , VariableVisibilityType_Enum.Private     , "ConfirmationSubId", true)]
    [VariableDefAttribute("ContextualHelpControlsList"  , VariableVisibilityType_Enum.Private     , "ControlsList", true)]
    [VariableDefAttribute("ConfirmMessage"              , VariableVisibilityType_Enum.LocalVariable, "ConfirmMessage", true)]
    [VariableDefAttribute("AttributeName"               , VariableVisibilityType_Enum.LocalVariable, "AttributeName", true)]
    [VariableDefAttribute("PopOverControlsSDT"          , VariableVisibilityType_Enum.LocalVariable, "PopOverControls", true)]
    [VariableDefAttribute("PopOverControlsSDTItem"      , VariableVisibilityType_Enum.LocalVariable, "PopOverControlsItem", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDefAttribute("SELDAZOFilterValuesSDTItem"      , VariableVisibilityType_Enum.LocalVariable, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDefAttribute("MultipleFilterItem"          , VariableVisibilityType_Enum.LocalVariable, "MultipleFilterItem_{InternalName}", true)]
    [VariableDefAttribute("SELDAZOFilterValuesSDT"          , VariableVisibilityType_Enum.LocalVariable, "SELDAZOFilterValuesSDT_{InternalName}", true)]    
    [VariableDefAttribute("GridConfiguration"           , VariableVisibilityType_Enum.LocalVariable, "GridConfiguration", true)]
    [VariableDefAttribute("CurrentColumn"               , VariableVisibilityType_Enum.LocalVariable, "CurrentColumn", true)]
    [VariableDefAttribute("GridColumns"                 , VariableVisibilityType_Enum.LocalVariable, "GridColumns", true)]
    [VariableDefAttribute("PopOverSelectedUrl"          , VariableVisibilityType_Enum.LocalVariable, "PopOverSelectedUrl", true)]
    [VariableDefAttribute("ModalEventReturnValues"      , VariableVisibilityType_Enum.LocalVariable, "ModalEventReturnValues", true)]
    [VariableDefAttribute("ModalEventProgramName"       , VariableVisibilityType_Enum.LocalVariable, "ModalEventProgramName", true)]
    [VariableDefAttribute("ModalWindowOrigin"           , VariableVisibilityType_Enum.LocalVariable, "ModalWindowOrigin", true)]
    [VariableDefAttribute("FoundColumn"                 , VariableVisibilityType_Enum.LocalVariable, "FoundColumn", true)]

    [ControlDefAttribute("PopOverWebComponent"          , ControlType_Enum.Private     , ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDefAttribute("PopOverUserControlName"       , ControlType_Enum.Private     , ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDefAttribute("ModalWindow"                  , ControlType_Enum.Private     , ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [ControlDefAttribute("ModalWebComponent"            , ControlType_Enum.Private     , ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
    [ControlDefAttribute("LineSeparatorUserControl"     , ControlType_Enum.Private     , ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDefAttribute("ConditionalConfirmDialog"     , ControlType_Enum.Private     , ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
    [ControlDefAttribute("ContextHelpUserControl"       , ControlType_Enum.Private     , ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDefAttribute("PopOverSection"               , ControlType_Enum.Private     , ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Private     , ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]

    [MethodDefAttribute("Refresh"                      , MethodType_Enum.Subroutine         , MethodVisibilityType_Enum.Protected, "Refresh", false)]
    [MethodDefAttribute("Start"                        , MethodType_Enum.Subroutine         , MethodVisibilityType_Enum.Protected , "Start", false)]
    [MethodDefAttribute("OpenPage"                     , MethodType_Enum.GeneratedEvent     , MethodVisibilityType_Enum.GeneratedEvent, "'U_OpenPage'", false)]
    [MethodDefAttribute("StartPage"                    , MethodType_Enum.GeneratedEvent     , MethodVisibilityType_Enum.GeneratedEvent, "'U_StartPage'", false)]
    [MethodDefAttribute("ModalWindowCloseEvent"        , MethodType_Enum.Subroutine         , MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
    [MethodDefAttribute("TransactionConfirmedGlobalEvent"   , MethodType_Enum.Subroutine    , MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDefAttribute("ModalCancelledGlobalEvent"         , MethodType_Enum.Subroutine    , MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDefAttribute("ConfirmDialogCancel"           , MethodType_Enum.Subroutine         , MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDefAttribute("ConfirmDialogOK"               , MethodType_Enum.Subroutine         , MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDefAttribute("ConfirmNo"                     , MethodType_Enum.Subroutine         , MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDefAttribute("ConfirmYes"                    , MethodType_Enum.Subroutine         , MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDefAttribute("PopOverActivateComponent"      , MethodType_Enum.Subroutine         , MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
    [MethodDefAttribute("PopOverClearComponent"         , MethodType_Enum.Subroutine         , MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
    [MethodDefAttribute("GlobalWizardConfirm"           , MethodType_Enum.Subroutine         , MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDefAttribute("UserWizardConfirm"             , MethodType_Enum.GeneratedEvent     , MethodVisibilityType_Enum.GeneratedEvent, "'U_WizardConfirm'", true)]
    [MethodDefAttribute("RefreshPage"                   , MethodType_Enum.GeneratedEvent     , MethodVisibilityType_Enum.GeneratedEvent, "'U_RefreshPage'", false)]

    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
    public class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator
            , IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
            , IPopOverGenerator , IForm //for designer execution events
    {
        // Runs the base actualization first, then does three form-specific steps in order: wizard
        // compilation conditions, creation of the context help part, and forcing the part flags.
        // The flag step leaves the form and its abstract form marked for web output only; tablet,
        // smart device and adaptive output are all switched off each time the node is actualized.
        public override void Actualize(ModelActualizer actualizer)
        {
            base.Actualize(actualizer);

            // Wizard compilation conditions are pulled from the part only when the module's wizard
            // generation setting is on. The direct cast assumes Part is a WebFormPart here.
            if(Module.WizardGenConfiguration.WizardGeneration)
            {
                WizardGenerationHelper.ExtractWizardCompilationConditionsFromPart((WebFormPart)Part, GetKBModel());
            }
            // The returned part is discarded; the call matters only because it makes the context
            // help part exist before later steps look for it.
            ModuleImplementation.ObjectNodes.GetNodePart(typeof(ControlContextHelpNode)); //Articial part creation
            // The as-cast yields null for any other part type, in which case neither the form nor
            // its abstract form is touched.
            WebFormPart myPart = Part as WebFormPart;
            if (myPart != null)
            {
                if (myPart != null)
                {
                    myPart.WebType = true;
                    myPart.TabletType = false;
                    myPart.SmartDevicesType = false;
                    myPart.AdaptiveType = false;
                }
                // The abstract form is optional; when present it receives the same web-only flags
                // so both forms agree on their target.
                WebFormPart abstractPart = myPart.AbstractForm;
                if (abstractPart != null)
                {
                    abstractPart.WebType = true;
                    abstractPart.TabletType = false;
                    abstractPart.SmartDevicesType = false;
                    abstractPart.AdaptiveType = false;
                }
            }
        }

        // CheckLayoutPartObject runs before LayoutPart is read so the layout part object is in
        // place; the getter and setter below share that precondition.
        public string GetWebPanelTemplateName()
        {
            CheckLayoutPartObject();
            return LayoutPart.WebPanelTemplateName;
        }

        public void SetWebPanelTemplateName(string name)
        {
            CheckLayoutPartObject();
            LayoutPart.WebPanelTemplateName = name;
        }

        public Guid GetLastModificationGuid()
        {
            return LastModificationGuid;
        }

        public override void SetAlwaysGenerate()
        {
            // do not change always generate flag
        }

        #region IMethodsGenerator

        // Reports zero duplicates without reading allActions or writing to totalSizeCalculator, so
        // this node adds nothing to the duplicate action check.
        public int CheckForDuplicates(Dictionary<string, Dictionary<string, ActionDefinition>> allActions, StringBuilder totalSizeCalculator)
        {
            return 0;
        }

        #endregion IMethodsGenerator


        #region IWebFormGenerator

        // Returns null rather than throwing when Part is not a WebFormPart; several methods pass
        // this straight into GetCleanedAbstractLayout.
        public WebFormPart WebForm
        {
            get
            {
                return Part as WebFormPart;
            }
        }

        public void AppendGlobalConfirmAction(StringBuilder codeBuilder)
        {
            CommonGenerationHelpers.Actions.AppendConfirmActionWebForm(codeBuilder, GetGenerationModel(), this.GlobalStyleForInvokeKBObjects);
        }

        // The answer depends only on whether a layout object exists: with one, headerID is
        // whatever the layout reports for the Header element and the result is true; without one,
        // headerID is empty and the result is false.
        public bool HasHeader(out string headerID)
        {
            WebPanelLayout layout = null;
            if (UserAndDefaultWebFormLayoutObject != null)
            {
                // The layout wrapper combines the layout object with the cleaned abstract layout
                // of this form, the same pairing used by every WebPanelLayout built in this class.
                layout = new WebPanelLayout(UserAndDefaultWebFormLayoutObject, GetCleanedAbstractLayout(WebForm));

                headerID = layout.GetElementGuid(SELDAZOViewElement.Header);
                return true;
            }
            else
            {
                headerID = string.Empty;
                return false;
            }
        }

        // Declines every guid: the out node is always null and the result always false, so this
        // form never supplies alternative section content.
        public bool TryGetAlternativeWebFormContentForSectionDefinition(Guid guid, out System.Xml.XmlNode node)
        {
            node = null;
            return false;
        }

        #endregion IWebFormGenerator

        // Builds a fresh node for the given part type from the model and swaps it in for
        // replacedNode under parentNode; UpdateGlobalContentTable uses it to reset the content
        // table.
        public static void ReplaceNodeByPartName(KBModel model, BaseDesignerNode parentNode, BaseDesignerNode replacedNode, PartType partType)
        {
            BaseDesignerNode replacementNode = GetNode(model, partType);
            ReplaceNode(parentNode, replacedNode, replacementNode);
        }

        // Swaps replacedNode for a ControlCustomContentNode that points at a layout file. The KB
        // object is found by a fixed GUID, turned into a reference with version 0, and resolved
        // through LayoutObjectCache to get its LayoutFileName. Does nothing when either node is
        // null.
        private void ReplaceAbstractLayoutNode(BaseDesignerNode parentNode, BaseDesignerNode replacedNode)
        {
            if (parentNode != null && replacedNode != null)
            {
                // Look up KBObject for the Custom Content layout
                Guid layoutGuid = Guid.Parse("05292097-325e-40e9-aaea-2ea61a96d2a2");
                KBObject abstractlayoutKBObject = KBObject.Get(this.Model, layoutGuid);
                KBObjectReference abstractLayoutReference = new KBObjectReference(abstractlayoutKBObject.GUID, 0);
                if (abstractLayoutReference != null)
                {
                    EntityKey layoutKey = abstractLayoutReference.EntityKey;
                    // Convert into a Layout Object - this is what we need to associate to the Abstract Layout Tag
                    LayoutObject abstractLayoutObject = LayoutObjectCache.GetLayoutObject(layoutKey, (KBModel)Model);
                    string fileName = abstractLayoutObject.LayoutFileName;
                    // Now create another second copy of this node for the Abstract Layout
                    ControlCustomContentNode newContentNode = new ControlCustomContentNode(Model, fileName);
                    // Make it replace the first node
                    ReplaceNode(parentNode, replacedNode, newContentNode);
                }
            }
        }

        // Used when there is no concrete layout object to take the header from. It takes the first
        // non-abstract layout in the hierarchy, parses its abstract definition, and puts an
        // XmlAbstractLayoutNode in place of replacedNode. When no such layout exists, or its
        // definition yields no root element, it falls back to ReplaceAbstractLayoutNode.
        private void ReplaceAbstractLayoutTag(BaseDesignerNode parentNode, BaseDesignerNode replacedNode)
        {           
            if (parentNode != null && replacedNode != null)
            {
                // A missing or abstract layout object is replaced here; a concrete one leaves the
                // header as it is.
                if (UserAndDefaultWebFormLayoutObject == null || UserAndDefaultWebFormLayoutObject.IsAbstractLayout)
                {
                    LayoutCollection layouts = this.GetNonAbstractWebFormLayoutsInHierarchy();
                    if ((layouts != null) && (layouts.Count > 0))
                    {
                        LayoutObject obj = layouts[0];
                        XmlDocument doc = new XmlDocument();
                        // An empty or null definition is never loaded, leaving the document
                        // without a root; DocumentElement is then null and the fallback below is
                        // taken.
                        string definition = LayoutHelper.GetAbstractDefinition(obj.WebLayoutStructure);
                        if (!string.IsNullOrEmpty(definition))
                        {
                            // EnsureoJustXMLHeader adjusts the definition by ref before LoadXml
                            // parses it, so the loaded text may differ from what
                            // GetAbstractDefinition returned.
                            EnsureoJustXMLHeader(ref definition);
                            doc.LoadXml(definition);
                        }

                        XmlNode docNode = doc.DocumentElement;
                        if (docNode == null)
                        {
                            ReplaceAbstractLayoutNode(parentNode, replacedNode);
                            return;
                        }

                        // ImportNode with deep = true copies the root and all descendants; the new
                        // abstract layout node wraps that copy, not the document's own root.
                        XmlNode importedNode = doc.ImportNode(docNode, true);
                        XmlAbstractLayoutNode abstractLayoutNode = new XmlAbstractLayoutNode(Model, importedNode);
                        ReplaceNode(parentNode, replacedNode, abstractLayoutNode);
                    }
                    else
                    {
                        ReplaceAbstractLayoutNode(parentNode, replacedNode);
                    }
                }
            }
        }

        // XmlNode.ReplaceChild requires replacedXmlNode to be a child of parentNode and the
        // replacement definition to belong to the same XML document, otherwise it throws. The XML
        // swap therefore happens before any designer-tree change.
        public void ReplaceDefinedNode(XmlNode parentNode, XmlNode replacedXmlNode, BaseDesignerNode replacementNode)
        {
            // The replacement definition takes the old XML node's place first; the designer node
            // is then looked up from the replaced node and removed so the tree matches the XML.
            parentNode.ReplaceChild(replacementNode.Definition, replacedXmlNode);
            BaseDesignerNode replacedNode;
            if (!XmlHelper.TryGetBaseDesignerNode(replacedXmlNode, out replacedNode))
            {
                // Reaching here means the replaced node has no designer node; the assert only signals it
                // in debug builds.
                Debug.Assert(false, "No corresponding designer node");
            }
            RemoveNode(parentNode, replacedNode);
        }

        // Convenience overload: the replacement node is created from the part type using the model
        // reached through the parent XML node.
        public void ReplaceDefinedNode(XmlNode parentNode, XmlNode replacedXmlNode, PartType childPartRef)
        {
            ReplaceDefinedNode(parentNode, replacedXmlNode, GetNode(parentNode.GetKBModel(), childPartRef));
        }

        // Returns the main content table node after detaching every data provider, section
        // definition and level from the layout XML and from the designer tree. Without a layout
        // object it searches WebFormContent and throws UDMException when the table or its
        // grandparent is missing. With one, it asks WebPanelLayout for the GlobalContent element
        // and throws InvalidOperationException only when that element is absent.
        public XmlNode GetContentLayout()
        {
            XmlNode mainContentTableNode = null;
            XmlNodeList nodes = null;
            if (UserAndDefaultWebFormLayoutObject == null)
            {
                // The attribute count is taken before the XPath queries; if WebFormContent has
                // more attributes afterwards, both the model and the part are flagged modified so
                // the change is persisted.
                int currentModificationCount = WebFormContent != null ? WebFormContent.Attributes.Count : 0;
                // The XPath '//table[@id=...]' searches the whole document, not only direct
                // children, and SelectSingleNode returns the first match in document order.
                mainContentTableNode = WebFormContent.SelectSingleNode("//table[@id='" + MAIN_CONTENT_TABLE + "']");
                if (mainContentTableNode == null)
                {
                    throw new UDMException(Messages.PELRETECLayoutNotContainContent);
                }
                // The table must sit at least two levels below something; a table that is the root
                // or a direct child of it is treated the same as no table.
                if (mainContentTableNode.ParentNode == null || mainContentTableNode.ParentNode.ParentNode == null)
                {
                    throw new UDMException(Messages.PELRETECLayoutNotContainContent);
                }
                else
                {
                    // The XPath union returns DataProvider, SectionDefinition and Level elements
                    // from anywhere in the document as one list in document order, so a section
                    // definition is visited before the levels nested in it.
                    nodes = WebFormContent.SelectNodes("//" + Tags.DataProvider + " | //" + Tags.SectionDefinition + " | //" + Tags.Level);
                }
                if (currentModificationCount < WebFormContent.Attributes.Count)
                {
                    Model.Modified = true;
                    Part.Modified = true;
                }
            }
            else
            {
                WebPanelLayout webPanelLayout = new WebPanelLayout(UserAndDefaultWebFormLayoutObject, GetCleanedAbstractLayout(WebForm));
                mainContentTableNode = webPanelLayout.GetLayoutNodeByElementGuid(SELDAZOViewElement.GlobalContent);
                if (mainContentTableNode == null)
                {
                    throw new InvalidOperationException(Messages.PELRETECLayoutNotContainGlobalContentTable);
                }
                // Unlike the branch above, a table without a grandparent here does not throw;
                // nodes simply stays null and the detaching loop below is skipped.
                if (mainContentTableNode.ParentNode != null && mainContentTableNode.ParentNode.ParentNode != null)
                {
                    nodes = webPanelLayout.Document.SelectNodes("//" + Tags.DataProvider + " | //" + Tags.SectionDefinition + " | //" + Tags.Level);
                }
            }
            // The content table's XML is turned into designer nodes before the loop, so the
            // TryGetBaseDesignerNode lookups below can find nodes created from it.
            XmlHelper.ConvertToDesignerNodes(mainContentTableNode, Model);

            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    BaseDesignerNode tempNode;
                    if (XmlHelper.TryGetBaseDesignerNode(node, out tempNode))
                    {
                        // A data provider's inner markup is reset before the element is detached,
                        // so nothing nested in it travels with it.
                        if (node.Name.EqualsIgnoreCase(Tags.DataProvider))
                        {
                            node.InnerXml = null;
                        }
                        else if (node.Name.EqualsIgnoreCase(Tags.SectionDefinition))
                        {
                            // Each Level child is reattached in both trees: its designer node
                            // moves directly under the section's designer node, and its XML
                            // element is removed and appended again at the end of the section.
                            // Levels therefore leave together with their section when it is
                            // detached.
                            foreach (XmlNode levelNode in node.ChildNodes)
                            {
                                BaseDesignerNode leveltempNode;
                                if (levelNode.Name.EqualsIgnoreCase(Tags.Level))
                                {
                                    if (XmlHelper.TryGetBaseDesignerNode(levelNode, out leveltempNode))
                                    {
                                        leveltempNode.TreeParent.TreeNodes.Remove(leveltempNode);
                                        tempNode.TreeNodes.Add(leveltempNode);
                                    }

                                    levelNode.ParentNode.RemoveChild(levelNode);
                                    node.AppendChild(levelNode);
                                }
                            }
                        }
                        // Only the node's own link to its tree parent is cut; its children,
                        // including any levels moved under it above, stay attached to it.
                        tempNode.TreeParent.TreeNodes.Remove(tempNode);
                    }
                    // The XML element is removed from its parent whether or not a designer node
                    // was found for it.
                    XmlNode parentNode = node.ParentNode;
                    parentNode.RemoveChild(node);
                }
                // With a layout object, the GlobalContent element is finally pointed at a fresh
                // presentation table node built from the model, replacing what the detached nodes
                // occupied.
                if (UserAndDefaultWebFormLayoutObject != null)
                {
                    WebPanelLayout webPanelLayout = new WebPanelLayout(UserAndDefaultWebFormLayoutObject, GetCleanedAbstractLayout(WebForm));
                    webPanelLayout.SetLayoutNodeByElementGuid(SELDAZOViewElement.GlobalContent, GetNode(Model, PartType.ControlSELDAZODataViewPresentationTable).Definition);                    
                }
            }

            return mainContentTableNode;
        }

        // Convenience overload that discards the found table node.
        public bool HasContentTable(string id)
        {
            XmlNode node;
            return HasContentTable(id, out node);
        }

        // The result comes from the found flag set by GetNodeById, not from whether the returned
        // node is null.
        public bool HasContentTable(string id, out XmlNode tableNode)
        {
            bool found = false;
            tableNode = GetNodeById(UserAndDefaultWebFormLayoutObject, GetCleanedAbstractLayout(WebForm), id, out found);
            return found;
        }

        // Loads WebFormContent from the layout object and prepares header and content. A missing
        // layout object or an abstract one throws InvalidOperationException before any XML is
        // touched. An empty content string skips the header step and reaches LoadXml unchanged,
        // where XmlDocument rejects a document with no root element.
        internal override void CreateWebFormContent()
        {
            if (UserAndDefaultWebFormLayoutObject == null)
            {
                throw new InvalidOperationException(Messages.PELRETECLayoutObjectNotFound);
            }
            else if (UserAndDefaultWebFormLayoutObject.IsAbstractLayout)
            {
                throw new InvalidOperationException(Messages.PELRETECLayoutObjectDoesNotContainAbstractForm);
            }

            XmlDocument document = new XmlDocument();
            string content = UserAndDefaultWebFormLayoutObject.WebFormContent;
            if (!string.IsNullOrEmpty(content))
            {
                EnsureoJustXMLHeader(ref content);
            }
            document.LoadXml(content);
            WebFormContent = document.DocumentElement;

            // The main content table must be present in the loaded content; otherwise loading
            // stops with an exception and the header and content are not updated.
            if (!HasContentTable(MAIN_CONTENT_TABLE))
            {
                throw new InvalidOperationException(Messages.PELRETECLayoutNotContainContent);
            }
            if (WebFormContent == null)
            {
                WebFormContent = document.CreateElement(Tags.WebFormContent);
            }
            document.ImportNode(WebFormContent, true);
            
            // Custom layouts keep their header and content as loaded; only non-custom ones get the
            // header rebuilt and then the content table rearranged, in that order.
            if (!UserAndDefaultWebFormLayoutObject.IsCustom)
            {
                UpdateGlobalHeader();
                UpdateGlobalContentTable();
            }
        }

        // Reads UserAndDefaultWebFormLayoutObject without a null check, so a layout object is
        // required; visibility follows the layout's current mode feature for that element.
        internal bool IsElementVisible(Guid elementGuid)
        {
            return UserAndDefaultWebFormLayoutObject.IsVisibleByCurrentModeFeature(elementGuid);
        }

        // The base update runs first. With a layout object, the Title element is rendered in one
        // of two ways depending on GeneratePanelTitles. Without a layout object, the header node
        // is replaced through ReplaceAbstractLayoutTag.
        internal override void UpdateGlobalHeader()
        {
            base.UpdateGlobalHeader();

            if (UserAndDefaultWebFormLayoutObject != null)
            {
                WebPanelLayout layout = new WebPanelLayout(UserAndDefaultWebFormLayoutObject, GetCleanedAbstractLayout(WebForm));
                
                // When panel titles are generated, the Title element is mandatory and its value
                // becomes the widget text from TitleWidgetHelper. Otherwise a missing Title is
                // tolerated, and an existing one gets the showTitle marker comment as its value.
                if (Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GeneratePanelTitles)
                {
                    string titleWidget = null;
                    XmlNode node = layout.GetLayoutNodeByElementGuid(SELDAZOViewElement.Title);
                    if (node == null)
                    {
                        throw new UDMException(Messages.PELRETECLayoutNotContainTitle);
                    }
                    else
                    {
                        // The element is appended both as HTML and as a widget before its value is
                        // set; both appends happen in either branch.
                        appendElementAsHtml(node, this);
                        appendElementAsWidget(node, this);
                    }
                    
                    TitleWidgetHelper.AppendTitleWidget(this, GetGenerationModel(), out titleWidget);
                    
                    // titleWidget is the out value filled by AppendTitleWidget on the line above,
                    // so the title node carries whatever text the helper produced.
                    node.Value = titleWidget;
                }
                else
                {
                    XmlNode node = layout.GetLayoutNodeByElementGuid(SELDAZOViewElement.Title);
                    if (node != null)
                    {
                        appendElementAsHtml(node, this);
                        appendElementAsWidget(node, this);

                        node.Value = "<!--#showTitle-->";
                    }
                }
            }
            else
            {
                ReplaceAbstractLayoutTag(WebFormContent, HeaderNode);
            }
        }

        // Places this form's child nodes into the layout's containers. Header, PopOverWebForm and
        // LineSeparatorUC are never counted as content. With no other child, the content table is
        // reset to a fresh presentation table. Otherwise each node goes to its container: context
        // help, pop-over, or GlobalContent for the first remaining node. Later content nodes are
        // deleted; with content nodes A, B and C in that order, A fills GlobalContent and B and C
        // are deleted. Throws InvalidOperationException without a layout object.
        internal override void UpdateGlobalContentTable()
        {
            if (UserAndDefaultWebFormLayoutObject != null)
            {
                WebPanelLayout layout = new WebPanelLayout(UserAndDefaultWebFormLayoutObject, GetCleanedAbstractLayout(WebForm));

                int count = 0;
                // This count excludes only the three named nodes by identity, so a lone context
                // help or pop-over child still makes count 1 and leads to the placement branch
                // rather than the reset.
                foreach (BaseDesignerNode node in this.TreeNodes)
                {
                    if (node != HeaderNode && node != PopOverWebForm && node != LineSeparatorUC)
                    {
                        count++;
                    }
                }
                if (count == 0)
                {
                    ReplaceNodeByPartName(Model, LayoutNode, ContentTableNode, PartType.ControlSELDAZODataViewPresentationTable);
                }
                else
                {
                    int space = 0;
                    
                    foreach (BaseDesignerNode node in this.TreeNodes)
                    {
                        // Part-type tests come before the identity checks, so a ContextHelp or
                        // PopOver part is placed in its container regardless of which node it is,
                        // and never uses up the GlobalContent slot.
                        if (node.KBPart.Type == PartType.ContextHelp)
                        {
                            layout.SetLayoutNodeByElementGuid(SELDAZOViewElement.HelpContainer, node.GetLayoutNode());
                        }
                        else if (node.KBPart.Type == PartType.PopOver)
                        {
                            layout.SetLayoutNodeByElementGuid(SELDAZOViewElement.PopOverContainer, node.GetLayoutNode());
                        }
                        else if (node != HeaderNode && node != PopOverWebForm && node != LineSeparatorUC)
                        {
                            // space counts content nodes already seen; only the first, at space 0,
                            // becomes GlobalContent.
                            if (space == 0)
                            {
                                layout.SetLayoutNodeByElementGuid(SELDAZOViewElement.GlobalContent, node.GetLayoutNode());
                            }
                            else
                            {
                                Delete(node.GetLayoutNode());
                            }
                            space++;
                        }
                    }
                }
            }
            else
            {
                throw new InvalidOperationException(Messages.PELRETECLayoutNotContainGlobalContentTable);
            }
        }

        internal XmlNode GetWebFormDefinition()
        {
            return GetDefinition();
        }

        internal XmlNode GetPage()
        {
            return Page;
        }

        internal override string GetDefaultValueContents()
        {
            return Messages.WebForm;
        }

        #region INodeGetDefaultValue Members

        // paramsProvider is ignored; the default value is always the form's caption message.
        public string GetDefaultValue(ConditionsEvaluation paramsProvider)
        {
            return GetDefaultValueContents();
        }
        #endregion


        #region IAbstractWebFormGenerator Members

        // Returns the given form unchanged, so a web form serves as its own abstract form.
        public WebFormPart GetAbstractWebForm(WebFormPart form)
        {
            return form;
        }

        #endregion

        #region ISelectWebFormGenerator Members

        // True exactly when a layout node is attached to this form.
        public bool IsWebFormLayoutSelected
        {
            get { return LayoutNode != null; }
        }

        #endregion

        #region INodeIsVisibleProperty Members

        public bool IsVisible
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region ILanviRaPreview Members

        public bool CanHaveLanviRaPreview
        {
            get { return true; }
        }

        // All three conditions must hold: the form is not in a master page, the current user is a
        // developer, and the hyperlink redirect status read from the registry for this part is
        // Enabled.
        public bool ShowLanviRaPreviewByDefault
        {
            get
            {
                return (!this.IsInMasterPage) &&
                    Jalnora.SELDAZO.Common.Entities.SELDAZOUser.IsCurrentUserDeveloper &&
                    GXHyperLinkHandlerBuilder.GetRedirectStatusFromRegistry(Part as WebFormPart) == GXHyperLinkHandlerBuilder.GXRedirectionEnabledOption.Enabled;
            }
        }

        #endregion

        #region IHTMLFormProcessor Members

        // Makes sure the controls the generated HTML relies on exist. The header control is added
        // only when a header is present. The presentation table and error viewer are always added,
        // and the context help control only under the Gemine theme with the ResponsiveOOTB layout
        // mode.
        public void ProcessHtmlForm()
        {
            if (HasHeader())
            {
                EnsureControl(PartType.ControlSELDAZODataViewHeader);
            }
            EnsureControl(PartType.ControlSELDAZODataViewPresentationTable);

            EnsureControl(PartType.ControlErrorViewer);
            // The cast assumes Part is a WebFormPart; the theme is compared first, so the layout
            // mode is read only under that theme.
            if (LayoutHelper.CurrentThemeId == LayoutHelper.ThemeGemine && (Part as WebFormPart).LayoutMode == LayoutModes.ResponsiveOOTB)
            {
                EnsureControl(PartType.ControlContextHelp);
            }
        }


        // Intentionally empty: abstract forms need no HTML processing here.
        public void ProcessAbstractHtmlForm()
        {

        }

        // Feeds every visible part of the form, in a fixed order, through
        // parseContainerGridDefinition into param for translation or preview. The order is: hidden
        // items section, table layout, layout nodes, data providers, line separator, error viewer,
        // pop-over, context help, then extra pop-over items. Data providers are actualized first
        // so their definitions are current. When hidden items exist, the DropHiddenItems section
        // is rebuilt first. Data providers and the line separator that are not visible in the
        // final layout are appended as indexed TABLE_HTML definitions instead of being parsed.
        public void ProcessTraslateHtmlForm(transactionParams param)
        {
            List<string> hiddenItems;
            bool isVisible = true;
            GetHiddenItems(out hiddenItems);

            foreach (BaseDesignerNode dataProvider in DataProviders)
            {
                if (dataProvider != null)
                {
                    dataProvider.Actualize(new ModelActualizer());
                }
            }

            DataProviderBase dropHiddenItemsSection = null;
            // Hidden items need a container control and a data provider whose interface is named
            // DropHiddenItems, matched without regard to case; without that provider the method
            // throws InvalidOperationException.
            if (hiddenItems.Count > 0)
            {
                EnsureControl(PartType.ControlContainer); //Required for invisible section
                dropHiddenItemsSection = DataProviders.OfType<DataProviderBase>().FirstOrDefault(dp => String.Equals(dp.Interface.Name, Tags.DropHiddenItems, StringComparison.OrdinalIgnoreCase));
                if (dropHiddenItemsSection == null)
                {
                    throw new InvalidOperationException(Messages.PELRETECLayoutNotContainHiddenItems);
                }
                XmlNode importedNode = SDTHelper.conVerticalSectionSDTToNodeF10(new HTMLTableSection());
                XmlNode definition = dropHiddenItemsSection.GetDefinition();
                // The section's current definition is parsed first; the loop below then reads
                // param.containerGrid.HTML, so whatever this call leaves there decides which
                // literals are added.
                parseContainerGridDefinition(param, definition);

                // Each HTML fragment becomes a literal control. A copy imported into the
                // provider's XML document goes into the new vertical section, and a toolbox item
                // built from the literal is appended to the part's definition. For two fragments,
                // the section gets two literal children and the part two toolbox items.
                foreach (string htmladded in param.containerGrid.HTML)
                {
                    XmlNode literalNode = GetAsLiteralControl(htmladded);
                    XmlNode node2 = dropHiddenItemsSection.Interface.GetXmlDocument().ImportNode(literalNode, true);
                    XmlNode node3 = dropHiddenItemsSection.Part.Interface.GetPartEditInterface().CreateToolBoxItemNode(new List<XmlNode> { literalNode }, "LITERAL");
                    dropHiddenItemsSection.PartInterface.AppendDefinition(node3);
                    importedNode.AppendChild(node2);                    
                }                

                // The old definition is swapped for the rebuilt section in the XML tree, the
                // provider is told about it, and the new definition is parsed again so param sees
                // the literals.
                definition.ParentNode.ReplaceChild(importedNode, definition);
                dropHiddenItemsSection.UpdateDefinition(importedNode);

                parseContainerGridDefinition(param, dropHiddenItemsSection.GetDefinition());
            }

            parseContainerGridDefinition(param, TableLayout.Definition);
            foreach (LayoutBase layoutNode in LayoutNodes)
            {
                layoutNode.Actualize(new ModelActualizer());
                // Each layout node's HTML is wrapped in a throwaway SELDAZOTag element from a new
                // document, only so it can be passed to the parser as an XML node.
                XmlElement element = new XmlDocument().CreateElement(Tags.SELDAZOTag);
                element.AppendChild(GetAsHtmlNode(element, layoutNode.HTMLCode));
                parseContainerGridDefinition(param, element);
                LayoutHelper.AppendTableCssStyle(this);
            }

            // param.Tag accumulates attributes by string concatenation; the leading and trailing
            // spaces keep each added attribute apart from what is already there.
            if ((param.IsPreview || param.TargetForm is GxGeneratedCodePreviewForm) && param.HaveContextMenu)
            {
                param.Tag = param.Tag + " oncontextmenu=\"javascript:contextMenuHandler(event);\" ";
                appendContextMenu(param);
            }
            // Outside preview, skip links are appended and the tag gets role="main"; in preview,
            // neither is added.
            if (!param.IsPreview)
            {
                AppendSkipLinks(param);
                param.Tag = param.Tag + " role=\"main\" ";
            }

            foreach (BaseDesignerNode dataProvider in DataProviders)
            {
                // The DropHiddenItems section is skipped here because it was already parsed above.
                if ((dataProvider != null) && (dataProvider != dropHiddenItemsSection))
                {
                    XmlNode visibleParent = getVisibleParent(dataProvider.GetDefinition());
                    isVisible = isVisibleInFinalLayout(visibleParent);

                    if (!isVisible)
                    {
                        appendIndexedDefinition(PartType.TABLE_HTML.ToString(), atWebPanelLayout, param, dataProvider.GetDefinition());
                    }
                    else
                    {
                        parseContainerGridDefinition(param, dataProvider.GetDefinition());
                    }
                }

            }

            // The separator is processed only when one exists and its line style is not None. When
            // it has no visible parent, isVisible keeps the value left by the last data provider
            // in the loop above, or true if none was checked.
            if (LineSeparatorUC != null && (LineSeparatorUC.GetPartModel() as LineSeparatorUCPart).LineStyle != LineStyle.None)
            {
                LayoutHelper.AppendTableCssStyle(this);
                XmlNode visibleParent = getVisibleParent(LineSeparatorUC.GetDefinition());
                if (visibleParent != null)
                {
                    isVisible = isVisibleInFinalLayout(visibleParent);
                }
                if (!isVisible)
                {
                    appendIndexedDefinition(PartType.TABLE_HTML.ToString(), atWebPanelLayout, param, LineSeparatorUC.GetDefinition());
                }
                else
                {
                    parseContainerGridDefinition(param, LineSeparatorUC.GetDefinition());
                }
                // This check reads HaveContextMenu from param.DesignPatternProperties, while the
                // earlier one reads param.HaveContextMenu directly.
                if ((param.IsPreview || param.TargetForm is GxGeneratedCodePreviewForm) && param.DesignPatternProperties.HaveContextMenu)
                {
                    param.Tag = param.Tag + " oncontextmenu=\"javascript: contextMenuHandler(event);\" ";
                    appendContextMenu(param);
                }
            }

            if (ControlErrorViewer != null)
            {
                parseContainerGridDefinition(param, ControlErrorViewer.GetLayoutNode());
            }

            // The pop-over definition is requested with a null first argument and preview mode on.
            parseContainerGridDefinition(param, getPopOverDefinition(null, isInPreview: true));

            XmlNode definition2 = ControlContextHelp.GetLayoutNode();
            
            parseContainerGridDefinition(param, definition2);

            // Extra pop-over items are parsed only when the item, its grid or layout part, and
            // that part's definition are all present.
            foreach (PopOverControlsListItem additionalItem2 in getPopOverControlsListForTranslate())
            {
                if (additionalItem2 != null && additionalItem2.GridOrLayoutPart != null && additionalItem2.GridOrLayoutPart.Definition != null)
                {
                    parseContainerGridDefinition(param, additionalItem2.GridOrLayoutPart.Definition);
                }
            }
        }

        #endregion

        public void SetHTMLFormTranslateCode(class_transactionWebPage transactionWebPage)
        {
        }

        // Appends the single server-side line that activates the pop-over component, built from
        // this form and the given context variable name.
        [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent")]
        public void PopOverActivateComponentGeneration(StringBuilder codeBuilder, string contextVarName)
        {
            codeBuilder.AppendLine(PopOverControlHelper.GetServerSideActivationCode(this, contextVarName));
        }

        // Writes one line of the form "<instance reference>.IsBlank = 1", where the reference is
        // the pop-over's full server-side instance path.
        [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent")]
        public void PopOverClearComponentGeneration(StringBuilder codeBuilder)
        {
            codeBuilder.AppendLine(String.Format("{0}.IsBlank = 1", PopOverControlHelper.GetServerSideReferencePathInfo(this).FullInstanceReference));
        }

        #region IRulesGenerator Members
        // Only the Design source adds a default rule item; for any other source nothing is added.
        public void GetDefaultRulesSource(DefaultRulesSource defaultRulesSource)
        {
            if (defaultRulesSource == DefaultRulesSource.Design)
            {
                this.AddDefaultRulesItems("Not HasMasterPage() Or HasImplicitMasterPage()");
            }
        }
        #endregion

        #region IVariablesDefinitionGenerator Members
        // Collects every variable the generated panel declares, appending to variableProperties in
        // a fixed order. Per-data-view variables come first for views with a dataset; names end in
        // the view's InternalName, so a view Grid1 yields GridState_Grid1 and GridColumn_Grid1.
        // Pop-over, report, grid, modal window, multiselect, activity log, modal return,
        // transaction context, wizard and grid-state variables follow. Several steps read
        // UserAndDefaultWebFormLayoutObject without a null check, so a layout object is required.
        public void GetVariablesDefinition(IList<VariableProperties> variableProperties)
        {
            WebFormPart part = (WebFormPart)Part;
            bool includeSortProps;
		    bool includeFilterValuesProp;
		    bool hasFilter;

            if (UserAndDefaultWebFormLayoutObject != null && UserAndDefaultWebFormLayoutObject.DataViews != null)
            {
                foreach (Jalnora.SELDAZO.Common.DataView dview in UserAndDefaultWebFormLayoutObject.DataViews.Values)
                {
                    if (dview.HasDataset)
                    {
                        // Sort properties need both column sorting support on the view and
                        // client-side sorting on the part; filter values need the part's default
                        // filter support.
                        includeSortProps = dview.SupportsColumnSorting && part.SortingSupport == SortingSupport.ClientSide;
				        includeFilterValuesProp = part.FiltersSupport == FilterSupport.Default;
				        hasFilter = WorkWithWebHelper.HasFilterAttributes(Model, dview);
					
				        // The filter values SDT variable needs both filter attributes on the view
				        // and default filter support, and it is created with an initializer.
				        if (hasFilter && includeFilterValuesProp)
				        {
					        variableProperties.Add(new DefinitionProperty("{0}", "SELDAZOFilterValuesSDT", "SELDAZOFilterValuesSDT." + dview.InternalName + "_Type", "SELDAZOFilterValuesSDT_" + dview.InternalName, dview.Description, null, "SELDAZOFilterValuesSDT_" + dview.InternalName + "=new();"));
                        }
                        if (dview.HasFilterHelp)
                        {
					        variableProperties.Add(new DefinitionProperty("{0}", "SELDAZOFilterValuesSDTItem", "SELDAZOFilterValuesSDTItem." + dview.InternalName + "_Type", "SELDAZOFilterValuesSDTItem_" + dview.InternalName, dview.Description));
                        }
						// Since the last term is GeneratePanelTitles alone, the condition reduces
						// to hasFilter together with any of column sorting support, filter values
						// support, sort properties or GeneratePanelTitles. When it holds, three
						// GridState variables are added for the view: the plain one, an
						// _Undo_Undefined copy and an _All copy.
						if (hasFilter && (dview.SupportsColumnSorting || includeFilterValuesProp || includeSortProps || (Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GeneratePanelTitles && !Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GenerateTitlesAsHtml) || Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GeneratePanelTitles))						
						{
							variableProperties.Add(new DefinitionProperty("{0}", "GridState", "SELDAZO_Gridstate", "GridState_" + dview.InternalName, new List<VariableProperty>()
								{
									new VariableProperty("{0}", "GridColumn", "GridState.GridColumn", "GridColumn_" + dview.InternalName)
								}));
							variableProperties.Add(new DefinitionProperty("{0}", "GridState", "SELDAZO_Gridstate", "GridState_" + dview.InternalName + "_Undo_Undefined", new List<VariableProperty>()
								{
									new VariableProperty("{0}", "GridColumn", "GridState.GridColumn", "GridColumn_" + dview.InternalName)
								}));
							// Only the _All variant points its GridColumn sub-property at a
							// separate GridColumn_<name>_All variable; the other two share
							// GridColumn_<name>.
							variableProperties.Add(new DefinitionProperty("{0}", "GridState", "SELDAZO_Gridstate", "GridState_" + dview.InternalName + "_All", new List<VariableProperty>()
								{
									new VariableProperty("{0}", "GridColumn", "GridState.GridColumn", "GridColumn_" + dview.InternalName + "_All")
								}));
						}

						// A Guid sort key per view is added when sort properties apply, or when
						// panel titles are generated but not as HTML; it does not depend on
						// filters.
						if (includeSortProps || (Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GeneratePanelTitles && !Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GenerateTitlesAsHtml))
						{
							variableProperties.Add(new DefinitionProperty("{0}", "GridStateKey", "Guid", "GridState_SortKey_" + dview.InternalName));
                        }
					}							
                }
            }
            
            // Pop-over variables come as a fixed group of five, three of them with initializers.
            // Then a Confirmation variable is added for each element carrying a
            // SELDAZODataProviderId attribute.
            if (UserAndDefaultWebFormLayoutObject != null && UserAndDefaultWebFormLayoutObject.HasPopOver)
            {
                variableProperties.Add(new DefinitionProperty("{0}", "PopOverControls", "PopOverControls", "PresentationPopOverControls", null, null, "PresentationPopOverControls=new();"));
                variableProperties.Add(new DefinitionProperty("{0}", "PopOverControlsItem", "PopOverControlsItem", "PresentationPopOverControlsItem"));
                variableProperties.Add(new DefinitionProperty("{0}", "ActivityList", "ActivityList", "ActivityList", null, null, "ActivityList=new();"));
                variableProperties.Add(new DefinitionProperty("{0}", "ActivityListItem", "ActivityListItem", "ActivityListItem"));
                variableProperties.Add(new DefinitionProperty("{0}", "PopOverSelectedUrl", "GXBasic.Hyperlink", "PopOverSelectedUrl", null, null, "PopOverSelectedUrl=\"\";"));
            
                XmlNodeList popOverDataProvider = UserAndDefaultWebFormLayoutObject.GetXmlDefinition().SelectNodes("//*[@SELDAZODataProviderId]");

                foreach (XmlNode xmlNode in popOverDataProvider)
			    {
				    if (xmlNode.Attributes["ReadOnly"] != null)
				    {
					    bool readOnly;
					    // Only an explicit ReadOnly attribute that parses as false produces a
					    // confirmation variable. Boolean.TryParse ignores case, so "False" counts;
					    // a missing or unparsable ReadOnly adds nothing. An element with id 7 and
					    // ReadOnly="false" yields ConfirmationData_7.
					    if (Boolean.TryParse(xmlNode.Attributes["ReadOnly"].Value, out readOnly) && !readOnly)
					    {
						    variableProperties.Add(new DefinitionProperty("{0}", "Confirmation", "Confirmation", "ConfirmationData_" + xmlNode.Attributes["SELDAZODataProviderId"].Value, new List<VariableProperty>()
                            {
                                new VariableProperty("{0}", "ConfirmFlag", "Confirmation.Flag", "ConfirmFlag"),
                                new VariableProperty("{0}", "ConfirmMessageOrAttribute", "Confirmation.MessageOrAttribute", "ConfirmMessage"),
                                new VariableProperty("{0}", "ConfirmAttributeName", "Confirmation.AttributeName", "AttributeName")
                            }, null, "ConfirmationData_" + xmlNode.Attributes["SELDAZODataProviderId"].Value + @"=new();"));
				        }
				    }				
			    }            
            }

            // EXCEL REPORTS IN WEBB
            MSOfficeReport msOfficeReport = new MSOfficeReport(this);

            // The report definition must be filled before AddVariables so the variables reflect
            // it.
            msOfficeReport.FillDefinition();
            msOfficeReport.AddVariables(variableProperties);

            // end EXCEL REPORTS IN WEB

            variableProperties.Add(new DefinitionProperty(@"&{0}", "OutFile", "Blob", "OutFile", null)); // Base 64 file  
		    variableProperties.Add(new DefinitionProperty(@"&{0}", "Session", "Session", "session", null));
    		variableProperties.Add(new DefinitionProperty(@"&{0}", "Session", "Session", "Session", null));

			// The grid configuration group of four variables is added only when the layout has a
			// grid data view.
			if (UserAndDefaultWebFormLayoutObject != null && UserAndDefaultWebFormLayoutObject.HasGridDataView())
    		{
			    variableProperties.Add(new DefinitionProperty(@"&{0}", "GridConfiguration", "GridConfiguration", "GridConfiguration", null, null, "GridConfiguration=new();"));
			    variableProperties.Add(new DefinitionProperty(@"&{0}", "CurrentColumn", "GridColumn", "CurrentColumn"));
			    variableProperties.Add(new DefinitionProperty(@"&{0}", "GridColumns", "GridColumn", "GridColumns", null, null, "GridColumns=new();"));
        		variableProperties.Add(new DefinitionProperty(@"&{0}", "FoundColumn", "GridColumn", "FoundColumn"));
            }						
		
            // The first modal form in the hierarchy that has modal window options declares the
            // modal window and user choice; every other form declares ModalWindowOrigin instead.
            if (ModalWindowHelper.IsFirstModalFormInHierarchy(UserAndDefaultWebFormLayoutObject.RuleWrapper, Model) 
                && UserAndDefaultWebFormLayoutObject.ModalWindowOptions != null)
		    {
			    variableProperties.Add(new DefinitionProperty(@"&{0}", "Window", "Web.ModalWindow", "ModalWindow", null, null, "ModalWindow=new();"));
			    variableProperties.Add(new DefinitionProperty(@"&{0}", "ModalUserChoice", "Web.ModalWindowUserChoiceBase", "ModalWindowUserChoice", null));
            }
            else
            {
                variableProperties.Add(new DefinitionProperty(@"&{0}", "ModalWindowOrigin", "Web.ModalWindowOrigin", "ModalWindowOrigin", null, null, "ModalWindowOrigin=new();"));
            }
			
    		// The three client-side report handler variables depend on the form's existing
    		// variables, as checked by hasWebReports.
    		if (hasWebReports(this.Variables))
		    {
			    variableProperties.Add(new DefinitionProperty(@"&{0}", "ReportHandler", "ClientSideReport.ReportHandler", "ReportHandler", null));
                variableProperties.Add(new DefinitionProperty(@"&{0}", "ReportOutputHandlerParameters", "ClientSideReport.OutputReportHandlerParameters", "ReportOutputHandlerParameters", null));
                variableProperties.Add(new DefinitionProperty(@"&{0}", "ReportHandlerParameters", "ClientSideReport.ReportHandlerParameters", "ReportHandlerParameters", null));
    		}                
            
			if (UserAndDefaultWebFormLayoutObject != null && UserAndDefaultWebFormLayoutObject.DataViews != null)
			{
				bool multiselect = false;
				bool multiselectorder = false;
				bool multipleselVars = false;
				// One pass over the views aggregates three flags. multiselect is set when any view
				// is multiselect. multipleselVars is set when any multiselect view also has a
				// dataset. multiselectorder is set when any column of any view has
				// MultiselectOrder; column scanning stops for later views once it is set. Each
				// multiselect view also gets its own MultipleFilterItem_<name>.
				ICollection<DataView> dataViews = UserAndDefaultWebFormLayoutObject.DataViews.Values;
				foreach (DataView dataView in dataViews)
				{
					multiselect = multiselect || dataView.Multiselect;
                    if (dataView.Multiselect)
                    {
                        multipleselVars = multipleselVars || dataView.HasDataset;
                        variableProperties.Add(new DefinitionProperty("{0}", "MultipleFilterItem", "MultipleFilterItem", "MultipleFilterItem_" + dataView.InternalName));
                    }
					if (!multiselectorder)
					{
						foreach (DataView.DVColumn dvCollumn in dataView.Columns)
						{
							if (dvCollumn.MultiselectOrder)
							{
								multiselectorder = true;
							}
						}
					}					
				}
                if (multiselect)
                {
                    variableProperties.Add(new DefinitionProperty("{0}", "InCollection", "Collection.Of_Numeric", "InCollection", null, null, "InCollection=new Collection.Of_Numeric();"));
                }
                if(multipleselVars)
                {
                    variableProperties.Add(new DefinitionProperty("{0}", "MultipleFilterItem", "MultipleFilterItem.Collection", "MultipleFilterItem"));
                }
				// InCollection is added once at most: either by the multiselect branch above or
				// here when only a multiselect order exists. A single non-multiselect view with
				// one ordered column, for example, yields GridStateFilterValue plus InCollection
				// from this branch.
				if (multiselectorder)
                { 
                    variableProperties.Add(new DefinitionProperty("{0}", "GridStateFilterValue", "SELDAZO_Internal.SELDAZOFilter_V2.MultipleFilterItem", "GridStateFilterValue", null, null, "GridStateFilterValue=new SELDAZO_Internal.SELDAZOFilter_V2.MultipleFilterItem();"));
                    if (!multiselect)
                    {
                        variableProperties.Add(new DefinitionProperty("{0}", "InCollection", "Collection.Of_Numeric", "InCollection", null, null, "InCollection=new Collection.Of_Numeric();"));
                    }
                }
			}
			// This temporary grid state key is added for every form, independent of data views.
			variableProperties.Add(new DefinitionProperty("{0}", "GridStateKey", "Guid", "GridStateKeyTemp"));

            // ACTIVITY LOG
            variableProperties.Add(new DefinitionProperty("{0}", "ActivityLogProperty", "SELDAZOGeneratorUtil.SELDAZOActivityLogProperty"));
            variableProperties.Add(new DefinitionProperty("{0}", "ActivityLogProperties", "SELDAZOGeneratorUtil.SELDAZOActivityLogPropertyCollection", null, null, null, "ActivityLogProperties=new SELDAZOGeneratorUtil.SELDAZOActivityLogPropertyCollection();"));

            variableProperties.Add(new DefinitionProperty("{0}", "HttpRequest", "Web.HttpRequest", null, null, null, "HttpRequest=new Web.HttpRequest(context).getClient(true);"));

            // isFirstWebForm picks between base names and _Level2 names for the modal return
            // values below. The top variable keeps the name ModalEventReturnValues in both cases.
            // For a first form, for instance, IsClosed maps to ModalEventReturnValues_IsClosed,
            // otherwise to ModalEventReturnValues_IsClosed_Level2.
            bool isFirstWebForm = ModalWindowHelper.IsFirstModalFormInHierarchy(UserAndDefaultWebFormLayoutObject.RuleWrapper, Model);

            variableProperties.Add(new DefinitionProperty("{0}", "ModalEventReturnValues", "ModalEventReturnValues", "ModalEventReturnValues" + string.Empty, new List<VariableProperty>()
            {
                new VariableProperty("{0}", "POut","ModalEventReturnValues.POut", (isFirstWebForm ? "ModalEventReturnValues" : "ModalEventReturnValues_Level2")),
                new VariableProperty("{0}", "IsClosed","ModalEventReturnValues.IsClosed", (isFirstWebForm ? "ModalEventReturnValues_IsClosed" : "ModalEventReturnValues_IsClosed_Level2")),
                new VariableProperty("{0}", "FromEnter","ModalEventReturnValues.FromEnter", (isFirstWebForm ? "ModalEventReturnValues_FromEnter" : "ModalEventReturnValues_FromEnter_Level2")),
                new VariableProperty("{0}", "FromBackEvent","ModalEventReturnValues.FromBackEvent", (isFirstWebForm ? "ModalEventReturnValues_FromBackEvent" : "ModalEventReturnValues_FromBackEvent_Level2")),
                new VariableProperty("{0}", "New_PopUpResult","ModalEventReturnValues.New_ModalResult", (isFirstWebForm ? "ModalEventReturnValues_ModalResult" : "ModalEventReturnValues_ModalResult_Level2")),
                new VariableProperty("{0}", "New_SubApiKey","ModalEventReturnValues.New_ModalApiKey", (isFirstWebForm ? "ModalEventReturnValues_ModalApiKey" : "ModalEventReturnValues_ModalApiKey_Level2")),
                new VariableProperty("{0}", "New_ExtendedResult","ModalEventReturnValues.New_ExtendedResult", (isFirstWebForm ? "ModalEventReturnValues_ExtendedResult" : "ModalEventReturnValues_ExtendedResult_Level2")),
                new VariableProperty("{0}", "New_ModalDialogResult","ModalEventReturnValues.New_ModalDialogResult", (isFirstWebForm ? "ModalEventReturnValues_ModalDialogResult" : "ModalEventReturnValues_ModalDialogResult_Level2")),
                new VariableProperty("{0}", "New_SentApiKey","ModalEventReturnValues.New_SentApiKey",(isFirstWebForm ? "ModalEventReturnValues_ModalApiKeyValue": "ModalEventReturnValues_ModalApiKeyValue_Level2"))
            }, null, (isFirstWebForm ? "ModalEventReturnValues = new();" : "ModalEventReturnValues_Level2 = new();")));

            // The program name variable follows the same level choice: ModalEventProgramName or
            // ModalEventProgramName_Level2.
            variableProperties.Add(new DefinitionProperty("{0}", "ModalEventProgramName", "Char", isFirstWebForm ? "ModalEventProgramName" : "ModalEventProgramName_Level2"));

            variableProperties.Add(new DefinitionProperty("{0}", "ServerNowVariable", "DateTime", "ServerNowVariable"));
            variableProperties.Add(new DefinitionProperty("{0}", "ServerDateVariable", "Date", "ServerDateVariable"));
            variableProperties.Add(new DefinitionProperty("{0}", "TrnContext", "Transaction Context",  "TrnContext", new List<VariableProperty>(){
                 new VariableProperty("{0}", "TransactionName", "TrnContext.TransactionName", "TrnContext_TransactionName"),
                 new VariableProperty("{0}", "CallerURL", "TrnContext.CallerURL", "TrnContext_CallerURL"),
                 new VariableProperty("{0}", "Record", "TrnContext.Record", "TrnContext_Record"),
                 new VariableProperty("{0}", "Mode", "TrnContext.Mode", "TrnContext_Mode")
			}, null, "TrnContext=new Transaction Context();"));
            variableProperties.Add(new DefinitionProperty("{0}", "Message", "GeneXus.Utils.GXError.Collection", "Message", null, null, "Message=new GeneXus.Utils.GXError.Collection();"));
            variableProperties.Add(new DefinitionProperty("{0}", "TrnContextAtt", "Transaction Context.Item", "TrnContextAtt", null, null, "TrnContextAtt=new Transaction Context.Item();"));
			variableProperties.Add(new DefinitionProperty(@"&{0}", "WizardMainSDT", "", "WizardMainSDT"));
            variableProperties.Add(new DefinitionProperty(@"&{0}", "WizardStepCompleted", "Char", "WizardStepCompleted"));
            variableProperties.Add(new DefinitionProperty(@"&{0}", "LineSeparatorControlsList", "LineSeparatorUC.LinesController", "LineSeparatorControlsList", null, null, "LineSeparatorControlsList=new();"));
            variableProperties.Add(new DefinitionProperty(@"&{0}", "LineSeparatorControlsListItem", "LineSeparatorUC.LinesController", "LineSeparatorControlsListItem", null));
            variableProperties.Add(new DefinitionProperty(@"&{0}", "ContextualHelpControlsListItem", "ContextHelpUC.TextsController", "ControlsListItem", null));
            variableProperties.Add(new DefinitionProperty(@"&{0}", "ContextualHelpControlsList", "ContextHelpUC.TextsController", "ControlsList", null, null, "ControlsList=new();"));
            variableProperties.Add(new DefinitionProperty(@"&{0}", "GridColumn", "Boolean", "GridColumn"));
            variableProperties.Add(new DefinitionProperty(@"&{0}", "ColumnTitle", "Char", "ColumnTitle"));
            variableProperties.Add(new DefinitionProperty(@"&{0}", "GridColumnSelectedByDefault", "Boolean", "GridColumnSelectedByDefault"));
            variableProperties.Add(new DefinitionProperty(@"&{0}", "ConfirmationRequired", "Char", "ConfirmationRequired"));
            variableProperties.Add(new DefinitionProperty(@"&{0}", "ConfirmationSubId", "Int", "ConfirmationSubId"));
		    variableProperties.Add(new DefinitionProperty("{0}", "GridState", "SELDAZO_Gridstate", "GridState", new List<VariableProperty>()
				    {
					    new VariableProperty("{0}", "GridColumn", "GridState.GridColumn", "GridState_GridColumn")
				    }));
            // Wizard index variables are added when any existing variable name contains
            // wizard_currentindex or wizard_lastindex, compared after lowercasing, so the match
            // ignores case.
            if(this.Variables.Any(v => v.Name.ToLower().Contains("wizard_currentindex")) 
                || this.Variables.Any(v => v.Name.ToLower().Contains("wizard_lastindex")))
            {
                variableProperties.Add(new DefinitionProperty("{0}", "WizardItemIndex", "Int", "WizardItemIndex"));
                variableProperties.Add(new DefinitionProperty("{0}", "WizardItemInCollection", "Collection.Of_Integer", "WizardItemInCollection", null, null, "WizardItemInCollection=new();"));
            }
            variableProperties.Add(new DefinitionProperty("{0}", "SavedGridView", "LanviRa_Front.SaveGridView.SaveGridViewDataSet", "SavedGridView", null, null, "SavedGridView=new();"));
            
            
        }

        // Writes nothing itself; the helper receives this form and the generation model and emits
        // the global wizard confirm action on its own.
        [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardConfirm")]
        public void AppendGlobalWizardConfirmAction()
        {
            Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions.AppendGlobalWizardConfirmActionWebForm(this, GetGenerationModel());
        }

        // The pop-over web component is generated under the parent only when the layout object has
        // a pop-over; otherwise ParentGeneration is left unchanged. Requires a layout object.
        [ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "PopOver_WC")]
        private static void PopOverWebComponentSearch(ControlDefinition controlDeclaration, Nodes.WebFormNode form)
        {
            if (form.UserAndDefaultWebFormLayoutObject.HasPopOver)
            {
                controlDeclaration.ParentGeneration = true;
            }
        }

        [ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "PopOver_WC")]
        public static void PopOverErrorHandlerWebComponentGeneration(StringBuilder codeBuilder)
        {
            //Empty definition is needed by parser to generate an empty variable.
        }

        // Same rule as the web component search above, applied to the pop-over user control.
        [ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "PopOver_UC")]
        private static void PopOverUserControlSearch(ControlDefinition controlDeclaration, Nodes.WebFormNode form)
        {
            if (form.UserAndDefaultWebFormLayoutObject.HasPopOver)
            {
                controlDeclaration.ParentGeneration = true;
            }
        }

        [ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "PopOver_UC")]
        public static void PopOverErrorHandlerWebGeneration(StringBuilder codeBuilder)
        {
            //Empty definition is needed by parser to generate an empty variable.
        }

        // Appends one line of the form "<internal name>.<wizard confirm member>;". The internal
        // name is resolved with a fresh ModelActualizer.
        [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.LocalVariable, "TrnContext")]
        [VariableDefAttribute("Message", VariableVisibilityType_Enum.LocalVariable, "Message")]
        [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.LocalVariable, "TrnContextAtt")]
        [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.GeneratedEvent, MethodVisibilityType_Enum.GeneratedEvent, "'U_WizardConfirm'")]
        public void GetUserWizardConfirmEventImpl(StringBuilder codeBuilder)
        {
            codeBuilder.AppendLine(GetInternalNameForCode(new ModelActualizer()) + "." + SELDAZOFrontHelper.SELDAZO_WizardConfirm + ";");
        }

        // Uses only the first non-abstract layout in the hierarchy and does nothing when there is
        // none. Refresh code is appended once per front event found as an OnRefresh event in that
        // layout's XML, so two matching events append it twice.
        [MethodDefAttribute("RefreshPage", MethodType_Enum.GeneratedEvent, MethodVisibilityType_Enum.GeneratedEvent, "'U_RefreshPage'")]
        public void GetUserRefreshPageImpl(StringBuilder codeBuilder)
        {
            if(this.GetNonAbstractWebFormLayoutsInHierarchy() != null && this.GetNonAbstractWebFormLayoutsInHierarchy().Count > 0)
            {
                foreach (Jalnora.SELDAZO.Common.FrontEventInfo eventInfo in this.GetNonAbstractWebFormLayoutsInHierarchy()[0].FrontEventInfos.Values)
                {
                    if (OnRefreshEventIsFound(this.GetNonAbstractWebFormLayoutsInHierarchy()[0].GetXmlDefinition(), eventInfo) == true)
                    {
                        UpdateRefreshPagewithRefreshEvent(codeBuilder);
                    }
                }
            }
        }

        // Emits "<object reference>.K2BT_ModalConfirmed = Program.Name" followed by the identifier
        // of the current server and a semicolon; the cancelled event below differs only in the
        // member name.
        [MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed")]
        public void TransactionConfirmed_GlobalEvent_Generate(StringBuilder codeBuilder)
        {
            string st_obj = ".K2BT_ModalConfirmed = Program.Name";
            codeBuilder.AppendLine(GlobalEvents.GetAsObjectReference(this.Part) + st_obj + SELDAZOFrontHelper.GetServerIdentifier(ConditionEvaluation.CurrentServerId) + ";");
        }

        [MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled")]
        public void ModalCancelled_GlobalEvent_Generate(StringBuilder codeBuilder)
        {
            string st_obj = ".K2BT_ModalCancelled = Program.Name";
            codeBuilder.AppendLine(GlobalEvents.GetAsObjectReference(this.Part) + st_obj + SELDAZOFrontHelper.GetServerIdentifier(ConditionEvaluation.CurrentServerId) + ";");
        }

        // Emits "K2BT_ConfirmDialog.OnCancelClicked = '<event name>' + <parameters><server id>;".
        // GetEventCommandParameters fills the event name through its out argument and returns the
        // parameter text. The OK, ConfirmNo and ConfirmYes generators below follow the same
        // pattern with a different target.
        [MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnCancelClicked")]
        public void ConfirmDialog_CancelClicked_GenerateCall(StringBuilder sb)
        {
            string eventName;
            string evtParams = SELDAZOFrontHelper.GetEventCommandParameters(this.UserAndDefaultWebFormLayoutObject.GetXmlDefinition(), null, null, out eventName);
            sb.AppendLine("K2BT_ConfirmDialog.OnCancelClicked = '" + eventName + "' + " + evtParams + SELDAZOFrontHelper.GetServerIdentifier(ConditionEvaluation.CurrentServerId) + ";");
        }

        [MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnOKClicked")]
        public void ConfirmDialog_OKClicked_GenerateCall(StringBuilder sb)
        {
            string eventName;
            string evtParams = SELDAZOFrontHelper.GetEventCommandParameters(this.UserAndDefaultWebFormLayoutObject.GetXmlDefinition(), null, null, out eventName);
            sb.AppendLine("K2BT_ConfirmDialog.OnOKClicked = '" + eventName + "' + " + evtParams + SELDAZOFrontHelper.GetServerIdentifier(ConditionEvaluation.CurrentServerId) + ";");
        }

        [MethodDefAttribute("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'ConfirmNo'")]
        public void ConfirmNo_GenerateCall(StringBuilder sb)
        {
            string eventName;
            string evtParams = SELDAZOFrontHelper.GetEventCommandParameters(this.UserAndDefaultWebFormLayoutObject.GetXmlDefinition(), null, null, out eventName);
            sb.AppendLine("ConfirmNo = '" + eventName + "' + " + evtParams + SELDAZOFrontHelper.GetServerIdentifier(ConditionEvaluation.CurrentServerId) + ";");
        }

        [MethodDefAttribute("ConfirmYes", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'ConfirmYes'")]
        public void ConfirmYes_GenerateCall(StringBuilder sb)
        {
            string eventName;
            string evtParams = SELDAZOFrontHelper.GetEventCommandParameters(this.UserAndDefaultWebFormLayoutObject.GetXmlDefinition(), null, null, out eventName);
            sb.AppendLine("ConfirmYes = '" + eventName + "' + " + evtParams + SELDAZOFrontHelper.GetServerIdentifier(ConditionEvaluation.CurrentServerId) + ";");
        }

        // Appends the rules HTML condition only when the rules source converts to a rules wrapper
        // and that wrapper is marked IsOnLoad; the OpenPage generator below applies the same rule.
        [MethodDefAttribute("StartPage", MethodType_Enum.GeneratedEvent, MethodVisibilityType_Enum.GeneratedEvent, "'U_StartPage'")]
        public void GetUserStartPageImpl(StringBuilder codeBuilder)
        {
            IRulesWrapper ruleWrapper = null;
            if(ServicesHelper.TryConvertRulesSDT(Part.Composition.RulesSource, out ruleWrapper))
            {
                if (ruleWrapper.IsOnLoad)
                {
                    Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions.AppendRulesHtmlCondition(this, codeBuilder);
                }
            }
        }

        // Builds the modal window's OnClose assignment. It names the main object's event and
        // passes a call to ModalResultsToString with the return values, this object's fully
        // qualified name and the program name. Two quoted empty arguments, false and '1' follow,
        // then the call-event suffix and a target statement. A first modal form uses the _Level2
        // variables and sets ModalWindowOrigin_Level2 to the server identifier. Any other form
        // uses the base variables, sets ModalWindowOrigin to false and, off the client server,
        // adds a WebRedirect to the caller. ParentItem must be an ObjectNode for the cast to
        // succeed.
        [MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose")]
        public void ModalWindowCloseEventGenerate(StringBuilder codeBuilder)
        {
            WebFormPart webForm = (WebFormPart)Part;

            if (UserAndDefaultWebFormLayoutObject.IsFirstModalFormInHierarchy())
            {                
                string targetCall =  "ModalWindowOrigin_Level2 = " + SELDAZOFrontHelper.GetServerIdentifier(ConditionEvaluation.CurrentServerId) + ";";
                codeBuilder.AppendLine("K2BT_ModalWindow.OnClose = '" + WorkWithCommunicatorHelper.MainObjProgram_GetEvtName(Part) + "' + " + Environment.NewLine +
                                       "'(' + LanviRa.Front.ModalResultsToString.Call( ModalEventReturnValues_IsClosed_Level2 , ModalEventReturnValues_FromEnter_Level2 , ModalEventReturnValues_FromBackEvent_Level2 , '" +
                                       ((Jalnora.SELDAZO.ObjectDesigner.Nodes.ObjectNode)this.ParentItem).Definition.GetFullyQualifiedName() + "' , ModalEventProgramName_Level2, ModalEventReturnValues_ModalResult_Level2 , ModalEventReturnValues_ExtendedResult_Level2 , ModalEventReturnValues_ModalDialogResult_Level2 ,ModalEventReturnValues_ModalApiKey_Level2 , ModalEventReturnValues_ModalApiKeyValue_Level2 ) + " + Environment.NewLine +
                                        HTMLFolder.CONS_QuoteStr() + "," + HTMLFolder.CONS_QuoteStr() + ",false,'1'" + Environment.NewLine +
                                        ")" + GetCallEventSuffix(Model, webForm) + targetCall);
            }
            else
            {
                // The WebRedirect line is added only when the current server is not the client
                // server; on the client only the origin flag is reset.
                string targetCall = (ConditionEvaluation.CurrentServerId == ConditionEvaluation.ServerClient) ?
                                    "ModalWindowOrigin = false;" : "ModalWindowOrigin = false;" + Environment.NewLine + "K2BT_ModalWindow.WebRedirect(" + Jalnora.SELDAZO.GeneralSettings.SpotFolder.Parameters.CONS_Caller + ")";


                codeBuilder.AppendLine("K2BT_ModalWindow.OnClose = '" + WorkWithCommunicatorHelper.MainObjProgram_GetEvtName(Part) + "' + " + Environment.NewLine +
                                       "'(' + LanviRa.Front.ModalResultsToString.Call( ModalEventReturnValues_IsClosed, ModalEventReturnValues_FromEnter, ModalEventReturnValues_FromBackEvent , '" + 
                                       ((Jalnora.SELDAZO.ObjectDesigner.Nodes.ObjectNode)this.ParentItem).Definition.GetFullyQualifiedName() + "' , ModalEventProgramName, ModalEventReturnValues_ModalResult , ModalEventReturnValues_ExtendedResult , ModalEventReturnValues_ModalDialogResult ,ModalEventReturnValues_ModalApiKey , ModalEventReturnValues_ModalApiKeyValue) + " + Environment.NewLine +
                                        HTMLFolder.CONS_QuoteStr() + "," + HTMLFolder.CONS_QuoteStr() + ",false,'1'" + Environment.NewLine +
                                        ")" + GetCallEventSuffix(Model, webForm) + targetCall);
            }
        }       

        [MethodDefAttribute("OpenPage", MethodType_Enum.GeneratedEvent, MethodVisibilityType_Enum.GeneratedEvent, "'U_OpenPage'")]
        public void GetUserOpenPageImpl(StringBuilder codeBuilder)
        {
            IRulesWrapper ruleWrapper = null;
            if(ServicesHelper.TryConvertRulesSDT(Part.Composition.RulesSource, out ruleWrapper))
            {
                if (ruleWrapper.IsOnLoad)
                {
                    Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions.AppendRulesHtmlCondition(this, codeBuilder);
                }
            }
        }

        // Reads the XML of the layout's base layout and falls back to the layout object's own
        // definition when that reference yields nothing. Refresh code is then appended once for
        // each front event found as an OnRefresh event in that XML.
        [MethodDefAttribute("Refresh", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "Refresh")]
        public void RefreshCode(StringBuilder codeBuilder)
        {
            XmlNode currentNode = KBReference.GetXmlDefinition(KBReference.Parse(UserAndDefaultWebFormLayoutObject.GetKBModel(), UserAndDefaultWebFormLayoutObject.BaseLayout));
            if (currentNode == null)
            {
                currentNode = this.UserAndDefaultWebFormLayoutObject.GetXmlDefinition();
            }

            foreach (Jalnora.SELDAZO.Common.FrontEventInfo eventInfo in UserAndDefaultWebFormLayoutObject.FrontEventInfos.Values)
            {
                if (OnRefreshEventIsFound(currentNode, eventInfo) == true)
                {
                    UpdateatWebPanelwithRefresh(currentNode, codeBuilder);
                }
            }

        }

        // Creates ConditionEvaluation on first use and sets its program type to Web; the setting
        // stays on the shared object for later generation. Only modal Start events in default mode
        // produce a call. The first form in the hierarchy targets ModalEventReturnValues, the
        // second ModalEventReturnValues_Level2, and any deeper form none. The parameter text
        // starts as "Self" and is extended in place by AppendEventParameters.
        [MethodDefAttribute("Start", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "Start")]
        public void Start_Event_GenerateCall(StringBuilder sb)
        {
            if (ConditionEvaluation == null)
            {
                ConditionEvaluation = new ConditionsEvaluation(this);
            }
            ConditionEvaluation.ProgramType = ConditionsEvaluation.ProgramTypeFilter.Web;
            // Same base-layout lookup with fallback as in RefreshCode, giving
            // AppendEventParameters the XML it reads parameters from.
            XmlNode currentNode = KBReference.GetXmlDefinition(KBReference.Parse(UserAndDefaultWebFormLayoutObject.GetKBModel(), UserAndDefaultWebFormLayoutObject.BaseLayout));
        	if (currentNode == null)
			{
				currentNode = this.UserAndDefaultWebFormLayoutObject.GetXmlDefinition();
            }
            foreach (Jalnora.SELDAZO.Common.FrontEventInfo eventInfo in UserAndDefaultWebFormLayoutObject.FrontEventInfos.Values)
            {
                if (eventInfo.SubType == FrontEventSubType.Modal)
                {
                    string evtParams = "Self";
                    if (eventInfo.Evento == FrontEventInfo.EventStart && eventInfo.IsDefaultMode)
                    {
                        if (this.IsFirstFormInHierarchy(UserAndDefaultWebFormLayoutObject.RuleWrapper))
                        {
                            SELDAZOFrontHelper.AppendEventParameters(this, currentNode, eventInfo, ref evtParams);
                            sb.AppendLine("Start(" + evtParams + ", ModalEventReturnValues);");                            
                        }
                        else if (this.IsSecondFormInHierarchy(UserAndDefaultWebFormLayoutObject.RuleWrapper))
                        {
                            SELDAZOFrontHelper.AppendEventParameters(this, currentNode, eventInfo, ref evtParams);
                            sb.AppendLine("Start(" + evtParams + ", ModalEventReturnValues_Level2);");
                        }
                    }

                }
            }
        }

        #endregion

        // The confirm dialog is generated on the client side only when the form has an enabled
        // confirmation message.
        [ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog")]
        public void ClientSideGeneration(ControlDefinition controlDeclaration)
        {
            controlDeclaration.ClientSideGeneration = (Part as WebFormPart).HasEnabledConfirmMsg;
        }

        // Both server-side and client-side generation use the same condition as the modal window
        // variables: first modal form in the hierarchy with modal window options.
        [ControlDefAttribute("ModalWindow", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow")]
        public static void ModalWindowGeneration(ControlDefinition controlDeclaration, Nodes.WebFormNode form)
        {
            controlDeclaration.ServerSideGeneration = ModalWindowHelper.IsFirstModalFormInHierarchy(form.UserAndDefaultWebFormLayoutObject.RuleWrapper, form.Model) 
                    && form.UserAndDefaultWebFormLayoutObject.ModalWindowOptions != null;
            controlDeclaration.ClientSideGeneration = ModalWindowHelper.IsFirstModalFormInHierarchy(form.UserAndDefaultWebFormLayoutObject.RuleWrapper, form.Model) 
                    && form.UserAndDefaultWebFormLayoutObject.ModalWindowOptions != null;
        }

        // Same condition as ModalWindowGeneration, evaluated once for each side.
        [ControlDefAttribute("ModalWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent")]
        public static void ModalWebComponentGeneration(ControlDefinition controlDeclaration, Nodes.WebFormNode form)
        {
            controlDeclaration.ClientSideGeneration = ModalWindowHelper.IsFirstModalFormInHierarchy(form.UserAndDefaultWebFormLayoutObject.RuleWrapper,form.Model) 
                    && form.UserAndDefaultWebFormLayoutObject.ModalWindowOptions != null;
			controlDeclaration.ServerSideGeneration = ModalWindowHelper.IsFirstModalFormInHierarchy(form.UserAndDefaultWebFormLayoutObject.RuleWrapper,form.Model) 
                    && form.UserAndDefaultWebFormLayoutObject.ModalWindowOptions != null;
        }

        // Use WebForm properties to add variables
        #region IVariablesGenerator Members
        public void GetVariables(IVariablesSearch variablesCompletor, IReportSearch reports)
        {
            // Office reports used by the part are registered first. Then, for each data view with
            // at least one MultiselectOrder column, one GridStateFilterValue collection variable
            // is added; the inner loop stops at the first such column. InCollection is added once
            // when any view is multiselect.
            WebFormPart part = (WebFormPart)Part;

            GetUsedMsOfficeReports(part, variablesCompletor, reports);
            
            if (UserAndDefaultWebFormLayoutObject != null && UserAndDefaultWebFormLayoutObject.DataViews != null)
            {
				bool multiselect = false;
                ICollection<DataView> dataViews = UserAndDefaultWebFormLayoutObject.DataViews.Values;
                foreach (DataView dataView in dataViews)
                {
                    multiselect = multiselect || dataView.Multiselect;
					foreach (DataView.DVColumn orderedColumn in dataView.Columns)
					{
						if (orderedColumn.MultiselectOrder)
						{
							variablesCompletor.addVariable(part, "GridStateFilterValue", null, true, DataViewModelConstants.COLLECTION_SDT_TYPE, null, "GridStateFilterValue");
							break;
						}
					}
                }
                if (multiselect)
                {
                    variablesCompletor.addVariable(part, "InCollection", null, true, "Collection.Of_Numeric", null, "InCollection");
                }
            }
		}
			
		#endregion
        
        #region IDynamicVariablesGenerator Members

        // Only the office reports are registered here; the data view variables come from
        // GetVariables.
        public void GetDynamicVariables(IVariablesSearch variablesCompletor, IReportSearch reports)
        {
            WebFormPart part = (WebFormPart)Part;
            GetUsedMsOfficeReports(part, variablesCompletor, reports);
        }

        #endregion
    }
}
