/*
 * Generates a multi-step wizard for a web panel designer node, building both its form markup and
 * the event code the form runs. GetAbstractWebForm copies the TableMainWizard table from a layout
 * web panel and binds its placeholders to this node's own controls, variables and events. The
 * generator methods then emit the wizard's event code: start-up code, a Do Case that loads each
 * step's component, and the Next, Previous and GoToStep flows. Optional conditional-step code is
 * added only when some step has a condition. The step counter variable (WizardStep) is the shared
 * state all of this code reads and moves. Code from the layout's Events part is brought in as
 * dynamic methods and rewritten onto this node's names by three regex passes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Architecture.Common.Mappings;
using Jalnora.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using LanviRa.Utils.UI.ManageWritingCode;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Services;
using Jalnora.Udm.Framework;
using SELDAZO.Packages;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs an internal id with a name pattern that
    // embeds {InternalName}. The GetControlNameFromId, GetVariableNameFromId and
    // GetEventNameFromId calls below look names up by that first id. Methods marked
    // BaseDesignerNodeMethodImplementer with the same id supply the bodies of those events and
    // subroutines.
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Panel, ControlVisibilityType_Enum.ControlHasNameProperty, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.VariableName, "IncreaseStep_{InternalName}", true)]
    [MethodDef("DoNext", MethodType_Enum.SubroutinePattern, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.VariableName, "StepNumber_{InternalName}", true)] 
    
    [ControlDef("TableMainWizard", ControlType_Enum.Panel, ControlVisibilityType_Enum.ControlHasNameProperty, "TableMainWizard_{InternalName}", true)]
    [MethodDef("Finish", MethodType_Enum.EventPattern, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'", true)]
    [ControlDef("Finish", ControlType_Enum.Button, ControlVisibilityType_Enum.ControlHasNameProperty, "Finish_{InternalName}", true)]

    [MethodDef("GlobalWizardNext", MethodType_Enum.EventPattern, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardNext", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.VariableName, "Index_{InternalName}", true)]
    [MethodDef("Next", MethodType_Enum.EventPattern, MethodVisibilityType_Enum.Public, "'Next({InternalName})'", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.VariableName, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.VariableName, "IsFinish_{InternalName}", true)]

    [ControlDef("WizardStepComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.ControlHasNameProperty, "StepComponent_{InternalName}", true)]

    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Button, ControlVisibilityType_Enum.ControlHasNameProperty, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.VariableName, "IsValid_{InternalName}", true)]    

    [MethodDef("UserAfterCompleteSub", MethodType_Enum.SubroutinePattern, MethodVisibilityType_Enum.UserSubroutine, "'U_AfterComplete({InternalName})'", true)]

    [VariableDef("Step", VariableVisibilityType_Enum.VariableName, "Step_{InternalName}", true)]
    [MethodDef("DoPrevious", MethodType_Enum.SubroutinePattern, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.SubroutinePattern, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.SubroutinePattern, MethodVisibilityType_Enum.UserSubroutine, "'U_LoadStep({InternalName})'", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.VariableName, "IsWizardStepAvailable_{InternalName}", true)]
    [MethodDef("GoToStep", MethodType_Enum.SubroutinePattern, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.SubroutinePattern, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.EventPattern, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.EventPattern, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'", true)]
    [MethodDef("TitleClick", MethodType_Enum.EventPattern, MethodVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}.Click", true)]
    //Collapsible Methods
    [MethodDef("CollapsibleImageClick", MethodType_Enum.EventPattern, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.SubroutinePattern, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'", true)]

    [ControlDef("Description", ControlType_Enum.Button, ControlVisibilityType_Enum.ControlHasNameProperty, "Description_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Button, ControlVisibilityType_Enum.ControlHasNameProperty, "Previous_{InternalName}", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.SubroutinePattern, MethodVisibilityType_Enum.UserSubroutine, "'U_WizardNext'", true)]
    [ControlDef("Cancel", ControlType_Enum.Button, ControlVisibilityType_Enum.ControlHasNameProperty, "Cancel_{InternalName}", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.SubroutinePattern, MethodVisibilityType_Enum.UserSubroutine, "'U_InitializeWizardSDT({InternalName})'", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.VariableName, "WizardStep_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Button, ControlVisibilityType_Enum.ControlHasNameProperty, "Next_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.VariableName, "Steps_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.VariableName, "WizardData_{InternalName}", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.SubroutinePattern, MethodVisibilityType_Enum.UserSubroutine, "'U_BeforeComplete({InternalName})'", true)]
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator,
        INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        override public string InternalCaption
        {
            get
            {
                return "Wizard";
            }
        }

        // A non-empty Title changes other properties. It switches the SectionClass default to the
        // with-title class, and on SmoothUX forms it makes IconImage and Collapsible visible.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get { return base.GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }

        #region Responsive
        // Its default comes from the WizardIcon designer setting, and it is shown only on SmoothUX
        // forms whose Title is non-empty.
        [Description("Icon")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Title")]
        public KBObjectReference IconImage
        {
            get { return base.GetPropertyValue<KBObjectReference>("IconImage"); }
            set { this.SetPropertyValue("IconImage", value); }
        }


        // Shown only when the form uses SmoothUX and Title is non-empty.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [DefaultValue(false)]
        public bool Collapsible
        {
            get { return base.GetPropertyValue<bool>("Collapsible"); }
            set { this.SetPropertyValue("Collapsible", value); }
        }

        // Shown only when the form uses SmoothUX, Title is non-empty and Collapsible is true.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        public bool StartCollapsed
        {
            get { return base.GetPropertyValue<bool>("StartCollapsed"); }
            set { this.SetPropertyValue("StartCollapsed", value); }
        }

        // When this is empty, UpdateDescription removes the layout's Description text block from
        // the generated form instead of filling it.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Description
        {
            get { return base.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }
        #endregion

        // Sets the type of the WizardSDT variable in GetVariables. InternalValidateData reports a
        // warning and fails when it is null.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference SDT
        {
            get { return base.GetPropertyValue<KBObjectReference>("SDT"); }
            set { this.SetPropertyValue("SDT", value); }
        }

        // Names the layout web panel that supplies the TableMainWizard markup and the Events
        // source. Its default is the WizardMainLayoutObject designer setting, and validation
        // requires it to be a layout of the Wizard type.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference ResponsiveLayoutObject
        {
            get { return base.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { this.SetPropertyValue("ResponsiveLayoutObject", value); }
        }     

        // When it resolves, LoadStep loads this panel into the step component in the case numbered
        // one past the last step.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        public KBObjectReference AfterCompletePanel
        {
            get { return base.GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
            set { this.SetPropertyValue("AfterCompletePanel", value); }
        }

        // Visible only when AfterCompletePanel resolves to an object. When true,
        // InitializeStepsControl adds the panel as one extra entry in the steps control.
        [NodePropertyDefinition]        
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
        public bool AfterCompletePanelAsNewStep
        {
            get { return base.GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
            set { this.SetPropertyValue("AfterCompletePanelAsNewStep", value); }
        }

        // Defaults to the Description of the AfterCompletePanel web panel, or null when that panel
        // does not resolve. It is shown only when the panel resolves and
        // AfterCompletePanelAsNewStep is true.
        [NodePropertyDefinition]                
        [BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
        public string AfterCompletePanelTitle
        {
            get { return base.GetPropertyValue<string>("AfterCompletePanelTitle"); }
            set { this.SetPropertyValue("AfterCompletePanelTitle", value); }
        }

        // Defaults to one of two designer setting classes, chosen by whether Title is empty. It is
        // shown only for SmoothUX forms.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ClassType SectionClass
        {
            get { return this.GetClassType("SectionClass"); }
            set { this.SetPropertyValue("SectionClass", value); }
        }

        public string ControlResponsiveTable_ContainerNode()
        {
            return (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        // Returns null in two cases: when no layout reference is set, or when the cache finds no
        // layout for its key. Otherwise it casts the cached layout to WebPanel.
        public WebPanel GetLayoutObjectWebPanel()
        {
            LayoutObject mainLayout;
            if (ResponsiveLayoutObject == null)
                return null;
            else
            {
                mainLayout = (LayoutObject)LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                if (mainLayout == null)
                    return null;

                return (WebPanel)mainLayout.Layout;
            }            
        }

        // Builds the markup in a fixed order: the card wrapper start, the layout's TableMainWizard
        // table after editing, then the wrapper end. The layout table is edited in place, so every
        // Update step sees the changes made by the steps before it.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder realLayout = new StringBuilder();
            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(realLayout, this);

            // Reads ResponsiveLayoutObject.EntityKey with no null check, so callers must make sure
            // a layout is set before calling this.
            XmlDocument webFormLayout = (XmlDocument)LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model).WebFormContent;
            XmlNode webFormMainNode = GetWizardLayoutMainNode(webFormLayout);

            // A layout with no table whose controlName is TableMainWizard cannot be used, so
            // generation stops with an error that names the layout object.
            if (webFormMainNode == null)
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(this.FormDesignerPart.Model).Name));

            // This must run before the Update calls. It renames the layout's other controls using
            // InternalName, and the names listed in GetUsedControlNames are the ones the Update
            // methods below still look up by their layout names.
            ReplaceControlNames(webFormMainNode);            

            // By this point the placeholders have been found by their original layout names. Each
            // Update call either fills a placeholder, removes it, or throws if a required one is
            // missing.
            UpdateUserControlSDT(webFormMainNode);
            UpdateMainTable(webFormMainNode);
            UpdateDescription(webFormMainNode);
            UpdateAttributes(webFormMainNode, webFormPart);
            UpdateWizardStepComponent(webFormMainNode);
            UpdateWizardStandardActions(webFormMainNode);
            // The edited table is emitted as raw XML, so any attribute set by the steps above goes
            // straight into the form.
            realLayout.Append((string)webFormMainNode.OuterXml);

            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(realLayout);

            return realLayout.ToString();
        }

        // Finds the first table in the document whose controlName is TableMainWizard.
        // GetAbstractWebForm and GetDynamicMethods both use the returned node as the wizard's
        // root.
        private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
        }

        // An XPath that starts with // searches from the document root, so this loop visits every
        // ucw element in the owning document.
        private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
        {
            foreach (XmlNode ucwNode in wizardLayoutNode.SelectNodes("//ucw"))
            {
                // A user control with no custom properties attribute has nothing to bind and is
                // skipped.
                XmlAttribute customProperties = ucwNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

                if (customProperties == null)
                    continue;

                string currentCustomProperties = customProperties.Value;
                // The attribute's value is itself an XML document, so it is parsed into its own
                // DOM to edit one Property/Value pair at a time.
                XmlDocument newCustomPropDom = new XmlDocument();
                newCustomPropDom.LoadXml(currentCustomProperties);
                
                // Only the steps user control is bound to this node's Steps, WizardStep,
                // StepNumber and steps control name. Its SelectedStep is the StepNumber variable
                // that GoToStep compares with WizardStep.
                if (UserControlHasControlName(newCustomPropDom, "SELDAZOWizardSteps"))
                {
                    UpdateUserControlProperty(newCustomPropDom, "WizardSteps", "&" + this.GetVariableNameFromId("Steps"));
                    UpdateUserControlProperty(newCustomPropDom, "CurrentStep", "&" + this.GetVariableNameFromId("WizardStep"));
                    UpdateUserControlProperty(newCustomPropDom, "ControlName", (string)this.GetControlNameFromId("SELDAZOWizardStepsUC"));
                    UpdateUserControlProperty(newCustomPropDom, "SelectedStep","&" + this.GetVariableNameFromId("StepNumber"));
                }

                // The value is written back for every ucw that has the attribute, matched or not,
                // so unmatched ones get the re-serialized form of the same XML.
                customProperties.Value = newCustomPropDom.OuterXml;
            }
        }

        // Returns true only when a ControlName property has a Value child whose text equals
        // controlName. string.Equals compares ordinally and is case-sensitive. A missing property
        // or a missing Value gives false.
        private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
        {
            XmlNode controlProperty = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
            if (controlProperty != null)
                if (controlProperty.ParentNode.SelectSingleNode("./Value") != null)
                    return controlProperty.ParentNode.SelectSingleNode("./Value").InnerText.Equals(controlName);

            return false;
        }


        // A property that is not present is skipped without error, and a null newValue is written
        // as an empty string.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            XmlNode propertyNode = (XmlNode)customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
            if (propertyNode != null)
                propertyNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
        }

        // Next, Previous and Finish must exist in the layout, or UpdateWizardActionInWebForm
        // throws. Cancel is rebound only when the layout has one.
        private void UpdateWizardStandardActions(XmlNode wizardLayout)
        {
            UpdateWizardActionInWebForm(wizardLayout, "Next", (string)this.GetControlNameFromId("Next"), (string)this.GetEventNameFromId("Next"));
            UpdateWizardActionInWebForm(wizardLayout, "Previous", (string)this.GetControlNameFromId("Previous"), (string)this.GetEventNameFromId("Previous"));

            // Cancel is optional, so the same HasCancelAction check also decides whether LoadStep
            // toggles the Cancel button and whether the Cancel event gets code.
            if (HasCancelAction(wizardLayout))
                UpdateWizardActionInWebForm(wizardLayout, "Cancel", (string)this.GetControlNameFromId("Cancel"), (string)this.GetEventNameFromId("Cancel"));

            UpdateWizardActionInWebForm(wizardLayout, "Finish", (string)this.GetControlNameFromId("Finish"), (string)this.GetEventNameFromId("Finish"));
        }

        // Reloads the layout content from the cache, for callers that do not have the web form
        // being built, such as the generators of LoadStep and Cancel.
        private bool HasCancelAction()
        {
            XmlDocument webFormLayout = (XmlDocument)LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model).WebFormContent;
            XmlNode webFormMainNode = GetWizardLayoutMainNode(webFormLayout);
            return HasCancelAction(webFormMainNode);
        }

        // The // prefix searches the whole document that owns wizardLayout, not only the nodes
        // beneath it.
        private bool HasCancelAction(XmlNode wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
        }

        // Points a layout action at this node's control and event. For example, the layout's Next
        // action gets the name and click event built from Next_{InternalName} and
        // 'Next({InternalName})'.
        private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
        {
            XmlNode actionNode = (XmlNode)wizardLayout.SelectSingleNode(@"//action[@controlName=""" + wizardAction + @"""]");
            // A required action button that is missing from the layout stops generation with an
            // error that names the action.
            if (actionNode == null)
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));

            XmlHelpers.SetXmlProperty(actionNode, "controlName", newControlName);
            XmlHelpers.SetXmlProperty(actionNode, "onClickEvent", newEvent);
        }


        // Replaces the WizardStepComponent text block with a web component control. LoadStep later
        // sets that control's Object to each step's component.
        private void UpdateWizardStepComponent(XmlNode wizardLayout)
        {
            string pattern = @"//textblock[@controlName=""WizardStepComponent""]";
            string newContent = (string)WebLayoutHelper.WebComponent(this.GetControlNameFromId("WizardStepComponent"), string.Empty);

            ReplaceLayoutNode(wizardLayout, pattern, newContent, string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
        }


        // Puts the form markup of the child AttributesNode in place of the Attributes text block.
        // With no such child, the content is empty and the placeholder is removed.
        private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
        {
            string pattern = @"//textblock[@controlName=""Attributes""]";
            string newContent;

            if (this.GetChildByType<AttributesNode>() == null)
                newContent = string.Empty;
            else
                newContent = (string)this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);


            ReplaceLayoutNode(wizardLayout, pattern, newContent, string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "Attributes"));
        }

        // Empty content removes the node that xPath matches. Other content must have a match, or
        // errorMessage is thrown, so a layout may leave out a placeholder only when there is
        // nothing to put there.
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            XmlDocument newDoc;
            XmlNode newNode;

            if (String.IsNullOrEmpty(newContent))
            {
                WebFormNode.RemoveNode(System.Xml.XPath.XPathExpression.Compile(xPath), wizardLayout);
            }
            else
            {
                // This checks for a match before the content is parsed, so a missing placeholder
                // reports the layout error rather than an XML error.
                if (wizardLayout.SelectNodes(xPath).Count == 0)
                    throw new WebPanelDesignerException(errorMessage);

                newDoc = new XmlDocument();
                newDoc.LoadXml(newContent);
                // The new content is parsed into a separate XmlDocument. Its root must be imported
                // into the layout's owner document before it can be inserted, because XmlDocument
                // rejects nodes that belong to another document.
                newNode = wizardLayout.OwnerDocument.ImportNode(newDoc.DocumentElement, true);
                WebFormNode.ReplaceNode(System.Xml.XPath.XPathExpression.Compile(xPath), newNode, wizardLayout);
            }
        }


        // Renames the TableMainWizard table to this node's control name. Other wizards on the same
        // form then get a table name of their own.
        private void UpdateMainTable(XmlNode wizardLayout)    
        {
            const string TableMainWizadInLayoutName = "TableMainWizard";
            string pattern = @"//table[@controlName=""TableMainWizard""]";

            XmlNode tableMainWizard = wizardLayout.SelectSingleNode(pattern);

            if (tableMainWizard == null)
                throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));

            XmlHelpers.SetXmlProperty(tableMainWizard, "controlName", this.GetControlNameFromId(TableMainWizadInLayoutName));
        }


        // The Description text block is required in the layout even when the Description property
        // is empty. In that case it is removed; otherwise it gets the caption and this node's
        // control name.
        private void UpdateDescription(XmlNode wizardLayout)
        {
            string pattern = @"//textblock[@controlName=""Description""]";
            XmlNode descriptionNode = wizardLayout.SelectSingleNode(pattern);

            if (descriptionNode == null)
                throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "Description"));

            if (String.IsNullOrEmpty(Description))
                descriptionNode.ParentNode.RemoveChild(descriptionNode);
            else
            {
                XmlHelpers.SetXmlProperty(descriptionNode, "caption", Description);
                XmlHelpers.SetXmlProperty(descriptionNode, "controlName", this.GetControlNameFromId("Description"));
            }
        }


        // The renaming uses InternalName, so controls defined only in the layout get names tied to
        // this wizard.
        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            List<string> usedControlNames = GetUsedControlNames();            
            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, this.InternalName);            
        }

        // These are the layout control names handled by name in this class. GetControlMap starts
        // from this list, so it never maps them, and GetAbstractWebForm's Update methods find them
        // by these exact names.
        private List<string> GetUsedControlNames()
        {
            const string TableMainWizadInLayoutName = "TableMainWizard";

            return new List<string> { TableMainWizadInLayoutName, "Description", "Attributes", "WizardStepComponent", 
                "SELDAZOWizardSteps", "Previous", "Next", "Finish", "Cancel" };                        
        }


        // Resolves defaults for four properties; any other name throws. When it does not throw it
        // always returns true, including when the value it sets is null.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName.Equals("SectionClass"))
            {
                // For example, an empty Title selects the
                // AttributesSectionWithoutTitleDefaultClass setting, and any text selects
                // AttributesSectionWithTitleDefaultClass.
                if(String.IsNullOrEmpty(Title))
                    value = new ClassType(this.FormDesignerPart.Model, ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
                else
                    value = new ClassType(this.FormDesignerPart.Model, ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
            }
            else if (propertyName.Equals("ResponsiveLayoutObject"))
            {
                value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;                    
            }
            else if (propertyName.Equals("AfterCompletePanelTitle"))
            {
                // The model comes from the property bag, not from FormDesignerPart. A null
                // AfterCompletePanel, or one that is not a WebPanel, leads to a null default.
                WebPanel panel = AfterCompletePanel?.GetKBObject(ResolverHelper.GetModel(properties)) as WebPanel;
                if (panel != null)
                    value = panel.Description;
                else
                    value = null;
            }
            else if (propertyName.Equals("IconImage"))
            {                    
                value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;                
            }
            else
            {
                // A property registered for default resolution without a branch here fails loudly,
                // with its name and this node's path.
                throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return true;
        }


        // Any property name not handled here throws. A new property that uses
        // BaseDesignerNodeVisibleResolver needs a branch.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // This is computed before the name is checked, so it resolves the AfterCompletePanel
            // object on every call, even for names that do not use it.
            bool afterCompletePanelTitleVisible = AfterCompletePanel != null && AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null;
            
            if (propertyName.Equals("AfterCompletePanelAsNewStep"))
            {
                return afterCompletePanelTitleVisible;
            }
            else if (propertyName.Equals("AfterCompletePanelTitle"))
            {
                // Two conditions must hold: the panel must resolve, and the panel must be shown as
                // a step of its own. If either fails, the title is hidden.
                if (!afterCompletePanelTitleVisible)
                    return false;
                else
                    return AfterCompletePanelAsNewStep;
            }
            else if (propertyName.Equals("SectionClass"))
            {
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmoothUX;
            }
            else if (propertyName.Equals("IconImage")
                || propertyName.Equals("Collapsible"))
            {
               // On SmoothUX forms these two properties depend only on a non-empty Title. On other
               // generators they are always hidden.
               if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmoothUX)
               {
                    return false;
               }
               else
               {
                    return !String.IsNullOrEmpty(Title);
               }
            }
            else if (propertyName.Equals("StartCollapsed"))
            {

                // The checks build on each other: SmoothUX, then a non-empty Title, then
                // Collapsible. So StartCollapsed appears only when its Collapsible toggle is
                // visible and on.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmoothUX)
                {
                    return false;
                }
                else if (String.IsNullOrEmpty(Title))
                {
                    return false;
                }
                else
                {
                    return this.Collapsible;
                }
            }
            else
            {
                throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        // The checks run in order: the layout reference, that layout's kind, the SDT, then
        // SmoothUX. Any failure that returns false ends the run, so only the first such warning is
        // reported.
        protected override bool InternalValidateData(OutputMessages output)
        {
            KBObjectReference webLayoutObjectReference;
            KBObject webLayoutObject;

            webLayoutObjectReference = ResponsiveLayoutObject;
            // A missing reference and a reference that does not resolve give the same warning.
            // Both return before any later check.
            if (webLayoutObjectReference == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Warning, new FormDesignerPosition(this)));                                
                return false;
            }
            else
            {
                webLayoutObject = (KBObject)webLayoutObjectReference.GetKBObject(this.FormDesignerPart.Model);
                
                if(webLayoutObject == null)
                {
                    output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Warning, new FormDesignerPosition(this)));                      
                    return false;
                }

                // The layout-flag and layout-type errors are recorded without returning. The SDT
                // and SmoothUX checks still run, and the method can still return true.
                if (!webLayoutObject.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
                {
                    output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.ObjectIsNotBasicLayout, webLayoutObject.Name), MessageLevel.Error,
                        new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation)));
                }
                else
                {
                    // The layout object must also be flagged as a Wizard layout through its
                    // LanviRa_LayoutType property.
                    if (webLayoutObject.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") != LanviRa.Utils.Constants.LayoutType_Enum.Wizard)
                    {
                        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.ObjectLayoutIsNotForWizard, webLayoutObject.Name), MessageLevel.Error,
                            new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation)));
                    }

                }

            }

            // Generation reads the SDT in GetVariables to type WizardSDT, so a missing SDT fails
            // validation.
            if(SDT == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardSDTNotSet, MessageLevel.Warning, 
                    new FormDesignerPosition(this, "SDT"), new UrlPosition("http://wiki.example/servlet/wiki?21514", LanviRa.Resources.Messages.MoreInformation)));
                return false;
            }

            // The wizard is accepted only when the root form node reports SmoothUX.
            if (!(this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardOnlySmooth, MessageLevel.Warning));
                return false;
            }


            return true;
        }

        // Create-step is always offered. Opening the panel or the SDT is offered only when each is
        // set. The three add-attributes commands appear only while there is no AttributesNode
        // child.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandCreateWizardStep();

            if (AfterCompletePanel != null)
                yield return new CommandOpenAfterCompletePanel();

            if (SDT != null)
                yield return new CommandOpenWizardSDT();

            // The three add-attributes commands are offered together. Once any of them adds an
            // AttributesNode, none of them is offered again.
            if (this.GetChildByType<AttributesNode>() == null)
            {
                yield return new CommandAddAttributesFromTransaction();
                yield return new CommandAddAttributesFromDataProvider();
                yield return new CommandAddAttributesFromSDT();
            }
        }


        // True when there is a steps child and at least one of its WizardStepNode children has a
        // condition. This flag turns on the extra variables and the conditional-step subroutines.
        public bool ShouldContainConditionalStep()
        {
            if(GetChildByType<WizardStepsNode>() != null)
                return GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition);
            else
                return false;
        }


        // Each yielded FormVariable gets a fresh Variable, so no two ids share one instance. The
        // ids match the VariableDef attributes on the class.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            SDT wizardSDT;
            SDT wizardStepsSDT;
            Variable auxiliarVar;

            auxiliarVar = new Variable(varsPart);
            auxiliarVar.Type = eDBType.BOOLEAN;
            yield return new FormVariable(auxiliarVar, "IsFinish");

            auxiliarVar = new Variable(varsPart);
            auxiliarVar.Type = eDBType.NUMERIC;
            yield return new FormVariable(auxiliarVar, "WizardStep");

            auxiliarVar = new Variable(varsPart);
            auxiliarVar.Type = eDBType.NUMERIC;
            yield return new FormVariable(auxiliarVar, "StepNumber");

            auxiliarVar = new Variable(varsPart);
            auxiliarVar.Type = eDBType.CHARACTER;
            yield return new FormVariable(auxiliarVar, "WizardData");

            auxiliarVar = new Variable(varsPart);
            auxiliarVar.Type = eDBType.BOOLEAN;
            yield return new FormVariable(auxiliarVar, "IsValidWizard");

            // WizardSDT is typed from the SDT property, so this line depends on that property
            // being set, which InternalValidateData checks.
            auxiliarVar = new Variable(varsPart);
            wizardSDT = SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
            CommonHelpers.DefineVariableOnSDTOrBC(auxiliarVar, wizardSDT);
            yield return new FormVariable(auxiliarVar, "WizardSDT");

            auxiliarVar = new Variable(varsPart);
            // Steps is typed from the SDT named SELDAZOWizardSteps, and Step from that SDT's
            // SELDAZOWizardStepsItem level. Both are looked up by those fixed names in the model.
            wizardStepsSDT = Jalnora.Genexus.Common.Objects.SDT.Get(this.FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
            CommonHelpers.DefineVariableOnSDTOrBC(auxiliarVar, wizardStepsSDT);
            yield return new FormVariable(auxiliarVar, "Steps");

            auxiliarVar = new Variable(varsPart);
            // Step is one item of Steps, so it can be filled in InitializeStepsControl and
            // iterated with For ... in &Steps in the conditional controller.
            CommonHelpers.DefineVariableOnSDTOrBCLevel(auxiliarVar, wizardStepsSDT, "SELDAZOWizardStepsItem");
            yield return new FormVariable(auxiliarVar, "Step");

            // IsWizardStepAvailable, IncreaseStep and AuxIndex are used only by the
            // conditional-step code, so they are declared only when that code is generated.
            if (this.ShouldContainConditionalStep())
            {
                auxiliarVar = new Variable(varsPart);
                auxiliarVar.Type = eDBType.BOOLEAN;
                yield return new FormVariable(auxiliarVar, "IsWizardStepAvailable");

                auxiliarVar = new Variable(varsPart);
                auxiliarVar.Type = eDBType.BOOLEAN;
                yield return new FormVariable(auxiliarVar, "IncreaseStep");

                auxiliarVar = new Variable(varsPart);
                auxiliarVar.Type = eDBType.NUMERIC;
                yield return new FormVariable(auxiliarVar, "AuxIndex");
            }
        }

        // This is the single place that chooses how a step is loaded. Without conditional steps it
        // calls LoadStep directly. With them it sets IncreaseStep and calls the conditional
        // controller, which then calls LoadStep itself.
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (this.ShouldContainConditionalStep())
            {
                // string.Format writes the bool as True or False, which gives, for example,
                // &IncreaseStep_Wizard1 = True when InternalName is Wizard1.
                sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("IncreaseStep"), increaseStep));
                sb.AppendLine(" Do " + (string)this.GetEventNameFromId("LoadConditionalStepControler"));
            }
            else
                sb.AppendLine("Do " +  (string)this.GetEventNameFromId("LoadStep"));
        }


        // The emitted start code runs in this order: common card initialization, WizardStep set to
        // 1 with the steps control marked not completed, the steps list built, the user's SDT
        // initialization, and then the first step loaded.
        public void AppendStartCode(StringBuilder sb)
        {
            Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
            // Steps are numbered from 1 everywhere: in the Do Case of LoadStep, in the StepNumber
            // values, and in the Steps.Item index.
            sb.AppendLine("&" + this.GetVariableNameFromId("WizardStep") + " = 1");            
            sb.AppendLine((this.GetControlNameFromId("SELDAZOWizardStepsUC")) + ".WizardCompleted = False");
            sb.AppendLine("Do " + (string)this.GetEventNameFromId("InitializeStepsControl"));
            sb.AppendLine("Do " + (string)this.GetEventNameFromId("InitializeWizardSDT"));
            // It passes true, so a conditional first step that is unavailable is skipped forward
            // rather than backward.
            LoadStepMethodToCall(sb, true);
        }

        #region Early Init methods
        // Builds the Steps collection in child order, numbering items from 1 with each step's
        // title as its name, all marked available. With no steps child, only the empty collection
        // is created.
        [BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder sb;
            string stepsVarName;
            string stepVarName;            
            int controlIndex;
            WizardStepsNode steps;

            sb = new StringBuilder();

            stepsVarName = (string)this.GetVariableNameFromId("Steps");
            stepVarName = (string)this.GetVariableNameFromId("Step");

            sb.AppendLine("&" + stepsVarName + " = new()");
            // The counter is shared with the after-complete entry, so with three steps that entry
            // gets StepNumber 4. That matches the number LoadStep gives its after-complete case.
            controlIndex = 1;
            
            steps = GetChildByType<WizardStepsNode>();            

            // With no steps node, no entries are built at all, including the after-complete one.
            if (steps == null)
                return sb.ToString();
            
            foreach (WizardStepNode wizardStepNode in steps.GetChildrenByType<WizardStepNode>())
            {
                sb.AppendLine("&" + stepVarName + " = new()");
                sb.AppendLine(string.Format("&{0}.StepNumber = {1}", stepVarName, controlIndex));                
                sb.AppendLine("&" + stepVarName + ".StepName = " + wizardStepNode.Title.DelimitText());
                sb.AppendLine("&" + stepVarName + ".Available = True");
                sb.AppendLine("&" + stepsVarName + ".Add(&" + stepVarName + ")");

                controlIndex++;
            }

            // The after-complete entry is added only when the flag is set and the panel resolves
            // to a WebPanel, the same condition under which its title property is visible.
            if (AfterCompletePanelAsNewStep)
            {
                if (this.AfterCompletePanel != null && (this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) as WebPanel) != null)
                {
                    sb.AppendLine("&" + stepVarName + " = new()");
                    sb.AppendLine(string.Format("&{0}.StepNumber = {1}", stepVarName, controlIndex));
                    sb.AppendLine("&" + stepVarName + ".StepName = " + AfterCompletePanelTitle.DelimitText());
                    sb.AppendLine("&" + stepVarName + ".Available = True");
                    sb.AppendLine("&" + stepsVarName + ".Add(&" + stepVarName + ")");
                }                
            }


            return sb.ToString();
        }


        // Emits only guidance comments for a user subroutine. It runs once at start, after the
        // steps list is built and before the first step is loaded.
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        public string GenerateInitializeWizardSDT()            
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// This method is executed before the first step is created.");
            sb.AppendLine("// In this method &" + this.GetVariableNameFromId("WizardSDT") + " can be initialized to pre load Wizard Data.");
            
            return sb.ToString();
        }
        #endregion

        #region Load Step methods
        // Emits a Do Case on WizardStep. Each step loads its component with the WizardSDT JSON,
        // and the case one past the last step completes the wizard. For three steps, case 1 hides
        // Previous, case 3 hides Next, shows Finish and sets IsFinish, and case 4 finishes.
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            const string WIZARD_STEP_VAR = "WizardStep"; 

            int numberOfSteps;
            int stepIndex;
            string wizardStepVarName;
            string wizardPrevControl;
            string wizardNextControl;
            string wizardFinishControl;
            string wizardCancelControl;
            string wizardSDTJson;
            string stepComponentControl;
            bool hasCancelAction;
            StringBuilder sb;
            WizardStepsNode wizardSteps;                        

            sb = new StringBuilder();

            wizardNextControl = (string)this.GetControlNameFromId("Next");
            wizardPrevControl = (string)this.GetControlNameFromId("Previous");
            wizardFinishControl = (string)this.GetControlNameFromId("Finish");
            // The layout is checked once here, so the emitted code touches the Cancel control only
            // when the layout has one.
            hasCancelAction = HasCancelAction();
            if (hasCancelAction)
            {
                wizardCancelControl = (string)this.GetControlNameFromId("Cancel");
            }
            else
                wizardCancelControl = string.Empty;

            wizardStepVarName = (string)this.GetVariableNameFromId(WIZARD_STEP_VAR);
            wizardSDTJson = (string)this.GetVariableNameFromId("WizardSDT") + ".ToJson()";
            stepComponentControl = (string)this.GetControlNameFromId("WizardStepComponent");

            // These lines run before the Do Case, so each load starts from Next and Previous
            // shown, Finish hidden and IsFinish False. The cases then change only what differs for
            // their step.
            sb.AppendLine(wizardNextControl + ".Visible = True");
            sb.AppendLine(wizardPrevControl + ".Visible = True");
            sb.AppendLine(wizardFinishControl + ".Visible = False");
            sb.AppendLine(string.Format("&{0} = False", this.GetVariableNameFromId("IsFinish")));

            if (hasCancelAction)
                sb.AppendLine(wizardCancelControl + ".Visible = True");

            sb.AppendLine("Do Case");

            wizardSteps = GetChildByType<WizardStepsNode>();
            stepIndex = 1;
            // The count is taken from the same child list the loop walks, so the last-step branch
            // fires on the final child. With no steps node the count is 0.
            numberOfSteps = wizardSteps?.GetChildrenByType<WizardStepNode>().Count() ?? 0;

            if (wizardSteps != null)
            {
                foreach (WizardStepNode wizardStep in wizardSteps.GetChildrenByType<WizardStepNode>())
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", wizardStepVarName, stepIndex));
                    sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", stepComponentControl, wizardStep.WebComponent.GetKBObject(this.FormDesignerPart.Model).QualifiedName, wizardSDTJson));

                    // The first and last checks are separate, so a wizard with one step hides
                    // Previous and also shows Finish in the same case.
                    if (stepIndex == 1)
                        sb.AppendLine(wizardPrevControl + ".Visible = False");

                    // IsFinish set here is what GlobalWizardNext reads to choose between the
                    // completion branch and moving one step forward.
                    if (stepIndex == numberOfSteps)
                    {
                        sb.AppendLine(wizardNextControl + ".Visible = False");
                        sb.AppendLine(wizardFinishControl + ".Visible = True");
                        sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("IsFinish")));
                    }

                    stepIndex++;
                }

                // stepIndex has moved one past the last step, so this case number is count + 1.
                // GlobalWizardNext sets WizardStep to exactly that value when completion is valid.
                sb.AppendLine(string.Format("Case &{0} = {1}", wizardStepVarName, stepIndex));

                // Without a resolving after-complete panel, the completion case still hides the
                // buttons and runs the user hook, but loads no component.
                if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
                    sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", stepComponentControl, AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model).QualifiedName, wizardSDTJson));

                if (hasCancelAction)
                    sb.AppendLine(wizardCancelControl + ".Visible = False");

                sb.AppendLine(wizardNextControl + ".Visible = False");
                sb.AppendLine(wizardPrevControl + ".Visible = False");
                // Marks the steps control completed, which AppendStartCode sets back to False on
                // each start.
                sb.AppendLine((string)this.GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
                sb.AppendLine("Do " + (string)this.GetEventNameFromId("UserAfterCompleteSub"));
                sb.AppendLine("EndCase");
            }

            // The user hook runs after the Do Case on every load, whichever case matched.
            sb.AppendLine("Do " + (string)this.GetEventNameFromId("UserLoadStep"));

            return sb.ToString();
        }


        // Emits only a guidance comment. LoadStep calls this hook at the end of every step load.
        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }

        #endregion

        #region GlobalWizardNext
        // Emits the handler for the global WizardNext event, which receives WizardData through
        // GetMethodParameters. The handler restores WizardSDT from that data. On the last step it
        // validates and then completes; otherwise it moves forward one step.
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            const string WIZARD_STEP_VAR = "WizardStep"; 
            const string IS_FINISH_VAR = "IsFinish"; 
            const string IS_VALID_VAR = "IsValidWizard"; 
            StringBuilder sb;

            string currentStepVarName; 
            string isFinishVarName; 
            WizardStepsNode wizardSteps;
            string isValidVarName;
            WebFormNode rootNode;        

            sb = new StringBuilder();

            currentStepVarName = (string)this.GetVariableNameFromId(WIZARD_STEP_VAR);
            isFinishVarName = (string)this.GetVariableNameFromId(IS_FINISH_VAR);
            isValidVarName = (string)this.GetVariableNameFromId(IS_VALID_VAR);

            // This must come first, so the user hooks and the completion check below see the
            // current step's data in WizardSDT.
            LoadSDTCode(sb);

            rootNode = this.FormDesignerPart.RootElement as WebFormNode;
            // The root form node adds its own WizardSDT loading code at this point, between the
            // JSON restore and the branch.
            rootNode.AppendWizardSDTLoad(sb);

            // IsFinish comes from the last LoadStep. IsValidWizard is set to True before the user
            // hook, so it stays valid unless the hook sets it to False.
            sb.AppendLine("If &" + isFinishVarName);
            sb.AppendLine("&" + isValidVarName + " = True");
            sb.AppendLine("Do " + (string)this.GetEventNameFromId("UserBeforeCompleteWizard"));
            sb.AppendLine("If &" + isValidVarName);

            wizardSteps = GetChildByType<WizardStepsNode>();
            if (wizardSteps != null)
            {
                // For example, with three steps WizardStep becomes 4, the completion case of
                // LoadStep. With no steps node this line is skipped and WizardStep keeps its
                // value.
                sb.AppendFormat("&{0} = {1}", currentStepVarName, (wizardSteps.GetChildrenByType<WizardStepNode>().Count() + 1));
                sb.AppendLine();
            }

            LoadStepMethodToCall(sb, true);
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            // The forward move is a plain +1. When conditional steps exist, the controller called
            // next skips ahead over steps that are not available.
            sb.AppendLine("&" + currentStepVarName + "=  &" + currentStepVarName + " + 1");
            sb.AppendLine("&" + isFinishVarName + " = False");
            LoadStepMethodToCall(sb, true);
            sb.AppendLine("Do " + (string)this.GetEventNameFromId("U_GlobalWizardNext"));
            sb.AppendLine("EndIf");

            // The root form node appends its related grid refresh after both branches, so it runs
            // whichever branch was taken.
            rootNode.AppendRelatedGridRefreshInWizard(sb);
            
            return sb.ToString();
        }

        // Emits only a guidance comment. The user subroutine runs after a normal forward move, not
        // on completion.
        [BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            return "// This method is executed after the Next action is performed in the wizard.";
        }

        // Emits guidance comments only. The subroutine runs when Next or Finish is pressed on the
        // last step, and setting IsValidWizard to False keeps the wizard on that step.
        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
            sb.AppendLine("// Validations can be performed in this method. Set the &" + this.GetVariableNameFromId("IsValidWizard") + " variable to False if the wizard data is invalid");
            return sb.ToString();
        }

        // The emitted code raises a global event rather than changing WizardStep. Moving forward
        // happens only in the GlobalWizardNext handler code.
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return "GlobalEvents.SELDAZO_WizardConfirm()";
        }
        #endregion

        #region Previous methods
        // Moves back one step and loads it with IncreaseStep False. When step 1 is current the
        // emitted guard does nothing.
        [BaseDesignerNodeMethodImplementer("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            StringBuilder sb;
            string currentStepVarName;            

            sb = new StringBuilder();

            currentStepVarName = (string)this.GetVariableNameFromId("WizardStep");

            // This guard keeps WizardStep at 1 or above, which matches the numbering from 1 used
            // by LoadStep and Steps.
            sb.AppendLine("If " + "&" + currentStepVarName + " > 1");            
            sb.AppendLine(" &" + currentStepVarName + " =  &" + currentStepVarName + " - 1");            
            // It passes false, so when conditional steps exist, unavailable steps are skipped
            // toward lower numbers.
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");
            
            return sb.ToString();
        }
        #endregion

        #region GoToStep methods
        // Emits the handler for a step chosen in the steps control, comparing StepNumber (the
        // selected step) with WizardStep.
        [BaseDesignerNodeMethodImplementer("GoToStep")]
        public string GenerateGoToStepSub()
        {                        
            StringBuilder sb;
            string nextVarName;
            string currentVarName;              

            sb = new StringBuilder();

            currentVarName = (string)this.GetVariableNameFromId("WizardStep");                        
            
            nextVarName = (string)this.GetVariableNameFromId("StepNumber");

            
            // A forward selection goes through DoNext, so it advances at most one step per click,
            // through the same path as Next. For example, with step 2 current, choosing 4 moves to
            // 3.
            sb.AppendLine("If &" + nextVarName + " > &" + currentVarName);

            sb.AppendLine("Do " + (string)this.GetEventNameFromId("DoNext"));
            
            sb.AppendLine("Else");            
            
            // A backward selection jumps straight to the chosen step, for example from 4 to 1, and
            // loads it with IncreaseStep False. Choosing the current step emits no action.
            sb.AppendLine("If &" + nextVarName + " < &" + currentVarName);
            sb.AppendLine("&" + currentVarName + " = " + "&" + nextVarName);
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");

            sb.AppendLine("EndIf");

            return sb.ToString();
        }
        #endregion
        #region LoadConditionalStepControler
        // Returns null when no step has a condition. Otherwise it emits code that sets step
        // availability, moves WizardStep until an available step is reached, and then calls
        // LoadStep.
        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
        public string LoadConditionalStepController()
        {
            const string IS_WIZARD_STEP_AVAILABLE_VAR = "IsWizardStepAvailable";

            StringBuilder sb;
            string wizardStepVarName;            
            string stepVarName;
            string auxIndexVarName;
            string increaseStepVarName;
            string isWizardStepAvailable;
            int stepIndex;
            

            // This check also ensures a steps child exists, which the foreach below dereferences
            // without its own null check.
            if (!ShouldContainConditionalStep())
                return null;

            sb = new StringBuilder();

            wizardStepVarName = (string)this.GetVariableNameFromId("WizardStep");
            stepVarName = (string)this.GetVariableNameFromId("Step");
            auxIndexVarName = (string)this.GetVariableNameFromId("AuxIndex");
            increaseStepVarName = (string)this.GetVariableNameFromId("IncreaseStep");
            isWizardStepAvailable = (string)this.GetVariableNameFromId(IS_WIZARD_STEP_AVAILABLE_VAR);

            // When moving backward, every step after the current one is marked available again. A
            // condition that made a later step unavailable does not stay in force while the user
            // goes back.
            sb.AppendLine("If not &" + increaseStepVarName);
            sb.AppendLine("&" + auxIndexVarName + " = 0");
            sb.AppendLine("For &" + stepVarName + " in &" + this.GetVariableNameFromId("Steps"));
            sb.AppendLine("&" + auxIndexVarName + " += 1");
            sb.AppendLine("If &" + auxIndexVarName + " > &" + wizardStepVarName);
            sb.AppendLine("&" + stepVarName + ".Available = True");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndIf");

            stepIndex = 0;

            // stepIndex counts every child, conditional or not, so each emitted index is the
            // step's position and matches its Steps item.
            foreach (WizardStepNode wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                stepIndex++;

                // Steps whose check mode is Always are evaluated here at their fixed position on
                // every load. The steps control then shows their availability even when they are
                // not the current step.
                if (wizardStep.HasCondition && wizardStep.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
                {
                    sb.AppendLine("&" + isWizardStepAvailable + " = True");
                    DisableStepCode(sb, wizardStep, stepIndex.ToString());
                }
            }

            // CheckConditionsInSteps sets IsWizardStepAvailable for the current WizardStep only.
            sb.AppendLine("Do " + (string)this.GetEventNameFromId("CheckConditionsInSteps"));
            // Example with four steps, step 3 conditional and unavailable, moving forward from 2:
            // WizardStep 3 fails the check, becomes 4, then passes because step 4 has no
            // condition, and LoadStep runs for 4.
            sb.AppendLine("Do While not &" + isWizardStepAvailable);
            sb.AppendLine("If &" + increaseStepVarName);
            sb.AppendLine("&" + wizardStepVarName + " +=1");
            sb.AppendLine("Else");
            // When going back, WizardStep stops at 1. If step 1 is also unavailable, the emitted
            // loop keeps checking at 1.
            sb.AppendLine("If &" + wizardStepVarName + " > 1");
            sb.AppendLine("&" + wizardStepVarName + " -=1");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("Do " + (string)this.GetEventNameFromId("CheckConditionsInSteps"));
            sb.AppendLine("EndDo");

            // Loading happens once, after availability is settled, so LoadStep never sees a step
            // that failed its check.
            sb.AppendLine("Do " + (string)this.GetEventNameFromId("LoadStep"));

            return sb.ToString();            
        }

        // Returns null when there are no conditional steps. Otherwise it emits a Do Case with one
        // case for each conditional step, at its position.
        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
        public string CheckConditionsInStepsSub()
        {
            StringBuilder sb;
            int i;

            if (!ShouldContainConditionalStep())
                return null;
                        
            sb = new StringBuilder();

            // IsWizardStepAvailable starts at True. A current step that has no case, meaning an
            // unconditional one, counts as available.
            sb.AppendLine("&" + (string)this.GetVariableNameFromId("IsWizardStepAvailable") + " = True");
            sb.AppendLine("Do Case");

            i = 0;

            foreach (WizardStepNode wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                i++;

                // The counter i moves for every child, so case numbers match positions even when
                // conditional steps are spread out.
                if (wizardStep.HasCondition)
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("WizardStep"), i));
                    
                    // Here the index is the WizardStep variable rather than a number. The Steps
                    // item written is the current step's.
                    DisableStepCode(sb, wizardStep, (string)("&" + this.GetVariableNameFromId("WizardStep")));
                }
            }

            sb.AppendLine("EndCase");

            return sb.ToString();            
        }
        #endregion

        // Emits only a guidance comment. LoadStep calls this user subroutine in the completion
        // case.
        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public string GenerateAfterCompleteSub()
        {
            return "// This method is excecuted after the wizard is completed.";
        }

        #region LoadSDT methods
        // Emits code that fills WizardSDT from the WizardData JSON. GlobalWizardNext uses it
        // before its branches run.
        public void LoadSDTCode(StringBuilder sb)
        {
            sb.AppendLine("&" + (string)this.GetVariableNameFromId("WizardSDT") + ".FromJson(&" + (string)this.GetVariableNameFromId("WizardData") + ")");
        }

        // Runs the step's own IsStepAvailable event, then copies the result into
        // Steps.Item(indexCode).Available. The indexCode is either a literal position such as 3 or
        // a variable expression such as &WizardStep_Wizard1.
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
            sb.AppendLine("&" + (string)this.GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available" + " = &" + (string)this.GetVariableNameFromId("IsWizardStepAvailable"));        
        }       
        #endregion

        #region Internal Controls Events

        // Emits a plain return for the Cancel event when the layout has a Cancel action, and null
        // otherwise.
        [BaseDesignerNodeMethodImplementer("Cancel")]
        public string GenerateCancelEvent()
        {
            if(HasCancelAction())
            {
                StringBuilder sb = new StringBuilder();                
                
                sb.AppendLine("return");

                return sb.ToString();
            }
            return null;
        }

        // Previous only calls DoPrevious, so the rule that stops below step 1 lives in one place.
        [BaseDesignerNodeMethodImplementer("Previous")]
        public string GeneratePreviousEvent()
        {
            StringBuilder sb;
            sb = new StringBuilder();
            sb.AppendLine("Do " + (string)this.GetEventNameFromId("DoPrevious"));
            return sb.ToString();
        }

        // Next and Finish both call DoNext, so the choice between a forward move and completion is
        // made in GlobalWizardNext, from IsFinish.
        [BaseDesignerNodeMethodImplementer("Next")]
        public string GenerateNextEvent()
        {
            StringBuilder sb;
            sb = new StringBuilder();
            sb.AppendLine("Do " + (string)this.GetEventNameFromId("DoNext"));
            return sb.ToString();
        }

        // Finish is visible only in the last step's case, where IsFinish is True, so reaching
        // GlobalWizardNext from here takes the completion branch.
        [BaseDesignerNodeMethodImplementer("Finish")]
        public string GenerateFinishEvent()
        {
            StringBuilder sb;
            
            sb = new StringBuilder();
            sb.AppendLine("Do " + (string)this.GetEventNameFromId("DoNext"));
            return sb.ToString();
        }


        #endregion
        #region IMethodParametersGenerator Members

        // Only GlobalWizardNext gets a parameter: the WizardData variable that LoadSDTCode later
        // parses into WizardSDT. Every other method returns null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (method.InternalId.Equals("GlobalWizardNext"))
            {
                return "&" + this.GetVariableNameFromId("WizardData");
            }

            return null;
        }

        #endregion
        #region IMethodParametersGenerator Members

        // Always false, for every method.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }


        // Maps the plain variable names used in layout event code to this node's names. For
        // example, &Steps becomes the name built from the Steps_{InternalName} pattern.
        public Dictionary<string, string> GetVariableNameMap()
        {
            return new Dictionary<string, string> {                 
                { "&Steps", "&" + GetVariableNameFromId("Steps") }
                , { "&StepNumber", "&" + GetVariableNameFromId("StepNumber") }
            };
        }
        #endregion                                                


        #region IMethodNameTransformationMapGenerator Members

        // Rewrites the layout's Do 'GoToStep' calls to this node's own GoToStep subroutine. That
        // subroutine is generated by GenerateGoToStepSub and is not copied from the layout.
        public Dictionary<string, string> GetMethodNameTransformationMap()
        {
            return new Dictionary<string, string>()
            {
                {GetWizardLayoutEvent("GoToStep"), this.GetEventNameFromId("GoToStep")},                
            };                        
        }

        #endregion

        // Wraps the name in single quotes. For example, GoToStep becomes 'GoToStep', the form the
        // layout's events part uses for subroutine names.
        public string GetWizardLayoutEvent(string internalName)
        {
            return "'" + internalName + "'";
        }

        #region IDynamicMethodsGenerator Members

        // Each method found in the layout's Events source becomes a public dynamic method, named
        // through the control map. 'GoToStep' is the exception: it is left out because this class
        // already declares its own GoToStep method. An empty or whitespace-only source gives an
        // empty collection.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> dynamicMethods;
            XmlDocument webPanelDoc;
            Dictionary<string, string> ControlMap;

            dynamicMethods = new BaseCollection<MethodDefAttribute>();

            WebPanel wizardLayout;

            // With no resolvable layout, no dynamic methods are added and the empty collection is
            // returned.
            wizardLayout = GetLayoutObjectWebPanel();
            if (wizardLayout != null)
            {
                // The Events source is parsed into fragments, and only the MethodCode ones become
                // methods.
                string eventCode = wizardLayout.Parts.Get<EventsPart>().Source;

                webPanelDoc = new XmlDocument();
                webPanelDoc.LoadXml(GetWizardLayoutMainNode(wizardLayout.WebForm.Document).OuterXml);
                                
                // The map is built from the full layout document, so event names that refer to
                // layout controls follow the same renaming as the form.
                ControlMap = GetControlMap(wizardLayout.WebForm.Document);

                if (!string.IsNullOrEmpty(eventCode.Trim()))
                {
                    foreach (var code in CodeFragment.GetParsedEventLines(eventCode).Where(c => c is MethodCode))
                    {
                        MethodCode method = (MethodCode)code;

                        // Leaving GoToStep out here keeps a single GoToStep method on the node:
                        // the one declared with MethodDef, whose body is generated rather than
                        // copied.
                        if (!method.Name.Equals(GetWizardLayoutEvent("GoToStep")))
                        {
                            dynamicMethods.Add(new MethodDefAttribute(method.Name, method.Type, MethodVisibilityType_Enum.Public, CommonHelpers.GetFinalGenerationEventNamePattern(method.Name, ControlMap, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties), true, method.HasParentheses));                            
                        }
                    }
                }
            }

            return dynamicMethods;

        }

        // Takes the body from the layout method whose name equals the method's InternalId and maps
        // it onto this node's names. It calls GetLayoutObjectWebPanel without a null check, so the
        // layout must resolve.
        public override string GetMethod(MethodDefAttribute method)
        {
            MethodCode methodCode;
            string source;
            WebPanel wizardLayout;

            wizardLayout = GetLayoutObjectWebPanel();

            // When several methods share the name, the first parsed one is used.
            methodCode = CodeFragment.GetParsedEventLines(wizardLayout.Parts.Get<EventsPart>().Source).Where(m => m is MethodCode && ((MethodCode)m).Name == method.InternalId).FirstOrDefault() as MethodCode;
            source = GetMappedSourceFromLayout(methodCode?.Source);
            return source;
        }


        // Runs three Regex.Replace passes, each given a ControlMatchEvaluator built on a single
        // map: control names first, then &variables, then Do '...' subroutine calls. Each pass
        // works on the output of the one before it.
        internal string GetMappedSourceFromLayout(string source)
        {
            Dictionary<string, string> controlMap;
            Dictionary<string, string> variableMap;
            Dictionary<string, string> methodNameMap;
            XmlDocument layout;

            // The control map here is built from the layout's WebPanelDesignerGridLayout content,
            // read through the cache with this node's Model.
            layout = (XmlDocument)LayoutObjectCache.GetLayoutObject(this.ResponsiveLayoutObject.EntityKey, this.Model).WebPanelDesignerGridLayout;
            controlMap = GetControlMap(layout);
            variableMap = GetVariableNameMap();
            methodNameMap = GetMethodNameTransformationMap();

            // The first pattern needs a non-word character on each side of the word, and the last
            // needs Do, spaces or tabs, then a quoted name. For example, in Do 'GoToStep' the
            // quoted name matches the key made by GetWizardLayoutEvent.
            return Regex.Replace(Regex.Replace(Regex.Replace(source, @"\W(\w+)\W", new ControlMatchEvaluator(controlMap).Evaluator)
                                                                    , @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableMap).Evaluator)
                                                                    , @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);       
        }

        // Returns a map from old to new names for every layout control outside the fixed list,
        // plus one forced entry for the steps user control.
        private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
        {
            List<string> usedControlNames;
            Dictionary<string, string> newControlNames;            
            bool changed;

            #region Build user controls
            // Starting from the fixed names means TableMainWizard, Description, the buttons and
            // the other listed names are never renamed through this map.
            usedControlNames = GetUsedControlNames();
            
            newControlNames = new Dictionary<string, string>();
            changed = true;
            #endregion            
            // Each pass finds one layout control name that is not yet in usedControlNames and
            // renames it. The old and new names are added to the list, so the XPath skips them on
            // the next pass. The loop ends when a pass finds nothing.
            while (changed)
            {
                changed = false;
                #region Build user controls
                XmlNode controlNode = wizardLayoutDoc.SelectSingleNode(WebFormHelper.GetChangedControlNamesXPath(usedControlNames));

                if (controlNode != null)
                {
                    changed = true;
                    var oldControlName = controlNode.Attributes["controlName"].Value;
                    var newControlName = WebFormHelper.GetLayoutDefiledControlNewControlName(oldControlName, this.InternalName);
                    newControlNames[oldControlName] = newControlName;
                    usedControlNames.Add(oldControlName);
                    usedControlNames.Add(newControlName);

                }
                #endregion
            }

            #region Build user controls
            // SELDAZOWizardSteps is in the fixed list, so the loop never maps it. It is set here
            // by hand to this node's steps control name, which matches the ControlName given to
            // the control in UpdateUserControlSDT.
            newControlNames["SELDAZOWizardSteps"] = this.GetControlNameFromId("SELDAZOWizardStepsUC");
            #endregion            
            return newControlNames;
        }
        #endregion

        #region IGetWizardWebPanelDependencies
        // Gathers the web panels this wizard depends on: each step's component, in child order,
        // then the after-complete panel when it resolves.
        public Jalnora.Common.Collections.BaseCollection<Jalnora.Genexus.Common.Objects.WebPanel> GetWizardRelatedPanels()
        {
            Jalnora.Common.Collections.BaseCollection<Jalnora.Genexus.Common.Objects.WebPanel> relatedWebPanels;

            relatedWebPanels = new Jalnora.Common.Collections.BaseCollection<Jalnora.Genexus.Common.Objects.WebPanel>();

            WizardStepsNode steps;

            steps = base.GetChildByType<WizardStepsNode>();

            if (steps != null)            
                foreach (WizardStepNode step in steps.GetChildrenByType<WizardStepNode>())
                {
                    // Steps with no component reference are skipped. Each reference that is set is
                    // resolved and cast to WebPanel.
                    if (step.WebComponent != null)
                        relatedWebPanels.Add(step.WebComponent.GetKBObject(this.FormDesignerPart.Model) as WebPanel);
                }

            // The after-complete panel is added only when it resolves, the same check LoadStep
            // uses before loading it.
            if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
                relatedWebPanels.Add(this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) as WebPanel);

            return relatedWebPanels;                        
         }
        #endregion

        public override int GetHelpPageId()
        {
            return 21509;
        }                
    }
}
