/*
 * Represents a wizard in the web panel designer. The class attributes declare the controls,
 * variables and subroutines the wizard contributes to the generated panel. The methods answer the
 * designer's questions about this node: default values, which properties are visible, whether the
 * configuration is valid, which commands it offers and which variables it adds.
 * LoadStepMethodToCall writes the generated code that loads a step. Several answers depend on the
 * same state: whether AfterCompletePanel resolves to an object, whether any child step has a jump
 * condition, and whether the owning form uses the mobile generator.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Text;
using LanviRa.Utils.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Drawing;
using SELDAZO.Packages;
using SELDAZO.Packages.Editors.Controls;
using SELDAZO.Packages.Editors.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Most of these name templates embed the {InternalName} placeholder. GlobalWizardNext and
    // U_GlobalWizardNext are the exceptions and use fixed names. The keys declared here are what
    // the code below looks up: LoadStep, LoadConditionalStepControler and the "IncreaseStep"
    // variable key in LoadStepMethodToCall. Renaming a key means changing those lookups too, and
    // keys such as LoadConditionalStepControler must keep their exact spelling.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, InternalNameDescription= "Wizard")]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Anchor, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}", true)]
    [MethodDef("TitleClick", Common.CodeParseHelper.MethodType_Enum.OnClickEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click",true)]
    [MethodDef("ToggleSubroutine", Common.CodeParseHelper.MethodType_Enum.Subroutine, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'",true)]
    [ControlDef("Description", ControlType_Enum.Anchor, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Anchor, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}",true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}",true)]
    [VariableDef("IsWizardStepAvailable",VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}",true)]
    [MethodDef("LoadStep", Common.CodeParseHelper.MethodType_Enum.Subroutine, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}",true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}",true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}",true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}",true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}",true)]
    [ControlDef("Cancel", ControlType_Enum.Anchor, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Anchor, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Anchor, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Anchor, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Anchor, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}",true)]
    [MethodDef("Cancel", Common.CodeParseHelper.MethodType_Enum.OnClickEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'",true)]
    [MethodDef("DoNext", Common.CodeParseHelper.MethodType_Enum.Subroutine, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'",true)]
    [MethodDef("DoPrevious", Common.CodeParseHelper.MethodType_Enum.Subroutine, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'",true)]
    [MethodDef("GoToStep", Common.CodeParseHelper.MethodType_Enum.Subroutine, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'",true)]
    [MethodDef("Next", Common.CodeParseHelper.MethodType_Enum.OnClickEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'Next({InternalName})'",true)]
    [MethodDef("Previous", Common.CodeParseHelper.MethodType_Enum.OnClickEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'Previous({InternalName})'",true)]
    [MethodDef("UserAfterCompleteSub",Common.CodeParseHelper.MethodType_Enum.Subroutine, Common.CodeParseHelper.MethodVisibilityType_Enum.Public,"'U_AfterComplete({InternalName})'",true)]
    [MethodDef("UserBeforeCompleteWizard",Common.CodeParseHelper.MethodType_Enum.Subroutine, Common.CodeParseHelper.MethodVisibilityType_Enum.Public,"'U_BeforeComplete({InternalName})'",true)]
    [MethodDef("UserLoadStep", Common.CodeParseHelper.MethodType_Enum.Subroutine, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Anchor, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Anchor, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Anchor, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]
    [MethodDef("CollapsibleImageClick", Common.CodeParseHelper.MethodType_Enum.OnClickEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
    [ControlDef("Finish", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Anchor, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
    [MethodDef("Finish", Common.CodeParseHelper.MethodType_Enum.OnClickEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Anchor, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
    [MethodDef("GlobalWizardNext", Common.CodeParseHelper.MethodType_Enum.OnClickEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("InitializeWizardSDT", Common.CodeParseHelper.MethodType_Enum.Subroutine, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]

    [MethodDef("LoadConditionalStepControler", Common.CodeParseHelper.MethodType_Enum.Subroutine, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", Common.CodeParseHelper.MethodType_Enum.Subroutine, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]

    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Supplies computed defaults for four properties, each in its own branch. Every branch
        // returns true, even when the value it produces is null. Any other property name throws,
        // so a new computed property needs its own branch here.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(String propertyName, IPropertyBag properties, out object value)
        {
            // Builds a new ClassType from the AuthorizationDomain in the part's
            // WebPanelDesignerSettings, so the default follows whatever domain the settings
            // currently hold.
            if (propertyName == "SectionClass")
            {
                // Initialize @SectionClass 
                value = new ClassType(this.Model, this.Part.GetSettingsProperties<WebPanelDesignerSettings>().AuthorizationDomain);
                return true;
            }

            if (propertyName == "ResponsiveLayoutObject")
            {
                // Initialize @ResponsiveLayoutObject 
                value = this.Part.GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
                return true;
            }

            if (propertyName == "AfterCompletePanelTitle")
            {
                // The panel is resolved from the property bag that is passed in, while
                // IsVisibleProperty and LoadStepMethodToCall resolve AfterCompletePanel against
                // this.Model. If AfterCompletePanel is null, the ?. operator yields null. If the
                // resolved object is not a WebPanel, the as cast yields null. Both cases fall
                // through to the null default below.
                WebPanel panel = AfterCompletePanel?.Get(properties.GetProperties()) as WebPanel;
                if (panel != null)
                {
                    value = panel.Description;
                    return true;
                }

                // Having no panel still counts as a handled property: the caller gets true with a
                // null title rather than an exception.
                value = null;
                return true;
            }
            if (propertyName == "IconImage")
            {
                value = this.Part.GetSettingsProperties<WebPanelDesignerSettings>().LayoutImage;
                return true;
            }
            // Reached only for names that none of the branches above handle. The message includes
            // the property name and this node's identity string.
            throw new WebPanelDesignerException(string.Format(Messages.DesignerPropertyDoesNotExist, propertyName, this.ToIdentityString()));
        }

        // Decides property visibility as a chain of prerequisites. AfterCompletePanelTitle needs a
        // resolvable after-complete panel and AfterCompletePanelAsNewStep set. The section and
        // icon properties need the mobile generator, and all but SectionClass also need a
        // non-empty Title. Unknown names throw, as in GetDefaultValue.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // This lookup is evaluated on every call, even for properties that do not use it. A
            // reference that is set but no longer resolves in the model counts as having no panel.
            bool hasAfterCompletePanel = this.AfterCompletePanel != null && this.AfterCompletePanel.Get(this.Model) != null;

            if (propertyName == "AfterCompletePanelAsNewStep")
            {
                return hasAfterCompletePanel;
            }
            if (propertyName == "AfterCompletePanelTitle")
            {
                // Both conditions must hold. For example, with a resolvable panel but
                // AfterCompletePanelAsNewStep false, the title stays hidden.
                return hasAfterCompletePanel && this.AfterCompletePanelAsNewStep;
            }

            if (propertyName == "SectionClass")
            {
                return (this.GetWizardObject() as WebFormNode).Generator == WebFormGenerators_Enum.Mobile;
            }

            if (propertyName == "IconImage" || propertyName == "Collapsible")
            {
                // IconImage and Collapsible share one rule. With the mobile generator and an empty
                // Title, both are hidden.
                return (this.GetWizardObject() as WebFormNode).Generator == WebFormGenerators_Enum.Mobile && !string.IsNullOrEmpty(this.Title);
            }

            if (propertyName == "StartCollapsed")
            {
                // Adds Collapsible on top of the IconImage rule. For example, mobile with Title
                // "Customer" and Collapsible false hides StartCollapsed, and setting Collapsible
                // true shows it.
                return (this.GetWizardObject() as WebFormNode).Generator == WebFormGenerators_Enum.Mobile && !string.IsNullOrEmpty(this.Title) && this.Collapsible;
            }
            throw new WebPanelDesignerException(string.Format(Messages.DesignerPropertyDoesNotExist, propertyName, this.ToIdentityString()));
        }

        // Checks the configuration in a fixed order and stops at the first error. Errors are a
        // missing or unresolvable layout reference, a null SDT, or a wizard object without a form.
        // Layout-type problems are only warnings, so checking continues after them. For example,
        // with a responsive layout and an SDT set but no form, the result is a single form error
        // and false.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
           KBObjectReference responsiveObject = this.ResponsiveLayoutObject;

            // A layout reference that is unset and one that no longer resolves produce the same
            // message, through the two checks below.
            if (responsiveObject == null)
            {
                output.Add(new OutputError(Messages.DesignerSelectLayoutError, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            KBObject layout = (KBObject)responsiveObject.Get(this.Model);

            if (layout == null)
            {
                output.Add(new OutputError(Messages.DesignerSelectLayoutError, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            // The two warnings are exclusive. The layout type is compared with Responsive only
            // when the object is flagged as a layout.
            if (!layout.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
            {
                output.Add(new OutputError(string.Format(Messages.DesignerObjectIsNotLayout, layout.Name), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802") }));
            }
            else if (layout.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Responsive)
            {
                output.Add(new OutputError(string.Format(Messages.DesignerOnlyResponsiveCanBeUsed, layout.Name), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802") }));
            }

            // This check runs only after the layout checks pass or produce just warnings. It
            // points the message at the SDT property.
            if (this.SDT == null)
            {
                output.Add(new OutputError(Messages.DesignerSelectSDTError, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, "SDT"), new UrlPosition("http://wiki.example/servlet/wiki?21514") }));
                return false;
            }

            // Requires the wizard object to have a form. This is the only route to a true result.
            if ((this.GetWizardObject() as WebFormNode).HasForm)
            {
                return true;
            }

            // Unlike the errors above, this one carries no position.
            output.Add(new OutputError(Messages.DesignerSelectFormError, MessageLevel.Error));
            return false;
        }

        // Offers exactly one command, which adds a wizard step.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new WizardAddStepNodeCommand();
        }

        // Returns true when at least one WizardStepNode under the WizardStepsNode child has a jump
        // condition. A step counts if it has a StepJumpCondition object or a non-empty
        // JumpConditionExp expression. With no steps node, or with a steps node that has no step
        // children, the result is false.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ShouldContainConditionalStep()
        {
            if (this.GetChildByType<WizardStepsNode>() != null)
            {
                return this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => (w.JumpCondition != null && w.JumpCondition.StepJumpCondition != null) || (!string.IsNullOrEmpty(w.JumpConditionExp)));
            }

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            // Contributes a single public variable of structure type. Its name joins
            // PrefixNaming.ObjectName and VariableIconImage.ObjectName.
            yield return new FormVariable(this.Model, new ClassType(this.Model, GXDataType.Structure), PrefixNaming.ObjectName + VariableIconImage.ObjectName, this) { IsPublic = true, Description = Messages.DescriptionNodeVariablesWizardIconImage };
        }
        // Appends two lines of generated code to sb. The first calls the step-loading subroutine;
        // the second assigns the IncreaseStep variable. The conditional controller subroutine is
        // chosen when the after-complete panel resolves in the model or
        // ShouldContainConditionalStep is true. Otherwise the plain LoadStep subroutine is called.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if ((this.AfterCompletePanel != null && this.AfterCompletePanel.Get(Model) != null) || this.ShouldContainConditionalStep())
            {
                // Uses the subroutine name generated from the LoadConditionalStepControler method
                // definition above.
                sb.AppendLine(" Do " + this.LoadConditionalStepControler);
            }
            else
            {
                sb.AppendLine("Do " + this.LoadStep);
            }
            
            // The assignment is appended after the Do line, so in the emitted text it follows the
            // subroutine call. The bool is formatted with its .NET text form, so increaseStep true
            // yields a line of the form "&<variable name> = True".
            sb.AppendLine(string.Format("&{0} = {1}", this.GetDomainChildInternalName<VariableNode>("IncreaseStep"), increaseStep));
        }
    }
}
