/*
 * Builds a wizard section of a web panel from a layout web panel that ResponsiveLayoutObject
 * references. GetAbstractWebForm takes that layout's TableMainWizard table and rewrites it into
 * abstract web form XML: control names, the steps control's bindings, the description, the
 * attributes block, the step component and the buttons. The node also declares the wizard's
 * variables and emits the event and subroutine source that moves between steps. Steps are the
 * WizardStepNode children of a WizardStepsNode, numbered 1..N in child order. The number N+1 is
 * the completion case that shows AfterCompletePanel. Step data travels between steps as JSON of
 * the variable typed by the SDT property. Steps with conditions add three variables and route each
 * step load through a controller that skips unavailable steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Helpers;
using System.Xml.XPath;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers1;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Resources;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers.UI;
using LanviRa.Resources;
using LanviRa.Utils.Constants;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef id declared here is resolved by
    // GetControlNameFromId, GetEventNameFromId and GetVariableNameFromId. Every naming pattern
    // embeds {InternalName}, so two wizard nodes in the same panel get distinct control, event and
    // variable names.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false, InternalNameDescription="Wizard")]
    [MethodDef("DoPrevious", MethodType_Enum.Custom, MethodVisibilityType_Enum.Generated, @"'DoPrevious({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Custom, MethodVisibilityType_Enum.Generated, @"'GoToStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Custom, MethodVisibilityType_Enum.Subroutine, @"'U_AfterComplete({InternalName})'", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, @"StepComponent_{InternalName}", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, @"K2BWizardStepsUC_{InternalName}", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, @"'Next({InternalName})'", true)]
    [ControlDef("Next", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, @"Next_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, @"Previous_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, @"Finish_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, @"Description_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, @"Cancel_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Generated, @"ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Generated, @"TableMainWizard_{InternalName}", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Custom, MethodVisibilityType_Enum.Subroutine, @"'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Custom, MethodVisibilityType_Enum.Generated, @"'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Custom, MethodVisibilityType_Enum.Subroutine, @"'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Custom, MethodVisibilityType_Enum.Generated, @"'LoadStep({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Custom, MethodVisibilityType_Enum.Subroutine, @"'U_LoadStep({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, @"'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, @"'Finish({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, @"'Cancel({InternalName})'", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Generated, @"WizardSDT_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Generated, @"IsFinish_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Generated, @"Index_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Generated, @"IncreaseStep_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Generated, @"Steps_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Generated, @"WizardData_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Generated, @"IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Generated, @"Step_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Generated, @"IsValid_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Generated, @"StepNumber_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Generated, @"WizardStep_{InternalName}", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, @"GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Custom, MethodVisibilityType_Enum.Subroutine, @"'U_WizardNext'", true)]
    [MethodDef("DoNext", MethodType_Enum.Custom, MethodVisibilityType_Enum.Generated, @"'DoNext({InternalName})'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty,
            IDynamicMethodsGenerator, ICardComponent
    {
        #region [Properties Section]

        public override string InternalCaption
        {
            get
            {
                return "Wizard";
            }
        }

        #region [Title]
        // A non-empty Title is what makes IconImage and Collapsible visible, and, together with
        // Collapsible, StartCollapsed. Title also decides which settings class GetDefaultValue
        // picks for SectionClass.
        [DefaultValue("")]
        [NodePropertyDefinition()]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }
        #endregion

        #region [IconImage]

        // The default comes from the WizardIcon designer setting through GetDefaultValue.
        // IsVisibleProperty shows it only under the abstract web form generator and only when
        // Title is not empty.
        [Description("Icon")]
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver(@"Title")]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        #endregion IconImage

        // Visible only under the abstract generator with a non-empty Title, as checked in
        // IsVisibleProperty.
        [BaseDesignerNodeVisibleResolver(@"Title")]
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }


        // Shown only when Title is non-empty, Collapsible is true and the root form uses the
        // abstract generator.
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver(@"Title:Collapsible")]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        // Not stored in the property bag; the getter returns true on every call and there is no
        // setter.
        public bool ShowBorders
        {
            get { return true; }
        }

        #region [Description]

        // When empty, UpdateDescription removes the Description text block from the layout.
        // Otherwise the text becomes that block's caption.
        [DefaultValue("")]
        [NodePropertyDefinition()]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        #endregion

        #region [SDT]
        // Required: InternalValidateData fails when it is null. Its SDT types the WizardSDT
        // variable. Each step's component is created with WizardSDT serialized to JSON, and
        // GlobalWizardNext reloads WizardSDT from the WizardData parameter.
        [KBObjectReferenceSettings(typeof(SDT))]
        [NodePropertyDefinition()]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }
        #endregion

        #region [Responsive Layout Object]

        // The web panel whose web form gives the wizard markup and whose events source gives the
        // dynamic methods. When unset, GetDefaultValue falls back to the WizardMainLayoutObject
        // setting.
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference ResponsiveLayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { SetPropertyValue("ResponsiveLayoutObject", value); }
        }

        #endregion 

        #region [AfterCompletePanel]
        // GenerateLoadStepSub loads this panel into the step component in the completion case,
        // step N+1. GetWizardRelatedPanels also returns it.
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [NodePropertyDefinition()]
        public KBObjectReference AfterCompletePanel
        {
            get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
            set { SetPropertyValue("AfterCompletePanel", value); }
        }
        #endregion

        #region [AfterCompletePanelAsNewStep]
        // Visible only when AfterCompletePanel resolves to an object. When true, and the panel
        // resolves as a WebPanel, the steps list gets one more entry after the last real step.
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
        public bool AfterCompletePanelAsNewStep
        {
            get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
            set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
        }
        #endregion

        #region [AfterCompletePanelTitle]
        // Defaults to the description of AfterCompletePanel, or null when that reference does not
        // resolve to a WebPanel. It is used as the StepName of the extra steps-list entry.
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
        [BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
        public string AfterCompletePanelTitle
        {
            get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
            set { SetPropertyValue("AfterCompletePanelTitle", value); }
        }
        #endregion

        #region [SectionClass]
        // Shown only under the abstract generator. The default class is the settings class for
        // sections with a title or without one, depending on whether Title is empty.
        [Category("Appearance")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        public ClassType SectionClass
        {
            get { return GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }
        #endregion

        #endregion

        #region Methods

        #region Controls

        // Returns the generated name for the ResponsiveTable_ContainerNode control id. The result
        // of GetControlNameFromId is cast to string.
        public string ControlResponsiveTable_ContainerNode()
        {
            return (string)GetControlNameFromId("ResponsiveTable_ContainerNode");
        }
        #endregion

        #region [IAbstractWebFormGenerator Members]

        // Returns null in two cases: no layout reference is set, or the cache has no layout object
        // for that key. Otherwise it returns the layout's WebPanel.
        public WebPanel GetLayoutObjectWebPanel()
        {
            if (ResponsiveLayoutObject == null)
                return null;

            LayoutObject layout =
                    LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
            if (layout == null)
                return null;

            return layout.Layout;
        }

        // The order matters. ReplaceControlNames runs first, and the later update steps still
        // locate controls by their layout names such as Next or Description. Those names are in
        // the list GetUsedControlNames hands to ReplaceControlNames. Each update throws
        // WebPanelDesignerException when its anchor element is missing, except the Cancel action
        // and the user controls, which are optional. The rewritten table is wrapped between the
        // card component start and end markup.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sbWebFormAbstract = new StringBuilder();
            Helpers1.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sbWebFormAbstract, this);

            // ResponsiveLayoutObject is dereferenced without a null check here.
            // InternalValidateData reports a missing reference as an error.
            XmlDocument wizardLayout = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
            XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);
            // A layout without a table whose controlName is TableMainWizard cannot host the
            // wizard. The exception names the layout object.
            if (wizardLayoutNode == null)
                throw new WebPanelDesignerException(
                          string.Format(Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(FormDesignerPart.Model).Name));
            
            ReplaceControlNames(wizardLayoutNode);
            UpdateUserControlSDT(wizardLayoutNode);
            UpdateMainTable(wizardLayoutNode);
            UpdateDescription(wizardLayoutNode);
            UpdateAttributes(wizardLayoutNode, webFormPart);
            UpdateWizardStepComponent(wizardLayoutNode);
            UpdateWizardStandardActions(wizardLayoutNode);
            sbWebFormAbstract.Append(wizardLayoutNode.OuterXml);
            Helpers1.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sbWebFormAbstract);

            return sbWebFormAbstract.ToString();
        }       

        #endregion        

        // The leading "//" makes the search cover the whole document, so the table is found
        // wherever it sits in the layout.
        private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
        }

        // Each ucw element keeps its custom properties as an XML string in an attribute. That
        // string is parsed, edited and written back. For the control whose ControlName property is
        // K2BWizardSteps, CurrentStep, SelectedStep and WizardSteps are bound to this node's
        // WizardStep, StepNumber and Steps variables, each prefixed with "&". ControlName becomes
        // this node's generated K2BWizardStepsUC name.
        private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
        {
            XmlNodeList userControls = wizardLayoutNode.SelectNodes("//ucw");
            foreach (XmlNode userControl in userControls)
            {
                object customPropertiesAttribute = userControl.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                // User controls without the custom properties attribute are left untouched.
                if (customPropertiesAttribute == null)
                    continue;

                string customProperties = (string)((XmlAttribute)customPropertiesAttribute).Value;
                XmlDocument customPropertiesDoc = new XmlDocument();
                // The attribute value must be well-formed XML; LoadXml throws XmlException
                // otherwise.
                customPropertiesDoc.LoadXml(customProperties);

                if (UserControlHasControlName(customPropertiesDoc, "K2BWizardSteps"))
                {
                    UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
                    UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
                    UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
                    UpdateUserControlProperty(customPropertiesDoc, "ControlName", GetControlNameFromId("K2BWizardStepsUC"));
                }

                ((XmlAttribute)customPropertiesAttribute).Value = customPropertiesDoc.OuterXml;
            }
        }

        // Returns false when there is no ControlName property or when that property has no Value
        // child. Otherwise it compares the Value text exactly, which is case-sensitive.
        private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
        {
            XmlNode controlNameNode = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
            if (controlNameNode == null)
                return false;

            if (controlNameNode.ParentNode.SelectSingleNode("./Value") == null)
                return false;

            return controlNameNode.ParentNode.SelectSingleNode("./Value").InnerText == controlName;
        }

        // The property name is concatenated into the XPath. A property missing from the document
        // is skipped silently, and a null value is written as an empty string. A found property is
        // expected to have a Value child.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            XmlNode node = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + @"']");
            if (node != null)
                node.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? string.Empty;
        }

        // Next, Previous and Finish must exist in the layout, or UpdateWizardActionInWebForm
        // throws. Cancel is optional and is rewired only when the layout has it.
        private void UpdateWizardStandardActions(XmlNode wizardLayout)
        {
            UpdateWizardActionInWebForm(wizardLayout, "Next", (string)GetControlNameFromId("Next"), (string)GetEventNameFromId("Next"));

            UpdateWizardActionInWebForm(wizardLayout, "Previous", (string)GetControlNameFromId("Previous"), (string)GetEventNameFromId("Previous"));

            UpdateWizardActionInWebForm(wizardLayout, "Finish", (string)GetControlNameFromId("Finish"), (string)GetEventNameFromId("Finish"));

            // The check runs before the Cancel action is renamed, so it still matches the layout's
            // original controlName.
            if (HasCancelAction(wizardLayout))
                UpdateWizardActionInWebForm(wizardLayout, "Cancel", (string)GetControlNameFromId("Cancel"), (string)GetEventNameFromId("Cancel"));
        }

        // Reads the layout again from the cache instead of taking a rewritten node. This lets the
        // event generators, LoadStep and Cancel, ask about the Cancel button outside
        // GetAbstractWebForm.
        private bool HasCancelAction()
        {
            XmlDocument wizardLayout = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
            XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);
            return HasCancelAction(wizardLayoutNode);
        }

        private bool HasCancelAction(XmlNode wizardLayout)
        {
            return (wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null);
        }

        // Finds the action by its layout controlName and points it at this node's generated
        // control and click event. For example, the Next action gets the generated Next control
        // name and the 'Next(...)' event name resolved for this node.
        private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
        {
            XmlNode node = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
            if (node == null)
                throw new WebPanelDesignerException(
                          string.Format(Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));

            XmlHelpers.SetXmlProperty(node, "controlName", newControlName);
            XmlHelpers.SetXmlProperty(node, "onClickEvent", newEvent);
        }

        // Swaps the WizardStepComponent placeholder text block for web component markup named
        // after this node's WizardStepComponent control. GenerateLoadStepSub later assigns that
        // component's Object for each step.
        private void UpdateWizardStepComponent(XmlNode wizardLayout)
        {
            string xPathExpression = "//textblock[@controlName=\"WizardStepComponent\"]";
            string wizardComponent = WebLayoutHelper.WebComponent(GetControlNameFromId("WizardStepComponent"), string.Empty);
            
            ReplaceLayoutNode(wizardLayout, xPathExpression, wizardComponent, string.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));            
        }

        // Without an AttributesNode child, or when it yields empty markup, newContent stays empty
        // and ReplaceLayoutNode removes the Attributes placeholder. Otherwise the placeholder is
        // replaced by the attributes' abstract web form.
        private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
        {
            string xPathExpression;
            string newContent = string.Empty;
            AttributesNode attributesNode = GetChildByType<AttributesNode>();
            if ((object)attributesNode != null)
                newContent = attributesNode.GetAbstractWebForm(webFormPart);
            
            ReplaceLayoutNode(wizardLayout, xPathExpression = "//textblock[@controlName=\"Attributes\"]", newContent, string.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "Attributes"));
            
        }

        // Replaces a layout node with new content.
        // If the new content is empty, remove the layout node
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            // In the removal branch a missing placeholder is not an error. Only the replacement
            // branch requires the XPath to match.
            if (string.IsNullOrEmpty(newContent))
            {
                WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
            }
            else
            {
                XmlDocument newContentDoc = new XmlDocument();

                if (wizardLayout.SelectNodes(xPath).Count == 0)
                    throw new WebPanelDesignerException(errorMessage);

                // newContent must be one well-formed XML element. It is parsed in its own document
                // and then imported deeply into the layout's owner document, because XmlDocument
                // rejects nodes that belong to another document.
                newContentDoc.LoadXml(newContent);
                XmlNode nodeToReplace = wizardLayout.OwnerDocument.ImportNode(newContentDoc.DocumentElement, true);
                WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), nodeToReplace, wizardLayout);
            }
        }

        // Renames the TableMainWizard table to the control name generated for the
        // TableMainWizadInLayoutName id. This uses the same XPath as GetWizardLayoutMainNode.
        private void UpdateMainTable (XmlNode wizardLayout)
        {
            string tableInWizardLayout = "//table[@controlName=\"TableMainWizard\"]";

            XmlNode node = wizardLayout.SelectSingleNode(tableInWizardLayout);
            if (node == null)
                throw new WebPanelDesignerException(string.Format(Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));

            XmlHelpers.SetXmlProperty(node, "controlName", GetControlNameFromId(TableMainWizadInLayoutName));
        }

        // The Description text block must exist. With an empty Description it is removed from its
        // parent; otherwise it is renamed and given the Description text as caption.
        private void UpdateDescription(XmlNode wizardLayout)
        {
            string description = "//textblock[@controlName=\"Description\"]";

            XmlNode node = (XmlNode)wizardLayout.SelectSingleNode(description);

            if (node == null)
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutWizardButtonNotFound, "Description"));

            if (string.IsNullOrEmpty(Description))
            {
                node.ParentNode.RemoveChild(node);
            }
            else
            {
                XmlHelpers.SetXmlProperty(node, "controlName", GetControlNameFromId("Description"));
                XmlHelpers.SetXmlProperty(node, "caption", this.Description);
            }
        }

        // Passes the fixed layout names from GetUsedControlNames and this node's InternalName to
        // WebFormHelper.ReplaceControlNames.
        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            List<string> usedBaseControlNames = GetUsedControlNames();

            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedBaseControlNames, InternalName);
        }

        // A new list is built on each call because GetControlMap appends the names it discovers to
        // the list it receives.
        private List<string> GetUsedControlNames()
        {
            List<string> usedBaseControlNames = new List<string>();
            usedBaseControlNames.AddRange(
                new string[] { 
                    TableMainWizadInLayoutName,
                    "Description",
                    "Attributes",
                    "WizardStepComponent",
                    "K2BWizardSteps",
                    "Previous",
                    "Next",
                    "Finish",
                    "Cancel"
                }
             );
            return usedBaseControlNames;
        }

        #region [INodeGetDefaultValue]
        // Resolves defaults for IconImage, AfterCompletePanelTitle, SectionClass and
        // ResponsiveLayoutObject, returning true for each. Any other property name throws, so a
        // new property that uses the default resolver needs a case here.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "IconImage":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
                    return true;
                case "AfterCompletePanelTitle":
                    {
                        // The model is taken from the property bag passed in. The title is null
                        // when the reference does not resolve to a WebPanel.
                        WebPanel afterCompletePanel = AfterCompletePanel.GetKBObject(Jalnora.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties)) as WebPanel;
                        value = (afterCompletePanel == null) ? null : afterCompletePanel.Description;
                    }
                    return true;
                case "SectionClass":
                    if (string.IsNullOrEmpty(Title))
                        value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
                    else
                        value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
                    return true;
                case "ResponsiveLayoutObject":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
                    return true;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, 
                        propertyName, this.Path));
            }
        }
        #endregion

        #region [INodeIsVisibleProperty]
        // isVisible is true only when AfterCompletePanel is set and resolves in the model. A
        // reference to a deleted panel therefore hides AfterCompletePanelAsNewStep and
        // AfterCompletePanelTitle. Property names not handled here throw.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool isVisible = (AfterCompletePanel != null) ? (AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null) : false;
            switch (propertyName)
            {
                case "AfterCompletePanelAsNewStep":
                    return isVisible;
                case "AfterCompletePanelTitle":
                    return isVisible && AfterCompletePanelAsNewStep;
                case "SectionClass":
                    // The root element is cast to WebFormNode. The appearance properties are shown
                    // only when its generator is Abstract.
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
                case "IconImage":
                case "Collapsible":
                    return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract) && !string.IsNullOrEmpty(Title);
                case "StartCollapsed":
                    return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract) && !string.IsNullOrEmpty(Title) && Collapsible;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented,
                        propertyName, this.Path));
            }
        }
        #endregion

        #region IValidable Methods

        // Checks run in a fixed order. A missing or unresolved layout, a missing SDT and a root
        // form without smooth UX each add an error and return false right away. A layout that is
        // not flagged as a layout, or whose layout type is not LayoutBasicWizard, only adds a
        // warning and validation continues. For example, a wrong layout type with SDT null gives
        // one warning, one error and false.
        protected override bool InternalValidateData(OutputMessages output)
        {
            KBObjectReference kbObjectReference = this.ResponsiveLayoutObject;
            if (kbObjectReference == null)
            {
                output.Add(
                    new OutputError(
                        Messages.WizardBasicLayout_NotFound,
                        MessageLevel.Error,
                        new FormDesignerPosition(this))
                );
                return false;
            }

            KBObject respObj = kbObjectReference.GetKBObject(FormDesignerPart.Model);
            if (respObj == null)
            {
                output.Add(
                    new OutputError(
                        Messages.WizardBasicLayout_NotFound,
                        MessageLevel.Error,
                        new FormDesignerPosition(this))
                );
                return false;
            }

            // Reads the IsLayout flag through its property constant. Only objects that have it get
            // the layout type check in the else branch.
            if (!respObj.GetPropertyValue<bool>(global::SELDAZO.Packages.K2BCommonProperties.PropertiesConstants.IsLayout))
            {
                output.Add(
                    new OutputError(
                        String.Format(Messages.ObjectIsNotBasicLayout, respObj.Name),
                        MessageLevel.Warning,
                        new FormDesignerPosition(this),
                        new UrlPosition(@"http://wiki.example/servlet/hwikibypageid?20802", Messages.MoreInformation)
                        )
                );
            }
            else
            {
                LayoutType_Enum resulttype = respObj.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
                if (resulttype != LayoutType_Enum.LayoutBasicWizard)
                {
                    output.Add(
                        new OutputError(
                            String.Format(LanviRa.Resources.Messages.ObjectLayoutIsNotForWizard, respObj.Name),
                            MessageLevel.Warning,
                            new FormDesignerPosition(this),
                            new UrlPosition(@"http://wiki.example/servlet/hwikibypageid?20802", Messages.MoreInformation)
                            )
                    );
                }
            }

            if (SDT == null)
            {
                output.Add(
                    new OutputError(
                        Messages.WizardSDTNotSet,
                        MessageLevel.Error,
                        new FormDesignerPosition(this, "SDT"),
                        new UrlPosition(@"http://wiki.example/servlet/wiki?21514", Messages.MoreInformation)
                        )
                );
                return false;
            }

            // This error carries no designer position.
            if ((FormDesignerPart.RootElement as WebFormNode).HasSmoothUX() == false)
            {
                output.Add(
                    new OutputError(
                        Messages.WizardOnlySmooth,
                        MessageLevel.Error
                    )
                );
                return false;
            }
      
            return true;
        }

        #endregion
        #endregion

        #region [IGetCommands]
        // Produces commands lazily. Creating a step is offered every time. Opening the
        // after-complete panel or the SDT is offered only when those references are set. The three
        // add-attributes commands appear only while no AttributesNode child exists, so a wizard
        // gets at most one attributes block this way.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandCreateWizardStep();
            if (AfterCompletePanel != null)
                yield return new CommandOpenAfterCompletePanel();
            if (SDT != null)
                yield return new CommandOpenWizardSDT();
            if ((object)GetChildByType<AttributesNode>() == null)
            {
                yield return new CommandAddAttributesFromTransaction();
                yield return new CommandAddAttributesFromDataProvider();
                yield return new CommandAddAttributesFromSDT();
            }
        }
        #endregion
        #region [INodeConditionalStepControl]
        // True only when a WizardStepsNode child exists and at least one of its steps has a
        // condition. This decides whether the three extra variables are declared and whether step
        // loads go through LoadConditionalStepControler.
        public bool ShouldContainConditionalStep()
        {
            return (this.GetChildByType<WizardStepsNode>() != null) &&
                                       (this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition));
        }
        #endregion 

        // Wraps the name in single quotes, so "GoToStep" becomes "'GoToStep'". That is the form in
        // which the layout's events source names user events.
        public string GetWizardLayoutEvent(string internalName)
        {
            return "'" + internalName + "'";
        }

        #region [IVariablesGenerator IMethodsGenerator]

        // Eight variables are declared in every case: IsFinish, WizardStep, StepNumber,
        // WizardData, IsValidWizard, WizardSDT, Steps and Step. Three more are declared only when
        // ShouldContainConditionalStep is true. The enumeration is lazy, so the SDT lookups happen
        // only when a caller reaches them.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            yield return new FormVariable(new Variable(varsPart)
            {
                Type = eDBType.BOOLEAN
            }, "IsFinish");

            yield return new FormVariable(new Variable(varsPart)
            {
                Type = eDBType.NUMERIC
            }, "WizardStep");
            yield return new FormVariable(new Variable(varsPart)
            {
                Type = eDBType.NUMERIC
            }, "StepNumber");

            yield return new FormVariable(new Variable(varsPart)
            {
                Type = eDBType.VARCHAR
            }, "WizardData");

            yield return new FormVariable(new Variable(varsPart)
            {
                Type = eDBType.BOOLEAN
            }, "IsValidWizard");

            // WizardSDT takes its type from the SDT property.
            SDT wizardSDT = SDT.GetKBObject(FormDesignerPart.Model) as SDT;
            Variable wizardSDTVariable = new Variable(varsPart);
            CommonHelpers.DefineVariableOnSDTOrBC(wizardSDTVariable, wizardSDT);
            yield return new FormVariable(wizardSDTVariable, "WizardSDT");

            // Steps is typed by the SDT named K2BWizardSteps, and Step by that SDT's
            // K2BWizardStepsItem level, so one list item can be built at a time.
            SDT wizardStepsSDT = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
            Variable stepsVariable = new Variable(varsPart);
            CommonHelpers.DefineVariableOnSDTOrBC(stepsVariable, wizardStepsSDT);
            yield return new FormVariable(stepsVariable, "Steps");

            Variable stepVariable = new Variable(varsPart);
            CommonHelpers.DefineVariableOnSDTOrBCLevel(stepVariable, wizardStepsSDT, "K2BWizardStepsItem");
            yield return new FormVariable(stepVariable, "Step");

            if (ShouldContainConditionalStep())
            {
                yield return new FormVariable(new Variable(varsPart)
                {
                    Type = eDBType.BOOLEAN
                }, "IncreaseStep");

                yield return new FormVariable(new Variable(varsPart)
                {
                    Type = eDBType.BOOLEAN
                }, "IsWizardStepAvailable");

                yield return new FormVariable(new Variable(varsPart)
                {
                    Type = eDBType.NUMERIC
                }, "AuxIndex");
            }
        }

        // With conditional steps it sets IncreaseStep and calls the conditional controller, which
        // then picks the direction to skip unavailable steps. Otherwise it calls LoadStep
        // directly. The bool is formatted by string.Format, so true is written as "True".
        public void LoadStepMethodToCall(System.Text.StringBuilder sb, bool increaseStep)
        {
            if (ShouldContainConditionalStep())
            {
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("IncreaseStep"), increaseStep));
                sb.AppendLine(" Do " + GetEventNameFromId("LoadConditionalStepControler"));
            }
            else
                sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
        }

        // WizardStep is set to 1 and the steps control is marked not completed before anything
        // loads. The steps list is built before the SDT user hook runs. Step 1 is loaded with
        // increaseStep true, so an unavailable conditional first step is skipped forward.
        public void AppendStartCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
            sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " = 1");
            sb.AppendLine(GetControlNameFromId("K2BWizardStepsUC") + ".WizardCompleted = False");
            sb.AppendLine("Do " + GetEventNameFromId("InitializeStepsControl"));
            sb.AppendLine("Do " + GetEventNameFromId("InitializeWizardSDT"));
            LoadStepMethodToCall(sb, true);
        }

        // Builds the Steps list in child order with StepNumber starting at 1. Every entry starts
        // with Available True, and titles are delimited as text literals. For example, three steps
        // plus an after-complete panel shown as a new step give entries numbered 1, 2, 3 and 4.
        // Without a WizardStepsNode only the list creation line is emitted.
        [BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder sb = new StringBuilder();
            string steps = GetVariableNameFromId("Steps");
            string step = GetVariableNameFromId("Step");

            sb.AppendLine("&" + steps + " = new()");
            int stepNumber = 1;
            WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
            if ((object)stepsNode == null)
                return sb.ToString();

            foreach (WizardStepNode wizardStep in stepsNode.GetChildrenByType<WizardStepNode>())
            {
                sb.AppendLine("&" + step + " = new()");
                sb.AppendLine(string.Format("&{0}.StepNumber = {1}", step, stepNumber));
                sb.AppendLine("&" + step + ".StepName = " + StringHelper.DelimitText(wizardStep.Title));
                sb.AppendLine("&" + step + ".Available = True");
                sb.AppendLine("&" + steps + ".Add(&" + step + ")");
                stepNumber++;
            }

            if (AfterCompletePanelAsNewStep && AfterCompletePanel != null &&
                (AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel) != null)
            {
                sb.AppendLine("&" + step + " = new()");
                sb.AppendLine(string.Format("&{0}.StepNumber = {1}", step, stepNumber));
                sb.AppendLine("&" + step + ".StepName = " + StringHelper.DelimitText(AfterCompletePanelTitle));
                sb.AppendLine("&" + step + ".Available = True");
                sb.AppendLine("&" + steps + ".Add(&" + step + ")");
            }

            return sb.ToString();
        }

        // Emits only guidance comments into the generated subroutine for user code that preloads
        // WizardSDT.
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        public string GenerateInitializeWizardSDT()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// This method is executed before the first step is created.");
            sb.AppendLine("// In this method &" + GetVariableNameFromId("WizardSDT") + " can be initialized to pre load Wizard Data.");
            return sb.ToString();
        }

        // Emits a Do Case over WizardStep. Before the Case, Next and Previous are shown, Finish is
        // hidden and IsFinish is False. Step 1 hides Previous. The last step hides Next, shows
        // Finish and sets IsFinish True. With three steps, for example, Cases 1 to 3 load step
        // components and Case 4 is the completion case. UserLoadStep runs after EndCase whichever
        // case matched.
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            StringBuilder sb = new StringBuilder();
            string nextControl = GetControlNameFromId("Next");
            string previousControl = GetControlNameFromId("Previous");
            string finishControl = GetControlNameFromId("Finish");
            bool hasCancelAction = HasCancelAction();
            string cancelControl = string.Empty;
            if (hasCancelAction)
                cancelControl = GetControlNameFromId("Cancel");
            // An expression string, not a value: it is used as "&" plus this text, so each step's
            // component is created from the current WizardSDT serialized to JSON.
            string wizardData = GetVariableNameFromId("WizardSDT") + ".ToJson()";

            sb.AppendLine(nextControl + ".Visible = True");
            sb.AppendLine(previousControl + ".Visible = True");
            sb.AppendLine(finishControl + ".Visible = False");
            sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = False");
            if (hasCancelAction)
                sb.AppendLine(cancelControl + ".Visible = True");
            sb.AppendLine("Do Case");

            WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
            int stepNumber = 1;
            // With no steps node only the user hook call is emitted and the method returns early.
            if ((object)stepsNode == null)
            {
                sb.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));
                return sb.ToString();
            }
            int stepsCount = stepsNode.GetChildrenByType<WizardStepNode>().Count();

            foreach (WizardStepNode wizardStep in stepsNode.GetChildrenByType<WizardStepNode>())
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), stepNumber));
                // Each step's WebComponent reference is resolved in the model and its qualified
                // name is used in the generated Create call.
                sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"),
                    wizardStep.WebComponent.GetKBObject(FormDesignerPart.Model).QualifiedName, wizardData));
                if (stepNumber == 1)
                    sb.AppendLine(previousControl + ".Visible = False");
                if (stepNumber == stepsCount)
                {
                    sb.AppendLine(nextControl + ".Visible = False");
                    sb.AppendLine(finishControl + ".Visible = True");
                    sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = True");
                }
                stepNumber++;
            }

            // The completion case is emitted even without an after-complete panel. It hides
            // Cancel, Next and Previous, marks the steps control completed and calls the
            // after-complete user subroutine. The panel is loaded only if it resolves.
            sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), stepNumber));
            if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
                sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"),
                    AfterCompletePanel.GetKBObject(FormDesignerPart.Model).QualifiedName, wizardData));
            if (hasCancelAction)
                sb.AppendLine(cancelControl + ".Visible = False");
            sb.AppendLine(nextControl + ".Visible = False");
            sb.AppendLine(previousControl + ".Visible = False");
            sb.AppendLine(GetControlNameFromId("K2BWizardStepsUC") + ".WizardCompleted = True");
            sb.AppendLine("Do " + GetEventNameFromId("UserAfterCompleteSub"));
            sb.AppendLine("EndCase");
            sb.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }

        // The generated handler receives WizardData (see GetMethodParameters). It deserializes
        // WizardData into WizardSDT before the root form appends its own SDT loading. On the last
        // step IsFinish is True, so IsValidWizard is set and the user hook may clear it. If the
        // data is still valid, WizardStep jumps to N+1, which is the completion case. On other
        // steps WizardStep goes up by one; with three steps, step 2 becomes 3. The related grid
        // refresh is appended after the If in both branches.
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            string wizardStep = GetVariableNameFromId("WizardStep");
            string isFinish = GetVariableNameFromId("IsFinish");

            LoadSDTCode(sb);
            WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
            webFormNode.AppendWizardSDTLoad(sb);
            sb.AppendLine("If &" + isFinish);
            sb.AppendLine("&" + GetVariableNameFromId("IsValidWizard") + " = True");
            sb.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));
            sb.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));
            WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
            if ((object)stepsNode != null)
                sb.AppendLine(string.Format("&{0} = {1}", wizardStep, stepsNode.GetChildrenByType<WizardStepNode>().Count() + 1));
            LoadStepMethodToCall(sb, true);
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            sb.AppendLine("&" + wizardStep + "=  &" + wizardStep + " + 1");
            sb.AppendLine("&" + isFinish + " = False");
            LoadStepMethodToCall(sb, true);
            sb.AppendLine("Do " + GetEventNameFromId("U_GlobalWizardNext"));
            sb.AppendLine("EndIf");
            webFormNode.AppendRelatedGridRefreshInWizard(sb);
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            return "// This method is executed after the Next action is performed in the wizard.";
        }

        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
            sb.AppendLine("// Validations can be performed in this method. Set the &" + GetVariableNameFromId("IsValidWizard") + " variable to False if the wizard data is invalid");
            return sb.ToString();
        }

        // Does not change the step itself. It raises the K2B_WizardConfirm global event. Advancing
        // is done in the handler generated for GlobalEvents.K2B_WizardNext.
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return "GlobalEvents.K2B_WizardConfirm()";
        }

        // Below step 2 nothing happens. Otherwise WizardStep decreases, for example from 3 to 2,
        // and the step is loaded with increaseStep false, so a conditional controller skips
        // unavailable steps backward.
        [BaseDesignerNodeMethodImplementer("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            StringBuilder sb = new StringBuilder();
            string wizardStep = GetVariableNameFromId("WizardStep");
            sb.AppendLine("If &" + wizardStep + " > 1");
            sb.AppendLine(" &" + wizardStep + " =  &" + wizardStep + " - 1");
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");
            return sb.ToString();
        }

        // StepNumber is bound to the steps control's SelectedStep. Picking a later step runs
        // DoNext, which goes through the same confirm path as Next instead of jumping. Picking an
        // earlier step jumps straight to it and loads backward; for example, current 3 and
        // selected 1 set WizardStep to 1. Picking the current step does nothing.
        [BaseDesignerNodeMethodImplementer("GoToStep")]
        public string GenerateGoToStepSub()
        {
            StringBuilder sb = new StringBuilder();
            string wizardStep = GetVariableNameFromId("WizardStep");
            string stepNumber = GetVariableNameFromId("StepNumber");
            sb.AppendLine("If &" + stepNumber + " > &" + wizardStep);
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
            sb.AppendLine("Else");
            sb.AppendLine("If &" + stepNumber + " < &" + wizardStep);
            sb.AppendLine("&" + wizardStep + " = &" + stepNumber);
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            return sb.ToString();
        }

        // Returns null when no step has a condition. When moving backward it first marks every
        // item after the current step available again; for example, at step 2 of 4 items 3 and 4
        // are reset. Steps whose condition is checked Always are then evaluated into their fixed
        // list positions.
        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
        public string LoadConditionalStepController()
        {
            if (!ShouldContainConditionalStep())
                return null;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("If not &" + GetVariableNameFromId("IncreaseStep"));
            sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " = 0");
            sb.AppendLine("For &" + GetVariableNameFromId("Step") + " in &" + GetVariableNameFromId("Steps"));
            sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " += 1");
            sb.AppendLine("If &" + GetVariableNameFromId("AuxIndex") + " > &" + GetVariableNameFromId("WizardStep"));
            sb.AppendLine("&" + GetVariableNameFromId("Step") + ".Available = True");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndIf");

            int index = 0;
            foreach (WizardStepNode wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                index++;
                if (wizardStep.HasCondition && wizardStep.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
                {
                    sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
                    DisableStepCode(sb, wizardStep, index.ToString());
                }
            }

            // The loop re-evaluates the current step and moves one step in the requested direction
            // until it is available, but never below step 1 when going back. Going forward past
            // step N reaches N+1, which has no Case, so IsWizardStepAvailable stays True and the
            // loop ends before LoadStep.
            sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
            sb.AppendLine("Do While not &" + GetVariableNameFromId("IsWizardStepAvailable"));
            sb.AppendLine("If &" + GetVariableNameFromId("IncreaseStep"));
            sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " +=1");
            sb.AppendLine("Else");
            sb.AppendLine("If &" + GetVariableNameFromId("WizardStep") + " > 1");
            sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " -=1");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
            sb.AppendLine("EndDo");
            sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
            return sb.ToString();
        }

        // Starts from available True and adds a Case only for steps that have a condition. index
        // counts every step, so Case numbers match step numbers; for steps A, B with a condition
        // and C with a condition, the Cases are 2 and 3. Returns null when no step has a
        // condition.
        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
        public string CheckConditionsInStepsSub()
        {
            if (!ShouldContainConditionalStep())
                return null;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
            sb.AppendLine("Do Case");
            int index = 0;
            foreach (WizardStepNode wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                index++;
                if (wizardStep.HasCondition)
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), index));
                    DisableStepCode(sb, wizardStep, "&" + GetVariableNameFromId("WizardStep"));
                }
            }
            sb.AppendLine("EndCase");
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public string GenerateAfterCompleteSub()
        {
            return "// This method is excecuted after the wizard is completed.";
        }

        // Deserializes the WizardData JSON into WizardSDT. GlobalWizardNext emits this before any
        // other line so the step data is current.
        public void LoadSDTCode(StringBuilder sb)
        {
            sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
        }

        // Calls the step's IsStepAvailable subroutine, then copies IsWizardStepAvailable into the
        // Steps item. indexCode is either a literal position such as "2" or an expression such as
        // "&" plus the WizardStep name.
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
            sb.AppendLine("&" + GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
        }

        // The Cancel event body is "return" only when the layout has a Cancel action. Otherwise
        // null is returned and no body is produced.
        [BaseDesignerNodeMethodImplementer("Cancel")]
        public string GenerateCancelEvent()
        {
            if (HasCancelAction())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("return");
                return sb.ToString();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("Previous")]
        public string GeneratePreviousEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do " + GetEventNameFromId("DoPrevious"));
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("Next")]
        public string GenerateNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
            return sb.ToString();
        }

        // Finish uses the same DoNext route as Next. Finish is visible only where IsFinish is
        // True, so the GlobalWizardNext handler takes its completion branch.
        [BaseDesignerNodeMethodImplementer("Finish")]
        public string GenerateFinishEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
            return sb.ToString();
        }

        // Only GlobalWizardNext takes a parameter, the WizardData variable. Every other method
        // gets null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (method.InternalId == "GlobalWizardNext")
                return "&" + GetVariableNameFromId("WizardData");
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Rewrites the layout source's plain &Steps and &StepNumber references to this node's
        // generated variable names.
        public Dictionary<string, string> GetVariableNameMap()
        {
            return new Dictionary<string, string>()
            {
                { "&Steps", "&" + GetVariableNameFromId("Steps") },
                { "&StepNumber", "&" + GetVariableNameFromId("StepNumber") }
            };
        }

        // Maps the layout's 'GoToStep' user event to this node's generated GoToStep event name, so
        // calls to it in layout code reach GenerateGoToStepSub.
        public Dictionary<string, string> GetMethodNameTransformationMap()
        {
            return new Dictionary<string, string>()
            {
                { GetWizardLayoutEvent("GoToStep"), GetEventNameFromId("GoToStep") }
            };
        }

        // Each method parsed from the layout's events source becomes a generated method whose
        // naming pattern is computed from the control map. 'GoToStep' is excluded because this
        // class generates that event itself. The collection is empty when there is no layout web
        // panel or its source is blank.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();
            WebPanel layoutWebPanel = GetLayoutObjectWebPanel();
            if ((KBObject)layoutWebPanel != null)
            {
                string source = layoutWebPanel.Parts.Get<EventsPart>().Source;
                Dictionary<string, string> controlMap = GetControlMap(layoutWebPanel.WebForm.Document);
                if (!string.IsNullOrEmpty(source.Trim()))
                {
                    foreach (CodeFragment fragment in CodeFragment.GetParsedEventLines(source).Where(c => c is MethodCode))
                    {
                        MethodCode methodCode = (MethodCode)fragment;
                        if (methodCode.Name != GetWizardLayoutEvent("GoToStep"))
                        {
                            methods.Add(new MethodDefAttribute(methodCode.Name, methodCode.Type, MethodVisibilityType_Enum.Generated,
                                CommonHelpers.GetFinalGenerationEventNamePattern(methodCode.Name, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties),
                                true, methodCode.HasParentheses));
                        }
                    }
                }
            }
            return methods;
        }

        // Finds the parsed layout method whose name equals the method's InternalId, which for
        // dynamic methods is the layout method name. Its source, or null when none matches, is
        // passed to GetMappedSourceFromLayout.
        public override string GetMethod(MethodDefAttribute method)
        {
            BaseCollection<CodeFragment> fragments = CodeFragment.GetParsedEventLines(GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source);
            MethodCode methodCode = fragments.FirstOrDefault(m => m is MethodCode && (m as MethodCode).Name == method.InternalId) as MethodCode;
            return GetMappedSourceFromLayout((methodCode == null) ? null : methodCode.Source);
        }

        // Rewrites layout code in three regex passes, each match going to a ControlMatchEvaluator
        // over one map. The first covers words between non-word characters, using control names.
        // The second covers &variable references, using GetVariableNameMap. The third covers Do
        // 'name' or Do "name" calls, using GetMethodNameTransformationMap. The control map comes
        // from the grid layout of the root web form's layout object.
        internal string GetMappedSourceFromLayout(string source)
        {
            XmlDocument layoutDoc = LayoutObjectCache.GetLayoutObject((FormDesignerPart.RootElement as WebFormNode).ResponsiveLayoutObject.EntityKey, Model).WebPanelDesignerGridLayout;
            Dictionary<string, string> controlMap = GetControlMap(layoutDoc);
            Dictionary<string, string> variableMap = GetVariableNameMap();
            Dictionary<string, string> methodMap = GetMethodNameTransformationMap();

            string result = Regex.Replace(source, "\\W(\\w+)\\W", new MatchEvaluator(new ControlMatchEvaluator(controlMap).Evaluator));
            result = Regex.Replace(result, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new MatchEvaluator(new ControlMatchEvaluator(variableMap).Evaluator));
            return Regex.Replace(result, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new MatchEvaluator(new ControlMatchEvaluator(methodMap).Evaluator));
        }

        // Repeats one XPath query, built from the growing list of used names, until it returns no
        // node. Each control found maps its old name to a new name built from InternalName. Both
        // names join the list before the next query. K2BWizardSteps is then set to this node's
        // steps control name whatever the loop found.
        private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
        {
            List<string> usedControlNames = GetUsedControlNames();
            Dictionary<string, string> controlMap = new Dictionary<string, string>();
            bool found = true;
            while (found)
            {
                found = false;
                XmlNode node = wizardLayoutDoc.SelectSingleNode(WebFormHelper.GetChangedControlNamesXPath(usedControlNames));
                if (node != null)
                {
                    found = true;
                    string oldControlName = node.Attributes["controlName"].Value;
                    string newControlName = WebFormHelper.GetLayoutDefiledControlNewControlName(oldControlName, InternalName);
                    controlMap[oldControlName] = newControlName;
                    usedControlNames.Add(oldControlName);
                    usedControlNames.Add(newControlName);
                }
            }
            controlMap["K2BWizardSteps"] = GetControlNameFromId("K2BWizardStepsUC");
            return controlMap;
        }

        // Collects each step's web component that is set, in child order, then the after-complete
        // panel if it resolves. The "as WebPanel" casts add null for references that resolve to
        // another object type.
        public BaseCollection<WebPanel> GetWizardRelatedPanels()
        {
            BaseCollection<WebPanel> panels = new BaseCollection<WebPanel>();
            WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
            if ((object)stepsNode != null)
            {
                foreach (WizardStepNode wizardStep in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    if (wizardStep.WebComponent != null)
                        panels.Add(wizardStep.WebComponent.GetKBObject(FormDesignerPart.Model) as WebPanel);
                }
            }
            if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
                panels.Add(AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel);
            return panels;
        }

        public override int GetHelpPageId()
        {
            return 21509;
        }

        #endregion       
    }
}
