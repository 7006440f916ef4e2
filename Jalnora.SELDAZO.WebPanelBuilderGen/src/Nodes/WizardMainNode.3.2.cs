/*
 * Defines the designer node for a wizard on a web form. Its attributes declare the hidden
 * variables, tables, buttons and event and method names the node generates, each from a pattern
 * containing {InternalName}. At design time it decides which of its properties the editor shows
 * and checks that a layout object, an SDT and a responsive entry-point form are present. For
 * generation it adds a hidden variable for each parameter of each child step's procedure when that
 * step has ShowVariable set. It also writes start-up source text: AppendStartCode resets the
 * wizard state and then calls LoadStepMethodToCall, which picks the plain step loader or the
 * conditional-step controller depending on whether any child step is conditional.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Location;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Parts.Info;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Udm.Patterns.UserControl;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Parts.WebFormLayout;
using LanviRa.Utils.Constants;
using Artech.Udm.Framework.Core.TypeSystem;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridGenerator;
using Artech.GXplorer.Common.Utility;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.BC.Exception;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils.Definitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using SELDAZO.Packages.SELDAZOCommonProperties;
using System.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The last argument of each VariableDef, MethodDef and ControlDef is a name pattern with
    // {InternalName} in it. GetVariableName, GetMethodName and GetControlName below look these
    // entries up by their first argument, such as "IncreaseStep" or "LoadStep".
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Hidden, "WizardSDT_{InternalName}"),
    MethodDef("Next", MethodType_Enum.EventDefinition, MethodVisibilityType_Enum.Public, "'Next({InternalName})'"),
    MethodDef("Previous", MethodType_Enum.EventDefinition, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'"),
    VariableDef("IncreaseStep",VariableVisibilityType_Enum.Hidden,"IncreaseStep_{InternalName}"),
    MethodDef("InitializeWizardSDT", MethodType_Enum.MethodCall, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'"),
    MethodDef("LoadConditionalStepControler", MethodType_Enum.MethodCall, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'"),
    MethodDef("DoNext", MethodType_Enum.MethodCall, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'"),
    MethodDef("FinishSub", MethodType_Enum.MethodCall, MethodVisibilityType_Enum.Public, "'FinishSub({InternalName})'"),
    MethodDef("Finish", MethodType_Enum.EventDefinition, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'"),
    MethodDef("GlobalWizardNext", MethodType_Enum.EventDefinition, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardNext"),
    MethodDef("U_GlobalWizardNext", MethodType_Enum.MethodCall, MethodVisibilityType_Enum.Private, "'U_WizardNext'"),
    MethodDef("Cancel", MethodType_Enum.EventDefinition, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'"),
    MethodDef("LoadStep", MethodType_Enum.MethodCall, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'"),
    MethodDef("UserLoadStep", MethodType_Enum.MethodCall, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'"),
    VariableDef("IsFinish", VariableVisibilityType_Enum.Hidden, "IsFinish_{InternalName}"),
    VariableDef("AuxIndex", VariableVisibilityType_Enum.Hidden, "Index_{InternalName}"),
    //WIZARD main
    NodeDefinition("WizardMain", false, "Wizard_main",
                            InternalNameVisible = false,
                            InternalNameDescription = "Wizard"),
    // Main Panel
    ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TableMainWizard_{InternalName}"),
    ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "ResponsiveTable_MainAttributes_{InternalName}"),
    VariableDef("IsValidWizard",VariableVisibilityType_Enum.Hidden,"IsValid_{InternalName}"),
    MethodDef("ConfirmNo", MethodType_Enum.MethodCall, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false),  
    VariableDef("WizardData",VariableVisibilityType_Enum.Hidden,"WizardData_{InternalName}"),
    VariableDef("StepNumber",VariableVisibilityType_Enum.Hidden,"StepNumber_{InternalName}"),

    VariableDef("WizardStep",VariableVisibilityType_Enum.Hidden,"WizardStep_{InternalName}"),
    VariableDef("Steps",VariableVisibilityType_Enum.Hidden,"Steps_{InternalName}"),
    ControlDef("Cancel",ControlType_Enum.Button,ControlVisibilityType_Enum.Hidden,"Cancel_{InternalName}"),
    ControlDef("Next",ControlType_Enum.Button,ControlVisibilityType_Enum.Hidden,"Next_{InternalName}"),
    ControlDef("Previous",ControlType_Enum.Button,ControlVisibilityType_Enum.Hidden,"Previous_{InternalName}"),
    MethodDef("DoPrevious", MethodType_Enum.MethodCall, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'"),
    MethodDef("GoToStep", MethodType_Enum.MethodCall, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'"),
    //Finish control
    MethodDef("UserAfterCompleteSub", MethodType_Enum.MethodCall, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'"),
    ControlDef("Finish",ControlType_Enum.Button,ControlVisibilityType_Enum.Hidden,"Finish_{InternalName}"),
    ControlDef("Description",ControlType_Enum.Button,ControlVisibilityType_Enum.Hidden,"Description_{InternalName}"),
    VariableDef("Step",VariableVisibilityType_Enum.Hidden,"Step_{InternalName}"),
    ControlDef("SELDAZOWizardStepsUC",ControlType_Enum.Button,ControlVisibilityType_Enum.Hidden,"SELDAZOWizardStepsUC_{InternalName}"),
    MethodDef("UserBeforeCompleteWizard", MethodType_Enum.MethodCall, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'"),
    //Template Wizard
    VariableDef("IsWizardStepAvailable",VariableVisibilityType_Enum.Hidden,"IsWizardStepAvailable_{InternalName}"),
    ControlDef("WizardStepComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "StepComponent_{InternalName}")]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, IMethodsGenerator, ICardComponent
    {

        // Tells the property editor whether a property is shown. It handles only the property
        // names listed in the cases; any other name reaching it throws.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
				// Collapsible and IconImage are shown only when the entry-point form's Generators
				// value is Both and the wizard has a non-empty Title.
				case "Collapsible":
				case "IconImage":
				   if ((EntryPointNode() as WebFormNode).Generators != WebFormGenerators_Enum.Both)
					{
						return false;
					}
                   return !string.IsNullOrEmpty(this.Title);
             	// SectionClass depends only on the entry-point form generating for Both, not on
             	// the Title.
             	case "SectionClass":
					return (EntryPointNode() as WebFormNode).Generators == WebFormGenerators_Enum.Both;
                // Both after-complete properties first need the AfterCompletePanel reference to be
                // set and to resolve in the current KB.
                case "AfterCompletePanelTitle":
                case "AfterCompletePanelAsNewStep":
					bool aux = this.AfterCompletePanel != null && this.AfterCompletePanel.GetTarget(KBManager.CurrentKB) != null;
					// AfterCompletePanelAsNewStep is shown as soon as the panel resolves.
					if (propertyName == "AfterCompletePanelAsNewStep")
						return aux;
					// AfterCompletePanelTitle also needs AfterCompletePanelAsNewStep to be true.
					// For example, a resolved panel with AsNewStep false shows AsNewStep and hides
					// the title.
					if (aux)
					{
						return this.AfterCompletePanelAsNewStep;
					}
					return false;
                // StartCollapsed goes through the same Both and Title checks as Collapsible and
                // then needs Collapsible to be true, so it is shown only when Collapsible is both
                // visible and switched on.
                case "StartCollapsed":
                    if ((EntryPointNode() as WebFormNode).Generators != WebFormGenerators_Enum.Both)
                        return false;
                    if (string.IsNullOrEmpty(this.Title))
                        return false;
                    return this.Collapsible;

                // Throws a designer exception naming the property and this node's qualified name,
                // so adding a visibility-controlled property means adding a case here.
                default:
                    throw new WebPanelDesignerException(string.Format(Resources.ErrorWhileRetrievingProperty, propertyName, this.QualifiedName));
            }
        }

        // Runs the checks in a fixed order. Warnings are added and checking goes on; the first
        // error returns false at once, so errors from later checks are not reported in that pass.
        protected override bool InternalValidateData(OutputMessages output)
        {
            // A missing layout reference and one that does not resolve in the current KB both give
            // the same error and stop validation.
            KBObjectReference packageReference = this.ResponsiveLayoutObject;
            if (packageReference != null)
            {
                var kbObject = packageReference.GetTarget(KBManager.CurrentKB);

                if (kbObject != null)
                {
                    // An object that resolves but is not a layout, or is a layout whose
                    // LanviRa_LayoutType is not ResponsiveWizard, gives only a warning; validation
                    // then goes on to the SDT check.
                    if (!kbObject.GetPropertyValue<bool>(PropertiesConstants.IsLayout))
                    {
                        output.Add(new OutputError(string.Format(Resources.ResponsiveLayoutObjectPropertyIsNotALayout, kbObject.Name), MessageLevel.Warning,
                            new FormDesignerPosition(this)
                            , new UrlPosition("http://wiki.docs.example/servlet/hwikibypageid?20802", Resources.LearnMore)));
                    }
                    else if (kbObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.ResponsiveWizard)
                    {
                        output.Add(new OutputError(string.Format(Resources.ResponsiveLayoutObjcteIsNotDefinedForWizard, kbObject.Name), MessageLevel.Warning,
                              new FormDesignerPosition(this)
                              , new UrlPosition("http://wiki.docs.example/servlet/hwikibypageid?20802", Resources.LearnMore)));
                    }

                }
                else
                {
                    output.Add(new OutputError(Resources.ResponsiveLayoutObjectWasNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }
            else
            {
                output.Add(new OutputError(Resources.ResponsiveLayoutObjectWasNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // Without an SDT the wizard cannot be validated further; the error is placed on the
            // node's SDT property.
            if (this.SDT == null)
            {
                output.Add(new OutputError(Resources.SDTDoesNotExist, MessageLevel.Error, new FormDesignerPosition(this, "SDT"),
                new UrlPosition("http://wiki.docs.example/servlet/wiki?21514", Resources.LearnMore)));
                return false;
            }

            // The wizard is accepted only on a responsive entry-point web form.
            if (!(EntryPointNode() as WebFormNode).IsResponsive)
            {
                output.Add(new OutputError(Resources.WizardRequiresResponsiveWebForm, MessageLevel.Error));
                return false;
            }
            return true;
        }

        // Returns true when the steps container exists and at least one of its WizardStepNode
        // children is conditional. If there is no container, or it has no step children, the
        // result is false.
        public bool ShouldContainConditionalStep()
        {
            if (this.GetChildByType<WizardStepsNode>() != null)
            {
                // GetChildByType is called a second time here rather than reusing the result of
                // the null check.
                return this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any<WizardStepNode>(
                    delegate(WizardStepNode w) { return w.IsConditional; });
            }
            return false;
        }
        #region IVariablesGenerator
        // Yields its results lazily, so nothing is created until the caller enumerates. With no
        // steps container it yields nothing.
        public IEnumerable<FormVariable> GetVariables(Genexus.Common.Parts.VariablesPart varPart)
        {
            var steps = this.GetChildByType<WizardStepsNode>();
            if (steps != null)
            {
                foreach (var step in steps.GetChildrenByType<WizardStepNode>())
                {
                    // Only steps with ShowVariable contribute. For example, two such steps whose
                    // procedures take 2 and 3 parameters give 5 hidden variables.
                    if (step.ShowVariable)
                    {
                        foreach (var param in ((GXProcedure)step.UserControl).Parameters)
                        {
                            // Each variable is built from the procedure parameter, and
                            // CodeParseHelper.GetVariableName with the step and parameter supplies
                            // its name, so the same parameter name in different steps can give
                            // different variables.
                            yield return VariablesGenerator.CreateVariableForGX(
                                param,
                                varPart,
                                VariableVisibilityType_Enum.Hidden,
                                CodeParseHelper.GetVariableName(step, param, false));
                        }
                    }
                }
            }
        }
        #endregion

        // Appends the source lines that load the current step. The increaseStep flag is used only
        // when the wizard has a conditional step.
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (!this.ShouldContainConditionalStep())
            {
                // Without conditional steps a single Do call to the LoadStep method is emitted.
                sb.AppendLine("Do " + GetMethodName("LoadStep"));
            }
            else
            {
                // Here the flag is written first and the controller call second. Passing true
                // appends "&" plus the IncreaseStep variable name and " = True", since formatting
                // a bool gives True or False.
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableName("IncreaseStep"), increaseStep));
                sb.AppendLine(" Do " + GetMethodName("LoadConditionalStepControler"));
            }
        }
        // Writes the start-up sequence. SDT call code comes first, then the step variable is set
        // to 1, the steps control's WizardCompleted is set to False, and the initializers run.
        public void AppendStartCode(StringBuilder sb)
        {
            this.GenerateSDTCallCode(sb, this.GetChildByType<SDTReferenceNode>());

            sb.AppendLine("&" + GetVariableName("WizardStep") + " = 1");
            sb.AppendLine(GetControlName("SELDAZOWizardStepsUC") + ".WizardCompleted = False");
            sb.AppendLine("Do " + GetMethodName("InitializeStepsControl"));
            sb.AppendLine("Do " + GetMethodName("InitializeWizardSDT"));
            // The step load comes last, after the step number and the wizard SDT have been set up,
            // and passes true for increaseStep.
            LoadStepMethodToCall(sb, true);
        }

    }
}
