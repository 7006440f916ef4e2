/*
 * Builds a wizard section for a web panel designer: the web form fragment, the variables and the
 * source of the events and subroutines that drive a step-by-step flow. The form fragment comes
 * from the layout object in ResponsiveLayoutObject. Its main table is located, its controls are
 * renamed for this instance, and its description, attributes and step-component placeholders are
 * replaced. Its Previous, Next, Finish and optional Cancel buttons are rewired to this node's
 * events. At run time the generated code keeps the current step in WizardStep, the step list in
 * Steps and the wizard data as JSON in WizardData, loaded into WizardSDT. Start code sets step 1,
 * builds the steps collection and loads a step, either directly through LoadStep or through the
 * conditional controller when any step has a condition. Methods written in the layout's events are
 * copied in, with control, variable and subroutine names mapped to this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Xml;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using GXVariable = Artech.Genexus.Common.Variable;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Utils.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ids declared by these attributes are the ones passed to GetControlNameFromId,
    // GetVariableNameFromId and GetEventNameFromId below. Each name pattern embeds {InternalName},
    // so every generated control, variable and event name carries this node's internal name. The
    // user-visible subroutines are the hooks whose template bodies are produced by the
    // Generate*Sub methods further down.
    [NodeDefinition("WizardMain", false,
    "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons),
    InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_LoadStep({InternalName})'", true)]

    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardNext'", true)]

    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("InitializeStepsControl", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'InitializeStepsControl({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("CheckConditionsInSteps", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'CheckConditionsInSteps({InternalName})'", true)]

    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]

    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]

    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]

    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
    public class WizardMainNode :
        BaseDesignerNode,
        IAbstractWebFormGenerator,
        INodeGetDefaultValue,
        IGetCommands,
        IVariablesGenerator,
        IMethodsGenerator,
        INodeIsVisibleProperty,
        IDynamicMethodsGenerator,
        ICardComponent
    {
        // Serves two purposes: it is the controlName that marks the wizard root table inside the
        // layout, and it is also the control id that UpdateMainTable passes to
        // GetControlNameFromId to rename that table.
        private const string TableMainWizadInLayoutName = "TableMainWizard";

        //---------------------PROPERTIES--------------------------------
        public override string InternalCaption { get { return "Wizard"; } }

        // A non-empty Title is what makes IconImage and Collapsible visible, gates StartCollapsed,
        // and selects the with-title default class for SectionClass.
        [DefaultValue("")]
        [NodePropertyDefinition()]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // The default comes from the designer settings' WizardIcon. IsVisibleProperty shows it
        // only when the root form uses the Orchestrator generator and Title is not empty.
        [NodePropertyDefinition()]
        [Description("Icon")]
        [BaseDesignerNodeVisibleResolver("Title")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        // Shown only under the Orchestrator generator with a non-empty Title. It also gates the
        // visibility of StartCollapsed.
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Title")]
        [DefaultValue(false)]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        // Visible only when three conditions hold: the generator is Orchestrator, Title is set and
        // Collapsible is true.
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }
        
        // Not stored in the property bag. It always reports true, whatever the other settings are.
        public bool ShowBorders
        {
            get { return true; }
        }

        // UpdateDescription reads this value. When it is empty, the layout's Description text
        // block is removed from the generated form. Otherwise the text becomes that block's
        // caption.
        [DefaultValue("")]
        [NodePropertyDefinition()]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        // Required: InternalValidateData fails when it is null. GetVariables uses its structure to
        // type the WizardSDT variable. LoadStep passes that variable as JSON to every step
        // component, and GlobalWizardNext restores it from WizardData.
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // Defaults to the settings' WizardMainLayoutObject. GetAbstractWebForm, HasCancelAction
        // and GetMappedSourceFromLayout read its EntityKey directly, so it must be set before
        // generation. InternalValidateData reports an error when it is null or does not resolve in
        // the model.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        public KBObjectReference ResponsiveLayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { SetPropertyValue("ResponsiveLayoutObject", value); }
        }

        // When it resolves to a web panel, it is loaded into the step component in the case that
        // follows the last step. GetWizardRelatedPanels also lists it.
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        public KBObjectReference AfterCompletePanel
        {
            get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
            set { SetPropertyValue("AfterCompletePanel", value); }
        }

        // Visible only when AfterCompletePanel resolves. When true,
        // GenerateInitializeStepsControlSub appends one more entry after the real steps, so the
        // completion panel shows in the steps control.
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
        [DefaultValue(false)]
        public bool AfterCompletePanelAsNewStep
        {
            get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
            set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
        }

        // The name given to that extra step entry. Its default is the Description of the web panel
        // referenced by AfterCompletePanel, or null when that reference does not resolve to a web
        // panel.
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
        [BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
        public string AfterCompletePanelTitle
        {
            get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
            set { SetPropertyValue("AfterCompletePanelTitle", value); }
        }

        // GetClassType reads it, and the default class depends on Title: one settings class for an
        // untitled section, another for a titled one. It is visible only under the Orchestrator
        // generator.
        [NodePropertyDefinition()]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        public ClassType SectionClass
        {
            get { return GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

        //---------------------CONTROLS--------------------------------
        public string ControlResponsiveTable_ContainerNode()
        {
            // Resolves the per-instance name registered for the ResponsiveTable_ContainerNode
            // control id.
            return (string)GetControlNameFromId("ResponsiveTable_ContainerNode");
        }
        
        /// <summary>
        /// Gets the web panel of the selected responsive layout object
        /// </summary>
        /// <returns></returns>
        public WebPanel GetLayoutObjectWebPanel()
        {

            // Returns null when no layout is referenced or the cache has no layout object for it.
            // GetDynamicMethods checks for null. GetMethod uses the result directly.
            if (ResponsiveLayoutObject != null)
            {
                LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                if (layoutObject != null)
                {
                    return (WebPanel)layoutObject.Layout;
                }
            }

            return null;
        }

        // The order of steps matters. ReplaceControlNames runs first and is given the placeholder
        // names that the following Update steps look up by their layout names. Previous, Next,
        // Finish, the Description text block and the main table must exist, or a
        // WebPanelDesignerException is thrown. Only the main table subtree is emitted, wrapped
        // between the card start and end markup.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Helpers1.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

            // A layout without a table whose controlName is TableMainWizard is rejected here, and
            // the message names the layout object.
            XmlDocument WizardLayout = (XmlDocument)LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
            XmlNode wizardLayoutMainNode = GetWizardLayoutMainNode(WizardLayout);
            if (wizardLayoutMainNode == null)
            {
                throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(FormDesignerPart.Model).Name));
            }
            ReplaceControlNames(wizardLayoutMainNode);
            UpdateUserControlSDT(wizardLayoutMainNode);
            UpdateMainTable(wizardLayoutMainNode);
            UpdateDescription(wizardLayoutMainNode);
            UpdateAttributes(wizardLayoutMainNode, webFormPart);
            UpdateWizardStepComponent(wizardLayoutMainNode);
            UpdateWizardStandardActions(wizardLayoutMainNode);

            // OuterXml is taken after every edit, so the emitted markup holds the renamed controls
            // and the replaced placeholders.
            sb.Append(wizardLayoutMainNode.OuterXml);

            Helpers1.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);


            return sb.ToString();
        }

        // The path starts with "//", so it searches the whole owner document and returns the first
        // matching table, or null when there is none.
        private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//table[@controlName=\"" + TableMainWizadInLayoutName + "\"]");
        }


        // The "//ucw" path is absolute, so it visits every user control in the owner document, not
        // only those below the node passed in. Each control's custom properties are stored as an
        // XML string in an attribute. That string is parsed, edited and written back. Only the
        // steps control gets its WizardSteps, SelectedStep and CurrentStep bound to the Steps,
        // StepNumber and WizardStep variables, and its ControlName set to the instance name.
        private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
        {
            string wizardPropertiesPropertyValue = null;
            XmlDocument wizardPropertiesDoc = null;

            foreach (XmlNode controlNode in wizardLayoutNode.SelectNodes("//ucw"))
            {
                XmlAttribute propertiesElementAttribute = controlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (propertiesElementAttribute != null)
                {
                    wizardPropertiesPropertyValue = propertiesElementAttribute.Value;
                    wizardPropertiesDoc = new XmlDocument();
                    wizardPropertiesDoc.LoadXml(wizardPropertiesPropertyValue);
                    if (UserControlHasControlName(wizardPropertiesDoc, "SELDAZOWizardSteps"))
                    {

                        UpdateUserControlProperty(wizardPropertiesDoc, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
                        UpdateUserControlProperty(wizardPropertiesDoc, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
                        UpdateUserControlProperty(wizardPropertiesDoc, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
                        UpdateUserControlProperty(wizardPropertiesDoc, "ControlName", GetControlNameFromId("SELDAZOWizardStepsUC"));
                    }

                    // The attribute is written back for every control that has one, even when no
                    // property changed. In that case the value is the reserialized form of the
                    // same document.
                    propertiesElementAttribute.Value = wizardPropertiesDoc.OuterXml;
                }
            }
        }

        // Finds a Property whose Name text is exactly "ControlName" and compares its sibling Value
        // text with an ordinal, case-sensitive match. It returns false when either element is
        // missing.
        private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
        {
            XmlNode controlProperty = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
            if (controlProperty != null && controlProperty.ParentNode.SelectSingleNode("./Value") != null)
            {
               return controlProperty.ParentNode.SelectSingleNode("./Value").InnerText.Equals(controlName);
            }
            return false;
        }

        // Only the first Property with the given Name is updated, and a missing property is
        // silently skipped. A null value is written as an empty string. The property name is
        // placed inside the XPath quotes, and callers here pass fixed names.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            XmlNode propertyNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
            if (propertyNode != null)
            {
                propertyNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
            }
        }

        // Previous, Next and Finish are mandatory, and UpdateWizardActionInWebForm throws when any
        // of them is missing. Cancel is rewired only when the layout contains it.
        private void UpdateWizardStandardActions(XmlNode WizardLayout)
        {


            UpdateWizardActionInWebForm(WizardLayout, "Previous", GetControlNameFromId("Previous"), GetEventNameFromId("Previous"));

            UpdateWizardActionInWebForm(WizardLayout, "Next", GetControlNameFromId("Next"), GetEventNameFromId("Next"));

            UpdateWizardActionInWebForm(WizardLayout, "Finish", GetControlNameFromId("Finish"), GetEventNameFromId("Finish"));

            if (HasCancelAction(WizardLayout))
            {
                UpdateWizardActionInWebForm(WizardLayout, "Cancel", GetControlNameFromId("Cancel"), GetEventNameFromId("Cancel"));
            }
        }

        // Overload for generator methods that have no edited form at hand. It reads the layout
        // fresh from the cache, so it answers for the layout as designed.
        private bool HasCancelAction()
        {
            XmlDocument WizardLayout = (XmlDocument)LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
            XmlNode wizardLayoutMainNode = GetWizardLayoutMainNode(WizardLayout);

            return HasCancelAction(wizardLayoutMainNode);
        }

        // Searches the whole document for an action whose controlName is Cancel. Both
        // GenerateLoadStepSub and GenerateCancelEvent depend on this answer.
        private bool HasCancelAction(XmlNode wizardLayout)
        {
            return (wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null);
        }

        // Takes the first action whose controlName equals the layout name, for example "Next". It
        // then sets controlName to the instance control name and onClickEvent to the instance
        // event, so the button raises this node's Next event.
        private void UpdateWizardActionInWebForm(XmlNode WizardLayout, string wizardAction, string newControlName, string newEvent)
        {
            XmlNode WizardActionNode = WizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
            if (WizardActionNode == null)
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));
            }
            WizardActionNode.SetXmlProperty("controlName", newControlName);
            WizardActionNode.SetXmlProperty("onClickEvent", newEvent);
            
        }

        // The step placeholder text block becomes a web component with the instance name and an
        // empty second argument. The component object is assigned at run time by the LoadStep
        // subroutine. Because the content is never empty, a missing placeholder raises the error
        // message.
        private void UpdateWizardStepComponent(XmlNode WizardLayout)
        {
            string textBlockXPath = "//textblock[@controlName=\"WizardStepComponent\"]";
            string stepComponent = WebLayoutHelper.WebComponent(GetControlNameFromId("WizardStepComponent"), string.Empty);
            
            ReplaceLayoutNode(WizardLayout, textBlockXPath, stepComponent, String.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
        }

        // When an AttributesNode child exists, its form markup replaces the Attributes
        // placeholder. Without that child, or when the child returns an empty string, the content
        // is empty and ReplaceLayoutNode removes the placeholder.
        private void UpdateAttributes(XmlNode WizardLayout, WebFormPart webFormPart)
        {
            string attributesControlXPath;
            string attributesControl;
            if (GetChildByType<AttributesNode>() != null)
            {
                attributesControlXPath = "//textblock[@controlName=\"Attributes\"]";
                attributesControl = GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);
            }
            else
            {
                attributesControlXPath = "//textblock[@controlName=\"Attributes\"]";
                attributesControl = string.Empty;
            }
            
            ReplaceLayoutNode(WizardLayout, attributesControlXPath, attributesControl, String.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
        }

        // With content, at least one node must match the path, or the error message is thrown. The
        // content must parse as a single-rooted XML document. ImportNode copies it into the
        // layout's owner document, because nodes from another XmlDocument cannot be inserted
        // directly. With null or empty content, the matching node is removed.
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            if (!string.IsNullOrEmpty(newContent))
            {
                if (wizardLayout.SelectNodes(xPath).Count == 0)
                {
                    throw new WebPanelDesignerException(errorMessage);
                }
                XmlDocument newContentDoc = new XmlDocument();
                newContentDoc.LoadXml(newContent);

                XmlNode newContentNode = wizardLayout.OwnerDocument.ImportNode(newContentDoc.DocumentElement, true);
                WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), newContentNode, wizardLayout);
            }
            else
            {
                WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
            }
        }

        // Renames the root table to its per-instance name. It runs after ReplaceControlNames,
        // which was given this name in its list of placeholder names.
        private void UpdateMainTable(XmlNode WizardLayout)
        {
            XmlNode table = WizardLayout.SelectSingleNode("//table[@controlName=\"" + TableMainWizadInLayoutName + "\"]");
            if (table == null)
            {
                throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));
            }

            table.SetXmlProperty("controlName", GetControlNameFromId(TableMainWizadInLayoutName));
        }

        // A missing Description text block is an error even when Description is empty. When
        // Description is empty, the block is removed and no renaming is done. Otherwise it gets
        // the instance control name and the description as caption.
        private void UpdateDescription(XmlNode WizardLayout)
        {
            XmlNode textBlock = WizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
            if (textBlock == null)
            {
                throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, "Description"));
            }
            if (string.IsNullOrEmpty(Description))
            {
                textBlock.ParentNode.RemoveChild(textBlock);
                return;
            }

			textBlock.SetXmlProperty("controlName", GetControlNameFromId("Description"));
            textBlock.SetXmlProperty("caption", Description);
        }

        // The placeholder list and InternalName are handed to the helper, which works on the
        // layout node in place before the Update steps run.
        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            List<string> UsedControlNames = GetUsedControlNames();
            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, UsedControlNames, InternalName);
        }

        // A new list is built on every call. GetControlMap appends to its copy as it works, so
        // sharing one list would leak those additions into later calls.
        private List<string> GetUsedControlNames()
        {
            return new List<string>() { TableMainWizadInLayoutName, "Description", "Attributes", "WizardStepComponent", "SELDAZOWizardSteps", "Previous", "Next", "Finish", "Cancel" };
        }

        //---------------------OTHER METHODS--------------------------------
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Resolves defaults for four properties and returns true for each of them. Any other
            // name throws a WebPanelDesignerException that names the property and the node path.
            // For SectionClass the Title decides the class: an empty Title picks
            // AttributesSectionWithoutTitleDefaultClass, and any other Title picks
            // AttributesSectionWithTitleDefaultClass.
            if (propertyName == "ResponsiveLayoutObject")
            {
                value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
                return true;
            }
            else if (propertyName == "IconImage")
            {
                value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
                return true;
            }
            else if (propertyName == "AfterCompletePanelTitle")
            {
                // The model comes from the property bag being resolved. A reference that does not
                // resolve to a web panel gives a null title.
                WebPanel layoutObject = AfterCompletePanel.GetKBObject(ResolverHelper.GetModel(properties)) as WebPanel;
                if (layoutObject != null)
                {
                    value = layoutObject.Description;
                }
                else
                {
                    value = null;
                }
                return true;
            }
            else if (propertyName == "SectionClass")
            {
                if (string.IsNullOrEmpty(Title))
                {
                    value = new ClassType((KBModel)FormDesignerPart.Model, ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
                }
                else
                {
                    value = new ClassType((KBModel)FormDesignerPart.Model, ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
                }
                return true;
            }

            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        // hasAfterCompletePanel requires the reference to be set and to resolve in the model. For
        // example, with a resolvable panel and AfterCompletePanelAsNewStep false,
        // AfterCompletePanelAsNewStep is shown but AfterCompletePanelTitle is hidden. Names
        // without a rule throw.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool hasAfterCompletePanel = AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null;

            if (propertyName == "AfterCompletePanelAsNewStep")
            {
                return hasAfterCompletePanel;
            }

            if (propertyName == "AfterCompletePanelTitle")
            {
                if (!hasAfterCompletePanel)
                {
                    return false;
                }
                return AfterCompletePanelAsNewStep;
            }

            if (propertyName == "SectionClass")
            {
                // SectionClass, IconImage, Collapsible and StartCollapsed all depend on the root
                // web form's generator being Orchestrator.
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Orchestrator;
            }

            if (propertyName == "IconImage" ||
                propertyName == "Collapsible")
            {
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Orchestrator)
                {
                    return false;
                }
                return !string.IsNullOrEmpty(Title);
            }

            if (propertyName == "StartCollapsed")
            {
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Orchestrator)
                {
                    return false;
                }
                if (string.IsNullOrEmpty(Title))
                {
                    return false;
                }
                return Collapsible;
            }
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        //---------------------IMPLEMENTATION INTERFACE VALIDATE--------------------------------
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Errors stop validation and return false: a missing or unresolvable layout, a missing
            // SDT, or a form without smooth UX. A layout that is not flagged as a layout, or whose
            // layout type is not WizardStep, only adds a warning and checking continues. The
            // checks run in order, so the first error is the only one reported.
            if (ResponsiveLayoutObject == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            else
            {
                KBObject responsiveLayoutKBObject = ResponsiveLayoutObject.GetKBObject(FormDesignerPart.Model);
                if (responsiveLayoutKBObject == null)
                {
                    output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
                if (!responsiveLayoutKBObject.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
                {
                    output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.ObjectIsNotBasicLayout, responsiveLayoutKBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation)));
                }
                else if (responsiveLayoutKBObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.WizardStep)
                {
                    output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.ObjectLayoutIsNotForWizard, responsiveLayoutKBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation)));
                }
            }
            if (SDT == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardSDTNotSet, MessageLevel.Error, new FormDesignerPosition(this, "SDT"), new UrlPosition("http://wiki.example/servlet/wiki?21514", LanviRa.Resources.Messages.MoreInformation)));
                return false;
            }
            if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardOnlySmooth, MessageLevel.Error));
                return false;
            }
            return true;
        }


       
        // The create-step command is always offered. The open commands appear only when their
        // reference is set. The three add-attributes commands are offered only while no
        // AttributesNode child exists, so a wizard gets at most one attributes section through
        // them.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return (new CommandCreateWizardStep());
            if (this.AfterCompletePanel != null)
            {
                yield return (new CommandOpenAfterCompletePanel());
            }
            if (this.SDT != null)
            {
                yield return (new CommandOpenWizardSDT());
            }
            if (GetChildByType<AttributesNode>() == null)
            {
                yield return (new CommandAddAttributesFromTransaction());
                yield return (new CommandAddAttributesFromDataProvider());
                yield return (new CommandAddAttributesFromSDT());
            }
        }

        // True only when a WizardStepsNode child exists and at least one of its steps has a
        // condition. GetVariables, LoadStepMethodToCall, LoadConditionalStepController and
        // CheckConditionsInSteps all branch on this result, so the extra variables exist exactly
        // when the controller code that uses them is generated.
        public bool ShouldContainConditionalStep()
        {
            return GetChildByType<WizardStepsNode>() != null &&
                (from w in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>()
                 where w.HasCondition == true
                 select w).Any();
        }

        // Variables are produced lazily, in order. WizardStep and StepNumber are numeric.
        // WizardData is a varchar that carries WizardSDT as JSON between events. IsFinish and
        // IsValidWizard are booleans.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            GXVariable variable;
            variable = new GXVariable(varsPart);
            variable.Type = Jalnora.Genexus.Common.eDBType.Boolean;
            yield return new FormVariable(variable, "IsFinish");

            variable = new GXVariable(varsPart);
            variable.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
            yield return new FormVariable(variable, "WizardStep");

            variable = new GXVariable(varsPart);
            variable.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
            yield return new FormVariable(variable, "StepNumber");

            variable = new GXVariable(varsPart);
            variable.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
            yield return new FormVariable(variable, "WizardData");

            variable = new GXVariable(varsPart);
            variable.Type = Jalnora.Genexus.Common.eDBType.Boolean;
            yield return new FormVariable(variable, "IsValidWizard");

            // SDT is dereferenced without a check here, so the validation that requires SDT must
            // pass before variables are generated.
            Jalnora.Genexus.Common.Objects.SDT wizardSDT = SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            variable = new GXVariable(varsPart);
            CommonHelpers.DefineVariableOnSDTOrBC(variable, wizardSDT);
            yield return new FormVariable(variable, "WizardSDT");

            Jalnora.Genexus.Common.Objects.SDT innerSDT;
            // The steps collection type is looked up by the fixed name SELDAZOWizardSteps in the
            // model. Its item level gives the Step variable.
            innerSDT = (Jalnora.Genexus.Common.Objects.SDT)Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
            variable = new GXVariable(varsPart);
            CommonHelpers.DefineVariableOnSDTOrBC(variable, innerSDT);
            yield return new FormVariable(variable, "Steps");

            variable = new GXVariable(varsPart);
            CommonHelpers.DefineVariableOnSDTOrBCLevel(variable, innerSDT, "SELDAZOWizardStepsItem");
            yield return new FormVariable(variable, "Step");

            // IncreaseStep, IsWizardStepAvailable and AuxIndex are needed only by the
            // conditional-step controller and the condition checks.
            if (ShouldContainConditionalStep())
            {
                variable = new GXVariable(varsPart);
                variable.Type = Jalnora.Genexus.Common.eDBType.Boolean;
                yield return new FormVariable(variable, "IncreaseStep");

                variable = new GXVariable(varsPart);
                variable.Type = Jalnora.Genexus.Common.eDBType.Boolean;
                yield return new FormVariable(variable, "IsWizardStepAvailable");

                variable = new GXVariable(varsPart);
                variable.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
                yield return new FormVariable(variable, "AuxIndex");
            }
            yield break;
        }
        
        // Emits the call that loads the current step. With conditional steps it first sets
        // IncreaseStep from a C# bool, so true is written as True, and then calls the controller,
        // which skips unavailable steps in that direction. Without conditional steps it calls
        // LoadStep directly and ignores the flag.
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (ShouldContainConditionalStep())
            {
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("IncreaseStep"), increaseStep));
                sb.AppendLine(" Do " + GetEventNameFromId("LoadConditionalStepControler"));
            }
            else
            {
                sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
            }
        }

        // The order is needed: the card is initialized, WizardStep is set to 1, the steps control
        // is marked not completed, the steps collection is built, and the user SDT hook runs. Only
        // then is the first step loaded, with increase true, so an unavailable step 1 is skipped
        // forward.
        public void AppendStartCode(StringBuilder sb)
        {
            Helpers1.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, (FormDesignerPart)FormDesignerPart);
            sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " = 1");
            sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = False");
            sb.AppendLine("Do " + GetEventNameFromId("InitializeStepsControl"));
            sb.AppendLine("Do " + GetEventNameFromId("InitializeWizardSDT"));
            LoadStepMethodToCall(sb, true);
        }

        // Step numbers start at 1 and follow the child order of the steps node. Every step starts
        // as Available; the conditional code changes that later. For example, three steps plus an
        // after-complete panel shown as a new step give entries 1, 2, 3 and 4. Without a steps
        // node, only an empty collection is created.
        [BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder sb = new StringBuilder();
            string wizardSteps = GetVariableNameFromId("Steps");
            string wizardStep = GetVariableNameFromId("Step");

            sb.AppendLine("&" + wizardSteps + " = new()");
            int stepNumber = 1;
            WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();
            if (wizardStepsNode != null)
            {
                IEnumerator<WizardStepNode> children = wizardStepsNode.GetChildrenByType<WizardStepNode>().GetEnumerator();
                while (children.MoveNext())
                {
                    WizardStepNode step = children.Current;
                    sb.AppendLine("&" + wizardStep + " = new()");
                    sb.AppendLine(string.Format("&{0}.StepNumber = {1}", wizardStep, stepNumber));
                    // DelimitText turns the title into a string literal for the generated source.
                    sb.AppendLine("&" + wizardStep + ".StepName = " + step.Title.DelimitText());
                    sb.AppendLine("&" + wizardStep + ".Available = True");
                    sb.AppendLine("&" + wizardSteps + ".Add(&" + wizardStep + ")");
                    stepNumber++;
                }

                if (AfterCompletePanelAsNewStep && AfterCompletePanel != null && (AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel) != null)
                {
                    sb.AppendLine("&" + wizardStep + " = new()");
                    sb.AppendLine(string.Format("&{0}.StepNumber = {1}", wizardStep, stepNumber));
                    sb.AppendLine("&" + wizardStep + ".StepName = " + AfterCompletePanelTitle.DelimitText());
                    sb.AppendLine("&" + wizardStep + ".Available = True");
                    sb.AppendLine("&" + wizardSteps + ".Add(&" + wizardStep + ")");
                }
            }
            return sb.ToString();
        }

        // Produces only comment lines: a template body for the user to fill WizardSDT before the
        // first step loads.
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        public string GenerateInitializeWizardSDT()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// This method is executed before the first step is created.");
            sb.AppendLine("// In this method &" + GetVariableNameFromId("WizardSDT") + " can be initialized to pre load Wizard Data.");
            return sb.ToString();
        }

        // Defaults are written first: Next and Previous visible, Finish hidden, IsFinish false,
        // and Cancel visible when it exists. Then one Case per step sets the component object. The
        // first case hides Previous. The last case hides Next, shows Finish and sets IsFinish. For
        // example, with three steps the cases are 1, 2 and 3, and case 4 is the completion case.
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            StringBuilder sb = new StringBuilder();
            string nextButton = GetControlNameFromId("Next");
            string previousButton = GetControlNameFromId("Previous");
            string finishButton = GetControlNameFromId("Finish");
            bool hasCancelAction = HasCancelAction();
            string cancelButton = string.Empty;
            if (hasCancelAction)
            {
                cancelButton = GetControlNameFromId("Cancel");
            }
            string wizardData = GetVariableNameFromId("WizardSDT") + ".ToJson()";

            sb.AppendLine(nextButton + ".Visible = True");
            sb.AppendLine(previousButton + ".Visible = True");
            sb.AppendLine(finishButton + ".Visible = False");
            sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = False");
            if (hasCancelAction)
            {
                sb.AppendLine(cancelButton + ".Visible = True");
            }
            sb.AppendLine("Do Case");

            WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();
            int i = 1;
            // The step count is taken from the same child enumeration as the loop below, so i
            // equals stepsCount exactly on the last step.
            int stepsCount = wizardStepsNode != null ? wizardStepsNode.GetChildrenByType<WizardStepNode>().Count() : 0;
            if (wizardStepsNode != null)
            {
                IEnumerator<WizardStepNode> children = wizardStepsNode.GetChildrenByType<WizardStepNode>().GetEnumerator();
                while (children.MoveNext())
                {
                    WizardStepNode componentReference = children.Current;
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), i));
                    // Each step's component is created from its web component's qualified name,
                    // with WizardSDT serialized to JSON as the argument. The step reads the shared
                    // wizard data this way.
                    sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), componentReference.WebComponent.GetKBObject(FormDesignerPart.Model).QualifiedName, wizardData));
                    if (i == 1)
                    {
                        sb.AppendLine(previousButton + ".Visible = False");
                    }
                    if (i == stepsCount)
                    {
                        sb.AppendLine(nextButton + ".Visible = False");
                        sb.AppendLine(finishButton + ".Visible = True");
                        sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = True");
                    }
                    i++;
                }

                // After the loop, i is one past the last step. That is the value GlobalWizardNext
                // assigns on a valid finish, so this case is the completed state.
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), i));
                // The after-complete panel is loaded only when it resolves. The rest of this case
                // hides Cancel, Next and Previous, marks the steps control completed and runs the
                // user after-complete hook.
                if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
                {
                    sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), AfterCompletePanel.GetKBObject(FormDesignerPart.Model).QualifiedName, wizardData));
                }
                if (hasCancelAction)
                {
                    sb.AppendLine(cancelButton + ".Visible = False");
                }
                sb.AppendLine(nextButton + ".Visible = False");
                sb.AppendLine(previousButton + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
                sb.AppendLine("Do " + GetEventNameFromId("UserAfterCompleteSub"));
                sb.AppendLine("EndCase");
            }
            // The user hook runs after every step load, including the completion case.
            sb.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }

        // Receives WizardData as its parameter (see GetMethodParameters). It restores WizardSDT
        // from that JSON and lets the root form append its own SDT loading. When IsFinish is set,
        // the user validation hook can clear IsValidWizard. If the data is still valid, WizardStep
        // jumps to the completion case; for example, with three steps it becomes 4. Otherwise the
        // step is increased by one, IsFinish is reset, and the next step is loaded before the user
        // next hook runs.
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            string stepNumber = GetVariableNameFromId("WizardStep");
            string isFinish = GetVariableNameFromId("IsFinish");

            LoadSDTCode(sb);
            WebFormNode parent = FormDesignerPart.RootElement as WebFormNode;
            parent.AppendWizardSDTLoad(sb);

            sb.AppendLine("If &" + isFinish);
            sb.AppendLine("&" + GetVariableNameFromId("IsValidWizard") + " = True");
            sb.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));
            sb.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));

            WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();
            if (wizardStepsNode != null)
            {
                int maxSteps = wizardStepsNode.GetChildrenByType<WizardStepNode>().Count();
                sb.AppendLine(string.Format("&{0} = {1}", stepNumber, maxSteps + 1));
            }
            LoadStepMethodToCall(sb, true);
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            sb.AppendLine("&" + stepNumber + "=  &" + stepNumber + " + 1");
            sb.AppendLine("&" + isFinish + " = False");
            LoadStepMethodToCall(sb, true);
            sb.AppendLine("Do " + GetEventNameFromId("U_GlobalWizardNext"));
            sb.AppendLine("EndIf");

            // The grid refresh code from the root form is appended after both branches, so it runs
            // whether the wizard moved or finished.
            parent.AppendRelatedGridRefreshInWizard(sb);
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
        // Next and Finish both reach this subroutine. It only raises the global confirm event; the
        // step change itself is written in the GlobalWizardNext handler, not here.
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return "GlobalEvents.SELDAZO_WizardConfirm()";
        }

        // Does nothing at step 1. Otherwise it decreases the step and loads it with increase
        // false, so a conditional skip keeps moving backward.
        [BaseDesignerNodeMethodImplementer("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            StringBuilder sb = new StringBuilder();
            string stepNumber = GetVariableNameFromId("WizardStep");
            sb.AppendLine("If &" + stepNumber + " > 1");
            sb.AppendLine(" &" + stepNumber + " =  &" + stepNumber + " - 1");
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");
            return sb.ToString();
        }

        // Compares the requested StepNumber, which is bound to the steps control's SelectedStep,
        // with the current step. A later target goes through DoNext and does not assign WizardStep
        // here. An earlier target is assigned directly and loaded going backward. An equal target
        // does nothing.
        [BaseDesignerNodeMethodImplementer("GoToStep")]
        public string GenerateGoToStepSub()
        {
            StringBuilder sb = new StringBuilder();
            string stepNumber = GetVariableNameFromId("WizardStep");
            string newStepNumber = GetVariableNameFromId("StepNumber");

            sb.AppendLine("If &" + newStepNumber + " > &" + stepNumber);
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
            sb.AppendLine("Else");
            sb.AppendLine("If &" + newStepNumber + " < &" + stepNumber);
            sb.AppendLine("&" + stepNumber + " = &" + newStepNumber);
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            return sb.ToString();
        }

        // Returns null when no step has a condition, so no body is generated. When moving
        // backward, every step after the current one is first marked available again. For example,
        // going back to step 2 of 4 sets items 3 and 4 to Available True. Steps whose condition is
        // checked Always are then re-evaluated by their fixed index.
        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
        public string LoadConditionalStepController()
        {
            if (!ShouldContainConditionalStep())
            {
                return null;
            }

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

            int stepIndex = 0;
            // GetChildByType cannot return null here, because ShouldContainConditionalStep has
            // already confirmed that the steps node exists.
            IEnumerator<WizardStepNode> children = GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().GetEnumerator();
            while (children.MoveNext())
            {
                WizardStepNode step = children.Current;
                stepIndex++;

                // Only steps with a condition checked Always are re-evaluated here by literal
                // index. The other conditional steps are evaluated only when they become current,
                // through CheckConditionsInSteps.
                if (step.HasCondition && step.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
                {
                    sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
                    DisableStepCode(sb, step, stepIndex.ToString());
                }
            }

            sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
            // Skips unavailable steps in the direction of travel. Going back stops at step 1, and
            // if step 1 is unavailable the loop switches to going forward. Going forward
            // keeps increasing with no upper bound in this loop.
            sb.AppendLine("Do While not &" + GetVariableNameFromId("IsWizardStepAvailable"));
            sb.AppendLine("If &" + GetVariableNameFromId("IncreaseStep"));
            sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " +=1");
            sb.AppendLine("Else");
            sb.AppendLine("If &" + GetVariableNameFromId("WizardStep") + " > 1");
            sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " -=1");
            sb.AppendLine("Else");
            sb.AppendLine("&" + GetVariableNameFromId("IncreaseStep") + " = True");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
            sb.AppendLine("EndDo");
            // Once an available step is reached, the normal LoadStep switch shows it.
            sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));


            return sb.ToString();
        }

        // IsWizardStepAvailable is reset to True, then a Case on the current step evaluates only
        // steps that have a condition. A step without a condition therefore leaves the flag True.
        // For example, if only step 3 is conditional, the flag can become False only while
        // WizardStep is 3. Returns null when no step has a condition.
        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
        public string CheckConditionsInStepsSub()
        {
            if (ShouldContainConditionalStep())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
                sb.AppendLine("Do Case");

                int stepIndex = 0;
                IEnumerator<WizardStepNode> children = GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().GetEnumerator();
                while (children.MoveNext())
                {
                    WizardStepNode step = children.Current;
                    stepIndex++;

                    if (step.HasCondition)
                    {
                        sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), stepIndex));
                        DisableStepCode(sb, step, "&" + GetVariableNameFromId("WizardStep"));
                    }
                    
                }

                sb.AppendLine("EndCase");


                return sb.ToString();
            }

            return null;
        }

        // Without a Cancel action in the layout there is no body to generate. Otherwise the event
        // body is a single return statement.
        [BaseDesignerNodeMethodImplementer("Cancel")]
        public string GenerateCancelEvent()
        {
            if (!HasCancelAction())
            {
                return null;
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("return");
                return sb.ToString();
            }
        }

        // The Previous button's event only delegates to DoPrevious, which holds the step logic.
        [BaseDesignerNodeMethodImplementer("Previous")]
        public string GeneratePreviousEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do " + GetEventNameFromId("DoPrevious"));
            return sb.ToString();
        }

        // Next and Finish share DoNext. The two cases are told apart later, in GlobalWizardNext,
        // by the IsFinish variable that LoadStep sets on the last step.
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

        // Only the GlobalWizardNext event takes a parameter: the WizardData variable that carries
        // the wizard data as JSON. Every other method gets null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (method.InternalId == "GlobalWizardNext")
            {
                return "&" + GetVariableNameFromId("WizardData");
            }
            return null;
        }

        // Returns false for every method, whatever method is passed.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Maps the &Steps and &StepNumber variables used in the layout's code to this instance's
        // names when layout methods are copied in.
        public Dictionary<string, string> GetVariableNameMap()
        {
            return new Dictionary<string, string>
            {
                { "&Steps", "&" +  GetVariableNameFromId("Steps") },
                { "&StepNumber", "&" +  GetVariableNameFromId("StepNumber") }
            };
        }

        // A 'GoToStep' call in layout code is redirected to this node's GoToStep subroutine.
        public Dictionary<string, string> GetMethodNameTransformationMap()
        {
            return new Dictionary<string, string>
            {
                { GetWizardLayoutEvent("GoToStep"), GetEventNameFromId("GoToStep") }
            };
        }

        // Wraps the name in single quotes to match how the layout names its subroutines. For
        // example, GoToStep becomes 'GoToStep'.
        public string GetWizardLayoutEvent(string internalName)
        {
            return "'" + internalName + "'";
        }

        // Every method parsed from the layout's events source becomes a private method definition,
        // except 'GoToStep', which this node implements itself. Each name pattern is computed with
        // the layout's control map. The result is an empty list when no layout panel is found or
        // the source is only whitespace.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methodList = new BaseCollection<MethodDefAttribute>();
            WebPanel webPanel = GetLayoutObjectWebPanel();
            if (webPanel != null)
            {
                string source = webPanel.Parts.Get<EventsPart>().Source;
                XmlDocument layoutDoc = new XmlDocument();
                layoutDoc.LoadXml(GetWizardLayoutMainNode(webPanel.WebForm.Document).OuterXml);
                Dictionary<string, string> controls = GetControlMap(webPanel.WebForm.Document);
                if (!string.IsNullOrEmpty(source.Trim()))
                {
                    foreach (CodeFragment cf in CodeFragment.GetParsedEventLines(source).Where(c => c is MethodCode))
                    {
                        MethodCode method = (cf as MethodCode);
                        if (method.Name != GetWizardLayoutEvent("GoToStep"))
                        {
                            methodList.Add(new MethodDefAttribute(method.Name, method.Type, MethodVisibilityType_Enum.Private,
                                CommonHelpers.GetFinalGenerationEventNamePattern(method.Name, controls, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties), true, method.HasParentheses));
                        }
                    }
                }
            }
            return methodList;
        }

        // Copies the body of the first layout method whose name equals the method's internal id,
        // mapped to instance names. When no method matches, null is passed on for mapping. The
        // layout panel must resolve here.
        public override string GetMethod(MethodDefAttribute method)
        {
            MethodCode mcode = CodeFragment.GetParsedEventLines(GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source).FirstOrDefault(m => (m as MethodCode) != null && (m as MethodCode).Name == method.InternalId) as MethodCode;
            return GetMappedSourceFromLayout(mcode == null ? null : mcode.Source);
        }

        // Three regex passes run in order, and each sends its matches to a ControlMatchEvaluator
        // built on its own map. The first pass targets words between non-word characters, using
        // the control map. The second targets &identifiers, using the variable map. The third
        // targets Do calls to a quoted name, using the method map.
        internal string GetMappedSourceFromLayout(string source)
        {
            XmlDocument layoutDoc = (XmlDocument)LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, Model).WebFormContent;
            Dictionary<String, String> CNMap = GetControlMap(layoutDoc);
            Dictionary<String, String> VNMap = GetVariableNameMap();
            Dictionary<String, String> MNMap = GetMethodNameTransformationMap();
            return Regex.Replace(Regex.Replace(Regex.Replace(source, @"\W(\w+)\W", new ControlMatchEvaluator(CNMap).Evaluator), @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(VNMap).Evaluator), @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(MNMap).Evaluator);
        }

        // Each pass picks the first node matched by the helper's XPath whose controlName is not
        // yet in the list. It records the instance name for that control and adds the name to the
        // list, so each layout name is mapped once even when several controls share it. The loop
        // ends when a pass finds no new name.
        private Dictionary<String, String> GetControlMap(XmlDocument wizardLayoutDoc)
        {
            bool found = true;
            Dictionary<String, String> CNMap = new Dictionary<String, String>();
            List<string> UsedControlNames = GetUsedControlNames();
            while (found)
            {
                found = false;
                XmlNode wizardWebControlNode = wizardLayoutDoc.SelectNodes(WebFormHelper.GetChangedControlNamesXPath(UsedControlNames)).Cast<XmlNode>().FirstOrDefault(n => UsedControlNames.All(cn => cn != n.Attributes["controlName"].Value));
                if (wizardWebControlNode != null)
                {
                    found = true;
                    string attValue = wizardWebControlNode.Attributes["controlName"].Value;
                    string newValue = WebFormHelper.GetLayoutDefiledControlNewControlName(attValue, InternalName);
                    CNMap[attValue] = newValue;
                    UsedControlNames.Add(attValue);
                }
            }
            // The steps user control is written as SELDAZOWizardSteps in the layout, but it is
            // declared under the id SELDAZOWizardStepsUC, so this entry is set explicitly after
            // the loop.
            CNMap["SELDAZOWizardSteps"] = GetControlNameFromId("SELDAZOWizardStepsUC");

            return CNMap;
        }

           
        // Collects the web panels that belong to the wizard: each step's component in step order,
        // skipping steps without one, then the after-complete panel when it resolves.
        public BaseCollection<WebPanel> GetWizardRelatedPanels()
        {
            BaseCollection<WebPanel> returnValue = new BaseCollection<WebPanel>();
            WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();
            if (wizardStepsNode != null)
            {
                IEnumerator<WizardStepNode> children = wizardStepsNode.GetChildrenByType<WizardStepNode>().GetEnumerator();
                while (children.MoveNext())
                {
                    WizardStepNode step = children.Current;

                    if (step.WebComponent != null)
                    {
                        returnValue.Add(step.WebComponent.GetKBObject(FormDesignerPart.Model) as WebPanel);
                    }
                }
            }

            if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
            {
                returnValue.Add(AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel);
            }

            return returnValue;
        }

        // Produces only a comment line: a template body for the user hook that runs in the
        // completion case of LoadStep.
        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public string GenerateAfterCompleteSub()
        {
            return "// This method is excecuted after the wizard is completed.";
        }

        // The inverse of LoadStep, which passes WizardSDT.ToJson() to the components: the JSON in
        // WizardData is read back into WizardSDT.
        public void LoadSDTCode(StringBuilder sb)
        {
            sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
        }

        // Calls the step's own IsStepAvailable subroutine and then copies IsWizardStepAvailable
        // into the matching Steps item. indexCode is put into the code as written, either a
        // literal such as 3, giving Item(3), or a variable reference such as &WizardStep.
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
            sb.AppendLine("&" + GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
        }

        // Returns a fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 21509;
        }
    }
}
