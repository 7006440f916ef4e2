/*
 * Defines the designer node for a wizard and produces the wizard's web form markup. The attributes
 * declare the generated methods, variables and controls, each under a key with a name pattern
 * built on {InternalName}, and the node's settings are stored through GetPropertyValue and
 * SetPropertyValue. GetAbstractWebForm asks the layout repository for a layout document for
 * ResponsiveLayoutObject and locates the table marked TableMainWizard. It then runs a fixed series
 * of update passes that edit that table in place and returns the table's inner XML between start
 * and end card comments. UpdateUserControlSDT rebinds the steps user control's custom properties
 * to this node's generated variables and control name.
 */
using System;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework.References;
using LanviRa.Utils;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Conventions;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Conventions;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using System.Xml;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutObjects.Wizard;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Lookups in this file use the first argument of these attributes as the key, as in
    // ControlName("SELDAZOWizardStepsUC") and GetCode("Steps"). Keys repeat across kinds, such as
    // "Next" as both a method and a control, so the kind of lookup selects which definition
    // applies.
    [NodeDefinition("WizardMain", false, "Wizard_main", InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("Previous", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
    [MethodDef("LoadStep", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
    [MethodDef("FinishSub", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'FinishSub({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Layout, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Layout, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue,
        IVariablesGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, IMethodsGenerator, ICardComponent
    {
        #region Properties

        // Fixed caption, independent of any stored property.
        public override string InternalCaption
        {
            get { return "Wizard"; }
        }

        // Defaults to empty, and the visibility resolvers on IconImage and Collapsible name this
        // property, so those settings depend on it.
        [NodePropertyDefinition()]
        [DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Title")]
        [Description("Icon")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }        

        [NodePropertyDefinition()]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title")]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        // The resolver names both Title and Collapsible, separated by a colon, so this setting
        // depends on both.
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        // Not stored and carries no NodePropertyDefinition, so it always reports true and cannot
        // be edited.
        public bool ShowBorders
        {
            get { return true; }
        }

        [NodePropertyDefinition()]
        [DefaultValue("")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }        

        // The reference settings attribute restricts the selectable object to the SDT type.
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // When this is null, GetLayoutObjectWebPanel returns null before querying the repository.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        public KBObjectReference ResponsiveLayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { SetPropertyValue("ResponsiveLayoutObject", value); }
        }
                
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        public KBObjectReference AfterCompletePanel
        {
            get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
            set { SetPropertyValue("AfterCompletePanel", value); }
        }

        // Its visibility depends on AfterCompletePanel, and AfterCompletePanelTitle's visibility
        // in turn depends on this flag.
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
        public bool AfterCompletePanelAsNewStep
        {
            get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
            set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
        }

        // The default-value resolver names AfterCompletePanel, so the title's default is tied to
        // the chosen panel.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
        public string AfterCompletePanelTitle
        {
            get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
            set { SetPropertyValue("AfterCompletePanelTitle", value); }
        }

        // These three confirm settings bypass GetPropertyValue and delegate to the objects
        // prpConfirm, _generateConfirmNoSubroutine and _confirmMessage, passing this node as the
        // target.
        public ConfirmTypeEnum Confirm
        {
            get { return prpConfirm.GetValue(this); }
            set { prpConfirm.SetValue(this, value); }
        }

        public bool GenerateConfirmNoSubroutine
        {
            get { return _generateConfirmNoSubroutine.GetValue(this); }
            set { _generateConfirmNoSubroutine.SetValue(this, value); }
        }

        public string ConfirmMessage
        {
            get { return _confirmMessage.GetValue(this); }
            set { _confirmMessage.SetValue(this, value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        [Category("Appearance")]
        public ClassType SectionClass
        {
            // The untyped GetPropertyValue result is cast directly, so a stored value of another
            // type raises InvalidCastException.
            get { return (ClassType)GetPropertyValue("SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

        #endregion

        #region Controls

        // Resolves the key whose declared pattern is
        // ResponsiveTable_MainAttributes_{InternalName}.
        public string ControlResponsiveTable_ContainerNode()
        {
            return this.ControlName("ResponsiveTable_ContainerNode");
        }

        // Explicit interface implementation, so it is visible only through ICardComponent. It
        // always reports false.
        bool ICardComponent.ContainsEditableForm { get { return false; } }

        #endregion

        #region IAbstractWebFormGenerator Members

        // Returns null in two cases: no layout reference is set, or the repository finds no layout
        // object for it. Otherwise it returns the object's web panel.
        public WebPanel GetLayoutObjectWebPanel()
        {
            if (ResponsiveLayoutObject == null)
            {
                return null;
            }

            // The direct cast means a repository object that is not a WizardLayoutObject raises
            // InvalidCastException rather than giving null.
            WizardLayoutObject wizLayoutObject = (WizardLayoutObject)((ILayoutObjectRepository)Design.KB.Categories).GetBaseLayoutObject(ResponsiveLayoutObject, PropertyDefinitions.WizardMainNodeProperties.RESPONSIVE_LAYOUT_TYPE);
            if (wizLayoutObject == null)
            {
                return null;
            }

            return (WebPanel)wizLayoutObject.GetWebPanel();
        }


        public string GetAbstractWebForm(WebFormPart webFormPart)
        {            
            System.Text.StringBuilder output = new System.Text.StringBuilder();
            LanviRa.Utils.KBObjectTools.AddStartCardComment(output, this, Design.KB);
            // The document is fetched on each call, and every following pass edits this copy, so
            // repeated calls start from the repository layout again.
            XmlDocument layout = ((ILayoutObjectRepository)Design.KB.Categories).GetWebPanelLayoutOrDefault(ResponsiveLayoutObject, PropertyDefinitions.WizardMainNodeProperties.RESPONSIVE_LAYOUT_TYPE);
            XmlNode wizardLayoutMainNode = GetWizardLayoutMainNode(layout);
            if (wizardLayoutMainNode == null)
            {
                // Stops generation when the layout has no TableMainWizard table. The message
                // appends the layout reference's text so the failing layout can be identified.
                throw new Exception.WebPanelDesignerException(StringResources.WIZARD_UC_DOES_NOT_EXIST + ResponsiveLayoutObject.ToString());
            }

            // The passes run in this order on the same node, each changing it in place, and the
            // output is read only after the last one has run.
            this.ReplaceControlNames(wizardLayoutMainNode);
            this.UpdateUserControlSDT(wizardLayoutMainNode);
            this.UpdateMainTable(wizardLayoutMainNode);          
            this.UpdateDescription(wizardLayoutMainNode);
            this.UpdateAttributes(wizardLayoutMainNode, webFormPart);
            this.UpdateWizardStepComponent(wizardLayoutMainNode);
            this.UpdateWizardStandardActions(wizardLayoutMainNode);

            // InnerXml leaves out the table element's own start and end tags, so only its children
            // reach the web form.
            output.Append(wizardLayoutMainNode.InnerXml);

            // Closes the card comment opened by AddStartCardComment on the same builder.
            output.AddEndCardComment();
           
            return output.ToString();

        }

        
        private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
        {            
            // The XPath starts with //, so it searches the whole document and returns the first
            // match in document order. The attribute must equal the template name TableMainWizard
            // exactly, not the generated control name.
            return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
        }

        private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
        {
            // Because the path begins with //, it selects ucw elements from the document root, not
            // only those under wizardLayoutNode. Any user control in the layout document is
            // visited.
            foreach (XmlNode userControl in wizardLayoutNode.SelectNodes("//ucw"))
            {
                // User controls without this attribute are left untouched.
                XmlAttribute customPropertiesAttr = userControl.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (customPropertiesAttr != null)
                {
                    XmlDocument customPropertiesDoc = new XmlDocument();
                    // The attribute holds an escaped XML document. LoadXml throws XmlException if
                    // it is not well formed, and that exception propagates out of
                    // GetAbstractWebForm.
                    customPropertiesDoc.LoadXml(customPropertiesAttr.Value);

                    // Only the steps component, identified by a ControlName value of
                    // "SELDAZOWizardSteps", is rebound. The match is tested before that same
                    // ControlName is overwritten with the generated name. If the order were
                    // reversed, the test would no longer find the template value.
                    if (this.UserControlHasControlName(customPropertiesDoc, "SELDAZOWizardSteps"))
                    {
                        this.UpdateUserControlProperty(customPropertiesDoc, "ControlName", this.ControlName("SELDAZOWizardStepsUC"));
                        // Each bound value is the variable's generated code with an & prefix. If
                        // GetCode("Steps") returned Steps_W1, the property would become &Steps_W1.
                        this.UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", "&" + ((IVariablesGenerator)this).GetCode("Steps"));
                        this.UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", "&" + ((IVariablesGenerator)this).GetCode("StepNumber"));
                        this.UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", "&" + ((IVariablesGenerator)this).GetCode("WizardStep"));
                    }
                    // Written back for every ucw that has the attribute, matched or not. Unmatched
                    // controls are re-serialized through OuterXml but keep their contents.
                    customPropertiesAttr.Value = customPropertiesDoc.OuterXml;
                }
            }
        }

        // Finds the first Name element whose text is exactly ControlName, with no trimming, and
        // compares its sibling Value to the argument. The comparison uses string.Equals, which is
        // ordinal and case-sensitive.
        private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
        {
            XmlNode property = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
            // A missing Name or a missing Value both give false rather than an exception.
            if (property != null && property.ParentNode.SelectSingleNode("./Value") != null && property.ParentNode.SelectSingleNode("./Value").InnerText.Equals(controlName))
            {
                return true;
            }
            return false;
        }

        // Only the first Property whose Name text matches is changed. If no such Name exists, the
        // document is left as it was. A null newValue is written as an empty string.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            // The property name is placed inside an XPath string literal in single quotes, so the
            // match is on exact text.
            XmlNode propertyName = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
            if (propertyName != null)
                propertyName.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
        }

        #endregion
    }
}
