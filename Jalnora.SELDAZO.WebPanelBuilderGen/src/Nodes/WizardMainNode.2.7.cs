/*
 * Defines the wizard node of the web panel designer. Its attributes declare the private and public
 * variables, controls and methods it owns, each named by a mask that is filled with the node's
 * InternalName. The node lists its designer commands and decides which of its properties are
 * shown. It also writes the wizard's start code into a StringBuilder: the step is reset to 1,
 * initialization calls follow, and a step load comes last. That load goes through the
 * conditional-step controller only when some step child applies a condition. InternalValidateData
 * checks the layout reference, its layout type and the SDT before the node is accepted.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Storage;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.controlWithWholeLayout;
using Jalnora.SELDAZO.Common.Impl.CustomProperties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Arguments;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.BaseControlObjects;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ControlObjects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helper;
using Artech.Udm.Framework;
using SELDAZO.Packages.SELDAZOCommonProperties;
using LanviRa.Utils.Constants;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys in these ControlDef, VariableDef and MethodDef entries are the ones later passed to
    // GetControlName, GetVariableName and GetMethodName. For an InternalName of W1, the key
    // WizardStep is meant to produce WizardStep_W1.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameDescription = "Wizard", InternalNameVisible = false)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Private, nameMask: "WizardStep_{InternalName}")]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, nameMask: "TableMainWizard_{InternalName}")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, nameMask: "ResponsiveTable_MainAttributes_{InternalName}")]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, nameMask: "SELDAZOWizardStepsUC_{InternalName}")]
    [ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, nameMask: "Previous_{InternalName}")]
    [ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, nameMask: "Next_{InternalName}")]
    [ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, nameMask: "Cancel_{InternalName}")]
    [ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, nameMask: "Finish_{InternalName}")]
    [ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, nameMask: "Description_{InternalName}")]
    [ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, nameMask: "StepComponent_{InternalName}")]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Private, nameMask: "StepNumber_{InternalName}")]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, nameMask: "Index_{InternalName}")]
    [VariableDef("Step", VariableVisibilityType_Enum.Private, nameMask: "Step_{InternalName}")]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, nameMask: "IncreaseStep_{InternalName}")]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, nameMask: "WizardSDT_{InternalName}")]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, nameMask: "IsWizardStepAvailable_{InternalName}")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, nameMask: "WizardData_{InternalName}")]
    [VariableDef("Steps", VariableVisibilityType_Enum.Private, nameMask: "Steps_{InternalName}")]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Private, nameMask: "IsFinish_{InternalName}")]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, nameMask: "IsValid_{InternalName}")]
    [MethodDef("DoNext", MethodType_Enum.Variable, MethodVisibilityType_Enum.Private, nameMask: "'DoNext({InternalName})'")]
    [MethodDef("DoPrevious", MethodType_Enum.Variable, MethodVisibilityType_Enum.Private, nameMask: "'DoPrevious({InternalName})'")]
    [MethodDef("GoToStep", MethodType_Enum.Variable, MethodVisibilityType_Enum.Private, nameMask: "'GoToStep({InternalName})'")]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Variable, MethodVisibilityType_Enum.Public, nameMask: "'U_BeforeComplete({InternalName})'")]
    [MethodDef("UserLoadStep", MethodType_Enum.Variable, MethodVisibilityType_Enum.Public, nameMask: "'U_LoadStep({InternalName})'")]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, nameMask: "GlobalEvents.SELDAZO_WizardNext")]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Variable, MethodVisibilityType_Enum.Public, nameMask: "'U_WizardNext'")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Variable, MethodVisibilityType_Enum.Public, nameMask: "'U_AfterComplete({InternalName})'")]
    [MethodDef("ConfirmNo", MethodType_Enum.Variable, MethodVisibilityType_Enum.Public, nameMask: "'U_ConfirmNo({InternalName})'", usedByDesigner: false)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Variable, MethodVisibilityType_Enum.Private, nameMask: "'LoadConditionalStepController({InternalName})'")]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Variable, MethodVisibilityType_Enum.Public, nameMask: "'U_InitializeWizardSDT({InternalName})'")]
    [MethodDef("LoadStep", MethodType_Enum.Variable, MethodVisibilityType_Enum.Private, nameMask: "'LoadStep({InternalName})'")]
    [MethodDef("Previous", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, nameMask: "'Previous({InternalName})'")]
    [MethodDef("Finish", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, nameMask: "'Finish({InternalName})'")]
    [MethodDef("Next", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, nameMask: "'Next({InternalName})'")]
    [MethodDef("Cancel", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, nameMask: "'Cancel({InternalName})'")]
    [MethodDef("FinishSub", MethodType_Enum.Variable, MethodVisibilityType_Enum.Private, nameMask: "'FinishSub({InternalName})'")]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        #region Commands

        // Yields the commands in a fixed order, each taking the next value of index. The Try
        // helpers may yield nothing, but index is incremented when each helper is called, so every
        // command keeps the same position whether or not the earlier optional ones appear.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            int index = 0;

            foreach (var command in base.TryGetInternalNameCommand(index++, this, InternalName))
                yield return command;
            foreach (var command in base.TryGetRenameCommand(index++, this))
                yield return command;
            yield return new UserControlBaseNodeCommand(index++);
            yield return new ApplyTemplateBaseNodeCommand(index++);
            foreach (var command in base.TryGetReferencedMethodsCommand(index++, this))
                yield return command;
            foreach (var command in base.TryGetReferencedVariablesCommand(index++, this))
                yield return command;
            // Counting from 0 (internal name, rename, user control, apply template, referenced
            // methods, referenced variables), the tab definition command always gets index 6.
            yield return new SimpleTabDefCommand(index++, true);
        }
        #endregion

        #region INodeIsVisibleProperty implementation
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // A reference that is set but no longer resolves is treated the same as no reference,
            // so both cases hide the after-complete properties.
            bool afterCompletePanelExists = this.AfterCompletePanel != null && this.AfterCompletePanel.Resolve(this.KBase) != null;
            switch (propertyName)
            {
                case "AfterCompletePanelAsNewStep":
                    return afterCompletePanelExists;
                case "AfterCompletePanelTitle":
                    if (!afterCompletePanelExists)
                    {
                        return false;
                    }
                    // The title is shown only when the panel resolves and
                    // AfterCompletePanelAsNewStep is on.
                    return AfterCompletePanelAsNewStep;
                case "SectionClass":
                    return this.ParentForm.Form == WebFormGenerators_Enum.KaribaSite;
                case "IconImage":
                case "Collapsible":
                    if (this.ParentForm.Form != WebFormGenerators_Enum.KaribaSite)
                    {
                        return false;
                    }
                    // IconImage and Collapsible need a non-empty Title in addition to the
                    // KaribaSite form.
                    return !string.IsNullOrEmpty(this.Title);
                case "StartCollapsed":
                    if (this.ParentForm.Form != WebFormGenerators_Enum.KaribaSite)
                    {
                        return false;
                    }
                    if (string.IsNullOrEmpty(this.Title))
                    {
                        return false;
                    }
                    // StartCollapsed needs every condition that Collapsible needs, plus
                    // Collapsible itself being on.
                    return Collapsible;
                default:
                    // Any property name not listed here raises an exception instead of being
                    // hidden, so each new property of this node needs a case in this switch.
                    throw new WebPanelDesignerException(
                        string.Format(Messages.UnexpectedProperty, propertyName, this.TypeName)
                    );
            }
        }
        #endregion

        #region IMethodsGenerator

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (this.ShouldContainConditionalStep())
            {
                // A C# bool interpolates as True or False, and that text becomes the literal
                // assigned in the generated code.
                sb.AppendLine($"&{this.GetVariableName("IncreaseStep")} = {increaseStep}");
                sb.AppendLine($" Do {this.GetMethodName("LoadConditionalStepControler")}");
            }
            else
            {
                sb.AppendLine($"Do {this.GetMethodName("LoadStep")}");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendStartCode(StringBuilder sb)
        {

            this.WriteParseErrors(sb, this, this.ParentForm);
            sb.AppendLine($"&{this.GetVariableName("WizardStep")} = 1");
            sb.AppendLine($"{this.GetControlName("SELDAZOWizardStepsUC")}.WizardCompleted = False");
            sb.AppendLine($"Do { this.GetMethodName("InitializeStepsControl")}");
            sb.AppendLine($"Do {this.GetMethodName("InitializeWizardSDT")}");
            // Passes true, so when conditional steps exist the first step is loaded as a forward
            // move.
            LoadStepMethodToCall(sb, true);
        }
        #endregion


        #region INodeGetDefaultValue

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldContainConditionalStep()
        {
            if (this.GetChildByType<WizardStepsNode>() != null)
            {
                return this.GetChildByType<WizardStepsNode>()
                        .GetChildrenByType<WizardStepNode>()
                        .Any(w => w.ShouldApplyStepConditional());
            }
            return false;
        }
        #endregion
        #region IVariablesGenerator implementation
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            return varPart.AddLayoutVariables(this);
        }
        #endregion

        #region BaseUDMNode override
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            KBObjectReference layoutReference = this.ResponsiveLayoutObject;
            // A null reference and a reference that fails to resolve below both report the same
            // message and both stop validation.
            if (layoutReference == null)
            {
                output.Add(new OutputError(
                        Messages.WIZARD_MULTIPLE_OBJECTS_SELECTED,
                        MessageLevel.Error,
                        new IPosition[]
                        {
                            new FormDesignerPosition(this)
                        }));
                return false;
            }

            KBObject layoutObject = (KBObject)layoutReference.Resolve(this.KBase);
            if (layoutObject == null)
            {
                output.Add(new OutputError(
                        Messages.WIZARD_MULTIPLE_OBJECTS_SELECTED,
                        MessageLevel.Error,
                        new IPosition[]
                        {
                            new FormDesignerPosition(this)
                        }));
                return false;
            }

            // An object marked IsLayout must have LanviRa_LayoutType equal to N4. Any other type,
            // or an object not marked as a layout, adds a warning with a learn-more position, and
            // checking continues.
            bool isLayout = layoutObject.GetPropertyValue<bool>(PropertiesConstants.IsLayout);
            if (isLayout)
            {
                if (layoutObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.N4)
                {
                    output.Add(new OutputError(
                            string.Format(Messages.WIZARD_LAYOUT_TYPE_NOT_SUPPORTED, layoutObject.Name),
                            MessageLevel.Warning,
                            new IPosition[]
                            {
                                new FormDesignerPosition(this),
                                new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20802", Messages.LearnMore)
                            }));
                }
            }
            else
            {
                output.Add(new OutputError(
                        string.Format(Messages.WIZARD_LAYOUT_OBJECT_NOT_LAYOUT, layoutObject.Name),
                        MessageLevel.Warning,
                        new IPosition[]
                        {
                            new FormDesignerPosition(this),
                            new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20802", Messages.LearnMore)
                        }));
            }

            // The SDT is checked after the layout warnings, so one run can report those warnings
            // together with this error. Its position points at the SDT property.
            if (SDT == null)
            {
                output.Add(new OutputError(
                        Messages.WIZARD_SDT_NOT_SPECIFIED,
                        MessageLevel.Error,
                        new IPosition[]
                        {
                            new FormDesignerPosition(this, "SDT"),
                            new UrlPosition("http://wiki.example/docs/servlet/wiki?21514", Messages.LearnMore)
                        }));
                return false;
            }

            // Without a ParentForm the node is treated as placed inside a structure, which returns
            // false with an error that has no position.
            if (this.ParentForm != null)
            {
                return true;
            }
            output.Add(new OutputError(Messages.NotSupportInStructures, MessageLevel.Error));
            return false;
        }
        #endregion
    }
}
