/*
 * Builds a wizard section for a web panel designer. It takes a layout web panel chosen through
 * ResponsiveLayoutObject, rewrites that layout's control names, bindings and placeholders for this
 * node, and emits the GeneXus event and subroutine source that drives step navigation.
 * GetAbstractWebForm builds the form markup, and GetVariables declares the wizard state variables.
 * The Generate methods, registered through BaseDesignerNodeMethodImplementer, produce code that
 * reads and writes those variables at runtime: the current step in WizardStep, the step list in
 * Steps and the shared data in WizardSDT, which is passed to each step component as JSON.
 * Conditional steps route every load through a controller that skips unavailable steps, and events
 * written in the layout's own source are exposed as dynamic methods and remapped to this node's
 * names.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Xml;
    using System.Xml.XPath;
    using System.Text;
    using System.Collections;
    using System.Linq;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Artech.Architecture.UI.Framework.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Artech.Common.Collections;
    using Artech.Common.Diagnostics;
    using Artech.Common.Location;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator.CodeParser;
    using Artech.Architecture.Common.PartInfo;
    using Jalnora.SELDAZO.ObjectDesigner.Generator.CSharpParser;
    using System.Text.RegularExpressions;
    using LanviRa.Resources;
    using LanviRa.Utils.Constants;

    // The VariableDef, MethodDef and ControlDef attributes declare the ids used throughout this
    // class with GetVariableNameFromId, GetEventNameFromId and GetControlNameFromId. Their name
    // patterns embed {InternalName}, which ties each generated name to this node's internal name.
    [NodeDefinition("WizardMain", false,
        "LanviRa.Resources.Icons, Wizard_Main",
        typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Visible, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Visible, "IsValid_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Visible, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Visible, "Steps_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Visible, "Step_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Visible, "Index_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Visible, "StepNumber_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Visible, "WizardStep_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Visible, "IncreaseStep_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Visible, "IsFinish_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Visible, "WizardSDT_{InternalName}", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.NoVisibility, "'U_WizardNext'", true)]
    [MethodDef("Cancel",
              MethodType_Enum.Event,
              MethodVisibilityType_Enum.Visible,
              "'Cancel({InternalName})'", true)]
    [MethodDef("Previous",
          MethodType_Enum.Event,
          MethodVisibilityType_Enum.Visible,
          "'Previous({InternalName})'", true)]
    [MethodDef("Next",
          MethodType_Enum.Event,
          MethodVisibilityType_Enum.Visible,
          "'Next({InternalName})'", true)]
    [MethodDef("Finish",
          MethodType_Enum.Event,
          MethodVisibilityType_Enum.Visible,
          "'Finish({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.NoVisibility,
        "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.NoVisibility,
        "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Visible,
            "'LoadStep({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.NoVisibility,
        "'U_LoadStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.NoVisibility,
        "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Visible,
            "'GoToStep({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Visible,
            "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Visible,
            "'DoPrevious({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Visible,
            "'LoadConditionalStepController({InternalName})'", true)]
    [ControlDef("Next", ControlType_Enum.Action, ControlVisibilityType_Enum.Visible,
        "Next_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible,
        "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TableMainWizard",
        ControlType_Enum.Table,
        ControlVisibilityType_Enum.Visible,
        "TableMainWizard_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Action, ControlVisibilityType_Enum.Visible,
        "Description_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Action, ControlVisibilityType_Enum.Visible,
        "Cancel_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Action, ControlVisibilityType_Enum.Visible,
        "Previous_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Action, ControlVisibilityType_Enum.Visible,
        "Finish_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Action, ControlVisibilityType_Enum.Visible,
        "StepComponent_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Action, ControlVisibilityType_Enum.Visible,
        "SELDAZOWizardStepsUC_{InternalName}", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {

        #region Public Properties

        public override string InternalCaption
        {
            get
            {
				return "Wizard";
            }
        }

        // A non-empty Title is what makes IconImage and Collapsible visible in IsVisibleProperty,
        // and it selects between the with-title and without-title default classes for SectionClass
        // in GetDefaultValue.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [Description("Icon")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [DefaultValue(false)]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        // Shown only when the root generator is Web20, Title is non-empty and Collapsible is set;
        // each condition is checked in IsVisibleProperty.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }



        // Constant true with no setter and no NodePropertyDefinition, so the designer never stores
        // or edits it.
        public bool ShowBorders
        {
            get { return true; }
        }

        // When left empty, UpdateDescription removes the description textblock from the generated
        // form instead of filling in its caption.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        // Gives the type of the WizardSDT variable. InternalValidateData reports an error when it
        // is unset, and GetVariables dereferences it without a null check, so generation relies on
        // validation having passed.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // The layout web panel whose TableMainWizard table becomes this node's form and whose
        // events source feeds GetDynamicMethods and GetMethod. Its default comes from the
        // WizardMainLayoutObject designer setting.
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference ResponsiveLayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { SetPropertyValue("ResponsiveLayoutObject", value); }
        }

        // Loaded into the step component in the completion case that GenerateLoadStepSub appends
        // after the last step. It can also be listed as an extra step when
        // AfterCompletePanelAsNewStep is set.
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [NodePropertyDefinition]
        public KBObjectReference AfterCompletePanel
        {
            get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
            set { SetPropertyValue("AfterCompletePanel", value); }
        }

        [BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool AfterCompletePanelAsNewStep
        {
            get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
            set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
        }

        // Used as the StepName of the extra step added for the after-complete panel. Its default
        // is the panel's Description once the panel resolves to a WebPanel.
        [BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
        [BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
        [NodePropertyDefinition]
        public string AfterCompletePanelTitle
        {
            get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
            set { SetPropertyValue("AfterCompletePanelTitle", value); }
        }

        // The default class depends on whether Title is empty; see GetDefaultValue. Visible only
        // for the Web20 generator.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        public ClassType SectionClass
        {
            get { return (ClassType)GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }
        #endregion

        #region IAbstractWebFormGenerator Members
        public string ControlResponsiveTable_ContainerNode()
        {
            return GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        // Returns null when no layout is referenced or the cache has no layout object for its key;
        // otherwise it casts the cached layout's Layout to WebPanel.
        public WebPanel GetLayoutObjectWebPanel()
        {
            LayoutObject layout;
            if (ResponsiveLayoutObject == null)
                return null;
            else
                layout = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
            if (layout == null)
                return null;
            return (WebPanel)layout.Layout;
        }

        // Wraps the rewritten wizard table between the card component's start and end markup. It
        // assumes ResponsiveLayoutObject is set, since the cache lookup dereferences it directly.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder schema = new StringBuilder();
            CardComponentGeneratorHelper.AppendAbstractWebFormStart(schema, this);

            XmlDocument wizardLayout = LayoutObjectCache
                .GetLayoutObject(ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model)
                .WebFormContent;
            // Only the TableMainWizard table and its contents are used; the rest of the layout
            // form is ignored.
            XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);

            // Missing the main table is fatal; the message names the layout object so the designer
            // user can find the faulty layout.
            if (wizardLayoutNode == null)
                throw new WebPanelDesignerException(String.Format(Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(this.FormDesignerPart.Model).Name));

            // ReplaceControlNames receives the reserved names from GetUsedControlNames. Every
            // later step finds its placeholder by one of those names, which is why they are listed
            // there. Previous, Next and Finish must exist or UpdateWizardStandardActions throws;
            // Cancel is optional.
            ReplaceControlNames(wizardLayoutNode);
            UpdateUserControlSDT(wizardLayoutNode);
            UpdateMainTable(wizardLayoutNode);
            UpdateDescription(wizardLayoutNode);
            UpdateAttributes(wizardLayoutNode, webFormPart);
            UpdateWizardStepComponent(wizardLayoutNode);
            UpdateWizardStandardActions(wizardLayoutNode);
            // Only the rewritten table node is appended, not the whole layout document.
            schema.Append(wizardLayoutNode.OuterXml);
            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(schema);


            return schema.ToString();
        }

        // Finds the first table whose controlName is TableMainWizard anywhere in the document, or
        // null when there is none.
        private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
        }

        // Rebinds the wizard steps user control to this node's names. The ControlName becomes the
        // SELDAZOWizardStepsUC control, and WizardSteps, SelectedStep and CurrentStep become
        // &Steps, &StepNumber and &WizardStep. These bindings let the user control show progress
        // and report the clicked step that GenerateGoToStepSub compares against.
        private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
        {
            // The leading // makes XPath search the whole document that owns the node, not only
            // the table subtree.
            foreach (XmlNode node in wizardLayoutNode.SelectNodes("//ucw"))
            {
                XmlNode customProperties = node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                string customPropertiesContent;
                XmlDocument customPropertiesDoc;
                if (customProperties != null)
                {
                    customPropertiesContent = customProperties.Value;
                    customPropertiesDoc = new XmlDocument();
                    // The attribute value holds a nested XML document; LoadXml throws if it is not
                    // well-formed.
                    customPropertiesDoc.LoadXml(customPropertiesContent);
                    if (UserControlHasControlName(customPropertiesDoc, "SELDAZOWizardSteps"))
                    {
                        UpdateUserControlProperty(customPropertiesDoc, "ControlName", GetControlNameFromId("SELDAZOWizardStepsUC"));
                        UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
                        UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
                        UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
                    }
                    // Written back for every ucw that has custom properties, including ones that
                    // did not match and were left unchanged.
                    customProperties.Value = customPropertiesDoc.OuterXml;
                }
            }
        }

        // True only when a Property has a Name of ControlName and a sibling Value whose text
        // equals controlName exactly. A missing Value counts as no match.
        private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
        {
            XmlNode controlNameProperty;
            controlNameProperty = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");

            if (controlNameProperty != null && controlNameProperty.ParentNode.SelectSingleNode("./Value") != null)
            {
                return controlNameProperty.ParentNode.SelectSingleNode("./Value").InnerText == controlName;
            }
            return false;
        }

        // Sets the Value text of the Property whose Name equals property. A property absent from
        // the document is silently skipped, and a null newValue is written as an empty string.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            XmlNode stepsProperty;
            stepsProperty = customPropertiesDoc.SelectSingleNode(string.Concat("//Property/Name[text()='", property, "']"));


            if (stepsProperty != null)
            {
                // Assumes a matched Property always has a Value child; SelectSingleNode returning
                // null here would throw.
                stepsProperty.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? string.Empty;
            }
        }

        // Points each wizard button at this node's control name and click event, so the layout's
        // generic buttons raise this node's Previous, Next, Finish and Cancel events.
        private void UpdateWizardStandardActions(XmlNode wizardLayout)
        {
            UpdateWizardActionInWebForm(wizardLayout, "Previous", GetControlNameFromId("Previous"),
                GetEventNameFromId("Previous"));
            UpdateWizardActionInWebForm(wizardLayout, "Next", GetControlNameFromId("Next"),
                GetEventNameFromId("Next"));
            UpdateWizardActionInWebForm(wizardLayout, "Finish", GetControlNameFromId("Finish"),
                GetEventNameFromId("Finish"));

            // Cancel is optional in the layout, unlike the three navigation buttons, which throw
            // when missing.
            if (HasCancelAction(wizardLayout))
            {
                UpdateWizardActionInWebForm(wizardLayout, "Cancel", GetControlNameFromId("Cancel"),
                    GetEventNameFromId("Cancel"));
            }
        }

        // Overload for the code generators, which do not hold the rewritten node. It reads the
        // layout from the cache again and checks it for a Cancel action.
        private bool HasCancelAction()
        {
            XmlDocument wizardLayout = LayoutObjectCache
                .GetLayoutObject(ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model)
                .WebFormContent;
            XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);
            return HasCancelAction(wizardLayoutNode);
        }

        // Detected by the layout's original control name Cancel, which is why it is among the
        // reserved names in GetUsedControlNames.
        private bool HasCancelAction(XmlNode wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
        }

        // Throws a WebPanelDesignerException naming the action when the layout lacks it; otherwise
        // it overwrites controlName and onClickEvent on the first matching action.
        private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
        {
            XmlNode wizardActionInLayout = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
            if (wizardActionInLayout == null)
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));

            //Modify wizard action name and event to the one that this object is using
            XmlHelpers.SetXmlProperty(wizardActionInLayout, "controlName", newControlName);
            XmlHelpers.SetXmlProperty(wizardActionInLayout, "onClickEvent", newEvent);
        }

        // Replaces the WizardStepComponent textblock with web component markup named after this
        // node's component control. GenerateLoadStepSub later sets that control's Object to each
        // step's component.
        private void UpdateWizardStepComponent(XmlNode wizardLayout)
        {
            string xPath, newContent;

            xPath = "//textblock[@controlName=\"WizardStepComponent\"]";
            newContent = WebLayoutHelper.WebComponent(GetControlNameFromId("WizardStepComponent"), string.Empty);
            ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
        }

        // Uses the form markup of the AttributesNode child when there is one. Without one the
        // content is empty, and ReplaceLayoutNode then removes the Attributes placeholder rather
        // than failing.
        private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
        {
            string xPath, newContent;

            xPath = "//textblock[@controlName=\"Attributes\"]";
            if (this.GetChildByType<AttributesNode>() != null)
            {
                newContent = this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);
            }
            else
            {
                newContent = string.Empty;
            }
            ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "Attributes"));
        }

        // Non-empty content requires at least one node matching xPath, else it throws
        // errorMessage. The content is parsed as XML and swapped in for the match. Empty or null
        // content removes the matched node instead.
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            if (!String.IsNullOrEmpty(newContent))
            {
                if (wizardLayout.SelectNodes(xPath).Count == 0)
                    throw new WebPanelDesignerException(errorMessage);

                XmlDocument newNodeContent = new XmlDocument();
                newNodeContent.LoadXml(newContent);

                // ImportNode is needed because a node parsed into newNodeContent belongs to
                // another XmlDocument and cannot be inserted into the layout document directly.
                XmlNode node = wizardLayout.OwnerDocument.ImportNode(newNodeContent.DocumentElement, true);
                XPathExpression xPathExpression = XPathExpression.Compile(xPath);
                WebFormNode.ReplaceNode(xPathExpression, node, wizardLayout);
            }
            else
            {
                XPathExpression xPathExpression = XPathExpression.Compile(xPath);
                WebFormNode.RemoveNode(xPathExpression, wizardLayout);
            }
        }

        // Renames the main table after locating it by its layout name; a layout without that table
        // is rejected with a WebPanelDesignerException.
        private void UpdateMainTable(XmlNode wizardLayout)
        {
            XmlNode nodeMainTable = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
            if (nodeMainTable == null)
                throw new WebPanelDesignerException(String.Format(Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));

            XmlHelpers.SetXmlProperty(nodeMainTable, "controlName", GetControlNameFromId(TableMainWizadInLayoutName));
        }

        // With an empty Description the placeholder is removed and the method returns early.
        // Otherwise it is renamed for this node and its caption is set. A layout lacking the
        // placeholder throws, whatever the Description holds.
        private void UpdateDescription(XmlNode wizardLayout)
        {
            XmlNode descNode = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
            if (descNode != null)
            {
                if (String.IsNullOrEmpty(Description))
                {
                    descNode.ParentNode.RemoveChild(descNode);
                    return;
                }
                XmlHelpers.SetXmlProperty(descNode, "controlName", GetControlNameFromId("Description"));
                XmlHelpers.SetXmlProperty(descNode, "caption", Description);
            }
            else
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECLayoutWizardButtonNotFound, "Description"));
            }
        }
        #endregion

        #region Protected Method

        // Renames the layout's other controls for this node via WebFormHelper, passing
        // InternalName and the reserved names.
        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            List<string> usedControlNames = GetUsedControlNames();
            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, InternalName);
        }


        // A new list on every call, because GetControlMap appends to the list it receives.
        private List<string> GetUsedControlNames()
        {
            return new List<string>(new[] { TableMainWizadInLayoutName, "Description", "Attributes", "WizardStepComponent", "SELDAZOWizardSteps", "Previous", "Next", "Finish", "Cancel" });
        }

        #endregion

        #region IDefaultValue Members

        // Resolves defaults for the properties marked with BaseDesignerNodeDefaultValueResolver.
        // Any other property name throws, so adding such an attribute requires a new case here.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveLayoutObject":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
                    return true;
                case "AfterCompletePanelTitle":
                    // The model comes from the property bag rather than FormDesignerPart. A
                    // reference that does not resolve to a WebPanel falls through to the null
                    // default.
                    WebPanel afterCompletePanel = this.AfterCompletePanel?.GetKBObject(global::Jalnora.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties)) as WebPanel;
                    if (afterCompletePanel != null)
                    {
                        value = afterCompletePanel.Description;
                        return true;
                    }
                    break;
                // Example: an empty Title yields AttributesSectionWithoutTitleDefaultClass, and a
                // Title such as "Customer" yields AttributesSectionWithTitleDefaultClass.
                case "SectionClass":
                    if (string.IsNullOrEmpty(Title))
                        value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
                    else
                        value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
                    return true;
                case "IconImage":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
                    return true;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented,
                        propertyName, this.Path));

            }
            // Reached only from the AfterCompletePanelTitle case when no panel resolves; the
            // default is then null but still reported as resolved.
            value = null;
            return true;
        }

        #endregion

        #region IVisibleProperty Members

        // Answers visibility for the properties marked with BaseDesignerNodeVisibleResolver;
        // unknown names throw.
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            bool afterCompleteImplementsInterface;
            // True only when the AfterCompletePanel reference resolves to an object in the current
            // model, not merely when it is set.
            if (this.AfterCompletePanel != null)
                afterCompleteImplementsInterface = this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null;
            else
                afterCompleteImplementsInterface = false;

            switch (propertyName)
            {
                case "AfterCompletePanelAsNewStep":
                    return afterCompleteImplementsInterface;
                case "AfterCompletePanelTitle":
                    // The title is offered only when the panel resolves and is also shown as a new
                    // step.
                    bool shouldBeVisible = afterCompleteImplementsInterface && AfterCompletePanelAsNewStep;
                    return shouldBeVisible;
                case "SectionClass":
                    // Assumes the root element is a WebFormNode; SectionClass is offered only for
                    // the Web20 generator.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Web20;
                case "IconImage":
                case "Collapsible":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Web20 && !string.IsNullOrEmpty(Title);
                case "StartCollapsed":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Web20 && !string.IsNullOrEmpty(Title) && Collapsible;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented,
                        propertyName, this.Path));

            }
        }

        #endregion

        #region IBaseECNode Nanafa
        // Checks are ordered so each later one can use what earlier ones established. An unset or
        // unresolvable layout stops with an error. A layout not flagged IsLayout, or not of type
        // WizardBasic, only adds a warning and validation continues. A missing SDT or a non-Smooth
        // root panel stops with an error.
        protected override bool InternalValidateData(OutputMessages output)
        {
            KBObjectReference layout = this.ResponsiveLayoutObject;
            if (layout == null)
            {
                output.Add(new OutputError(
                  Messages.WizardBasicLayout_NotFound, MessageLevel.Error,
                  new FormDesignerPosition(this)));
                return false;
            }
            KBObject layoutObject = layout.GetKBObject(this.FormDesignerPart.Model);
            if (layoutObject == null)
            {
                output.Add(new OutputError(
                   Messages.WizardBasicLayout_NotFound, MessageLevel.Error,
                   new FormDesignerPosition(this)));
                return false;
            }
            // Reads the IsLayout property on the layout object; the layout-type check below runs
            // only when that flag is set.
            if (!layoutObject.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
            {
                output.Add(new OutputError(
                  String.Format(Messages.ObjectIsNotBasicLayout, layoutObject.Name), MessageLevel.Warning,
                  new FormDesignerPosition(this),
                  new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?20802", Messages.MoreInformation)));
            }
            else if (layoutObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.WizardBasic)
            {
                output.Add(new OutputError(
                   String.Format(Messages.ObjectLayoutIsNotForWizard, layoutObject.Name), MessageLevel.Warning,
                   new FormDesignerPosition(this),
                   new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?20802", Messages.MoreInformation)));
            }
            // GetVariables dereferences SDT, so this error has to stop validation.
            if (this.SDT == null)
            {
                output.Add(new OutputError(
                   Messages.WizardSDTNotSet, MessageLevel.Error,
                   new FormDesignerPosition(this, "SDT"),
                   new UrlPosition("http://wiki.vendor.example/servlet/wiki?21514", Messages.MoreInformation)));
                return false;
            }

            // Assumes the root element is a WebFormNode.
            if (!(this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(
                   Messages.WizardOnlySmooth, MessageLevel.Error));
                return false;
            }


            return true;

        }
        #endregion

        #region IGetCommands

        // Commands are yielded lazily, so the conditions are checked each time the sequence is
        // enumerated. The three add-attributes commands are offered only until an AttributesNode
        // child exists.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandCreateWizardStep();

            if (this.AfterCompletePanel != null)
            {
                yield return new CommandOpenAfterCompletePanel();
            }

            if (this.SDT != null)
            {
                yield return new CommandOpenWizardSDT();
            }

            if (this.GetChildByType<AttributesNode>() == null)
            {
                yield return new CommandAddAttributesFromTransaction();
                yield return new CommandAddAttributesFromDataProvider();
                yield return new CommandAddAttributesFromSDT();
            }
        }

        #endregion

        #region Conditional Step Related - Generator Methods

        /// <summary>
        /// Check if there is any step with condition flag on
        /// </summary>
        /// <returns>boolean</returns>
        public bool ShouldContainConditionalStep()
        {
            if (this.GetChildByType<WizardStepsNode>() != null)
            {
                // Only direct WizardStepNode children of the WizardStepsNode are inspected;
                // without a WizardStepsNode the result is false.
                return this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>()
                    .Any(wizardStep => wizardStep.HasCondition);
            }
            return false;
        }
        #endregion

        #region IVariablesGenerator Members

        // Declares the wizard's runtime state in order. The three conditional-step variables are
        // added only when some step has a condition, matching the generators that return null
        // otherwise.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable varForisFinish = new global::Jalnora.Genexus.Common.Variable(varPart);
            varForisFinish.Type = eDBType.Boolean;
            yield return new FormVariable(varForisFinish, "IsFinish");
            Variable varForWizardStep = new global::Jalnora.Genexus.Common.Variable(varPart);
            varForWizardStep.Type = eDBType.NUMERIC;
            yield return new FormVariable(varForWizardStep, "WizardStep");
            Variable varForStepNumber = new global::Jalnora.Genexus.Common.Variable(varPart);
            varForStepNumber.Type = eDBType.NUMERIC;
            yield return new FormVariable(varForStepNumber, "StepNumber");
            Variable varForWizardData = new global::Jalnora.Genexus.Common.Variable(varPart);
            varForWizardData.Type = eDBType.LONGVARCHAR;
            yield return new FormVariable(varForWizardData, "WizardData");
            Variable varForIsValidWizard = new global::Jalnora.Genexus.Common.Variable(varPart);
            varForIsValidWizard.Type = eDBType.Boolean;
            yield return new FormVariable(varForIsValidWizard, "IsValidWizard");

            Variable varForWizardSDT = new global::Jalnora.Genexus.Common.Variable(varPart);
            // The SDT reference is dereferenced without a check; InternalValidateData is what
            // guarantees it is set.
            CommonHelpers.DefineVariableOnSDTOrBC(varForWizardSDT, this.SDT.GetKBObject(FormDesignerPart.Model) as global::Jalnora.Genexus.Common.Objects.SDT);
            yield return new FormVariable(varForWizardSDT, "WizardSDT");

            Variable varForSteps = new global::Jalnora.Genexus.Common.Variable(varPart);
            // The steps collection is typed by the SELDAZOWizardSteps SDT looked up by name, and
            // Step by its item level.
            global::Jalnora.Genexus.Common.Objects.SDT sdtType = global::Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
            CommonHelpers.DefineVariableOnSDTOrBC(varForSteps, sdtType);
            yield return new FormVariable(varForSteps, "Steps");

            Variable varForStep = new global::Jalnora.Genexus.Common.Variable(varPart);
            CommonHelpers.DefineVariableOnSDTOrBCLevel(varForStep, sdtType, "SELDAZOWizardStepsItem");
            yield return new FormVariable(varForStep, "Step");

            // IncreaseStep, IsWizardStepAvailable and AuxIndex are referenced only by
            // LoadConditionalStepController and CheckConditionsInStepsSub, which both emit nothing
            // when this is false.
            if (this.ShouldContainConditionalStep())
            {
                Variable varForIncreaseStep = new global::Jalnora.Genexus.Common.Variable(varPart);
                varForIncreaseStep.Type = eDBType.Boolean;
                yield return new FormVariable(varForIncreaseStep, "IncreaseStep");

                Variable varForIsWizardStepAvailable = new global::Jalnora.Genexus.Common.Variable(varPart);
                varForIsWizardStepAvailable.Type = eDBType.Boolean;
                yield return new FormVariable(varForIsWizardStepAvailable, "IsWizardStepAvailable");

                Variable varForIndex = new global::Jalnora.Genexus.Common.Variable(varPart);
                varForIndex.Type = eDBType.NUMERIC;
                yield return new FormVariable(varForIndex, "AuxIndex");
            }
        }
        #endregion

        #region IMethodsGenerator Members

        // Emits the call that loads the current step. With conditional steps it first records the
        // direction in IncreaseStep and goes through the conditional controller, which may move
        // the step; without them it calls LoadStep directly.
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (ShouldContainConditionalStep())
            {
                // String.Format renders the bool as True or False, for example "&<IncreaseStep
                // variable> = True".
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("IncreaseStep"), increaseStep));
                sb.AppendLine(" Do " + GetEventNameFromId("LoadConditionalStepControler"));
            }
            else
            {
                sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
            }
        }

        // Order matters. WizardStep is set to 1 and the steps collection is built before any step
        // loads, because LoadStep and the conditional controller index &Steps by WizardStep.
        // WizardSDT is initialized before the first step component receives its JSON.
        public void AppendStartCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
            sb.AppendLine("&" + this.GetVariableNameFromId("WizardStep") + " = 1");
            sb.AppendLine(this.GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = False");
            sb.AppendLine("Do " + GetEventNameFromId("InitializeStepsControl"));
            sb.AppendLine("Do " + GetEventNameFromId("InitializeWizardSDT"));
            LoadStepMethodToCall(sb, true);
        }

        // Fills the Steps collection with one item per step, numbered from 1 in child order, each
        // marked Available. Example: steps A, B, C give numbers 1, 2, 3.
        [BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder sb = new StringBuilder();
            string variableStep;
            string variableSteps;
            int stepNumber;
            WizardStepsNode wizardSteps;

            variableSteps = (string)this.GetVariableNameFromId("Steps");
            variableStep = (string)this.GetVariableNameFromId("Step");
            // The collection is recreated, so calling this again starts the list from scratch.
            sb.AppendLine("&" + variableSteps + " = new()");
            stepNumber = 1;
            wizardSteps = this.GetChildByType<WizardStepsNode>();
            // Without a WizardStepsNode only the empty collection is emitted, and no
            // after-complete step is added even when one is configured.
            if (wizardSteps != null)
            {
                foreach (WizardStepNode wizardStepNode in wizardSteps.GetChildrenByType<WizardStepNode>())
                {
                    sb.AppendLine("&" + variableStep + " = new()");
                    sb.AppendLine(String.Format("&{0}.StepNumber = {1}", variableStep, stepNumber));
                    sb.AppendLine("&" + variableStep + ".StepName = " + StringHelper.DelimitText(wizardStepNode.Title));
                    sb.AppendLine("&" + variableStep + ".Available = True");
                    sb.AppendLine("&" + variableSteps + ".Add(&" + variableStep + ")");
                    stepNumber++;
                }
                // Adds the after-complete panel as step n+1 only when it is shown as a new step
                // and resolves to a WebPanel. With steps A, B, C it becomes number 4, matching the
                // completion case in GenerateLoadStepSub.
                if (AfterCompletePanelAsNewStep && this.AfterCompletePanel != null
                    && this.AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel != null)
                {
                    sb.AppendLine("&" + variableStep + " = new()");
                    sb.AppendLine(String.Format("&{0}.StepNumber = {1}", variableStep, stepNumber));
                    sb.AppendLine("&" + variableStep + ".StepName = " + StringHelper.DelimitText(AfterCompletePanelTitle));
                    sb.AppendLine("&" + variableStep + ".Available = True");
                    sb.AppendLine("&" + variableSteps + ".Add(&" + variableStep + ")");
                }
                
            }

            return sb.ToString();
        }
        // Emits only comment lines; the resulting subroutine is the place where the WizardSDT
        // variable can be pre-loaded before the first step.
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        public string GenerateInitializeWizardSDT()
        {
            StringBuilder sb = new StringBuilder();

            string wizardSDTName = (string)GetVariableNameFromId("WizardSDT");			
            sb.AppendLine("// This method is executed before the first step is created.");
            sb.AppendLine("// In this method &" + wizardSDTName + " can be initialized to pre load Wizard Data.");

            return sb.ToString();
        }


        // Emits a Do Case on WizardStep. Each step case creates its web component with WizardSDT
        // as JSON and adjusts the buttons, and one more case handles completion. Every button
        // starts at its default state, and each case overrides only what differs.
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            string snext;
            string sprevious;
            string sfinish;
            string scancel;
            string swizardSDTJson;
            bool hasCancelAction;
            WizardStepsNode wizardSteps;
            int stepNumber;
            int lastStep;
            StringBuilder sb = new StringBuilder();
            snext = (string)GetControlNameFromId("Next");
            sprevious = (string)GetControlNameFromId("Previous");
            sfinish = (string)GetControlNameFromId("Finish");
            // Reads the layout from the cache again, so the Cancel lines appear only when the
            // layout has a Cancel action.
            hasCancelAction = HasCancelAction();
            scancel = string.Empty;
            if (hasCancelAction)
            {
                scancel = (string)GetControlNameFromId("Cancel");
            }
            // Variable name without its ampersand; the format strings below add it, giving
            // "&<WizardSDT variable>.ToJson()".
            swizardSDTJson = GetVariableNameFromId("WizardSDT") + ".ToJson()";

            sb.AppendLine(snext + ".Visible = True");
            sb.AppendLine(sprevious + ".Visible = True");
            sb.AppendLine(sfinish + ".Visible = False");
            sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = False");
            if (hasCancelAction)
            {
                sb.AppendLine(scancel + ".Visible = True");
            }

            wizardSteps = this.GetChildByType<WizardStepsNode>();
            stepNumber = 1;
            if (wizardSteps != null)
            {
                sb.AppendLine("Do Case");
                // Counting the steps first lets the loop recognize the last one.
                lastStep = wizardSteps.GetChildrenByType<WizardStepNode>().Count();
                foreach (WizardStepNode wizardStepNode in wizardSteps.GetChildrenByType<WizardStepNode>())
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), stepNumber));
                    // Assumes each step's WebComponent reference is set and resolves; a missing
                    // one would throw while generating.
                    sb.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"),
                        wizardStepNode.WebComponent.GetKBObject(FormDesignerPart.Model).QualifiedName, swizardSDTJson));
                    // Example with three steps: case 1 hides Previous, case 3 hides Next, shows
                    // Finish and sets IsFinish. A single step gets both changes in one case.
                    if (stepNumber == 1)
                    {
                        sb.AppendLine(sprevious + ".Visible = False");
                    }
                    if (stepNumber == lastStep)
                    {
                        sb.AppendLine(snext + ".Visible = False");
                        sb.AppendLine(sfinish + ".Visible = True");
                        sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = True");
                    }
                    stepNumber++;
                }

                // Completion case, numbered one past the last step. GenerateGlobalWizardNextEvent
                // jumps here once Finish passes validation. The after-complete panel is loaded
                // only when it resolves, but the buttons are hidden and the user control marked
                // completed either way.
                sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), stepNumber));
                if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
                {
                    sb.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"),
                        this.AfterCompletePanel.GetKBObject(FormDesignerPart.Model).QualifiedName, swizardSDTJson));
                }
                if (hasCancelAction)
                {
                    sb.AppendLine(scancel + ".Visible = False");
                }
                // Finish keeps the False set before the Do Case, so every navigation button is
                // hidden once the wizard completes.
                sb.AppendLine(snext + ".Visible = False");
                sb.AppendLine(sprevious + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
                sb.AppendLine("Do " + GetEventNameFromId("UserAfterCompleteSub"));
                sb.AppendLine("EndCase");
            }
            // Runs after the Do Case for every step and for completion, giving user code a hook
            // after each load.
            sb.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }

        // Handles the global next event, which receives WizardData as its parameter (see
        // GetMethodParameters). WizardSDT is restored from that JSON. On the last step it
        // validates and jumps to the completion case; on other steps it advances one step and
        // calls the user hook.
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            string sstep;
            string sisfinish;
            WebFormNode webFormNode;
            WizardStepsNode wizardSteps;


            sstep = (string)GetVariableNameFromId("WizardStep");
            sisfinish = (string)GetVariableNameFromId("IsFinish");

            LoadSDTCode(sb);
            webFormNode = FormDesignerPart.RootElement as WebFormNode;
            webFormNode.AppendWizardSDTLoad(sb);
            // IsFinish was set to True by LoadStep when the last step was loaded.
            sb.AppendLine("If &" + sisfinish);
            // Reset to True before the user hook so the hook only has to clear it to block
            // completion.
            sb.AppendLine("&" + GetVariableNameFromId("IsValidWizard") + " = True");
            sb.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));
            sb.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));
            wizardSteps = this.GetChildByType<WizardStepsNode>();
            if (wizardSteps != null)
            {
                // Example: with three steps WizardStep becomes 4, the completion case in LoadStep.
                sb.AppendLine(String.Format("&{0} = {1}", sstep, wizardSteps.GetChildrenByType<WizardStepNode>().Count() + 1));
            }
            LoadStepMethodToCall(sb, true);
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            // Advances by one; with conditional steps the controller then moves past any
            // unavailable steps, because the direction is passed as increasing.
            sb.AppendLine("&" + sstep + "=  &" + sstep + " + 1");
            sb.AppendLine("&" + sisfinish + " = False");
            LoadStepMethodToCall(sb, true);
            // The user hook runs only on the non-finishing path, after the new step has loaded.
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

        // Emits a body that simply returns, and only when the layout has a Cancel action;
        // otherwise it returns null.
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

        // Emits only comment lines describing the IsValidWizard contract that
        // GenerateGlobalWizardNextEvent checks after this subroutine runs.
        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
            sb.AppendLine("// Validations can be performed in this method. Set the &" + GetVariableNameFromId("IsValidWizard") + " variable to False if the wizard data is invalid");
            return sb.ToString();
        }

        // The Previous, Next and Finish events only delegate to subroutines, keeping navigation
        // logic in DoPrevious and DoNext, which GoToStep also calls.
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

        // Raises the global confirm event instead of advancing directly; advancing happens in the
        // GlobalWizardNext event, which receives the wizard data.
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return "GlobalEvents.SELDAZO_WizardConfirm()";
        }

        // Moves back one step only when past step 1, then loads in the decreasing direction so the
        // conditional controller skips unavailable steps backwards.
        [BaseDesignerNodeMethodImplementer("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            StringBuilder sb = new StringBuilder();
            string sstep;
            
            sstep = (string)GetVariableNameFromId("WizardStep");           
            sb.AppendLine("If &" + sstep + " > 1");
            sb.AppendLine(" &" + sstep + " =  &" + sstep + " - 1");
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");
            
            return sb.ToString();
        }

        // StepNumber is bound to the user control's SelectedStep in UpdateUserControlSDT. A
        // forward jump goes through DoNext, advancing one step via the confirm event. A backward
        // jump sets WizardStep directly and loads backwards. The same step does nothing.
        [BaseDesignerNodeMethodImplementer("GoToStep")]
        public string GenerateGoToStepSub()
        {
            StringBuilder sb = new StringBuilder();
            string sstep;
            string snumberOfStep;
            
            sstep = (string)GetVariableNameFromId("WizardStep");
            snumberOfStep = (string)GetVariableNameFromId("StepNumber");
            sb.AppendLine("If &" + snumberOfStep + " > &" + sstep);
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
            sb.AppendLine("Else");
            sb.AppendLine("If &" + snumberOfStep + " < &" + sstep);
            sb.AppendLine("&" + sstep + " = &" + snumberOfStep);
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            return sb.ToString();
        }

        // Emits the subroutine LoadStepMethodToCall calls when steps have conditions; returns null
        // without them. ShouldContainConditionalStep being true also proves the WizardStepsNode
        // child exists, which the loop below relies on.
        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
        public string LoadConditionalStepController()
        {
            if (!ShouldContainConditionalStep())
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            string increaseStep = (string)GetVariableNameFromId("IncreaseStep");
            string auxIndex = (string)GetVariableNameFromId("AuxIndex");
            string wizardStep = (string)GetVariableNameFromId("WizardStep");
            string step = (string)GetVariableNameFromId("Step");
            string isWizardStepAvailable = (string)GetVariableNameFromId("IsWizardStepAvailable");
            int stepIndex;

            // When moving back, every step after the new current one is marked Available again.
            // Example: going back to step 3 of 5, AuxIndex runs 1 to 5 and items 4 and 5 are
            // reset, so they get re-evaluated later.
            sb.AppendLine("If not &" + increaseStep);
            sb.AppendLine("&" + auxIndex + " = 0");
            sb.AppendLine("For &" + step + " in &" + GetVariableNameFromId("Steps"));
            sb.AppendLine("&" + auxIndex + " += 1");
            sb.AppendLine("If &" + auxIndex + " > &" + wizardStep);
            sb.AppendLine("&" + step + ".Available = True");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndIf");

            stepIndex = 0;
            // Steps whose condition is checked Always are re-evaluated on every load, using their
            // literal position in Steps. stepIndex counts every step, so positions match the
            // numbering in GenerateInitializeStepsControlSub.
            foreach (WizardStepNode wizardStepNode in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                stepIndex++;
                if (wizardStepNode.HasCondition && wizardStepNode.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
                {
                    sb.AppendLine("&" + isWizardStepAvailable + " = True");
                    DisableStepCode(sb, wizardStepNode, stepIndex.ToString());
                }
            }

            // Evaluates the current step, then loops while it is unavailable, moving forward or
            // back by the recorded direction and re-evaluating. Example: going forward to step 2
            // with step 2 unavailable moves to 3. Moving back never goes below 1. LoadStep runs
            // only once an available step is found.
            sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
            sb.AppendLine("Do While not &" + isWizardStepAvailable);
            sb.AppendLine("If &" + increaseStep);
            sb.AppendLine("&" + wizardStep + " +=1");
            sb.AppendLine("Else");
            sb.AppendLine("If &" + wizardStep + " > 1");
            sb.AppendLine("&" + wizardStep + " -=1");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
            sb.AppendLine("EndDo");
            sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
            return sb.ToString();
        }

        // Emits a Do Case with one case per conditional step, numbered by position among all
        // steps. Example: steps A, B and C with conditions on B and C produce cases 2 and 3.
        // Unconditional steps match no case, so IsWizardStepAvailable keeps the True set first.
        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
        public string CheckConditionsInStepsSub()
        {
            if (!ShouldContainConditionalStep())
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            string wizardStep = (string)GetVariableNameFromId("WizardStep");
            int stepIndex;

            sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
            sb.AppendLine("Do Case");
            stepIndex = 0;
            foreach (WizardStepNode wizardStepNode in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                stepIndex++;
                if (wizardStepNode.HasCondition)
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", wizardStep, stepIndex));
                    // The index is the WizardStep variable itself, so the result is written into
                    // the current step's item.
                    DisableStepCode(sb, wizardStepNode, "&" + wizardStep);
                }
            }
            sb.AppendLine("EndCase");
            return sb.ToString();
        }


        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public string GenerateAfterCompleteSub()
        {
			#region User Code
			return "// This method is excecuted after the wizard is completed.";
			#endregion
        }

        // Finish shares DoNext with Next; GenerateGlobalWizardNextEvent tells them apart by
        // IsFinish.
        [BaseDesignerNodeMethodImplementer("Finish")]
        public string GenerateFinishEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
            return sb.ToString();
        }
        #endregion

        #region Parameters
        // Restores WizardSDT from the JSON in WizardData; this must run before code that reads
        // WizardSDT in the global next event.
        public void LoadSDTCode(StringBuilder sb)
        {
            sb.AppendLine("&" + this.GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")"); 
        }

        // Runs the step node's own IsStepAvailable event, then copies IsWizardStepAvailable into
        // the Available flag of the Steps item at indexCode. indexCode is emitted verbatim, either
        // a literal number or a variable reference.
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
            sb.AppendLine("&" + GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
        }

        #endregion

        #region IGetMethodParameters Members

        // Only the global next event takes a parameter, the WizardData variable with its
        // ampersand; every other method gets null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (method.InternalId == "GlobalWizardNext")
                return '&' + this.GetVariableNameFromId("WizardData");
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #region IGetSourceCodeVariableName Members

        // Maps the variable names used in the layout's own event source to this node's names;
        // GetMappedSourceFromLayout applies it.
        public Dictionary<string, string> GetVariableNameMap()
        {
            return new Dictionary<string, string>
            {
                { "&Steps", "&" + this.GetVariableNameFromId("Steps")},
                { "&StepNumber", "&" + this.GetVariableNameFromId("StepNumber")}
            };
        }

        // Redirects the layout's 'GoToStep' call to this node's GoToStep subroutine; for that
        // reason GetDynamicMethods leaves GoToStep out.
        public Dictionary<string, string> GetMethodNameTransformationMap()
        {
            return new Dictionary<string, string>
            {
                { GetWizardLayoutEvent("GoToStep"), GetEventNameFromId("GoToStep")}
            };
        }

        #endregion

        #region ILayoutEvent Members

        // Wraps the name in single quotes, the form user events take in the layout source; for
        // example GoToStep becomes 'GoToStep'.
        public string GetWizardLayoutEvent(string internalName)
        {
            return "'" + internalName + "'";
        }

        #endregion

        #region IDynamicMethodsGenerator Members

        // Turns each method parsed from the layout's events source into a visible
        // MethodDefAttribute named after it, with a generation name pattern built from the control
        // map. 'GoToStep' is left out, and the collection stays empty when there is no layout or
        // its source is blank.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();

            WebPanel layoutObject = GetLayoutObjectWebPanel();
            
            if (layoutObject != null)
            {

                string source = layoutObject.Parts.Get<EventsPart>().Source;
                XmlDocument wizardLayout = new XmlDocument();
                wizardLayout.LoadXml(GetWizardLayoutMainNode(layoutObject.WebForm.Document).OuterXml);
                Dictionary<string, string> controlMap = GetControlMap(layoutObject.WebForm.Document);

                if (!String.IsNullOrEmpty(source.Trim()))
                {
                    foreach (var code in CodeFragment.GetParsedEventLines(source).Where(c => c as MethodCode != null))
                    {
                        var methodCode = code as MethodCode;
                        // GoToStep is served by this node's own implementation through
                        // GetMethodNameTransformationMap.
                        if (methodCode.Name != GetWizardLayoutEvent("GoToStep"))
                        {
                            methods.Add(new MethodDefAttribute(methodCode.Name, methodCode.Type,
                                            MethodVisibilityType_Enum.Visible, CommonHelpers.GetFinalGenerationEventNamePattern(methodCode.Name, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties), true, methodCode.HasParentheses));
                        }
                    }
                }
            }

            return methods;
        }

        #endregion

        #region BaseDesignerNode Members
        // Looks up the layout method whose name equals the method's InternalId, which
        // GetDynamicMethods set from that same parsed name. It returns its source rewritten for
        // this node; when none matches, null is passed on.
        public override string GetMethod(MethodDefAttribute method)
        {
            Func<CodeFragment, bool> criteria = m => m is MethodCode && (m as MethodCode).Name == method.InternalId;
            var methods = CodeFragment.GetParsedEventLines(GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source);
            var methodCode = methods.FirstOrDefault(criteria) as MethodCode;
            return GetMappedSourceFromLayout(methodCode?.Source);
        }
        #endregion

        #region More Layout Mapping Tricks

        // Rewrites layout source in three passes, each with a ControlMatchEvaluator over its own
        // map: control names first, then &variables, then method names in Do calls. The control
        // pattern needs a non-word character on both sides, so a name at the very start or end of
        // the source is not matched.
        internal string GetMappedSourceFromLayout(string source)
        {
            XmlDocument wizardLayout;
            Dictionary<string, string> controlNames;
            Dictionary<string, string> variableNames;
            Dictionary<string, string> methodNames;

            wizardLayout = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, Model)
                    .WebFormContent;
            controlNames = GetControlMap(wizardLayout);
            variableNames = GetVariableNameMap();
            methodNames = GetMethodNameTransformationMap();

            return Regex.Replace(Regex.Replace(Regex.Replace(source,
                @"\W(\w+)\W",
                new ControlMatchEvaluator(controlNames).Evaluator), @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?",
                new ControlMatchEvaluator(variableNames).Evaluator),
                @"Do[\s\t]+([\x27\x22].+[\x27\x22])",
                new ControlMatchEvaluator(methodNames).Evaluator);
        }

        // Repeatedly picks the first node from the changed-control XPath whose controlName is not
        // yet used. Each pick maps it to a node-specific name and marks it used, and the loop ends
        // when no new one appears. Reserved names start as used, so they are never mapped here.
        private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
        {
            List<string> usedControlNames = GetUsedControlNames();
            Dictionary<string, string> controlMap = new Dictionary<string, string>();
            bool continueWithMapping = true;
            while (continueWithMapping)
            {
                continueWithMapping = false;
                // The XPath is re-run on each pass, so each new control costs a full query.
                XmlNode layoutControl = wizardLayoutDoc.SelectNodes(WebFormHelper.GetChangedControlNamesXPath(usedControlNames)).Cast<XmlNode>().FirstOrDefault(n => usedControlNames.All(cn => cn != n.Attributes["controlName"].Value));
                if (layoutControl != null)
                {
                    continueWithMapping = true;
                    string layoutControlName = layoutControl.Attributes["controlName"].Value;
                    string nodeControlName = WebFormHelper.GetLayoutDefiledControlNewControlName(layoutControlName, base.InternalName);
                    controlMap[layoutControlName] = nodeControlName;
                    usedControlNames.Add(layoutControlName);
                }

            }
            // Added after the loop because SELDAZOWizardSteps is reserved and never mapped there;
            // layout code naming the steps control is pointed at this node's user control.
            controlMap["SELDAZOWizardSteps"] = GetControlNameFromId("SELDAZOWizardStepsUC");
            return controlMap;
        }
        #endregion

        #region Technical Artifacts

        // Collects each step's web component and the after-complete panel when it resolves. Steps
        // without a WebComponent reference are skipped.
        public BaseCollection<WebPanel> GetWizardRelatedPanels()
        {
            var wizardRelatedPanels = new BaseCollection<WebPanel>();
            WizardStepsNode wizardStepsNode = this.GetChildByType<WizardStepsNode>();
            if (wizardStepsNode != null)
            {
                foreach (WizardStepNode wizardStepNode in wizardStepsNode.GetChildrenByType<WizardStepNode>())
                {
                    if (wizardStepNode.WebComponent != null)
                    {
                        wizardRelatedPanels.Add(wizardStepNode.WebComponent.GetKBObject(FormDesignerPart.Model) as WebPanel);
                    }
                }

            }

            if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
            {
                wizardRelatedPanels.Add(this.AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel);
            }

            return wizardRelatedPanels;
        }
        #endregion

        // Returns a fixed help page identifier for this node type.
        public override int GetHelpPageId()
        {
            return 21509;
        }


        }
    }
