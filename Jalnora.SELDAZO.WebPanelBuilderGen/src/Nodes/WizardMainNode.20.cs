/*
 * Builds a wizard section of a web panel from a designer node. The generated form is the
 * TableMainWizard table copied from the chosen layout web panel, with its controls renamed and its
 * buttons, steps user control, step component and attributes placeholder wired to this node's
 * names. The emitted event code moves a 1-based step counter through the WizardStepNode children
 * of the WizardStepsNode child, in child order, and passes the wizard SDT between step components
 * as JSON. Designer properties drive GetDefaultValue and IsVisibleProperty, and
 * InternalValidateData stops generation when the layout, SDT or Smooth UX is missing. Events
 * written in the layout's own events source are copied through GetDynamicMethods and GetMethod,
 * with their names remapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Windows.Forms;

using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Framework.Organization;

using Jalnora.Architecture.Common.Objects;

using Jalnora.Udm.Framework;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Resolvers;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Wrappers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Wrappers.WebComponentsDesigners;

using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.WebLayoutGenerator;

using LanviRa.Utils.Constants;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef declares one generated event or subroutine, and Format gives its generated
    // name with {InternalName} filled in per node. The Procedure-visibility entries (U_ names)
    // hold code the user edits: InitializeWizardSDT, UserBeforeCompleteWizard,
    // UserAfterCompleteSub, UserLoadStep and U_GlobalWizardNext. GlobalWizardNext has no
    // {InternalName} in its Format because it binds to the shared GlobalEvents.SELDAZO_WizardNext
    // event. The generator methods below find their MethodDef through the id in
    // BaseDesignerNodeMethodImplementer.
    [MethodDef(Name = "InitializeWizardSDT", Type = MethodType_Enum.Script, Visibility = MethodVisibilityType_Enum.Procedure,
        Format = @"'U_InitializeWizardSDT({InternalName})'", ParentOverride = true)]
    [MethodDef(Name = "GoToStep", Type = MethodType_Enum.Script, Visibility = MethodVisibilityType_Enum.Private,
        Format = @"'GoToStep({InternalName})'", ParentOverride = true)]
    [MethodDef(Name = "DoPrevious", Type = MethodType_Enum.Script, Visibility = MethodVisibilityType_Enum.Private,
        Format = @"'DoPrevious({InternalName})'", ParentOverride = true)]
    [MethodDef(Name = "LoadConditionalStepControler", Type = MethodType_Enum.Script, Visibility = MethodVisibilityType_Enum.Private,
        Format = @"'LoadConditionalStepController({InternalName})'", ParentOverride = true)]
    [MethodDef(Name = "Next", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Private,
        Format = @"'Next({InternalName})'", ParentOverride = true)]
    [MethodDef(Name = "UserBeforeCompleteWizard", Type = MethodType_Enum.Script, Visibility = MethodVisibilityType_Enum.Procedure,
        Format = @"'U_BeforeComplete({InternalName})'", ParentOverride = true)]
    [MethodDef(Name = "Previous", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Private,
        Format = @"'Previous({InternalName})'", ParentOverride = true)]
    [MethodDef(Name = "LoadStep", Type = MethodType_Enum.Script, Visibility = MethodVisibilityType_Enum.Private,
        Format = @"'LoadStep({InternalName})'", ParentOverride = true)]
    [MethodDef(Name = "Cancel", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Private,
        Format = @"'Cancel({InternalName})'", ParentOverride = true)]
    [MethodDef(Name = "Finish", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Private,
        Format = @"'Finish({InternalName})'", ParentOverride = true)]
    [MethodDef(Name = "DoNext", Type = MethodType_Enum.Script, Visibility = MethodVisibilityType_Enum.Private,
        Format = @"'DoNext({InternalName})'", ParentOverride = true)]
    [MethodDef(Name = "UserAfterCompleteSub", Type = MethodType_Enum.Script, Visibility = MethodVisibilityType_Enum.Procedure,
        Format = @"'U_AfterComplete({InternalName})'", ParentOverride = true)]
    [MethodDef(Name = "UserLoadStep", Type = MethodType_Enum.Script, Visibility = MethodVisibilityType_Enum.Procedure,
        Format = @"'U_LoadStep({InternalName})'", ParentOverride = true)]
    [MethodDef(Name = "GlobalWizardNext", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Private,
        Format = @"GlobalEvents.SELDAZO_WizardNext", ParentOverride = true)]
    [MethodDef(Name = "U_GlobalWizardNext", Type = MethodType_Enum.Script, Visibility = MethodVisibilityType_Enum.Procedure,
        Format = @"'U_WizardNext'", ParentOverride = true)]

    [NodeDefinition("WizardMain", false, typeof(Icons), "Wizard_Main", InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [VariableDef(Name = "WizardSDT", Visibility = VariableVisibilityType_Enum.Private, InternalIdDefinition = "WizardSDT_{InternalName}", ParentOverride = true)]
    [VariableDef(Name = "Steps", Visibility = VariableVisibilityType_Enum.Private, InternalIdDefinition = "Steps_{InternalName}", ParentOverride = true)]
    [VariableDef(Name = "Step", Visibility = VariableVisibilityType_Enum.Private, InternalIdDefinition = "Step_{InternalName}", ParentOverride = true)]
    [VariableDef(Name = "IsWizardStepAvailable", Visibility = VariableVisibilityType_Enum.Private, InternalIdDefinition = "IsWizardStepAvailable_{InternalName}", ParentOverride = true)]
    [VariableDef(Name = "AuxIndex", Visibility = VariableVisibilityType_Enum.Private, InternalIdDefinition = "Index_{InternalName}", ParentOverride = true)]
    [VariableDef(Name = "IsValidWizard", Visibility = VariableVisibilityType_Enum.Private, InternalIdDefinition = "IsValid_{InternalName}", ParentOverride = true)]
    [VariableDef(Name = "StepNumber", Visibility = VariableVisibilityType_Enum.Private, InternalIdDefinition = "StepNumber_{InternalName}", ParentOverride = true)]
    [VariableDef(Name = "IsFinish", Visibility = VariableVisibilityType_Enum.Private, InternalIdDefinition = "IsFinish_{InternalName}", ParentOverride = true)]
    [VariableDef(Name = "WizardStep", Visibility = VariableVisibilityType_Enum.Private, InternalIdDefinition = "WizardStep_{InternalName}", ParentOverride = true)]
    [VariableDef(Name = "WizardData", Visibility = VariableVisibilityType_Enum.Private, InternalIdDefinition = "WizardData_{InternalName}", ParentOverride = true)]
    [VariableDef(Name = "IncreaseStep", Visibility = VariableVisibilityType_Enum.Private, InternalIdDefinition = "IncreaseStep_{InternalName}", ParentOverride = true)]

    [ControlDef(Name = "Previous", Type = ControlType_Enum.Button, Visibility = ControlVisibilityType_Enum.Private,
        NamingFormat = "Previous_{InternalName}", ParentOverride = true )]
    [ControlDef(Name = "Next", Type = ControlType_Enum.Button, Visibility = ControlVisibilityType_Enum.Private,
        NamingFormat = "Next_{InternalName}", ParentOverride = true)]
    [ControlDef(Name = "Finish", Type = ControlType_Enum.Button, Visibility = ControlVisibilityType_Enum.Private,
        NamingFormat = "Finish_{InternalName}", ParentOverride = true)]
    [ControlDef(Name = "Cancel", Type = ControlType_Enum.Button, Visibility = ControlVisibilityType_Enum.Private,
        NamingFormat = "Cancel_{InternalName}", ParentOverride = true)]
    [ControlDef(Name = "Description", Type = ControlType_Enum.Button, Visibility = ControlVisibilityType_Enum.Private,
        NamingFormat = "Description_{InternalName}", ParentOverride = true)]
    [ControlDef(Name = "TableMainWizard", Type = ControlType_Enum.Table, Visibility = ControlVisibilityType_Enum.Private,
        NamingFormat = "TableMainWizard_{InternalName}", ParentOverride = true)]
    [ControlDef(Name = "WizardStepComponent", Type = ControlType_Enum.Button, Visibility = ControlVisibilityType_Enum.Private,
        NamingFormat = "StepComponent_{InternalName}", ParentOverride = true)]
    [ControlDef(Name = "SELDAZOWizardStepsUC", Type = ControlType_Enum.Button, Visibility = ControlVisibilityType_Enum.Private,
        NamingFormat = "SELDAZOWizardStepsUC_{InternalName}", ParentOverride = true)]
    [ControlDef(Name = "ResponsiveTable_ContainerNode", Type = ControlType_Enum.Table, Visibility = ControlVisibilityType_Enum.Private,
        NamingFormat = "ResponsiveTable_MainAttributes_{InternalName}", ParentOverride = true)]

    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator,
        IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Caption shown for the node in the designer. It is fixed and ignores Title.
        public override string InternalCaption
        {
            get { return "Wizard"; }
        }

        #region Properties
        // Title controls whether Collapsible, StartCollapsed and IconImage are shown. It also
        // picks between the two default section classes in GetDefaultValue.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Visible only under the Smooth generator when Title is set (see IsVisibleProperty).
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title")]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        // Needs Collapsible on top of the conditions that Collapsible itself has in order to be
        // shown.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        // When unset, the value comes from the WizardIcon designer setting through
        // GetDefaultValue.
        [NodePropertyDefinition]
        [Description("Icon")]
        [BaseDesignerNodeVisibleResolver("Title")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        // Always true, with no setter and no NodePropertyDefinition, so the designer never offers
        // it for editing.
        public bool ShowBorders
        {
            get { return true; }
        }

        // When Description is empty, UpdateDescription removes the layout's Description textblock.
        // Otherwise the text becomes that textblock's caption.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        // The SDT whose structure types the WizardSDT variable. Step components receive it as JSON
        // and GlobalWizardNext reads it back. Validation fails while it is unset, and GetVariables
        // dereferences it without a null check.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // The web panel whose TableMainWizard table and events source supply the wizard's layout
        // and layout-defined events. The default comes from the WizardMainLayoutObject setting.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        public KBObjectReference ResponsiveLayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { SetPropertyValue("ResponsiveLayoutObject", value); }
        }

        // Optional panel loaded into the step component once the step counter goes one past the
        // last step, which is the completion case of LoadStep.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        public KBObjectReference AfterCompletePanel
        {
            get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
            set { SetPropertyValue("AfterCompletePanel", value); }
        }

        // Adds the after-complete panel to the steps user control's list as an extra step. It has
        // no effect unless AfterCompletePanel resolves to a web panel.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
        public bool AfterCompletePanelAsNewStep
        {
            get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
            set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
        }

        // Defaults to the after-complete panel's Description. It is shown only when
        // AfterCompletePanelAsNewStep is on.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
        [BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
        public string AfterCompletePanelTitle
        {
            get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
            set { SetPropertyValue("AfterCompletePanelTitle", value); }
        }

        // Shown only under the Smooth generator. The default depends on whether Title is empty
        // (see GetDefaultValue).
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        public ClassType SectionClass
        {
            get { return GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

        // Resolves the generated name for the ResponsiveTable_ContainerNode control id declared in
        // the ControlDef attributes.
        public string ControlResponsiveTable_ContainerNode()
        {
            return GetControlNameFromId("ResponsiveTable_ContainerNode");
        }
        #endregion

        #region Abstract web form methods
        // Returns null both when no layout object is referenced and when the cache has no entry
        // for it. GetDynamicMethods checks for null. GetMethod and GetMappedSourceFromLayout use
        // the result directly.
        public WebPanel GetLayoutObjectWebPanel()
        {

            if (ResponsiveLayoutObject != null)
            {
                LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                if (layoutObject == null)
                {
                    return null;
                }

                return (WebPanel)layoutObject.Layout;
            }
            return null;
        }
        // Builds the form XML for this node. The copied layout table is edited in a fixed order
        // and then wrapped between the card component's start and end markup. ReplaceControlNames
        // runs first and receives the reserved layout names that the later Update* steps look up
        // (TableMainWizard, Description, Attributes, buttons and so on). Each later step still
        // finds its element by that layout name and then renames or replaces it. Any required
        // element that is missing raises a WebPanelDesignerException.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

            // Assumes ResponsiveLayoutObject is set and cached. InternalValidateData reports an
            // error when it is not.
            XmlDocument wizardLayout = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
            XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);
            // A layout without a table whose controlName is TableMainWizard cannot be used, and
            // the message names the layout object.
            if (wizardLayoutNode == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(FormDesignerPart.Model).Name));
            }

            ReplaceControlNames(wizardLayoutNode);
            UpdateUserControlSDT(wizardLayoutNode);
            UpdateMainTable(wizardLayoutNode);
            UpdateDescription(wizardLayoutNode);
            UpdateAttributes(wizardLayoutNode, webFormPart);
            UpdateWizardStepComponent(wizardLayoutNode);
            UpdateWizardStandardActions(wizardLayoutNode);
            // Only the wizard table's outer XML goes into the result. Anything else in the
            // layout's form is dropped.
            sb.Append(wizardLayoutNode.OuterXml);
            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
            return sb.ToString();
        }

        // The leading // searches the whole document and takes the first table whose controlName
        // is exactly TableMainWizard.
        private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
        }

        // Each ucw element keeps its custom properties as an XML string in the
        // PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute. The string is parsed, edited and serialized
        // back into the attribute. Because the XPath starts with //, it matches ucw elements
        // anywhere in the owner document, not only under wizardLayoutNode.
        private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
        {
            string controlSDTString;
            XmlDocument sdtCustomProperties;

            XmlNodeList ucw = wizardLayoutNode.SelectNodes("//ucw");
            foreach (XmlNode node in ucw)
            {
                XmlAttribute controlSDT = node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (controlSDT == null)
                {
                    // User controls without custom properties are left untouched.
                    continue;
                }
                controlSDTString = controlSDT.Value;

                sdtCustomProperties = new XmlDocument();
                // LoadXml throws XmlException if the attribute does not hold well-formed XML, and
                // that exception ends the form generation.
                sdtCustomProperties.LoadXml(controlSDTString);

                // Only the steps user control is rebound. Its ControlName becomes this node's
                // control, and WizardSteps, CurrentStep and SelectedStep become references to the
                // Steps, WizardStep and StepNumber variables. The & prefix marks each value as a
                // variable reference in the generated code.
                if (UserControlHasControlName(sdtCustomProperties, "SELDAZOWizardSteps"))
                {
                    UpdateUserControlProperty(sdtCustomProperties, "ControlName", GetControlNameFromId("SELDAZOWizardStepsUC"));
                    UpdateUserControlProperty(sdtCustomProperties, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
                    UpdateUserControlProperty(sdtCustomProperties, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
                    UpdateUserControlProperty(sdtCustomProperties, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
                }

                // Every ucw that carries the attribute is written back, including ones whose
                // properties did not change, so those are re-serialized as well.
                controlSDT.Value = sdtCustomProperties.OuterXml;
            }
        }

        // Finds the Property element whose Name child is ControlName and compares the text of its
        // Value sibling to controlName with an exact, case-sensitive match. The result is false
        // when either element is missing.
        private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
        {
            XmlNode controlSDT = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
            if (controlSDT != null && controlSDT.ParentNode.SelectSingleNode("./Value") != null)
            {
                return controlSDT.ParentNode.SelectSingleNode("./Value").InnerText == controlName;
            }
            return false;
        }

        // Sets the Value text of the Property whose Name equals property. A property that is not
        // present is silently skipped, and a null newValue is written as an empty string.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            XmlNode sdtValueNode = customPropertiesDoc.SelectSingleNode(string.Concat("//Property/Name[text()='", property, "']"));
            if (sdtValueNode != null)
            {
                sdtValueNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
            }
        }

        // Previous, Next and Finish must all exist in the layout, and UpdateWizardActionInWebForm
        // throws if one is missing. Cancel is optional and is rebound only when the layout has it.
        private void UpdateWizardStandardActions(XmlNode wizardLayout)
        {
            UpdateWizardActionInWebForm(wizardLayout, "Previous", GetControlNameFromId("Previous"), GetEventNameFromId("Previous"));
            UpdateWizardActionInWebForm(wizardLayout, "Next", GetControlNameFromId("Next"), GetEventNameFromId("Next"));
            UpdateWizardActionInWebForm(wizardLayout, "Finish", GetControlNameFromId("Finish"), GetEventNameFromId("Finish"));
            if (HasCancelAction(wizardLayout))
            {
                UpdateWizardActionInWebForm(wizardLayout, "Cancel", GetControlNameFromId("Cancel"), GetEventNameFromId("Cancel"));
            }
        }

        // Overload for the code generators (GenerateLoadStepSub, GenerateCancelEvent), which have
        // no layout node at hand. It reloads the layout from the cache each time it is called.
        private bool HasCancelAction()
        {
            XmlDocument wizardLayoutDoc = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
            XmlNode wizardLayout = GetWizardLayoutMainNode(wizardLayoutDoc);
            return HasCancelAction(wizardLayout);
        }

        // Matches any action element whose controlName is Cancel in the whole owner document,
        // because the XPath begins with //.
        private bool HasCancelAction(XmlNode wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
        }

        // Rebinds the layout's action, located by its layout name (for example Next), to this
        // node's control name and click event. This is how the layout's buttons end up triggering
        // the generated Next, Previous, Finish and Cancel events.
        private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
        {
            XmlNode nodeToFix = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
            if (nodeToFix == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));
            }
            XmlHelpers.SetXmlProperty(nodeToFix, "controlName", newControlName);
            XmlHelpers.SetXmlProperty(nodeToFix, "onClickEvent", newEvent);
        }

        // The layout marks where step panels appear with a textblock named WizardStepComponent. It
        // is swapped for a web component control that LoadStep later fills through its .Object
        // property.
        private void UpdateWizardStepComponent(XmlNode wizardLayout)
        {
            string nodeToReplaceExpression;
            string newContent;
            nodeToReplaceExpression = "//textblock[@controlName=\"WizardStepComponent\"]";
            newContent = WebLayoutHelper.WebComponent(GetControlNameFromId("WizardStepComponent"), string.Empty);
            ReplaceLayoutNode(wizardLayout, nodeToReplaceExpression, newContent, string.Format(Messages.PELRETECLayoutWizardTextBlockNotFound,
                "WizardStepComponent"));
        }

        // The Attributes placeholder is replaced with the child AttributesNode's form. Without
        // that child the content stays empty, and ReplaceLayoutNode then removes the placeholder
        // instead of requiring it.
        private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
        {
            string nodeToReplaceExpression;
            string newContent;
            nodeToReplaceExpression = "//textblock[@controlName=\"Attributes\"]";
            newContent = string.Empty;
            if (GetChildByType<AttributesNode>() != null)
            {
                newContent = GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);
            }

            ReplaceLayoutNode(wizardLayout, nodeToReplaceExpression, newContent, string.Format(Messages.PELRETECLayoutWizardTextBlockNotFound,
                "WizardStepComponent"));
        }

        // Empty content means remove the matching node. Non-empty content requires at least one
        // match, or errorMessage is thrown. The new XML is parsed in its own document and then
        // imported into the layout's owner document, because System.Xml does not allow inserting a
        // node that belongs to a different document.
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            XmlDocument nodeDoc;
            if (string.IsNullOrEmpty(newContent))
            {
                WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
                return;
            }
            if (wizardLayout.SelectNodes(xPath).Count != 0)
            {
                nodeDoc = new XmlDocument();
                nodeDoc.LoadXml(newContent);

                XmlNode viewTextBlockNode = wizardLayout.OwnerDocument.ImportNode(nodeDoc.DocumentElement, true);
                WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), viewTextBlockNode, wizardLayout);
                return;
            }
            throw new WebPanelDesignerException(errorMessage);
        }

        // Renames the main table from its layout name to this node's control name.
        // GetWizardLayoutMainNode already located the same table by its layout name, so the lookup
        // here uses that name too.
        private void UpdateMainTable(XmlNode wizardLayout)
        {
            XmlNode tableNodeToFix = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
            if (tableNodeToFix == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));
            }
            XmlHelpers.SetXmlProperty(tableNodeToFix, "controlName", GetControlNameFromId(TableMainWizadInLayoutName));
        }

        // An empty Description removes the placeholder textblock from its parent. Otherwise the
        // textblock is renamed to this node's Description control and its caption is set to the
        // text.
        private void UpdateDescription(XmlNode wizardLayout)
        {
            XmlNode tableNodeToFix = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");

            // A missing Description textblock is an error, even when Description is empty and the
            // textblock would have been removed anyway.
            if (tableNodeToFix == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutWizardButtonNotFound, "Description"));
            }
            if (String.IsNullOrEmpty(Description))
            {
                tableNodeToFix.ParentNode.RemoveChild(tableNodeToFix);
            }
            else
            {
                XmlHelpers.SetXmlProperty(tableNodeToFix, "controlName", GetControlNameFromId("Description"));
                XmlHelpers.SetXmlProperty(tableNodeToFix, "caption", Description);
            }
        }

        // Renames the layout's other controls using InternalName, and passes the reserved names so
        // that the later Update* steps can still find their elements.
        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            List<string> usedControlNames = GetUsedControlNames();
            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, InternalName);
        }

        // Returns a new list on every call. GetControlMap relies on this, because it appends to
        // the returned list while it scans.
        private List<string> GetUsedControlNames()
        {
            List<string> webControlIDNames
                = new List<string>(new string[] {
                    TableMainWizadInLayoutName
                    ,"Description"
                    ,"Attributes"
                    ,"WizardStepComponent"
                    ,"SELDAZOWizardSteps"
                    ,"Previous"
                    ,"Next"
                    ,"Finish"
                    ,"Cancel"
                });

            return webControlIDNames;
        }
        #endregion

        #region Node default value
        // Supplies defaults for the four properties that carry
        // BaseDesignerNodeDefaultValueResolver: SectionClass, AfterCompletePanelTitle, IconImage
        // and ResponsiveLayoutObject. It returns true for each of them. Any other property name
        // throws instead of returning false, so a new resolver attribute needs a branch here.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "SectionClass")
            {
                // Example: with Title empty the section gets the without-title default class from
                // the designer settings. With Title set it gets the with-title class.
                if (string.IsNullOrEmpty(Title))
                {
                    value = new ClassType(FormDesignerPart.Model, ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesSectionWithoutTitleDefaultClass);
                    return true;
                }
                value = new ClassType(FormDesignerPart.Model, ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesSectionWithTitleDefaultClass);
                return true;
            }
            else if (propertyName == "AfterCompletePanelTitle")
            {
                // Reads the model from the property bag rather than from FormDesignerPart. No
                // panel, or a referenced object that is not a WebPanel, gives a null title.
                WebPanel panel = AfterCompletePanel?.GetKBObject(ResolverHelper.GetModel(properties)) as WebPanel;
                value = (panel == null) ? null : panel.Description;
                return true;
            }
            else if (propertyName == "IconImage")
            {
                value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).WizardIcon;
                return true;
            }
            else if (propertyName == "ResponsiveLayoutObject")
            {
                value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).WizardMainLayoutObject;
                return true;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }
        #endregion

        #region Node visible
        // Answers the BaseDesignerNodeVisibleResolver checks. Most branches require the root
        // WebFormNode to use the Smooth generator. Property names with no branch throw, so every
        // property that uses the resolver must be listed here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Collapsible")
            {
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Smooth
                    && String.IsNullOrEmpty(Title) == false;
            }
            else if (propertyName == "StartCollapsed")
            {
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Smooth
                    && String.IsNullOrEmpty(Title) == false && Collapsible;
            }
            else if (propertyName == "AfterCompletePanelAsNewStep")
            {
                // Visible only when the after-complete reference still resolves to an object in
                // the model, not merely when it is set.
                bool visible = AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null;
                return visible;
            }
            else if (propertyName == "AfterCompletePanelTitle")
            {
                // Requires both a resolvable after-complete panel and AfterCompletePanelAsNewStep
                // to be on.
                if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
                {
                    return this.AfterCompletePanelAsNewStep;
                }
                return false;
            }
            else if (propertyName == "SectionClass")
            {
                return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Smooth);
            }
            else if (propertyName == "IconImage")
            {
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Smooth
                    && String.IsNullOrEmpty(Title) == false;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }
        #endregion

        #region Validations
        // Checks run in order and stop at the first error. A missing or unresolvable layout is an
        // error and ends validation. A layout not flagged as a layout, or not of wizard type, only
        // adds a warning and continues. A missing SDT is an error, and so is a root form without
        // Smooth UX. Warnings never make the result false.
        protected override bool InternalValidateData(OutputMessages output)
        {
            KBObjectReference layoutToCheck = ResponsiveLayoutObject;
            if (layoutToCheck == null)
            {
                output.Add(new OutputError(Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            KBObject kbObject = layoutToCheck.GetKBObject(FormDesignerPart.Model);
            if (kbObject == null)
            {
                output.Add(new OutputError(Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // The IsLayout check comes first, so the wizard-type warning is raised only for
            // objects that are flagged as layouts.
            if (kbObject.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout) == false)
            {
                output.Add(new OutputError(string.Format(Messages.ObjectIsNotBasicLayout, kbObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.tools.example/servlet/hwikibypageid?20802", Messages.MoreInformation)));
            }
            else if (kbObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Wizard)
            {
                output.Add(new OutputError(string.Format(Messages.ObjectLayoutIsNotForWizard, kbObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.tools.example/servlet/hwikibypageid?20802", Messages.MoreInformation)));
            }

            // GetVariables dereferences SDT, so validation must stop here before generation runs.
            if (SDT == null)
            {
                output.Add(new OutputError(Messages.WizardSDTNotSet, MessageLevel.Error, new FormDesignerPosition(this, "SDT"), new UrlPosition("http://wiki.tools.example/servlet/wiki?21514", Messages.MoreInformation)));
                return false;
            }

            if ((this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX() == false)
            {
                output.Add(new OutputError(Messages.WizardOnlySmooth, MessageLevel.Error));
                return false;
            }
            return true;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Returns the commands for this node.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Open-panel and open-SDT commands appear only when those references are set. The
            // three add-attributes commands appear only while no AttributesNode child exists,
            // which means a wizard gets at most one attributes section through these commands.
            WizardMainNode wizard = this;

            // Creating a step is always offered.
            yield return new CommandCreateWizardStep();

            if (wizard.AfterCompletePanel != null)
            {
                yield return new CommandOpenAfterCompletePanel();
            }
            if (wizard.SDT != null)
            {
                yield return new CommandOpenWizardSDT();
            }
            if (wizard.GetChildByType<AttributesNode>() != null)
            {
                yield break;
            }
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
        }
        #endregion

        #region Generation Methods
        // True when a WizardStepsNode child exists and at least one of its steps has HasCondition
        // set. GetVariables, LoadStepMethodToCall, LoadConditionalStepController and
        // CheckConditionsInStepsSub all test this same flag, so the extra variables and the
        // conditional subroutines are generated together or not at all.
        public bool ShouldContainConditionalStep()
        {
            return (GetChildByType<WizardStepsNode>() != null) &&
                GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any<WizardStepNode>(w => w.HasCondition);
        }

        // Yields the scalar state variables first, then WizardSDT typed from the SDT property,
        // then Steps and Step typed from the SELDAZOWizardSteps structure. IncreaseStep,
        // IsWizardStepAvailable and AuxIndex are added only when some step is conditional. The
        // method is an iterator, so the model lookups happen only as the caller enumerates it.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            yield return new FormVariable(new Variable(varsPart) { Type = eDBType.BOOLEAN }, "IsFinish");
            yield return new FormVariable(new Variable(varsPart) { Type = eDBType.NUMERIC }, "WizardStep");
            yield return new FormVariable(new Variable(varsPart) { Type = eDBType.NUMERIC }, "StepNumber");
            // WizardData is long text because it carries the wizard SDT serialized as JSON.
            // LoadSDTCode reads it back into WizardSDT.
            yield return new FormVariable(new Variable(varsPart) { Type = eDBType.LONGVARCHAR }, "WizardData");
            yield return new FormVariable(new Variable(varsPart) { Type = eDBType.BOOLEAN }, "IsValidWizard");

            Variable WizardSDT = new Variable(varsPart);
            SDT structure = SDT.GetKBObject(FormDesignerPart.Model) as SDT;
            CommonHelpers.DefineVariableOnSDTOrBC(WizardSDT, structure);
            yield return new FormVariable(WizardSDT, "WizardSDT");

            Variable Steps = new Variable(varsPart);
            // Steps holds the whole SELDAZOWizardSteps collection, which UpdateUserControlSDT
            // binds to the user control's WizardSteps property. Step is a single
            // SELDAZOWizardStepsItem that the generated code uses to build and walk that list.
            SDT wizardStepsStructure = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
            CommonHelpers.DefineVariableOnSDTOrBC(Steps, wizardStepsStructure);
            yield return new FormVariable(Steps, "Steps");

            Variable Step = new Variable(varsPart);
            CommonHelpers.DefineVariableOnSDTOrBCLevel(Step, wizardStepsStructure, "SELDAZOWizardStepsItem");
            yield return new FormVariable(Step, "Step");

            if (this.ShouldContainConditionalStep())
            {
                yield return new FormVariable(new Variable(varsPart) { Type = eDBType.BOOLEAN }, "IncreaseStep");
                yield return new FormVariable(new Variable(varsPart) { Type = eDBType.BOOLEAN }, "IsWizardStepAvailable");
                yield return new FormVariable(new Variable(varsPart) { Type = eDBType.NUMERIC }, "AuxIndex");
            }
        }

        // Emits the call that shows the current step. With conditional steps it sets IncreaseStep
        // and runs the controller, which may skip unavailable steps in that direction. Otherwise
        // it calls LoadStep directly. The C# bool is formatted with ToString, so the generated
        // line reads, for example, &<IncreaseStep variable> = True.
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (this.ShouldContainConditionalStep())
            {
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("IncreaseStep"), increaseStep));
                sb.AppendLine(" Do " + GetEventNameFromId("LoadConditionalStepControler"));
            }
            else
            {
                sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
            }
        }

        // Start-up order matters. The counter is set to step 1 and the user control marked not
        // completed first. InitializeStepsControl must then build &Steps before any step is
        // loaded, because the conditional controller indexes into that list. The user SDT
        // initialization runs before the first step receives WizardSDT as JSON, and the first load
        // moves forward.
        public void AppendStartCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
            sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " = 1");
            sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = False");
            sb.AppendLine("Do " + GetEventNameFromId("InitializeStepsControl"));
            sb.AppendLine("Do " + GetEventNameFromId("InitializeWizardSDT"));
            this.LoadStepMethodToCall(sb, true);
        }

        // Rebuilds &Steps from scratch. Each WizardStepNode child becomes one item, numbered from
        // 1 in child order and named by its Title, with every item marked available. Example:
        // three steps give items 1, 2 and 3. With AfterCompletePanelAsNewStep on and a resolvable
        // panel, a fourth item titled AfterCompletePanelTitle follows. Without a WizardStepsNode
        // the list stays empty and the after-complete item is not added either.
        [BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder wizardStepStringBuilder = new StringBuilder();
            string steps = "&" + GetVariableNameFromId("Steps");
            string step = "&" + GetVariableNameFromId("Step");

            wizardStepStringBuilder.AppendLine(steps + " = new()");
            int index = 1;
            WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
            if (stepsNode != null)
            {
                foreach (WizardStepNode wizardStep in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    wizardStepStringBuilder.AppendLine(step + " = new()");
                    wizardStepStringBuilder.AppendLine(step + ".StepNumber = " + index);
                    // DelimitText turns the title into a literal for the generated code.
                    wizardStepStringBuilder.AppendLine(step + ".StepName = " + StringHelper.DelimitText(wizardStep.Title));
                    wizardStepStringBuilder.AppendLine(step + ".Available = True");
                    wizardStepStringBuilder.AppendLine(steps + ".Add(" + step + ")");
                    index++;
                }
                if (this.AfterCompletePanelAsNewStep && AfterCompletePanel != null)
                {
                    #region AfterCompletePanel
                    WebPanel panel = AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel;
                    if (panel != null)
                    {
                        wizardStepStringBuilder.AppendLine(step + " = new()");
                        wizardStepStringBuilder.AppendLine(step + ".StepNumber = " + index);
                        wizardStepStringBuilder.AppendLine(step + ".StepName = " + StringHelper.DelimitText(this.AfterCompletePanelTitle));
                        wizardStepStringBuilder.AppendLine(step + ".Available = True");
                        wizardStepStringBuilder.AppendLine(steps + ".Add(" + step + ")");
                    }
                    #endregion
                }
            }
            return wizardStepStringBuilder.ToString();
        }

        // Produces only explanatory comments, giving the user a place to fill WizardSDT before the
        // first step component is created.
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        public string GenerateInitializeWizardSDT()
        {
            StringBuilder wizardSDTStringBuilder = new StringBuilder();
            wizardSDTStringBuilder.AppendLine("// This method is executed before the first step is created.");
            wizardSDTStringBuilder.AppendLine("// In this method &" + GetVariableNameFromId("WizardSDT") +
                " can be initialized to pre load Wizard Data.");
            return wizardSDTStringBuilder.ToString();
        }

        // Generates the subroutine that shows the step held in WizardStep. It first resets the
        // buttons to Next and Previous visible, Finish hidden, IsFinish false, and Cancel visible
        // when the layout has one. A Do Case then creates the matching step component and passes
        // it the wizard SDT as JSON. The user's UserLoadStep runs after every load.
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            StringBuilder wizardStepStringBuilder = new StringBuilder();
            string nextControlName = GetControlNameFromId("Next");
            string previousControlName = GetControlNameFromId("Previous");
            string finishControlName = GetControlNameFromId("Finish");

            bool hasCancelAction = this.HasCancelAction();
            string cancelControlName = string.Empty;
            if (hasCancelAction)
            {
                cancelControlName = GetControlNameFromId("Cancel");
            }
            string componentJsonDataString = GetVariableNameFromId("WizardSDT") + ".ToJson()";

            wizardStepStringBuilder.AppendLine(nextControlName + ".Visible = True");
            wizardStepStringBuilder.AppendLine(previousControlName + ".Visible = True");
            wizardStepStringBuilder.AppendLine(finishControlName + ".Visible = False");
            wizardStepStringBuilder.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = False");
            if (hasCancelAction)
            {
                wizardStepStringBuilder.AppendLine(cancelControlName + ".Visible = True");
            }
            wizardStepStringBuilder.AppendLine("Do Case");

            WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
            int index = 1;
            // The step count is needed before the loop so that the last step can be recognized
            // while it is being emitted.
            int stepCount = stepsNode == null ? 0 : stepsNode.GetChildrenByType<WizardStepNode>().Count();
            if (stepsNode != null)
            {
                foreach (WizardStepNode wizardStep in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    wizardStepStringBuilder.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), index));
                    wizardStepStringBuilder.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})",
                        GetControlNameFromId("WizardStepComponent"), wizardStep.WebComponent.GetKBObject(FormDesignerPart.Model).QualifiedName, componentJsonDataString));
                    // Step 1 hides Previous. The last step hides Next, shows Finish and sets
                    // IsFinish, which GlobalWizardNext reads to decide whether to complete.
                    // Example: with a single step, case 1 hides both Previous and Next and shows
                    // Finish.
                    if (index == 1)
                    {
                        wizardStepStringBuilder.AppendLine(previousControlName + ".Visible = False");
                    }
                    if (index == stepCount)
                    {
                        wizardStepStringBuilder.AppendLine(nextControlName + ".Visible = False");
                        wizardStepStringBuilder.AppendLine(finishControlName + ".Visible = True");
                        wizardStepStringBuilder.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = True");
                    }
                    index++;
                }

                // Case n+1 is the completion state, and it is emitted whenever a steps node
                // exists. The after-complete panel is loaded only if it resolves. Navigation and
                // Cancel are hidden in every case, and Finish is already hidden by the reset above
                // the Do Case. The user control is then marked completed and the user's
                // after-complete subroutine is run.
                wizardStepStringBuilder.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), index));
                if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
                {
                    wizardStepStringBuilder.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})",
                        GetControlNameFromId("WizardStepComponent"), AfterCompletePanel.GetKBObject(FormDesignerPart.Model).QualifiedName, componentJsonDataString));
                }
                if (hasCancelAction)
                {
                    wizardStepStringBuilder.AppendLine(cancelControlName + ".Visible = False");
                }
                wizardStepStringBuilder.AppendLine(nextControlName + ".Visible = False");
                wizardStepStringBuilder.AppendLine(previousControlName + ".Visible = False");
                wizardStepStringBuilder.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
                wizardStepStringBuilder.AppendLine("Do " + GetEventNameFromId("UserAfterCompleteSub"));
                wizardStepStringBuilder.AppendLine("EndCase");
            }
            wizardStepStringBuilder.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));
            return wizardStepStringBuilder.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }

        // Handles the shared GlobalEvents.SELDAZO_WizardNext event, which receives &WizardData
        // through GetMethodParameters. WizardData is first decoded into WizardSDT, and the root
        // form may append more SDT loading. On the last step (IsFinish), the user's
        // before-complete subroutine can clear IsValidWizard to block completion. When the wizard
        // is valid, the step jumps to n+1, the completion case. Otherwise the step advances by one
        // and the user's Next hook runs. Example: with three steps, Finish on step 3 sets the step
        // to 4.
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            string wizardStep = GetVariableNameFromId("WizardStep");
            string isFinish = GetVariableNameFromId("IsFinish");

            this.LoadSDTCode(sb);
            WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
            webFormNode.AppendWizardSDTLoad(sb);

            sb.AppendLine("If &" + isFinish);
            sb.AppendLine("&" + GetVariableNameFromId("IsValidWizard") + " = True");
            sb.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));
            sb.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));

            WizardStepsNode steps = GetChildByType<WizardStepsNode>();
            // Without a WizardStepsNode, the finish branch leaves the step counter unchanged
            // before it reloads.
            if (steps != null)
            {
                sb.AppendLine(String.Format("&{0} = {1}", wizardStep, steps.GetChildrenByType<WizardStepNode>().Count() + 1));
            }
            this.LoadStepMethodToCall(sb, true);
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            sb.AppendLine("&" + wizardStep + "=  &" + wizardStep + " + 1");
            sb.AppendLine("&" + isFinish + " = False");
            this.LoadStepMethodToCall(sb, true);
            sb.AppendLine("Do " + GetEventNameFromId("U_GlobalWizardNext"));
            sb.AppendLine("EndIf");

            // Code for refreshing related grids is appended after both branches, so it runs
            // whether the wizard completed or only advanced.
            webFormNode.AppendRelatedGridRefreshInWizard(sb);
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            return "// This method is executed after the Next action is performed in the wizard.";
        }

        // Emits only guidance comments. IsValidWizard is set to True just before this subroutine
        // is called, so the user sets it to False to block completion.
        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
            sb.AppendLine("// Validations can be performed in this method. Set the &" + GetVariableNameFromId("IsValidWizard") +
                " variable to False if the wizard data is invalid");
            return sb.ToString();
        }

        // Next does not change the step here. It raises the global confirm event, and the step is
        // advanced by the GlobalWizardNext handler.
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return "GlobalEvents.SELDAZO_WizardConfirm()";
        }

        // Steps back by one unless already at step 1, then loads with increaseStep false. With
        // conditional steps, unavailable steps are then skipped backward rather than forward.
        [BaseDesignerNodeMethodImplementer("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            StringBuilder sb = new StringBuilder();

            string wizardStepVariableReference = "&" + GetVariableNameFromId("WizardStep");

            sb.AppendLine("If " + wizardStepVariableReference + " > 1");
            sb.AppendLine(" " + wizardStepVariableReference + " =  " + wizardStepVariableReference + " - 1");
            this.LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");

            return sb.ToString();
        }

        // StepNumber is bound to the user control's SelectedStep. A later step does not jump
        // directly: it runs DoNext, which goes through the same confirm path as the Next button.
        // An earlier step is set directly and loaded backward, and the current step does nothing.
        // Example: on step 3, choosing step 1 loads step 1, while choosing step 5 only advances as
        // Next would.
        [BaseDesignerNodeMethodImplementer("GoToStep")]
        public string GenerateGoToStepSub()
        {
            StringBuilder sb = new StringBuilder();

            string step = "&" + GetVariableNameFromId("WizardStep");
            string newStepNumber = "&" + GetVariableNameFromId("StepNumber");

            sb.AppendLine(String.Format("If {0} > {1}", newStepNumber, step));
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
            sb.AppendLine("Else");
            sb.AppendLine(String.Format("If {0} < {1}", newStepNumber, step));
            sb.AppendLine(String.Format("{0} = {1}", step, newStepNumber));
            this.LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            return sb.ToString();
        }

        // Returns null when no step is conditional, so no body is generated. Otherwise the
        // subroutine runs in this order: when moving back, every item after the current step is
        // marked available again; steps whose check is Always have their availability refreshed at
        // their fixed position; then the current step is tested and the loop moves in the
        // IncreaseStep direction until an available step is found; finally LoadStep runs.
        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
        public string LoadConditionalStepController()
        {
            StringBuilder sb = new StringBuilder();

            if (this.ShouldContainConditionalStep())
            {
                int stepNumber = 0;
                // Going back clears the unavailable marks left on later steps, so they are tested
                // again when the user moves forward.
                sb.AppendLine("If not &" + GetVariableNameFromId("IncreaseStep"));
                sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " = 0");
                sb.AppendLine("For &" + GetVariableNameFromId("Step") + " in &" + GetVariableNameFromId("Steps"));
                sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " += 1");
                sb.AppendLine("If &" + GetVariableNameFromId("AuxIndex") + " > &" + GetVariableNameFromId("WizardStep"));
                sb.AppendLine("&" + GetVariableNameFromId("Step") + ".Available = True");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndIf");
                // stepNumber counts every step, not only conditional ones, so it matches the
                // 1-based item positions in &Steps.
                foreach (WizardStepNode wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
                {
                    stepNumber++;
                    // Always steps are re-evaluated on every load, even when they are not the
                    // current step, which keeps their Available flag in the steps control up to
                    // date.
                    if (wizardStep.HasCondition && wizardStep.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
                    {
                        sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
                        DisableStepCode(sb, wizardStep, stepNumber.ToString());
                    }
                }
                sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("CheckConditionsInSteps")));
                // A step number with no Case in CheckConditionsInSteps counts as available. Moving
                // forward past the last conditional step therefore stops at the next unconditional
                // step or at the completion case n+1.
                sb.AppendLine("Do While not &" + GetVariableNameFromId("IsWizardStepAvailable"));
                sb.AppendLine("If &" + GetVariableNameFromId("IncreaseStep"));
                sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " +=1");
                sb.AppendLine("Else");
                sb.AppendLine("If &" + GetVariableNameFromId("WizardStep") + " > 1");
                sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " -=1");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndIf");
                sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("CheckConditionsInSteps")));
                sb.AppendLine("EndDo");
                sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
                return sb.ToString();
            }
            return null;
        }

        // Generates the availability test for the current step. The flag starts True, and only
        // steps with HasCondition get a Case that runs their IsStepAvailable event and stores the
        // result into the matching &Steps item. Returns null when no step is conditional.
        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
        public string CheckConditionsInStepsSub()
        {
            StringBuilder sb = new StringBuilder();

            if (this.ShouldContainConditionalStep())
            {
                sb.AppendLine(String.Format("&{0} = {1}",
                    GetVariableNameFromId("IsWizardStepAvailable"), "True"));
                sb.AppendLine("Do Case");
                int stepNumber = 0;
                foreach (WizardStepNode wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
                {
                    stepNumber++;
                    if (wizardStep.HasCondition)
                    {
                        sb.AppendLine(String.Format("Case &{0} = {1}"
                                , GetVariableNameFromId("WizardStep")
                                , stepNumber)
                        );

                        DisableStepCode(sb, wizardStep, "&" + GetVariableNameFromId("WizardStep"));
                    }
                }
                sb.AppendLine("EndCase");
                return sb.ToString();
            }
            return null;
        }

        // Emits only a comment line. LoadStep calls this subroutine from its completion case.
        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public string GenerateAfterCompleteSub()
        {
            return "// This method is excecuted after the wizard is completed.";
        }

        // Reverses the WizardSDT.ToJson() that LoadStep passes to each step component. The JSON
        // arrives in WizardData through the global Next event.
        public void LoadSDTCode(StringBuilder sb)
        {
            sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
        }

        // Runs the step's own IsStepAvailable event, then copies IsWizardStepAvailable into the
        // Available flag of the &Steps item at indexCode. indexCode is a literal position in the
        // controller and &WizardStep in CheckConditionsInSteps.
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
            sb.AppendLine(String.Format("&{0}.Item({1}).Available = &{2}",
                GetVariableNameFromId("Steps"), indexCode, GetVariableNameFromId("IsWizardStepAvailable")));
        }

        // The Cancel event body is a plain return, and it is generated only when the layout has a
        // Cancel action. Otherwise it returns null.
        [BaseDesignerNodeMethodImplementer("Cancel")]
        public string GenerateCancelEvent()
        {
            if (this.HasCancelAction())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("return");
                return sb.ToString();
            }
            return null;
        }

        // Previous delegates to DoPrevious, so the back step and its conditional handling live in
        // one subroutine.
        [BaseDesignerNodeMethodImplementer("Previous")]
        public string GeneratePreviousEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do " + GetEventNameFromId("DoPrevious"));
            return sb.ToString();
        }

        // Next and Finish both run DoNext. GlobalWizardNext tells them apart only through
        // IsFinish, which LoadStep sets on the last step.
        [BaseDesignerNodeMethodImplementer("Next")]
        public string GenerateNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("Finish")]
        public string GenerateFinishEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
            return sb.ToString();
        }


        // Only GlobalWizardNext takes a parameter, &WizardData, which receives the JSON from the
        // global event. Every other method gets null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if(method.InternalId == "GlobalWizardNext")
            {
                return "&" + GetVariableNameFromId("WizardData");
            }
            return null;
        }

        // User-written parameters are never kept for any method.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Maps the variable names used in the layout's events source to this node's variables, for
        // the second pass of GetMappedSourceFromLayout. Only &Steps and &StepNumber are mapped.
        public Dictionary<string, string> GetVariableNameMap()
        {
            return new Dictionary<string, string>()
                { { "&Steps", "&" + GetVariableNameFromId("Steps") },
                { "&StepNumber", "&" + GetVariableNameFromId("StepNumber") } };
        }

        // Maps the layout's quoted 'GoToStep' subroutine name to this node's GoToStep event, for
        // the Do pass of GetMappedSourceFromLayout.
        public Dictionary<string, string> GetMethodNameTransformationMap()
        {
            return new Dictionary<string, string>() { { GetWizardLayoutEvent("GoToStep"), GetEventNameFromId("GoToStep") } };
        }

        // Wraps a name in single quotes, which is the form layout subroutine names take. Example:
        // GoToStep gives 'GoToStep'.
        public string GetWizardLayoutEvent(string internalName)
        {
            return string.Concat("'", internalName, "'");
        }

        // Turns each method found in the layout's events source into a private MethodDef for this
        // node, named through the control map so that control events follow the renamed controls.
        // 'GoToStep' is skipped because this node generates its own version. The collection is
        // empty when the layout cannot be resolved or its events source is blank.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> collection = new BaseCollection<MethodDefAttribute>();

            WebPanel wizardObject = GetLayoutObjectWebPanel();
            if (wizardObject != null)
            {
                string wizardSource = wizardObject.Parts.Get<EventsPart>().Source;
                XmlDocument wizardLayoutDoc = new XmlDocument();
                wizardLayoutDoc.LoadXml(GetWizardLayoutMainNode(wizardObject.WebForm.Document).OuterXml);

                Dictionary<string, string> controlMap = GetControlMap(wizardObject.WebForm.Document);

                if (!String.IsNullOrEmpty(wizardSource.Trim()))
                {
                    foreach (MethodCode variableNode in CodeFragment.GetParsedEventLines(wizardSource).Where<CodeFragment>(c => c is MethodCode))
                    {
                        if (variableNode.Name != GetWizardLayoutEvent("GoToStep"))
                        {
                            collection.Add(new MethodDefAttribute(variableNode.Name, variableNode.Type, MethodVisibilityType_Enum.Private,
                                CommonHelpers.GetFinalGenerationEventNamePattern(variableNode.Name, controlMap, new Dictionary<string, string>(),
                                new Dictionary<string, string>(), webControlProperties), true, variableNode.HasParentheses));
                        }
                    }
                }
            }
            return collection;
        }

        // Returns the body of the first method in the layout's events source whose name equals the
        // method's InternalId, after remapping names with GetMappedSourceFromLayout.
        public override string GetMethod(MethodDefAttribute method)
        {
            WebPanel layout = GetLayoutObjectWebPanel();
            CodeFragment eventCode = CodeFragment.GetParsedEventLines( layout.Parts.Get<EventsPart>().Source).FirstOrDefault(
                m => m is MethodCode &&(m as MethodCode).Name == method.InternalId);
            return GetMappedSourceFromLayout((eventCode as MethodCode)?.Source);
        }

        // Remaps source copied from the layout in three regex passes over the same text: control
        // names, then & variable names, then names after Do. The control map is built from the
        // cached WebPanelDesignerGridLayout document, not from WebFormContent.
        internal string GetMappedSourceFromLayout(string source)
        {
            Dictionary<string, string> controlMap;
            Dictionary<string, string> variableNameMap;
            Dictionary<string, string> methodNameMap;

            XmlDocument wizardLayoutDoc = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, Model).WebPanelDesignerGridLayout;
            controlMap = GetControlMap(wizardLayoutDoc);
            variableNameMap = this.GetVariableNameMap();
            methodNameMap = this.GetMethodNameTransformationMap();

            // Captures a word that has a non-word character on each side. A word at the very start
            // or end of the source has no such neighbour, so it is not a match.
            string mappedSource = Regex.Replace(source, @"\W(\w+)\W", new ControlMatchEvaluator(controlMap).Evaluator);
            // Matches & followed by a letter and then letters, digits or underscores, for example
            // &Steps.
            mappedSource = Regex.Replace(mappedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
            // Matches Do followed by whitespace and a quoted name, either single or double quotes.
            // Example: Do 'GoToStep' captures 'GoToStep', which is the key in
            // GetMethodNameTransformationMap. The .+ is greedy and runs to the last quote on the
            // line.
            return Regex.Replace(mappedSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);
        }

        // Builds the map from layout control names to this node's names. Each pass re-runs the
        // XPath and takes the first control whose name is not yet in the known list, maps it with
        // GetLayoutDefiledControlNewControlName, and adds the name to the list so that later
        // passes skip it. The loop ends on a pass with no new name, so n renamed controls cost n+1
        // queries.
        private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
        {
            Dictionary<string, string> controlMap = new Dictionary<string, string>();
            List<string> webControlIDNames = GetUsedControlNames();

            bool controlNameChanged = true;
            while (controlNameChanged)
            {
                controlNameChanged = false;
                IEnumerable<XmlNode> controls = wizardLayoutDoc.SelectNodes(WebFormHelper.GetChangedControlNamesXPath(webControlIDNames)).Cast<XmlNode>();
                XmlNode layoutNodeToFix = controls.FirstOrDefault(n => webControlIDNames.All(cn => cn != n.Attributes["controlName"].Value));

                if (layoutNodeToFix != null)
                {
                    controlNameChanged = true;
                    string currentLayoutNodeID = layoutNodeToFix.Attributes["controlName"].Value;
                    string newControlID = WebFormHelper.GetLayoutDefiledControlNewControlName(currentLayoutNodeID, this.InternalName);

                    controlMap[currentLayoutNodeID] = newControlID;
                    webControlIDNames.Add(currentLayoutNodeID);
                }
            }
            // The steps user control's layout name is in the reserved list and is never mapped by
            // the loop, so it is pointed here at this node's SELDAZOWizardStepsUC control.
            controlMap["SELDAZOWizardSteps"] = this.GetControlNameFromId("SELDAZOWizardStepsUC");
            return controlMap;
        }
        #endregion

        // Collects the web panels the wizard loads: each step's web component when it is set, in
        // step order, followed by the after-complete panel when it resolves.
        public BaseCollection<WebPanel> GetWizardRelatedPanels()
        {
            BaseCollection<WebPanel> responseList = new BaseCollection<WebPanel>();
            WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
            if (stepsNode != null)
            {
                foreach (WizardStepNode wizardStep in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    if (wizardStep.WebComponent != null)
                    {
                        responseList.Add(wizardStep.WebComponent.GetKBObject(
                            this.FormDesignerPart.Model) as WebPanel);
                    }
                }
            }
            if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
            {
                responseList.Add(AfterCompletePanel.GetKBObject(
                        this.FormDesignerPart.Model) as WebPanel);
            }
            return responseList;
        }

        // Fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 21509;
        }
    }
}
