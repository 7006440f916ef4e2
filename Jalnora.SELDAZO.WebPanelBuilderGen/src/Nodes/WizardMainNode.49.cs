/*
 * Builds a wizard section for a web panel designer form and writes the event code that runs it.
 * GetAbstractWebForm takes the form XML of a chosen layout web panel and finds its main wizard
 * table. It renames that table's controls to names specific to this node and splices in the
 * attributes markup and a web component that holds the current step. The
 * BaseDesignerNodeMethodImplementer methods return generated event and subroutine source as
 * strings. In that code the start code sets step 1, builds the steps collection and calls
 * LoadStep. LoadStep runs a Do Case over the child WizardStepNode list, and the next, previous and
 * go-to handlers move the step number and reload. When any step has a condition, the loads go
 * through a controller that skips steps marked unavailable. GetMappedSourceFromLayout and
 * GetControlMap rewrite event code copied from the layout object so that it uses this node's
 * control, variable and event names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Text.RegularExpressions;

using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Utils.Constants;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class attributes declare the controls, variables and methods this node owns. Each name
    // pattern carries an {InternalName} placeholder, and the Get*NameFromId calls below look names
    // up by the first argument (the id). Layout XML and generated code refer to each other only
    // through those ids.
    [NodeDefinition
        ("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false, InternalNameDescription = "Wizard")]

    // WebFormNode
    [ControlDef("TitleTextblock", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "TableMainWizard_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "Description_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "CollapsibleImageContainer_{InternalName}", true)]

    // Internal Variables
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Visible, "IsValid_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Visible, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Visible, "Step_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Visible, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Visible, "IsFinish_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Visible, "Steps_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Visible, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Visible, "Index_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Visible, "WizardData_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Visible, "WizardStep_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Visible, "IncreaseStep_{InternalName}", true)]

    // Dynamic components
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, @"'Finish({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, @"'Previous({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, @"'Next({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, @"'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.None, @"'U_WizardNext'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, @"'Cancel({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.None, @"'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, @"'DoPrevious({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, @"'DoNext({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, @"GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.None, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, @"'LoadStep({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.None, @"'U_LoadStep({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'GoToStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.None, @"'U_AfterComplete({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, @"'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "CollapsibleImage_{InternalName}.Click", true)]

    // Dynamic controls included into the WebFormNode
    [ControlDef("Previous", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "Previous_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "Next_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "Finish_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "Cancel_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "SELDAZOWizardStepsUC_{InternalName}", true)]

    // Including Dynamic Control
    [ControlDef("WizardStepComponent", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "StepComponent_{InternalName}", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        #region Node

        // A fixed caption. It does not depend on Title or on any other property.
        public override string InternalCaption
        {
            get { return "Wizard"; }
        }

        #endregion

        #region Properties

        // When Title is empty, IsVisibleProperty hides IconImage, Collapsible and StartCollapsed.
        // GetDefaultValue then picks the section class meant for sections without a title.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // The default comes from the WizardIcon designer setting (see GetDefaultValue). The
        // property is shown only under the abstract web form generator and only when Title is not
        // empty.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        [Description("Icon")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Title")]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        // Shown only under the abstract generator and only when Title is set. It also decides
        // whether StartCollapsed is offered.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title")]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        // IsVisibleProperty offers this only when the generator is abstract, Title is not empty
        // and Collapsible is true.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        // UpdateDescription reads this. An empty value removes the layout's Description text block
        // from the output, and any other value becomes that block's caption.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        // The structured type of the wizard data. GetVariables types the WizardSDT variable on it,
        // and InternalValidateData reports an error and fails when it is not set.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // The layout web panel whose form XML (GetAbstractWebForm) and event source
        // (GetDynamicMethods, GetMethod) are copied into this node. GetDefaultValue takes its
        // default from the WizardMainLayoutObject setting.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference ResponsiveLayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { SetPropertyValue("ResponsiveLayoutObject", value); }
        }

        // Loaded into the step component by the completion Case of LoadStep, after the last step.
        // It is also added at the end of GetWizardRelatedPanels when the reference resolves.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        public KBObjectReference AfterCompletePanel
        {
            get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
            set
            {
                SetPropertyValue("AfterCompletePanel", value);
            }
        }

        // When true and AfterCompletePanel resolves to a web panel, InitializeStepsControl adds
        // one extra entry after the real steps. The steps user control then lists the completion
        // panel as a step too.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
        public bool AfterCompletePanelAsNewStep
        {
            get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
            set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
        }

        // Used as the StepName of the extra completion entry. Its default is the Description of
        // the AfterCompletePanel web panel, or null when that panel does not resolve.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
        [BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
        public string AfterCompletePanelTitle
        {
            get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
            set { SetPropertyValue("AfterCompletePanelTitle", value); }
        }

        // Read through GetClassType rather than GetPropertyValue. GetComponentThemeClass returns
        // it as text, and its default depends on whether Title is empty.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public ClassType SectionClass
        {
            get { return (ClassType)GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

        #endregion

        #region Controls
        // Each Control* accessor maps a ControlDef id from the class attributes to this node's
        // resolved control name. The card component helpers use these names.
        public string ControlResponsiveTable_ContainerNode()
        {
            return (string)GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        public string ControlTitleCell()
        {
            return (string)GetControlNameFromId("TitleCell");
        }

        public string ControlTitleContainerTable()
        {
            return (string)GetControlNameFromId("TitleContainerTable");
        }

        public string ControlIcon()
        {
            return (string)GetControlNameFromId("Icon");
        }

        public string ControlTitleTextBlock()
        {
            return (string)GetControlNameFromId("TitleTextblock");
        }

        public string ControlCollapsibleImageContainer()
        {
            return (string)GetControlNameFromId("CollapsibleImageContainer");
        }

        public string ControlCollapsibleImage()
        {
            return (string)GetControlNameFromId("CollapsibleImage");
        }

        // Returns the resolved name of the main wizard table. UpdateMainTable renames the layout's
        // table to this same name, so both refer to one control.
        public string ControlAttributesContainerTable()
        {
            return (string)GetControlNameFromId(TableMainWizadInLayoutName);
        }

        // The resolved name of the ToggleCollapsibleSection subroutine, which
        // GenerateToggleSubroutineCode fills in.
        public string EventToggleSubroutine()
        {
            return (string)GetEventNameFromId("ToggleSubroutine");
        }

        /// <summary>
        /// Gets the collapsible open image.
        /// </summary>
        public KBObjectReference GetCollapsibleOpenImage()
        {
            // The images for the open and collapsed states come from the form's designer settings,
            // not from this node. So every wizard on one form shares them.
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
        }

        /// <summary>
        /// Gets the collapsible collapsed image.
        /// </summary>
        public KBObjectReference GetCollapsibleCollapsedImage()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
        }

        /// <summary>
        /// Gets the theme css class name for the icon.
        /// </summary>
        public string GetIconThemeClass()
        {
            // Also read from the shared designer settings, like the two image getters above.
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
        }

        /// <summary>
        /// Gets the theme css class of the attributes container collapsed by default
        /// </summary>
        public string GetCollapsedContainerThemeClass()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
        }

        /// <summary>
        /// Gets the theme css class name.
        /// <seealso cref="ICardComponent"/>
        /// </summary>
        public string GetComponentThemeClass()
        {
            // Satisfies ICardComponent. The value comes from the SectionClass property, so its
            // default follows the Title rule in GetDefaultValue.
            return SectionClass.ToString();
        }

        /// <summary>
        /// Gets the web panel of the layout object.
        /// </summary>
        public WebPanel GetLayoutObjectWebPanel()
        {
            // Returns null in two cases: when no layout object is referenced, and when the cache
            // has no entry for it. GetDynamicMethods relies on that null to produce no methods.
            LayoutObject responsiveLayoutObject;

            if (ResponsiveLayoutObject == null)
                return null;

            responsiveLayoutObject = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, ((KBObjectPart)this.FormDesignerPart).Model);

            if (responsiveLayoutObject == null)
                return null;

            // The cached layout entry holds the layout as an object, and this node only works with
            // web panel layouts, hence the cast.
            return (WebPanel)responsiveLayoutObject.Layout;
        }
        #endregion

        #region GetAbstractWebForm

        // Builds the node's abstract web form markup. The order of steps matters.
        // ReplaceControlNames runs first but leaves the names listed in GetUsedControlNames alone.
        // The later Update* steps find nodes by those unchanged layout names (for example
        // "Description" or "Next") and then rename them.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder tableHTML = new StringBuilder();

            // The wizard table's XML is wrapped in the card component start and end markup, which
            // carries the title, icon and collapse controls.
            CardComponentGeneratorHelper.AppendAbstractWebFormStart(tableHTML, this);
            
            // The layout document comes from LayoutObjectCache, the same source HasCancelAction()
            // and GetLayoutObjectWebPanel use.
            XmlDocument doc = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, ((KBObjectPart)this.FormDesignerPart).Model).WebFormContent;

            // A layout with no table whose controlName is "TableMainWizard" cannot be used. The
            // error names the layout object.
            XmlNode wizardLayoutNode = GetWizardLayoutMainNode(doc);
            if (wizardLayoutNode == null)
                throw new WebPanelDesignerException(String.Format(Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model).Name));

            ReplaceControlNames(wizardLayoutNode);
            UpdateUserControlSDT(wizardLayoutNode);
            UpdateMainTable(wizardLayoutNode);
            UpdateDescription(wizardLayoutNode);
            // UpdateAttributes and UpdateWizardStepComponent swap placeholder text blocks for real
            // markup. UpdateWizardStandardActions then wires the buttons, and it throws if
            // Previous, Next or Finish is missing.
            UpdateAttributes(wizardLayoutNode, webFormPart);
            UpdateWizardStepComponent(wizardLayoutNode);
            UpdateWizardStandardActions(wizardLayoutNode);

            // Only the wizard table's outer XML is emitted. The rest of the layout document is not
            // part of the output.
            tableHTML.Append(wizardLayoutNode.OuterXml);

            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(tableHTML);

            return tableHTML.ToString();
        }

        // The path begins with "//", so it searches the whole document. It returns the first table
        // whose controlName is exactly "TableMainWizard", or null.
        private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
        }


        // Each user control's properties are stored as an XML string in the
        // PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute. The method parses that string, edits it and
        // writes it back. The "//ucw" path starts at the document root, so every user control in
        // the owning document is visited, not only those inside the wizard table.
        private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
        {
            string value;
            XmlDocument customPropertiesDoc;
            foreach (XmlNode ucNode in wizardLayoutNode.SelectNodes("//ucw"))
            {
                XmlAttribute userControlCustomProperties = ucNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

                if (userControlCustomProperties != null)
                {
                    value = userControlCustomProperties.Value;
                    customPropertiesDoc = new XmlDocument();
                    customPropertiesDoc.LoadXml(value);

                    // Only the steps control is rebound. Its ControlName becomes this node's
                    // control name, and its steps list, current step and selected step are bound
                    // to this node's Steps, WizardStep and StepNumber variables with an "&"
                    // prefix. GoToStep later compares StepNumber with WizardStep.
                    if (UserControlHasControlName(customPropertiesDoc, "SELDAZOWizardSteps"))
                    {
                        UpdateUserControlProperty(customPropertiesDoc, "ControlName", (string)GetControlNameFromId("SELDAZOWizardStepsUC"));
                        UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
                        UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
                        UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
                    }

                    //there is no safe way to set a custom property string using the WebFormNode.TransformUserControlProperties method since it does not set the arrays properties, so it must be done manually
                    userControlCustomProperties.Value = customPropertiesDoc.OuterXml;
                }
            }
        }

        // Finds the Property whose Name text is "ControlName", then that Property's Value child,
        // and compares the Value text exactly. It returns false if either element is missing.
        private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
        {
            XmlNode controlNameNode = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");

            if (controlNameNode == null)
                return false;

            XmlNode controlNameValueNode = controlNameNode.ParentNode.SelectSingleNode("./Value");
            if (controlNameValueNode == null)
                return false;

            return controlNameValueNode.InnerText == controlName;
        }

        // The property name is put into the XPath as a quoted literal. A property that is not
        // present is silently skipped, and a null newValue is written as an empty string.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            XmlNode stepsPropertyNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
            if (stepsPropertyNode != null)
            {
                stepsPropertyNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
            }
        }

        /// <summary>
        /// Updates the standard wizard actions.
        /// </summary>
        /// <param name="wizardLayout">The wizard layout.</param>
        /// <exception cref="WebPanelDesignerException"></exception>
        private void UpdateWizardStandardActions(XmlNode wizardLayout)
        {
            UpdateWizardActionInWebForm(wizardLayout, "Previous", GetControlNameFromId("Previous") as string, GetEventNameFromId("Previous") as string);
            UpdateWizardActionInWebForm(wizardLayout, "Next", GetControlNameFromId("Next") as string, GetEventNameFromId("Next") as string);
            UpdateWizardActionInWebForm(wizardLayout, "Finish", GetControlNameFromId("Finish") as string, GetEventNameFromId("Finish") as string);

            if (HasCancelAction(wizardLayout))
            {
                UpdateWizardActionInWebForm(wizardLayout, "Cancel", GetControlNameFromId("Cancel") as string, GetEventNameFromId("Cancel") as string);
            }
        }

        // This overload is for the code generators (LoadStep, the Cancel event), which have no
        // layout node at hand. It reloads the layout from the cache and checks it there, so
        // generated code agrees with the markup produced by GetAbstractWebForm.
        private bool HasCancelAction()
        {
            LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, ((KBObjectPart)this.FormDesignerPart).Model);
            XmlDocument wizardLayout = layoutObject.WebFormContent;
            XmlNode mainNode = GetWizardLayoutMainNode(wizardLayout);

            return this.HasCancelAction(mainNode);
        }

        // Because the path starts with "//", this checks the whole owning document, not only the
        // subtree under wizardLayout.
        private bool HasCancelAction(XmlNode wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
        }

        /// <summary>
        /// Updates the wizard action in web form.
        /// </summary>
        /// <param name="wizardLayout">The wizard layout.</param>
        /// <param name="wizardAction">The wizard action.</param>
        /// <param name="newControlName">New name of the control.</param>
        /// <param name="newEvent">The new event.</param>
        private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
        {
            object node = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");

            if (node == null)
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));

            Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty((XmlNode)node, "controlName", newControlName);
            Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty((XmlNode)node, "onClickEvent", newEvent);
        }

        /// <summary>
        /// Updates the wizard step component.
        /// </summary>
        /// <param name="wizardLayout">The wizard layout.</param>
        /// <exception cref="WebPanelDesignerException"></exception>
        private void UpdateWizardStepComponent(XmlNode wizardLayout)
        {
            string xPath = "//textblock[@controlName=\"WizardStepComponent\"]";

            string newContent = WebLayoutHelper.WebComponent((string)GetControlNameFromId("WizardStepComponent"), string.Empty);

            ReplaceLayoutNode(wizardLayout, xPath, newContent, String.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
        }

        // Swaps the "Attributes" text block for the markup of the AttributesNode child. When there
        // is no such child, or its markup is empty, the content is empty and ReplaceLayoutNode
        // removes the block. So a missing block is an error only when there is something to
        // insert.
        private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
        {
            string xPath = "//textblock[@controlName=\"Attributes\"]";
            string content = null;

            if (GetChildByType<AttributesNode>() != null)
            {
                content = GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);
            }
            else
            {
                content = String.Empty;
            }

            ReplaceLayoutNode(wizardLayout, xPath, content, String.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "Attributes"));
        }

        // Empty content removes whatever the path matches, and does not care whether anything
        // matched. Other content must match at least one node, or errorMessage is thrown. The
        // content must parse as XML with one root element.
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            XmlDocument tempNodeDoc;
            XmlNode nodeToReplace;
            if (string.IsNullOrEmpty(newContent))
            {
                WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
            }
            else if (wizardLayout.SelectNodes(xPath).Count == 0)
            {
                throw new WebPanelDesignerException(errorMessage);
            }
            else
            {
                tempNodeDoc = new XmlDocument();
                tempNodeDoc.LoadXml(newContent);

                // DOM nodes cannot move between documents. The parsed root is therefore imported,
                // with all its children, into the layout's document before the replacement.
                nodeToReplace = wizardLayout.OwnerDocument.ImportNode(tempNodeDoc.DocumentElement, true);

                WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), nodeToReplace, wizardLayout);
            }
        }

        // Renames the "TableMainWizard" table to the same resolved name that
        // ControlAttributesContainerTable returns. It is one of the names ReplaceControlNames left
        // unchanged.
        private void UpdateMainTable(XmlNode wizardLayout)
        {
            XmlNode tableMain = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");

            if (tableMain == null)
                throw new WebPanelDesignerException(String.Format(Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));

            Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(tableMain, "controlName", (string)GetControlNameFromId(TableMainWizadInLayoutName));
        }

        // Requires a "Description" text block in the layout. An empty Description property removes
        // the block; any other value renames it and sets its caption.
        private void UpdateDescription(XmlNode wizardLayout)
        {
            XmlNode desc = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");

            if (desc == null)
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECLayoutWizardButtonNotFound, "Description"));

            if (String.IsNullOrEmpty(Description))
            {
                desc.ParentNode.RemoveChild(desc);
            }
            else
            {
                Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(desc, "controlName", (string)GetControlNameFromId("Description"));
                Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(desc, "caption", Description);
            }
        }
        
        /// <summary>
        /// Replaces the name of the control.
        /// </summary>
        /// <param name="wizardLayoutDoc">The wizard layout doc.</param>
        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            List<string> usedControlNames = GetUsedControlNames();

            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, this.InternalName);
        }


        // Returns a new list on each call. GetControlMap adds names to the list it gets, so a
        // shared list would grow from one call to the next.
        private List<String> GetUsedControlNames()
        {
            return new List<String>(new string[]{   TableMainWizadInLayoutName,
                                                    "Description",
                                                    "Attributes",
                                                    "WizardStepComponent",
                                                    "SELDAZOWizardSteps",
                                                    "Previous",
                                                    "Next",
                                                    "Finish",
                                                    "Cancel" });
        }

        #endregion

        #region INodeGetDefaultValue

        // Every handled property returns true. For AfterCompletePanelTitle with no resolvable
        // panel the value is null. For SectionClass the model's default class is chosen by Title:
        // without-title when Title is null or empty, with-title otherwise. Any other property name
        // throws with the node path.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {

            switch (propertyName)
            {
                case "ResponsiveLayoutObject":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
                    return true;
                case "AfterCompletePanelTitle":
                    WebPanel afterCompleteWp = AfterCompletePanel.GetKBObject(ResolverHelper.GetModel(properties)) as WebPanel;
                    if (afterCompleteWp != null)
                    {
                        value = afterCompleteWp.Description;
                        return true;
                    }
                    value = null;
                    return true;
                case "SectionClass":
                    if (String.IsNullOrEmpty(Title))
                    {
                        value = new ClassType(((KBObjectPart)this.FormDesignerPart).Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
                        return true;
                    }
                    value = new ClassType(((KBObjectPart)this.FormDesignerPart).Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
                    return true;
                case "IconImage":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
                    return true;
            }

            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }
        #endregion

        #region INodeIsVisibleProperty

        // hasAfterCompletePanel is true only when the reference is set and resolves in the model.
        // The title of the completion step is offered only when such a panel exists and
        // AfterCompletePanelAsNewStep is true. The appearance properties are offered only with the
        // abstract web form generator.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool hasAfterCompletePanel;

            if (AfterCompletePanel != null)
                hasAfterCompletePanel = AfterCompletePanel.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) != null;
            else
                hasAfterCompletePanel = false;

            switch (propertyName)
            {
                case "AfterCompletePanelAsNewStep":
                    return hasAfterCompletePanel;
                case "AfterCompletePanelTitle":
                    if (!hasAfterCompletePanel)
                        return false;
                    return AfterCompletePanelAsNewStep;
                case "SectionClass":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
                case "IconImage":
                case "Collapsible":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
                        return false;
                    return !String.IsNullOrEmpty(Title);
                case "StartCollapsed":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
                        return false;
                    if (String.IsNullOrEmpty(Title))
                        return false;
                    return Collapsible;
            }

            // A property that has a visibility resolver attribute but no case here ends up
            // throwing, rather than being treated as visible.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region Validate

        // Checks in order. If the layout object is unset or does not resolve, that is an error and
        // validation fails. If the object is not marked as a layout, or its layout type is not
        // Wizard, it only gets a warning and checking goes on. A missing SDT or a form without
        // smooth UX is an error. Only when none of these hold does it return true.
        protected override bool InternalValidateData(OutputMessages output)
        {
            KBObjectReference layoutObjectReference = ResponsiveLayoutObject;

            if (layoutObjectReference != null)
            {
                KBObject layoutObject = layoutObjectReference.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model);

                if (layoutObject != null)
                {
                    if (((PropertiesObject)layoutObject).GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
                    {
                        if (((PropertiesObject)layoutObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Wizard)
                        {
                            output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.ObjectLayoutIsNotForWizard, layoutObject.Name), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this), new UrlPosition(@"http://wiki.example/tools/servlet/hwikibypageid?20802", Messages.MoreInformation) }));
                        }
                    }
                    else
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.ObjectIsNotBasicLayout, layoutObject.Name), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this), new UrlPosition(@"http://wiki.example/tools/servlet/hwikibypageid?20802", Messages.MoreInformation) }));
                    }

                    if (SDT == null)
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.WizardSDTNotSet, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, "SDT"), new UrlPosition(@"http://wiki.example/tools/servlet/wiki?21514", Messages.MoreInformation) }));
                        return false;
                    }

                    if (!((this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX()))
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.WizardOnlySmooth, MessageLevel.Error));
                        return false;
                    }
                    return true;
                }
                else
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                    return false;
                }
            }
            else
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }
        }

        #endregion

        #region Commands

        // Adding steps is always offered. The three ways to add attributes appear only while the
        // node has no AttributesNode child, so the commands keep at most one such child.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandCreateWizardStep();

            if (this.GetChildByType<AttributesNode>() == null)
            {
                yield return new CommandAddAttributesFromTransaction();
                yield return new CommandAddAttributesFromDataProvider();
                yield return new CommandAddAttributesFromSDT();
            }
        }
        #endregion

        #region Code generation

        #region Generator Interfaces

        /// <summary>
        /// Determines whether the wizard contains conditional step.
        /// </summary>
        /// <returns></returns>
        public bool ShouldContainConditionalStep()
        {
            if (GetChildByType<WizardStepsNode>() != null)
            {
                return GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition);
            }

            return false;
        }

        // A lazy iterator, so these variables are created only as the caller enumerates. WizardSDT
        // takes the user's SDT. Steps and Step come from a fixed steps type looked up by name in
        // the model, Step at its item level. The three conditional variables are added only when
        // ShouldContainConditionalStep is true.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            Variable varib;
            varib = new Variable(varsPart);
            varib.Type = eDBType.BOOLEAN;
            yield return new FormVariable(varib, "IsFinish");

            varib = new Variable(varsPart);
            varib.Type = eDBType.NUMERIC;
            yield return new FormVariable(varib, "WizardStep");

            varib = new Variable(varsPart);
            varib.Type = eDBType.NUMERIC;
            yield return new FormVariable(varib, "StepNumber");

            varib = new Variable(varsPart);
            varib.Type = eDBType.LONGVARCHAR;
            yield return new FormVariable(varib, "WizardData");

            varib = new Variable(varsPart);
            varib.Type = eDBType.BOOLEAN;
            yield return new FormVariable(varib, "IsValidWizard");

            //Wizard SDT
            varib = new Variable(varsPart);
            Jalnora.Genexus.Common.Objects.SDT iDef = SDT.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.SDT;
            CommonHelpers.DefineVariableOnSDT(varib, iDef);
            yield return new FormVariable(varib, "WizardSDT");

            varib = new Variable(varsPart);
            // The steps collection uses the fixed SELDAZOWizardSteps type from the model, not the
            // user's SDT.
            Jalnora.Genexus.Common.Objects.SDT sdtStepCol = Jalnora.Genexus.Common.Objects.SDT.Get(((KBObjectPart)this.FormDesignerPart).Model, new QualifiedName("SELDAZOWizardSteps"));
            CommonHelpers.DefineVariableOnSDT(varib, sdtStepCol);
            yield return new FormVariable(varib, "Steps");

            varib = new Variable(varsPart);
            CommonHelpers.DefineVariableOnSDTLevel(varib, sdtStepCol, "SELDAZOWizardStepsItem");
            yield return new FormVariable(varib, "Step");

            if (ShouldContainConditionalStep())
            {
                varib = new Variable(varsPart);
                varib.Type = eDBType.BOOLEAN;
                yield return new FormVariable(varib, "IncreaseStep");

                varib = new Variable(varsPart);
                varib.Type = eDBType.BOOLEAN;
                yield return new FormVariable(varib, "IsWizardStepAvailable");

                varib = new Variable(varsPart);
                varib.Type = eDBType.NUMERIC;
                yield return new FormVariable(varib, "AuxIndex");
            }
        }

        // Emits the call used after each change of step. With conditional steps, it first sets
        // IncreaseStep from the bool and then calls the controller. For example, true emits
        // "&<IncreaseStep> = True" (bool.ToString gives "True") and then the controller call.
        // Without conditional steps, it calls LoadStep directly.
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (this.ShouldContainConditionalStep())
            {
                sb.AppendLine(String.Format(@"&{0} = {1}", GetVariableNameFromId("IncreaseStep"), increaseStep));
                sb.AppendLine(@" Do " + GetEventNameFromId("LoadConditionalStepControler"));
            }
            else
            {
                sb.AppendLine(@"Do " + GetEventNameFromId("LoadStep"));
            }
        }

        #endregion

        #region Method generation

        // Order matters. The steps collection must exist before any load, because the controller
        // reads and writes its items. InitializeWizardSDT runs before the first step's component
        // is created with the SDT's JSON. The load passes true, so a first step that is
        // unavailable is skipped forward.
        public void AppendStartCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);

            sb.AppendLine(@"&" + GetVariableNameFromId("WizardStep") + " = 1");

            sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = False");

            sb.AppendLine(@"Do " + GetEventNameFromId("InitializeStepsControl"));

            sb.AppendLine(@"Do " + GetEventNameFromId("InitializeWizardSDT"));

            this.LoadStepMethodToCall(sb, true);
        }


        // Builds the Steps collection in the generated code, one item per WizardStepNode in child
        // order, numbered from 1 and all marked Available. With three steps and
        // AfterCompletePanelAsNewStep set, the items are numbered 1, 2, 3 and 4, with the fourth
        // titled AfterCompletePanelTitle. Without a WizardStepsNode child only the empty
        // collection is created.
        [BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder sb = new StringBuilder();

            string variableNameStepSDTList = (string)GetVariableNameFromId("Steps");
            string stepVarName = (string)GetVariableNameFromId("Step");

            sb.AppendLine("&" + variableNameStepSDTList + " = new()");

            int i = 1;

            WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();

            if (stepsNode != null)
            {
                foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    sb.AppendLine("&" + stepVarName + " = new()");
                    sb.AppendLine(string.Format("&{0}.StepNumber = {1}", stepVarName, i));
                    // The title goes inside double quotes in the generated assignment as it is.
                    sb.AppendLine("&" + stepVarName + ".StepName = \"" + step.Title + "\"");
                    sb.AppendLine("&" + stepVarName + ".Available = True");
                    sb.AppendLine("&" + variableNameStepSDTList + ".Add(&" + stepVarName + ")");

                    i += 1;
                }

                // The extra entry is added only when the flag is set and AfterCompletePanel
                // resolves to a web panel. It takes number i, which after the loop equals the step
                // count plus one.
                if (this.AfterCompletePanelAsNewStep)
                {
                    if (AfterCompletePanel != null)
                    {
                        if (AfterCompletePanel.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as WebPanel != null)
                        {
                            sb.AppendLine("&" + stepVarName + " = new()");
                            sb.AppendLine(string.Format("&{0}.StepNumber = {1}", stepVarName, i));
                            sb.AppendLine("&" + stepVarName + ".StepName = \"" + AfterCompletePanelTitle + "\"");
                            sb.AppendLine("&" + stepVarName + ".Available = True");
                            sb.AppendLine("&" + variableNameStepSDTList + ".Add(&" + stepVarName + ")");
                        }
                    }
                }
            }

            return sb.ToString();
        }

        // Generates only comment lines. The subroutine is a user hook that AppendStartCode calls
        // before the first step is loaded.
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        public string GenerateInitializeWizardSDT()
        {
            StringBuilder sb = new StringBuilder();

            string variableNameSDT = (string)GetVariableNameFromId("WizardSDT");

            sb.AppendLine(@"// This method is executed before the first step is created.");
            sb.AppendLine(@"// In this method &" + variableNameSDT + @" can be initialized to pre load Wizard Data.");

            return sb.ToString();
        }

        // The generated code first resets the buttons to a middle step's state: Next and Previous
        // shown, Finish hidden, IsFinish false. Then a Do Case on WizardStep creates each step's
        // component and passes the wizard data as JSON. Case 1 hides Previous. The last case hides
        // Next, shows Finish and sets IsFinish. One extra case, count plus one, is the completion
        // state. With one step, Case 1 gets both the first and the last adjustments.
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            StringBuilder sb = new StringBuilder();

            string variableNameWizardStep = (string)GetVariableNameFromId("WizardStep");
            string variableNameIsFinish = (string)GetVariableNameFromId("IsFinish");
            string variableNameWizardSDT = (string)GetVariableNameFromId("WizardSDT");

            string backControlName;
            string cancelControlName = String.Empty;
            string nextControlName;
            string finishControlName;
            string stepComponentControlName = (string)GetControlNameFromId("WizardStepComponent");

            KBModel model = ((KBObjectPart)this.FormDesignerPart).Model;

            WizardStepsNode stepsNode;
            string wizardSDTJson;

            nextControlName = (string)GetControlNameFromId("Next");
            backControlName = (string)GetControlNameFromId("Previous");
            finishControlName = (string)GetControlNameFromId("Finish");

            // The Cancel button is touched only when the layout has it, which matches
            // UpdateWizardStandardActions wiring it only in that case.
            bool hasCancelButton = HasCancelAction();

            if (hasCancelButton)
                cancelControlName = (string)GetControlNameFromId("Cancel");

            // The "&" is added by the format string below. So for a WizardSDT variable named W the
            // argument is "&W.ToJson()".
            wizardSDTJson = variableNameWizardSDT + ".ToJson()";

            sb.AppendLine(nextControlName + ".Visible = True");
            sb.AppendLine(backControlName + ".Visible = True");
            sb.AppendLine(finishControlName + ".Visible = False");
            sb.AppendLine("&" + variableNameIsFinish + " = False");

            if (hasCancelButton)
                sb.AppendLine(cancelControlName + ".Visible = True");

            sb.AppendLine("Do Case");

            stepsNode = this.GetChildByType<WizardStepsNode>();

            int i = 1;
            if (stepsNode != null)
            {
                int stepsCount = stepsNode.GetChildrenByType<WizardStepNode>().Count();

                foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    sb.AppendLine(String.Format(@"Case &{0} = {1}", variableNameWizardStep, i));
                    // Each step's WebComponent must resolve in the model, because its qualified
                    // name is written into the Create call.
                    sb.AppendLine(String.Format(@"{0}.Object = {1}.Create(&{2})", stepComponentControlName, step.WebComponent.GetKBObject(model).QualifiedName, wizardSDTJson));

                    if (i == 1)
                    {
                        sb.AppendLine(backControlName + ".Visible = False");
                    }

                    if (i == stepsCount)
                    {
                        sb.AppendLine(nextControlName + ".Visible = False");
                        sb.AppendLine(finishControlName + ".Visible = True");
                        sb.AppendLine("&" + variableNameIsFinish + " = True");
                    }

                    i += 1;
                }

                //Runs if the wizard finishes
                sb.AppendLine(String.Format(@"Case &{0} = {1}", variableNameWizardStep, i));

                // Without a resolvable AfterCompletePanel the completion case only hides the
                // buttons, marks the steps control complete and calls the after-complete hook. The
                // component keeps its last step.
                if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(model) != null)
                {
                    sb.AppendLine(String.Format(@"{0}.Object = {1}.Create(&{2})", stepComponentControlName, AfterCompletePanel.GetKBObject(model).QualifiedName, wizardSDTJson));
                }

                if (hasCancelButton)
                    sb.AppendLine(cancelControlName + ".Visible = False");

                sb.AppendLine(nextControlName + ".Visible = False");
                sb.AppendLine(backControlName + ".Visible = False");

                sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
                sb.AppendLine("Do " + GetEventNameFromId("UserAfterCompleteSub"));
            }

            // EndCase is always written, closing the "Do Case" above.
            sb.AppendLine("EndCase");

            // The user load-step hook runs after every load, including the completion case.
            sb.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            return @"// This method is executed after a new step is loaded";
        }

        // The generated handler first deserializes the incoming WizardData into WizardSDT. If
        // IsFinish is set, it runs the before-complete hook. If IsValidWizard is still true
        // afterwards, it jumps to step count plus one, the completion case. Otherwise it adds one
        // to WizardStep, clears IsFinish, reloads and calls the user's next hook. For example,
        // with 3 steps, Next on step 2 leads to step 3, and Finish on step 3 leads to step 4.
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            string stepVarName = (string)GetVariableNameFromId("WizardStep");

            string finishVarName = (string)GetVariableNameFromId("IsFinish");

            LoadSDTCode(sb);

            WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;

            // The root form node adds its own wizard data loading code right after the SDT is
            // deserialized and before the finish check.
            webForm.AppendWizardSDTLoad(sb);

            sb.AppendLine("If &" + finishVarName);
            sb.AppendLine("&" + (string)GetVariableNameFromId("IsValidWizard") + " = True");
            sb.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));
            // IsValidWizard is set to True just before the user hook, so the hook has to set it to
            // False to stop completion.
            sb.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));

            WizardStepsNode stepsNode = this.GetChildByType<WizardStepsNode>();
            if (stepsNode != null)
            {
                sb.AppendLine(String.Format("&{0} = {1}", stepVarName, stepsNode.GetChildrenByType<WizardStepNode>().Count() + 1));
            }
            LoadStepMethodToCall(sb, true);
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            sb.AppendLine("&" + stepVarName + @"=  &" + stepVarName + " + 1");
            sb.AppendLine("&" + finishVarName + " = False");
            LoadStepMethodToCall(sb, true);
            sb.AppendLine("Do " + GetEventNameFromId("U_GlobalWizardNext"));
            sb.AppendLine("EndIf");

            // Appended after the whole If block, so the related grid refresh runs on both the
            // finish path and the advance path.
            webForm.AppendRelatedGridRefreshInWizard(sb);

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            return @"// This method is executed after the Next action is performed in the wizard.";
        }

        // A user hook that generates comment text only. GlobalWizardNext calls it before
        // completion and reads IsValidWizard afterwards.
        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            string validVarName = (string)GetVariableNameFromId("IsValidWizard");
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(@"// Use this subrutine to execute custom code before the wizard is completed");
            sb.AppendLine(@"// Validations can be performed in this method. Set the &" + validVarName + @" variable to False if the wizard data is invalid");

            return sb.ToString();
        }

        // DoNext does not change WizardStep. It only emits a call to a global confirm event. In
        // the generated code, WizardStep is advanced only in the GlobalWizardNext handler.
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return @"GlobalEvents.SELDAZO_WizardConfirm()";
        }

        // The generated code goes back only when WizardStep is above 1, so step 1 stays put. The
        // load passes false, so when the previous step is unavailable the controller keeps
        // searching backwards.
        [BaseDesignerNodeMethodImplementer("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            StringBuilder sb = new StringBuilder();
            string variableNameStep = (string)GetVariableNameFromId("WizardStep");

            sb.AppendLine(@"If &" + variableNameStep + " > 1");
            sb.AppendLine(@" &" + variableNameStep + " =  &" + variableNameStep + " - 1");
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");

            return sb.ToString();
        }

        // StepNumber is the steps control's selected step. A step ahead of the current one goes
        // through DoNext, like the Next button, rather than a direct jump. A step behind is set
        // directly and loaded with false (backwards). An equal step does nothing. For example, on
        // step 3, choosing step 1 sets WizardStep to 1, and choosing step 5 calls DoNext.
        [BaseDesignerNodeMethodImplementer("GoToStep")]
        public string GenerateGoToStepSub()
        {
            StringBuilder sb = new StringBuilder();
            string variableNameStep = (string)GetVariableNameFromId("WizardStep");
            string variableNameConditionalStep;

            variableNameConditionalStep = (string)GetVariableNameFromId("StepNumber");

            sb.AppendLine("If &" + variableNameConditionalStep + " > &" + variableNameStep);
            sb.AppendLine(@"Do " + GetEventNameFromId("DoNext"));

            sb.AppendLine("Else");

            sb.AppendLine("If &" + variableNameConditionalStep + " < &" + variableNameStep);
            sb.AppendLine(@"&" + variableNameStep + " = &" + variableNameConditionalStep);
            LoadStepMethodToCall(sb, false);

            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");

            return sb.ToString();
        }

        // Returns null when no step has a condition. In that case LoadStepMethodToCall never emits
        // a call to this subroutine, and GetVariables defines none of the variables it uses.
        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
        public string LoadConditionalStepController()
        {
            if (ShouldContainConditionalStep())
            {
                StringBuilder sb = new StringBuilder();
                int i = 0;

                string isAvailableVariableName = (string)GetVariableNameFromId("IsWizardStepAvailable");
                string variableNameIndex = (string)GetVariableNameFromId("AuxIndex");
                string variableWizardStep = (string)GetVariableNameFromId("WizardStep");
                string variableIncreaseStep = (string)GetVariableNameFromId("IncreaseStep");
                string variableStepSDTList = (string)GetVariableNameFromId("Steps");
                string variableStep = (string)GetVariableNameFromId("Step");

                WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();

                // When moving backwards, every steps collection item after the current step is
                // marked Available again. For example, going back to step 2 of 4 marks items 3 and
                // 4 Available, so conditions can be checked again on later steps.
                sb.AppendLine(string.Format("If not &{0}", variableIncreaseStep));
                // Set index variable to 0, it is necesary to determine if it should increase or descrease the step
                sb.AppendLine(string.Format("&{0} = 0", variableNameIndex));
                sb.AppendLine(String.Format("For &{0} in &{1}", variableStep, variableStepSDTList));
                sb.AppendLine(string.Format("&{0} += 1", variableNameIndex));
                sb.AppendLine(string.Format("If &{0} > &{1}", variableNameIndex, variableWizardStep));
                sb.AppendLine(string.Format("&{0}.Available = True", variableStep));
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndIf");

                // i counts every step, not only conditional ones. So the literal index passed to
                // DisableStepCode matches the step's position in the Steps collection, which
                // InitializeStepsControl builds in the same child order.
                foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    i += 1;
                    // Steps whose CheckCondition is Always have their availability refreshed on
                    // every load, whatever the current step. Other conditional steps are checked
                    // only when reached, in CheckConditionsInSteps.
                    if (step.HasCondition && step.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
                    {
                        sb.AppendLine("&" + isAvailableVariableName + " = True");
                        DisableStepCode(sb, step, i.ToString());
                    }
                }

                sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
                // This skips unavailable steps, forwards or backwards depending on IncreaseStep.
                // Going backwards from step 1 it turns forwards. Going forwards nothing here bounds the step
                // number, so the loop runs on until CheckConditionsInSteps reports a step as
                // available.
                sb.AppendLine("Do While not &" + isAvailableVariableName);
                // Each pass moves one step and then checks again. CheckConditionsInSteps resets
                // IsWizardStepAvailable to True, so landing on a step without a condition ends the
                // loop.
                sb.AppendLine("If &" + variableIncreaseStep);
                sb.AppendLine("&" + variableWizardStep + " +=1");
                sb.AppendLine("Else");
                sb.AppendLine("If &" + variableWizardStep + " > 1");
                sb.AppendLine(string.Format("&{0} -=1", variableWizardStep));
                sb.AppendLine("Else");
                sb.AppendLine(string.Format("&{0} = True", variableIncreaseStep));
                sb.AppendLine("EndIf");
                sb.AppendLine("EndIf");
                sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
                sb.AppendLine("EndDo");
                // LoadStep is called directly here. LoadStepMethodToCall would emit a call back
                // into this same subroutine when conditional steps exist.
                sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));

                return sb.ToString();
            }
            return null;
        }

        // Like the controller, it returns null when no step has a condition. The generated code
        // sets IsWizardStepAvailable to True and adds a Case only for conditional steps, by their
        // 1-based position. With conditions on steps 2 and 4 of 4, only Case 2 and Case 4 exist,
        // and any other value, including the completion number 5, leaves the flag True.
        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
        public string CheckConditionsInStepsSub()
        {
            int i = 0;

            WizardStepsNode stepsNode;

            string variableWizardStep = (string)GetVariableNameFromId("WizardStep");

            if (this.ShouldContainConditionalStep())
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(@"&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
                sb.AppendLine(@"Do Case");

                stepsNode = GetChildByType<WizardStepsNode>();
                foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    i += 1;
                    if (step.HasCondition)
                    {
                        sb.AppendLine(String.Format(@"Case &{0} = {1}", variableWizardStep, i));
                        DisableStepCode(sb, step, "&" + variableWizardStep);
                    }
                }

                sb.AppendLine("EndCase");

                return sb.ToString();
            }
            return null;
        }
        /// <summary>
        /// Sets the availability of the wizard step.
        /// </summary>
        /// <param name="wizardStep">The wizard step.</param>
        /// <param name="indexCode">The wizard step index code in the UC collection.</param>
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
            sb.AppendLine(String.Format(@"&{0}.Item({1}).Available = &{2}", (string)GetVariableNameFromId("Steps"), indexCode, GetVariableNameFromId("IsWizardStepAvailable")));
        }

        // A user hook producing comment text. The completion case of LoadStep calls it after the
        // completion state is shown.
        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public string GenerateAfterCompleteSub()
        {
            return @"// This method is excecuted after the wizard is completed.";
        }
        #endregion

        // Emits the deserialization of WizardData, the GlobalWizardNext parameter (see
        // GetMethodParameters), into WizardSDT. GlobalWizardNext puts it first, so the handler
        // works on the data it received.
        public void LoadSDTCode(StringBuilder sb)
        {
            sb.AppendLine(String.Format(@"&{0}.FromJson(&{1})", ((string)GetVariableNameFromId("WizardSDT")), ((string)GetVariableNameFromId("WizardData"))));
        }
       
        #region Cancel event
        // The body is a single "return". When the layout has no Cancel action it returns null,
        // matching UpdateWizardStandardActions, which wires no Cancel button in that case.
        [BaseDesignerNodeMethodImplementer("Cancel")]
        public string GenerateCancelEvent()
        {
            if (HasCancelAction())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("return");
                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region Previous event
        // Previous only delegates to DoPrevious, so the step logic lives in one subroutine.
        [BaseDesignerNodeMethodImplementer("Previous")]
        public string GeneratePreviousEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"Do " + GetEventNameFromId("DoPrevious"));
            return sb.ToString();
        }
        #endregion

        #region Next event
        [BaseDesignerNodeMethodImplementer("Next")]
        public string GenerateNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"Do " + GetEventNameFromId("DoNext"));
            return sb.ToString();
        }
        #endregion

        #region Finish event
        // Finish delegates to DoNext, the same as Next. The generated GlobalWizardNext handler
        // decides between advancing and completing by reading IsFinish, which LoadStep sets on the
        // last step.
        [BaseDesignerNodeMethodImplementer("Finish")]
        public string GenerateFinishEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"Do " + GetEventNameFromId("DoNext"));
            return sb.ToString();

        }
        #endregion

        #region Methods
        // Only GlobalWizardNext takes a parameter, the WizardData variable with an "&" prefix.
        // Every other method gets null here.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "GlobalWizardNext":
                    return String.Format("&{0}", this.GetVariableNameFromId("WizardData"));
                default:
                    return null;
            }
        }
        #endregion

        #region Collapsing
        /// <summary>
        /// Generates the collapsing code of the title.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
        }

        /// <summary>
        /// Generates the click event of the title.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
        }

        #endregion

        #endregion

        #region Generator Interfaces
        #region IMethodsGenerator members

        // Always false, for every method.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #region INameMapGenerator

        // Maps the literal variable names the layout's event code uses, "&Steps" and
        // "&StepNumber", to this node's variable names. The second regex pass of
        // GetMappedSourceFromLayout applies it.
        public Dictionary<string, string> GetVariableNameMap()
        {
            return new Dictionary<string, string>
                {
                    { "&Steps", "&" + this.GetVariableNameFromId("Steps")}, 
                    { "&StepNumber", "&" + this.GetVariableNameFromId("StepNumber")}, 
                };
        }

        #endregion

        /// <summary>
        /// Gets a dictionary containing the transformations for event names from the layout API to form API
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetMethodNameTransformationMap()
        {
            return new Dictionary<string, string>
                {
                    {GetWizardLayoutEvent("GoToStep"), GetEventNameFromId("GoToStep")}
                };
        }

        /// <summary>
        /// Get the event name as invoked from the layout
        /// </summary>
        /// <param name="internalName">Internal name of the event.</param>
        /// <returns>The layout event name </returns>
        public string GetWizardLayoutEvent(string internalName)
        {
            return "'" + internalName + "'";
        }

        // Collects the step web components in child order, then AfterCompletePanel last when it
        // resolves. Steps with no WebComponent reference are left out.
        public Jalnora.Common.Collections.BaseCollection<WebPanel> GetWizardRelatedPanels()
        {
            Jalnora.Common.Collections.BaseCollection<WebPanel> wizardPanels = new Jalnora.Common.Collections.BaseCollection<WebPanel>();
            WizardStepsNode stepsNode = this.GetChildByType<WizardStepsNode>();

            if (stepsNode != null)
            {
                foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    if (step.WebComponent != null)
                        wizardPanels.Add(step.WebComponent.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as WebPanel);
                }
            }

            if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) != null)
                wizardPanels.Add(this.AfterCompletePanel.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as WebPanel);

            return wizardPanels;
        }
        #endregion

        #region IDynamicMethodsGenerator

        // Turns each method in the layout's event source, except 'GoToStep', into a visible
        // dynamic MethodDef. Each keeps the layout name as its id, along with its method type and
        // parentheses flag, and its final name goes through the layout's control map. Without a
        // layout web panel, or when the source is blank, the collection is empty.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methods = new Jalnora.Common.Collections.BaseCollection<MethodDefAttribute>();

            WebPanel wp = GetLayoutObjectWebPanel();

            if (wp != null)
            {
                string source = wp.Parts.Get<EventsPart>().Source;

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(GetWizardLayoutMainNode(wp.WebForm.Document).OuterXml);

                Dictionary<string, string> controlMap = GetControlMap(wp.WebForm.Document);

                if (!String.IsNullOrEmpty(source.Trim()))
                {
                    foreach (MethodCode method in CodeFragment.GetParsedEventLines(source).Where(c => c is MethodCode))
                    {
                        if (method.Name != GetWizardLayoutEvent("GoToStep"))
                        {
                            methods.Add(new MethodDefAttribute(method.Name, method.Type, MethodVisibilityType_Enum.Visible, CommonHelpers.GetFinalGenerationEventNamePattern(method.Name, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties), true, method.HasParentheses));
                        }
                    }
                }
            }
            return methods;
        }

        #endregion

        // Dynamic methods use the layout method name as InternalId. So this finds the first method
        // with that name in the layout source and returns its body rewritten to this node's names.
        public override string GetMethod(MethodDefAttribute method)
        {
            CodeFragment methodCode = CodeFragment.GetParsedEventLines(GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source).FirstOrDefault(m => m is MethodCode && ((MethodCode)m).Name == method.InternalId);
            return GetMappedSourceFromLayout(methodCode == null ? null : ((MethodCode)methodCode).Source);
        }

        // The control map is built from the current form's GridLayout, not from the layout object.
        // Three regex passes then run in order: words between non-word characters through the
        // control map, "&name" variables through GetVariableNameMap, and "Do 'name'" or "Do
        // \"name\"" calls through GetMethodNameTransformationMap. For example, "Do 'GoToStep'"
        // captures "'GoToStep'" and becomes "Do " followed by this node's GoToStep event name.
        internal string GetMappedSourceFromLayout(string source)
        {
            Dictionary<string, string> controlMap = null;
            Dictionary<string, string> namesMap;
            Dictionary<string, string> methodMap;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml((this.FormDesignerPart.RootElement as WebFormNode).GridLayout);
            controlMap = GetControlMap(xmlDoc);

            namesMap = GetVariableNameMap();
            methodMap = GetMethodNameTransformationMap();
            return Regex.Replace(Regex.Replace(Regex.Replace(source, @"\W(\w+)\W", new ControlMatchEvaluator(controlMap).Evaluator), @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(namesMap).Evaluator), @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodMap).Evaluator);
        }

        // Builds the old-to-new name map for every control in the given layout document whose name
        // is not already in use. Names are assigned one at a time, and each new name is added to
        // the used list before the next one is made.
        private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
        {
            // Set all the control names incrementally to avoid conflicts
            List<string> usedControlNames = GetUsedControlNames();

            var controlMap = new Dictionary<string, string>();

            bool repeat = true;

            while (repeat)
            {
                repeat = false;

                // This reruns the XPath query against the growing used list on every pass, so the
                // loop ends once every old name it selects has been added to that list.
                XmlNode changedControlNameNode = wizardLayoutDoc.SelectSingleNode(WebFormHelper.GetChangedControlNamesXPath(usedControlNames));

                if (changedControlNameNode != null)
                {
                    repeat = true;

                    // The old name is added as well, so later passes no longer select nodes
                    // carrying it. Several nodes with the same old name share one map entry.
                    string oldControlName = changedControlNameNode.Attributes["controlName"].Value;
                    string internalNamebase = WebFormHelper.GetNewControlName(oldControlName, this.InternalName);

                    controlMap[oldControlName] = internalNamebase;
                    usedControlNames.Add(internalNamebase);
                    usedControlNames.Add(oldControlName);
                }
            }

            // The steps user control is named 'SELDAZOWizardSteps' in the layout, while the
            // ControlDef id is 'SELDAZOWizardStepsUC'. This entry maps the layout name directly
            // and overrides any entry the loop produced for it.
            controlMap["SELDAZOWizardSteps"] = GetControlNameFromId("SELDAZOWizardStepsUC");
            return controlMap;
        }

        #region Help
        // A fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 21509;
        }
        #endregion
    }
}
