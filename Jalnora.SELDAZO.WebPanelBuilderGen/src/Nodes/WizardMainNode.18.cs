/*
 * Generates a multi-step wizard inside a web panel. The class declares the wizard's variables,
 * controls and events through its attributes, then emits event code as text and rewrites a layout
 * web panel's XML form into the abstract web form. At run time, start code sets step 1, builds the
 * Steps collection and loads the first step. Next and Finish route through DoNext, and the
 * GlobalWizardNext handler then advances the step or completes the wizard. LoadStep maps the
 * current step number to a web component and sets button visibility. When any step has a
 * condition, a controller loop runs before LoadStep and skips unavailable steps in the current
 * direction.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using global::SELDAZO.Packages;
using global::SELDAZO.Packages.SELDAZOCommonProperties;
using LanviRa.Utils.UI;
using LanviRa.Resources;
using LanviRa.Utils.Constants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef, VariableDef and ControlDef pairs an internal id with a name pattern built
    // around {InternalName}. The generator methods below resolve these ids through
    // GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId instead of hard-coding
    // names. Renaming an id here therefore means updating every lookup that uses it.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Value, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.ReadOnly, "IsWizardStepAvailable_{InternalName}", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Value, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Value, MethodVisibilityType_Enum.Private, "'U_WizardNext'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Empty, MethodVisibilityType_Enum.ReadOnly, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("DoNext", MethodType_Enum.Value, MethodVisibilityType_Enum.ReadOnly, "'DoNext({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Value, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Value, MethodVisibilityType_Enum.ReadOnly, "'GoToStep({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Value, MethodVisibilityType_Enum.ReadOnly, "'DoPrevious({InternalName})'", true)]
    [ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.ReadOnly, "Next_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.ReadOnly, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.ReadOnly, "IsValid_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.ReadOnly, "TableMainWizard_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.ReadOnly, "Description_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.ReadOnly, "Cancel_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.ReadOnly, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.ReadOnly, "Steps_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.ReadOnly, "Step_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.ReadOnly, "Index_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.ReadOnly, "StepNumber_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.ReadOnly, "WizardStep_{InternalName}", true)]
    [MethodDef("Finish", MethodType_Enum.Empty, MethodVisibilityType_Enum.ReadOnly, "'Finish({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Empty, MethodVisibilityType_Enum.ReadOnly, "'Previous({InternalName})'", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.ReadOnly, "IncreaseStep_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.ReadOnly, "IsFinish_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.ReadOnly, "WizardSDT_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.ReadOnly, "Finish_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.ReadOnly, "Previous_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.ReadOnly, "StepComponent_{InternalName}", true)]
    [MethodDef("Next", MethodType_Enum.Empty, MethodVisibilityType_Enum.ReadOnly, "'Next({InternalName})'", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.ReadOnly, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Value, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Empty, MethodVisibilityType_Enum.ReadOnly, "'Cancel({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Value, MethodVisibilityType_Enum.ReadOnly, "'LoadStep({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Value, MethodVisibilityType_Enum.ReadOnly, "'LoadConditionalStepController({InternalName})'", true)]
    public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue,
                                  IGetCommands, IVariablesGenerator, IMethodsGenerator,
                                  INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        #region Properties

        public override string InternalCaption
        {
            get { return "Wizard"; }
        }

        // IsVisibleProperty and GetDefaultValue read whether Title is empty. That decides whether
        // IconImage, Collapsible and StartCollapsed are shown and which SectionClass default
        // applies.
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // GetDefaultValue takes the default from the designer settings' WizardIcon. The property
        // is visible only under the WebPanelBuilder generator and only while Title is non-empty.
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [System.ComponentModel.Description("Icon")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        // Visible under the same two conditions as IconImage: the WebPanelBuilder generator and a
        // non-empty Title.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        // Needs everything Collapsible needs, and also needs Collapsible to be true before it is
        // shown.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [System.ComponentModel.DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        // Not stored in the property bag; always reports true.
        public bool ShowBorders
        {
            get { return true; }
        }

        // When empty, UpdateDescription removes the Description textblock from the layout instead
        // of setting its caption.
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        // Gives the type of the WizardSDT variable. InternalValidateData reports an error while it
        // is unset, and GetVariables calls GetKBObject on it without a null check.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // Web panel whose form supplies the wizard's markup and whose events supply dynamic
        // methods. The default comes from the settings' WizardMainLayoutObject.
        // GetAbstractWebForm, HasCancelAction and GetMappedSourceFromLayout use it without a null
        // check, so they depend on validation having passed.
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference ResponsiveLayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { SetPropertyValue("ResponsiveLayoutObject", value); }
        }

        // LoadStep loads this panel into the step component in the completion case, one past the
        // last step. GetWizardRelatedPanels also lists it.
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [NodePropertyDefinition]
        public KBObjectReference AfterCompletePanel
        {
            get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
            set { SetPropertyValue("AfterCompletePanel", value); }
        }

        // When true, InitializeStepsControl appends one more entry to the Steps collection for the
        // after-complete panel. It is visible only while that panel resolves.
        [BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
        [System.ComponentModel.DefaultValue(false)]
        [NodePropertyDefinition]
        public bool AfterCompletePanelAsNewStep
        {
            get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
            set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
        }

        // Name of the extra step entry. Its default is the after-complete panel's Description.
        [BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
        [BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
        [NodePropertyDefinition]
        public string AfterCompletePanelTitle
        {
            get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
            set { SetPropertyValue("AfterCompletePanelTitle", value); }
        }

        // GetDefaultValue chooses between two settings classes depending on whether Title is
        // empty. The property is shown only under the WebPanelBuilder generator.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        public ClassType SectionClass
        {
            // Read through BaseDesignerNode.GetClassType rather than GetPropertyValue, while the
            // setter stores the raw value.
            get { return BaseDesignerNode.GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

        public string ControlResponsiveTable_ContainerNode()
        {
            return GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        // Returns null when no layout is referenced or the cache has no entry for it. The cast
        // assumes the cached Layout is a WebPanel.
        public WebPanel GetLayoutObjectWebPanel()
        {
            if (ResponsiveLayoutObject == null)
            {
                return null;
            }

            LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
            if (layoutObject == null)
            {
                return null;
            }

            return (WebPanel)layoutObject.Layout;
        }

        #endregion

        // Checks run in order. An Error adds its message and returns false at once, while the two
        // layout-type Warnings are added and checking continues. For example, a referenced panel
        // not flagged as a layout yields one warning and then goes on to the SDT and smooth-UX
        // checks.
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            KBObjectReference layoutObject;
            layoutObject = ResponsiveLayoutObject;
            if (layoutObject == null)
            {
                output.Add(new OutputError(Messages.WizardBasicLayout_NotFound, MessageLevel.Error,
                        new FormDesignerPosition(this)));

                return false;
            }
            // A reference can exist whose object no longer resolves in the model; that case gets
            // the same not-found error as a missing reference.
            KBObject layout = (KBObject)layoutObject.GetKBObject(FormDesignerPart.Model);
            if (layout == null)
            {
                output.Add(new OutputError(Messages.WizardBasicLayout_NotFound, MessageLevel.Error,
                        new FormDesignerPosition(this)));

                return false;
            }

            // The wizard layout type is checked only when the object is flagged as a layout, so at
            // most one of these two warnings is added.
            if (!layout.GetPropertyValue<bool>(PropertiesConstants.IsLayout))
            {
                output.Add(new OutputError(string.Format(Messages.ObjectIsNotBasicLayout, layout.Name), MessageLevel.Warning,
                        new FormDesignerPosition(this),
                        new Jalnora.Common.Location.UrlPosition("http://wiki.example/wiki/servlet/hwikibypageid?20802", Messages.MoreInformation)));
            }
            else if (layout.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Wizard)
            {
                output.Add(new OutputError(string.Format(Messages.ObjectLayoutIsNotForWizard, layout.Name), MessageLevel.Warning, 
                                           new FormDesignerPosition(this),
                                           new Jalnora.Common.Location.UrlPosition("http://wiki.example/wiki/servlet/hwikibypageid?20802", Messages.MoreInformation)));
            }

            // Stops validation, since GetVariables needs the SDT to type WizardSDT.
            if (SDT == null)
            {
                output.Add(new OutputError(Messages.WizardSDTNotSet, MessageLevel.Error,
                                           new FormDesignerPosition(this, "SDT"),
                                           new Jalnora.Common.Location.UrlPosition("http://wiki.example/wiki/servlet/wiki?21514", Messages.MoreInformation)));
                return false;
            }

            // The root element is assumed to be a WebFormNode. The wizard is only accepted when
            // that form uses smooth UX.
            if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(Messages.WizardOnlySmooth, MessageLevel.Error));
                return false;
            }

            return true;
        }

        #region IMethodsGenerator Members
        // Handler for GlobalEvents.SELDAZO_WizardNext, which GetMethodParameters gives the
        // WizardData parameter. On the finish path it sets IsValidWizard to True, runs the user's
        // before-complete hook, and only if still valid moves to the completion step. Otherwise it
        // advances one step, clears IsFinish and calls the user's next hook. Example: with 3 steps
        // and IsFinish True, WizardStep becomes 4, which LoadStep treats as the completion case.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder result = new StringBuilder();

            string wizardStep = GetVariableNameFromId("WizardStep");
            string isFinish = GetVariableNameFromId("IsFinish");

            // Must be emitted first so WizardSDT holds the incoming JSON before the root form's
            // own loading code and the step logic run.
            LoadSDTCode(result);

            WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
            webFormNode.AppendWizardSDTLoad(result);

            // LoadStep sets IsFinish only while the last step is shown, so this branch separates
            // Finish from Next.
            result.AppendLine($"If &{isFinish}");
            result.AppendLine($"&{GetVariableNameFromId("IsValidWizard")} = True");
            result.AppendLine($"Do {GetEventNameFromId("UserBeforeCompleteWizard")}");
            result.AppendLine($"If &{GetVariableNameFromId("IsValidWizard")}");

            WizardStepsNode steps = GetChildByType<WizardStepsNode>();
            if (steps != null)
            {
                // With no steps node, no assignment is emitted and the step number stays as it was
                // before the load.
                result.AppendLine($"&{wizardStep} = {steps.GetChildrenByType<WizardStepNode>().Count() + 1}");
            }

            // Passing true makes the conditional controller, if any, search forward.
            LoadStepMethodToCall(result, true);
            result.AppendLine("EndIf");
            result.AppendLine("Else");
            // Forward move. IsFinish is cleared before the load so LoadStep can set it again if
            // the new step is the last one.
            result.AppendLine($"&{wizardStep}=  &{wizardStep} + 1");
            result.AppendLine($"&{isFinish} = False");
            LoadStepMethodToCall(result, true);
            result.AppendLine($"Do {GetEventNameFromId("U_GlobalWizardNext")}");
            result.AppendLine("EndIf");

            // Appended after the outer EndIf, so the related grid refresh runs on both the finish
            // and the next paths.
            webFormNode.AppendRelatedGridRefreshInWizard(result);

            return result.ToString();
        }

        // Body emitted into the user's U_WizardNext event, which the non-finish path of
        // GenerateGlobalWizardNextEvent calls after the new step loads.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            return "// This method is executed after the Next action is performed in the wizard.";
        }

        // Placeholder body for the hook that runs before completion. Setting IsValidWizard to
        // False there keeps the generated code from moving to the completion step.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder result = new StringBuilder();

            result.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
            result.AppendLine($"// Validations can be performed in this method. Set the &{GetVariableNameFromId("IsValidWizard")} variable to False if the wizard data is invalid");

            return result.ToString();
        }

        // DoNext does not change WizardStep itself; it only raises
        // GlobalEvents.SELDAZO_WizardConfirm(). Step changes on the forward path are emitted in
        // GenerateGlobalWizardNextEvent.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return  "GlobalEvents.SELDAZO_WizardConfirm()";
        }

        // The guard keeps WizardStep from going below 1. Example: at step 3 it becomes 2 and
        // reloads, while at step 1 nothing is emitted to run. Passing false makes a conditional
        // search move backward.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            StringBuilder result = new StringBuilder();

            string step = GetVariableNameFromId("WizardStep");
            result.AppendLine($"If &{step} > 1");
            result.AppendLine($" &{step} =  &{step} - 1");
            LoadStepMethodToCall(result, false);
            result.AppendLine("EndIf");
            
            return result.ToString();
        }


        // Emits the handler for the steps control's step selection. A target past the current step
        // runs DoNext rather than assigning StepNumber, so forward jumps go through the normal
        // next flow. A target before it is assigned directly. Example: StepNumber 1 at WizardStep
        // 3 sets WizardStep to 1 and reloads searching backward, and an equal value does nothing.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("GoToStep")]
        public string GenerateGoToStepSub()
        {
            StringBuilder result = new StringBuilder();
            string wizardStep = GetVariableNameFromId("WizardStep");
            string stepNumber = GetVariableNameFromId("StepNumber");

            result.AppendLine($"If &{stepNumber} > &{wizardStep}");
            result.AppendLine($"Do {GetEventNameFromId("DoNext")}");
            result.AppendLine($"Else");
            result.AppendLine($"If &{stepNumber} < &{wizardStep}");
            result.AppendLine($"&{wizardStep} = &{stepNumber}");
            LoadStepMethodToCall(result, false);
            result.AppendLine($"EndIf");
            result.AppendLine($"EndIf");

            return result.ToString();
        }

        // Returns null when no step has a condition, so the event gets no body;
        // LoadStepMethodToCall then calls LoadStep directly instead. Otherwise the emitted code
        // refreshes availability flags, moves WizardStep until an available step is found, and
        // finally loads it.
        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
        public string LoadConditionalStepController()
        {
            if (ShouldContainConditionalStep())
            {
                StringBuilder result = new StringBuilder();
                string isAvailableVariable = GetVariableNameFromId("IsWizardStepAvailable");
                string stepsVariable = GetVariableNameFromId("Steps");
                string stepVariable = GetVariableNameFromId("Step");
                string indexStep = GetVariableNameFromId("WizardStep");
                string indexWhileVariable = GetVariableNameFromId("AuxIndex");
                string increaseStepVariable = GetVariableNameFromId("IncreaseStep");

                // Only on a backward move, every Steps item after the current one is marked
                // available again. Example: going back to step 2 resets items 3 and onward before
                // their conditions are checked again.
                result.AppendLine($"If not &{increaseStepVariable}");
                result.AppendLine($"&{indexWhileVariable} = 0");
                result.AppendLine($"For &{stepVariable} in &{stepsVariable}");
                result.AppendLine($"&{indexWhileVariable} += 1");
                result.AppendLine($"If &{indexWhileVariable} > &{indexStep}");
                result.AppendLine($"&{stepVariable}.Available = True");
                result.AppendLine($"EndIf");
                result.AppendLine($"EndFor");
                result.AppendLine($"EndIf");

                // Counts every step, conditional or not, so index matches the 1-based position of
                // the step in the Steps collection.
                Int32 index = 0;
                foreach (WizardStepNode wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
                {
                    index += 1;

                    // Only steps whose condition is checked Always are re-evaluated here, each
                    // with its literal position. Other conditional steps keep the Available value
                    // they already have until CheckConditionsInSteps reaches them.
                    if (wizardStep.HasCondition && wizardStep.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
                    {
                        // Reset to True before each step's check, so one step's result does not
                        // carry into the next.
                        result.AppendLine($"&{isAvailableVariable} = True");
                        DisableStepCode(result, wizardStep, index.ToString());
                    }
                }

                // Evaluates the condition of the current step and sets IsWizardStepAvailable.
                result.AppendLine($"Do {GetEventNameFromId("CheckConditionsInSteps")}");

                // Walks in the IncreaseStep direction, rechecking after each move. Example: moving
                // forward from step 1 with steps 2 and 3 unavailable, the loop checks 2, then 3,
                // then 4, and exits once 4 is available.
                result.AppendLine($"Do While not &{isAvailableVariable}");
                result.AppendLine($"If &{increaseStepVariable}");
                result.AppendLine($"&{indexStep} +=1");
                result.AppendLine($"Else");
                result.AppendLine($"If &{indexStep} > 1");
                result.AppendLine($"&{indexStep} -=1");
                result.AppendLine($"Else");
                // At step 1 the search turns forward instead.
                result.AppendLine($"&{increaseStepVariable} = True");
                result.AppendLine($"EndIf");
                result.AppendLine($"EndIf");
                result.AppendLine($"Do {GetEventNameFromId("CheckConditionsInSteps")}");
                result.AppendLine($"EndDo");

                // Runs only after the loop leaves WizardStep on an available step.
                result.AppendLine($"Do {GetEventNameFromId("LoadStep")}");

                return result.ToString();
            }

            return null;
        }

        // Returns null without conditional steps. The emitted code sets IsWizardStepAvailable to
        // True, so a step with no condition, which gets no Case, is always available. Each
        // conditional step gets a Case on its position. Example: if only step 2 has a condition,
        // there is one Case for &WizardStep = 2.
        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
        public string CheckConditionsInStepsSub()
        {
            if (ShouldContainConditionalStep())
            {
                StringBuilder result = new StringBuilder();
                string isAvailableVariable = GetVariableNameFromId("IsWizardStepAvailable");
                string indexStep = GetVariableNameFromId("WizardStep");

                result.AppendLine($"&{isAvailableVariable} = True");

                result.AppendLine($"Do Case");
                    
                Int32 index = 0;
                foreach (WizardStepNode wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
                {
                    index += 1;

                    if (wizardStep.HasCondition)
                    {
                        result.AppendLine($"Case &{indexStep} = {index}");
                        // Passes the variable reference rather than a literal, so the Steps item
                        // updated is the one at the current step number.
                        DisableStepCode(result, wizardStep, $"&{indexStep}");
                    }
                }

                result.AppendLine($"EndCase");

                return result.ToString();
            }

            return null;
        }

        // Emitted code first resets the defaults: Next and Previous visible, Finish hidden,
        // IsFinish False. A Do Case then sets the component for each step and overrides the
        // defaults at the ends. Example with 3 steps: Case 1 hides Previous, Case 3 hides Next,
        // shows Finish and sets IsFinish, and Case 4 is the completion case.
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            StringBuilder result = new StringBuilder();

            string next = GetControlNameFromId("Next");
            string previous = GetControlNameFromId("Previous");
            string finish = GetControlNameFromId("Finish");
            // HasCancelAction reads the layout itself, so Cancel visibility lines appear only when
            // the layout contains a Cancel action.
            bool hasCancelAction = HasCancelAction();
            string cancel = String.Empty;
            if (hasCancelAction)
            {
                cancel = GetControlNameFromId("Cancel");
            }
            // Already includes .ToJson(); each Create call prefixes it with &, so every step
            // component receives the wizard data serialized as JSON.
            string jsonWizardSDT = $"{GetVariableNameFromId("WizardSDT")}.ToJson()";
            string isFinish = GetVariableNameFromId("IsFinish");
            string wizardStepVariable = GetVariableNameFromId("WizardStep");
            string stepComponent = GetControlNameFromId("WizardStepComponent");

            result.AppendLine($"{next}.Visible = True");
            result.AppendLine($"{previous}.Visible = True");
            result.AppendLine($"{finish}.Visible = False");
            result.AppendLine($"&{isFinish} = False");

            if (hasCancelAction)
            {
                result.AppendLine($"{cancel}.Visible = True");
            }

            result.AppendLine("Do Case");

            WizardStepsNode steps = GetChildByType<WizardStepsNode>();
            if (steps != null)
            {
                // The last step's position. With a single step, both the first-step and last-step
                // branches apply to index 1.
                int endCase = steps.GetChildrenByType<WizardStepNode>().Count();

                int index = 1;
                foreach (WizardStepNode step in steps.GetChildrenByType<WizardStepNode>())
                {
                    result.AppendLine($"Case &{wizardStepVariable} = {index}");
                    // The step's WebComponent reference must resolve, since its QualifiedName is
                    // read without a null check.
                    result.AppendLine($"{stepComponent}.Object = {step.WebComponent.GetKBObject(FormDesignerPart.Model).QualifiedName}.Create(&{jsonWizardSDT})");

                    if (index == 1)
                    {
                        result.AppendLine($"{previous}.Visible = False");
                    }

                    if (index == endCase)
                    {
                        result.AppendLine($"{next}.Visible = False");
                        result.AppendLine($"{finish}.Visible = True");
                        result.AppendLine($"&{isFinish} = True");
                    }

                    index += 1;
                }

                // After the loop, index is count + 1, the same value GenerateGlobalWizardNextEvent
                // assigns on successful completion.
                result.AppendLine($"Case &{wizardStepVariable} = {index}");

                // Without a resolvable after-complete panel, the completion case does not assign
                // the component object, so the last step's component stays loaded.
                if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
                {
                    result.AppendLine($"{stepComponent}.Object = {AfterCompletePanel.GetKBObject(FormDesignerPart.Model).QualifiedName}.Create(&{jsonWizardSDT})");
                }

                if (hasCancelAction)
                {
                    result.AppendLine($"{cancel}.Visible = False");
                }

                result.AppendLine($"{next}.Visible = False");
                result.AppendLine($"{previous}.Visible = False");
                // Marks the steps control complete. AppendStartCode sets it back to False at
                // start.
                result.AppendLine($"{GetControlNameFromId("SELDAZOWizardStepsUC")}.WizardCompleted = True");
                result.AppendLine($"Do {GetEventNameFromId("UserAfterCompleteSub")}");
                result.AppendLine($"EndCase");
            }

            // Runs after every load, including the completion case.
            result.AppendLine($"Do {GetEventNameFromId("UserLoadStep")}");

            return result.ToString();
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }

        // Placeholder body for the hook that AppendStartCode calls after InitializeStepsControl
        // and before the first step loads, so data placed in WizardSDT there reaches the first
        // component.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        public string GenerateInitializeWizardSDT()
        {
            StringBuilder result = new StringBuilder();

            result.AppendLine($"// This method is executed before the first step is created.");
            result.AppendLine($"// In this method &{GetVariableNameFromId("WizardSDT")} can be initialized to pre load Wizard Data.");
            return result.ToString();
        }

        // Emits code that fills the Steps collection: one item per step in child order, numbered
        // from 1, named with the delimited step title and marked available. The order matches
        // LoadStep's cases, so Steps.Item(n) refers to the step shown in Case n. Example: 2 steps
        // plus an after-complete step give items 1, 2 and 3.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder result = new StringBuilder();
            string stepsVariable = GetVariableNameFromId("Steps");
            string stepVariable = GetVariableNameFromId("Step");

            result.AppendLine($"&{stepsVariable} = new()");
            Int32 index = 1;

            WizardStepsNode steps = GetChildByType<WizardStepsNode>();

            if (steps != null)
            {
                foreach (WizardStepNode step in steps.GetChildrenByType<WizardStepNode>())
                {
                    result.AppendLine($"&{stepVariable} = new()");

                    result.AppendLine($"&{stepVariable}.StepNumber = {index}");
 
                    result.AppendLine($"&{stepVariable}.StepName = {StringHelper.DelimitText(step.Title)}");

                    result.AppendLine($"&{stepVariable}.Available = True");                  
                    result.AppendLine($"&{stepsVariable}.Add(&{stepVariable})");

                    index++;
                }

                // The extra entry needs the flag set and the reference resolving as a WebPanel. It
                // gets the number following the last step, which is the completion case number.
                if (AfterCompletePanelAsNewStep && AfterCompletePanel != null && (AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel) != null)
                {
                    result.AppendLine($"&{stepVariable} = new()");

                    result.AppendLine($"&{stepVariable}.StepNumber = {index}");
                   
                    result.AppendLine($"&{stepVariable}.StepName = {StringHelper.DelimitText(AfterCompletePanelTitle)}");

                    result.AppendLine($"&{stepVariable}.Available = True");
                    result.AppendLine($"&{stepsVariable}.Add(&{stepVariable})");
                }
            }

            return result.ToString();
        }

        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public string GenerateAfterCompleteSub()
        {
            return "// This method is excecuted after the wizard is completed.";
        }

        // WizardData is a VARCHAR variable holding JSON. This line deserializes it into WizardSDT.
        public void LoadSDTCode(StringBuilder sb)
        {
            sb.AppendLine($"&{GetVariableNameFromId("WizardSDT")}.FromJson(&{GetVariableNameFromId("WizardData")})");
        }

        // Emits a call to the step node's IsStepAvailable event and then copies
        // IsWizardStepAvailable into the Available flag of the Steps item. indexCode may be a
        // literal position or a variable reference such as &WizardStep.
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            sb.AppendLine($"Do {wizardStep.GetEventNameFromId("IsStepAvailable")}");
            sb.AppendLine($"&{GetVariableNameFromId("Steps")}.Item({indexCode}).Available = &{GetVariableNameFromId("IsWizardStepAvailable")}");
        }

        // Returns null when the layout has no Cancel action; otherwise the event body is a plain
        // return.
        [BaseDesignerNodeMethodImplementer("Cancel")]
        public string GenerateCancelEvent()
        {
            if(HasCancelAction())
            {
                StringBuilder result = new StringBuilder();

                result.AppendLine("return");

                return result.ToString();
            }

            return null;

        }
        // The Previous button only delegates, so all backward logic stays in DoPrevious.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("Previous")]
        public string GeneratePreviousEvent()
        {
            StringBuilder result = new StringBuilder();

            result.AppendLine($"Do {GetEventNameFromId("DoPrevious")}");
            
            return result.ToString();
        }

        // Next and Finish both delegate to DoNext. GenerateGlobalWizardNextEvent tells them apart
        // through IsFinish.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("Next")]
        public string GenerateNextEvent()
        {
            StringBuilder result = new StringBuilder();

            result.AppendLine($"Do {GetEventNameFromId("DoNext")}");

            return result.ToString();
        }

        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("Finish")]
        public string GenerateFinishEvent()
        {
            StringBuilder result = new StringBuilder();

            result.AppendLine($"Do {GetEventNameFromId("DoNext")}");

            return result.ToString();
        }

        // Only GlobalWizardNext receives a parameter, the WizardData variable. Every other method
        // gets null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (method.InternalId == "GlobalWizardNext")
            {
                return $"&{GetVariableNameFromId("WizardData")}";
            }

            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #region IDynamicMethodsGenerator Members

        // Maps the variable names used in the layout's event code to this node's generated names.
        // GetMappedSourceFromLayout applies the map.
        public Dictionary<string, string> GetVariableNameMap()
        {
            return new Dictionary<string, string>
            {
                { "&Steps", "&" + GetVariableNameFromId("Steps") },
                { "&StepNumber", "&" + GetVariableNameFromId("StepNumber") }
            };
        }

        // Maps the layout's quoted 'GoToStep' event to this node's GoToStep event, so layout code
        // that calls it runs the generated handler.
        public Dictionary<string, string> GetMethodNameTransformationMap()
        {
            return new Dictionary<string, string>
            {
                { GetWizardLayoutEvent("GoToStep"), GetEventNameFromId("GoToStep") }
            };
        }

        // Wraps the name in single quotes to match how quoted user event names appear in event
        // source. Example: GoToStep becomes 'GoToStep'.
        public string GetWizardLayoutEvent(string internalName)
        {
            return "'" + internalName + "'";
        }

        // Every method parsed from the layout's events becomes a dynamic read-only method, except
        // 'GoToStep', which the class already declares and maps. The collection is empty when no
        // layout panel resolves or its event source is blank.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();
            WebPanel layoutWebPanel = GetLayoutObjectWebPanel();
            if (layoutWebPanel != null)
            {
                string source = layoutWebPanel.Parts.Get<EventsPart>().Source;
                Dictionary<string, string> controlMap = GetControlMap(layoutWebPanel.WebForm.Document);
                if (!String.IsNullOrEmpty(source.Trim()))
                {
                    foreach (CodeFragment fragment in CodeFragment.GetParsedEventLines(source).Where(c => c is MethodCode))
                    {
                        MethodCode methodCode = (MethodCode)fragment;
                        if (methodCode.Name != GetWizardLayoutEvent("GoToStep"))
                        {
                            // The generation name comes from the layout event name and the control
                            // map, so control-specific events follow the renamed controls.
                            methods.Add(new MethodDefAttribute(methodCode.Name, methodCode.Type, MethodVisibilityType_Enum.ReadOnly,
                                CommonHelpers.GetFinalGenerationEventNamePattern(methodCode.Name, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties),
                                true, methodCode.HasParentheses));
                        }
                    }
                }
            }
            return methods;
        }

        // Finds the layout event whose name equals the method's InternalId. When none matches,
        // null is passed on as the source.
        public override string GetMethod(MethodDefAttribute method)
        {
            BaseCollection<CodeFragment> fragments = CodeFragment.GetParsedEventLines(GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source);
            MethodCode methodCode = fragments.FirstOrDefault(m => m is MethodCode && (m as MethodCode).Name == method.InternalId) as MethodCode;
            return GetMappedSourceFromLayout(methodCode == null ? null : methodCode.Source);
        }

        // Three regex passes rewrite layout event code for this node. Each pass hands its matches
        // to a ControlMatchEvaluator built over one map: first words between non-word characters,
        // then &variables, then Do calls with a quoted event name. Example: "Do 'GoToStep'" is
        // matched by the last pass and looked up in the method map.
        internal string GetMappedSourceFromLayout(string source)
        {
            XmlDocument layoutDocument = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, Model).WebPanelDesignerGridLayout;
            Dictionary<string, string> controlMap = GetControlMap(layoutDocument);
            Dictionary<string, string> variableMap = GetVariableNameMap();
            Dictionary<string, string> methodMap = GetMethodNameTransformationMap();

            string result = Regex.Replace(source, "\\W(\\w+)\\W", new MatchEvaluator(new ControlMatchEvaluator(controlMap).Evaluator));
            result = Regex.Replace(result, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new MatchEvaluator(new ControlMatchEvaluator(variableMap).Evaluator));
            return Regex.Replace(result, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new MatchEvaluator(new ControlMatchEvaluator(methodMap).Evaluator));
        }

        // Repeats until no node is left: each pass takes the first layout control whose name is
        // not yet in the list, maps it to a node-specific name and adds it to the list. The list
        // starts with the reserved names, which are never mapped here. SELDAZOWizardSteps is then
        // mapped explicitly to the steps control's name.
        private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
        {
            List<string> usedControlNames = GetUsedControlNames();
            Dictionary<string, string> controlMap = new Dictionary<string, string>();
            bool changed = true;
            while (changed)
            {
                changed = false;
                // The XPath is rebuilt every pass from the growing list, and the extra name check
                // skips any node the XPath still returns.
                XmlNode controlNode = wizardLayoutDoc.SelectNodes(WebFormHelper.GetChangedControlNamesXPath(usedControlNames))
                    .Cast<XmlNode>()
                    .FirstOrDefault(n => usedControlNames.All(cn => cn != n.Attributes["controlName"].Value));
                if (controlNode != null)
                {
                    changed = true;
                    string controlName = controlNode.Attributes["controlName"].Value;
                    string newControlName = WebFormHelper.GetLayoutDefiledControlNewControlName(controlName, InternalName);
                    controlMap[controlName] = newControlName;
                    usedControlNames.Add(controlName);
                }
            }
            // Set last, so it overrides any entry the loop may have produced for that name.
            controlMap["SELDAZOWizardSteps"] = GetControlNameFromId("SELDAZOWizardStepsUC");
            return controlMap;
        }

        #endregion

        #region IVariableGenerator Members

        /// <summary>
        /// Gets the variables that the node generates
        /// </summary>
        /// <returns></returns>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Always yields eight variables, and three more only when ShouldContainConditionalStep
            // is true. var is replaced before each yield, so each FormVariable wraps its own
            // Variable.
            Variable var = new Variable(varPart);
            var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
            yield return new FormVariable(var, "IsFinish");

            var = new Variable(varPart);
            var.Type = Jalnora.Genexus.Common.eDBType.INT;
            yield return new FormVariable(var, "WizardStep");

            var = new Variable(varPart);
            var.Type = Jalnora.Genexus.Common.eDBType.INT;
            yield return new FormVariable(var, "StepNumber");

            var = new Variable(varPart);
            var.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
            // Text type because it carries the JSON that GenerateGlobalWizardNextEvent
            // deserializes.
            yield return new FormVariable(var, "WizardData");

            var = new Variable(varPart);
            var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
            yield return new FormVariable(var, "IsValidWizard");

            var = new Variable(varPart);
            // Uses the SDT property without a null check; InternalValidateData rejects a wizard
            // without an SDT.
            Jalnora.Genexus.Common.Objects.SDT sdtWizard = SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            CommonHelpers.DefineVariableOnSDTOrBC(var, sdtWizard);
            yield return new FormVariable(var, "WizardSDT");

            var = new Variable(varPart);
            // Steps and Step are typed from the SELDAZOWizardSteps SDT and its item level, which
            // the steps user control binds to.
            Jalnora.Genexus.Common.Objects.SDT wizardStepsSDT = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
            CommonHelpers.DefineVariableOnSDTOrBC(var, wizardStepsSDT);
            yield return new FormVariable(var, "Steps");

            var = new Variable(varPart);
            CommonHelpers.DefineVariableOnSDTOrBCLevel(var, wizardStepsSDT, "SELDAZOWizardStepsItem");
            yield return new FormVariable(var, "Step");

            // Must stay in step with LoadConditionalStepController, CheckConditionsInStepsSub and
            // LoadStepMethodToCall, which emit code using these three variables under the same
            // condition.
            if (ShouldContainConditionalStep())
            {
                var = new Variable(varPart);
                var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
                yield return new FormVariable(var, "IncreaseStep");

                var = new Variable(varPart);
                var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
                yield return new FormVariable(var, "IsWizardStepAvailable");

                var = new Variable(varPart);
                var.Type = Jalnora.Genexus.Common.eDBType.INT;
                yield return new FormVariable(var, "AuxIndex");
            }
        }

        // True when at least one step has HasCondition; false when there is no steps node or no
        // conditional step.
        public bool ShouldContainConditionalStep()
        {
            if(GetChildByType<WizardStepsNode>() != null)
            {
                return GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition);
            }

            return false;
        }

        // With conditional steps, the C# bool is interpolated as True or False to set
        // IncreaseStep, and the controller is called. Example: DoPrevious passes false, so the
        // emitted line ends "= False". Otherwise LoadStep is called directly.
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if(ShouldContainConditionalStep())
            {
                sb.AppendLine($"&{GetVariableNameFromId("IncreaseStep")} = {increaseStep}");
                sb.AppendLine($" Do {GetEventNameFromId("LoadConditionalStepControler")}");
            }

            else
            {
                sb.AppendLine($"Do {GetEventNameFromId("LoadStep")}");
            }
        }

        #endregion

        #region IAbstractWebFormGenerator Members

        // Order matters. Steps must exist before the conditional controller updates their items,
        // and the user's WizardSDT setup must run before the first component is created. Loading
        // forward lets an unavailable step 1 be skipped toward later steps.
        public void AppendStartCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
            sb.AppendLine($"&{GetVariableNameFromId("WizardStep")} = 1");
            sb.AppendLine($"{GetControlNameFromId("SELDAZOWizardStepsUC")}.WizardCompleted = False");
            sb.AppendLine($"Do {GetEventNameFromId("InitializeStepsControl")}");
            sb.AppendLine($"Do {GetEventNameFromId("InitializeWizardSDT")}");
            LoadStepMethodToCall(sb, true);
        }

        // Takes the layout's form XML, finds the TableMainWizard table and throws if it is
        // missing. General control renaming runs before the placeholder updates, which still look
        // up the reserved layout names. Each update renames or replaces one reserved element.
        // Finally the edited table's XML is wrapped by the card component start and end markup.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
            XmlDocument wizardLayout = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;

            XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);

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

            sb.Append(wizardLayoutNode.OuterXml);

            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

            return sb.ToString();
        }

        private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
        {
            // The path begins with //, so XPath searches the whole owner document for the table.
            return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
        }

        // Each ucw element carries its settings as an XML string. The string is parsed, and only a
        // control whose ControlName property is SELDAZOWizardSteps is bound to this node's control
        // name and its Steps, WizardStep and StepNumber variables. The attribute is written back
        // even when nothing changed.
        private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
        {
            foreach (XmlNode userControl in wizardLayoutNode.SelectNodes("//ucw"))
            {
                XmlAttribute customPropertiesAttribute = userControl.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (customPropertiesAttribute == null)
                {
                    continue;
                }

                XmlDocument newCustomProperties = new XmlDocument();
                newCustomProperties.LoadXml(customPropertiesAttribute.Value);

                if (UserControlHasControlName(newCustomProperties, "SELDAZOWizardSteps"))
                {
                    UpdateUserControlProperty(newCustomProperties, "ControlName", GetControlNameFromId("SELDAZOWizardStepsUC"));
                    UpdateUserControlProperty(newCustomProperties, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
                    UpdateUserControlProperty(newCustomProperties, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
                    UpdateUserControlProperty(newCustomProperties, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
                }
                customPropertiesAttribute.Value = newCustomProperties.OuterXml;
            }
        }

        // True only when a ControlName property exists, has a Value child, and that value equals
        // controlName exactly.
        private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
        {
            XmlNode propertyNameNode = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
            if (propertyNameNode != null)
            {
                if (propertyNameNode.ParentNode.SelectSingleNode("./Value") != null)
                {
                    return propertyNameNode.ParentNode.SelectSingleNode("./Value").InnerText == controlName;
                }
            }

            return false;
        }

        // Does nothing when the property is absent. A null value becomes an empty string. The
        // property name is placed directly inside the XPath string literal.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, String property, string newValue)
        {
            XmlNode propertyNameNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
            if (propertyNameNode != null)
            {
                propertyNameNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue != null ? newValue : "";
            }
        }

        // Cancel is optional in the layout; Previous, Next and Finish are required and throw if
        // missing.
        private void UpdateWizardStandardActions(XmlNode wizardLayout)
        {
            if(HasCancelAction(wizardLayout))
            {
                UpdateWizardActionInWebForm(wizardLayout, "Cancel", GetControlNameFromId("Cancel"), GetEventNameFromId("Cancel"));
            }
            UpdateWizardActionInWebForm(wizardLayout, "Previous", GetControlNameFromId("Previous"), GetEventNameFromId("Previous"));
            UpdateWizardActionInWebForm(wizardLayout, "Next", GetControlNameFromId("Next"), GetEventNameFromId("Next"));
            UpdateWizardActionInWebForm(wizardLayout, "Finish", GetControlNameFromId("Finish"), GetEventNameFromId("Finish"));
        }

        // Reads the layout form from the cache again on every call, so LoadStep and
        // GenerateCancelEvent each query the layout.
        private bool HasCancelAction()
        {
            XmlDocument wizardLayout = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
            XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);
            return HasCancelAction(wizardLayoutNode);
        }

        private bool HasCancelAction(XmlNode wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
        }

        // Points the layout's action at this node's renamed control and event by overwriting
        // controlName and onClickEvent.
        private void UpdateWizardActionInWebForm(XmlNode wizardLayout, String wizardAction, String newControlName, String newEvent)
        {
            object wizardActionLayoutNode = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
            if (wizardActionLayoutNode == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));

            }
            
            Jalnora.SELDAZO.Common.Helpers.XmlHelpers.SetXmlProperty((XmlNode)wizardActionLayoutNode, "controlName", newControlName);
            Jalnora.SELDAZO.Common.Helpers.XmlHelpers.SetXmlProperty((XmlNode)wizardActionLayoutNode, "onClickEvent", newEvent);
        }

        // The placeholder textblock is replaced by a web component element named for this node,
        // which LoadStep then fills.
        private void UpdateWizardStepComponent(XmlNode wizardLayout)
        {
            string xpath = "//textblock[@controlName=\"WizardStepComponent\"]";
            string newContent = WebLayoutHelper.WebComponent(GetControlNameFromId("WizardStepComponent"), String.Empty);
            ReplaceLayoutNode(wizardLayout, xpath, newContent, string.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
        }

        // Without an attributes child the content is empty, and ReplaceLayoutNode then removes the
        // Attributes placeholder instead of throwing.
        void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
        {
            string xpath = null;
            string newContent = null;

            if (GetChildByType<Nodes.AttributesNode>() != null)
            {
                newContent = GetChildByType<Nodes.AttributesNode>().GetAbstractWebForm(webFormPart);
            }
            else
            {
                newContent = String.Empty;
            }
            xpath = "//textblock[@controlName=\"Attributes\"]";
            ReplaceLayoutNode(wizardLayout, xpath, newContent, string.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "Attributes"));
        }

        // Non-empty content must be well-formed XML with a single root. It is imported into the
        // layout's owner document before replacing the placeholder. A missing placeholder throws
        // only when there is content to insert, while empty content removes any matching node.
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            if (!String.IsNullOrEmpty(newContent))
            {
                if (wizardLayout.SelectNodes(xPath).Count > 0)
                {
                    XmlDocument replacementContentDoc = new XmlDocument();

                    replacementContentDoc.LoadXml(newContent);
                    XmlNode newNode = wizardLayout.OwnerDocument.ImportNode(replacementContentDoc.DocumentElement, true);
                    WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), newNode, wizardLayout);
                }
                else
                {
                    throw new WebPanelDesignerException(errorMessage);
                }
            }
            else
            {
                WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
            }
        }

        // Renames the main table so it gets this node's control name.
        void UpdateMainTable(XmlNode wizardLayout)
        {
            object tableNode = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
            if (tableNode == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));
            }

            Jalnora.SELDAZO.Common.Helpers.XmlHelpers.SetXmlProperty((XmlNode)tableNode, "controlName", GetControlNameFromId(TableMainWizadInLayoutName));
        }

        // Throws when the layout lacks the Description textblock. With an empty Description the
        // textblock is removed; otherwise it gets the text as caption and this node's control
        // name.
        void UpdateDescription(XmlNode wizardLayout)
        {
            XmlNode strPath = (XmlNode)wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");

            if (strPath == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutWizardButtonNotFound, "Description"));
            }

            if (!String.IsNullOrEmpty(Description))
            {
                Jalnora.SELDAZO.Common.Helpers.XmlHelpers.SetXmlProperty(strPath, "caption", Description);
                Jalnora.SELDAZO.Common.Helpers.XmlHelpers.SetXmlProperty(strPath, "controlName", GetControlNameFromId("Description"));
            }
            else
            {
                strPath.ParentNode.RemoveChild(strPath);
            }
        }

        // Passes the reserved names so the helper can tell them apart from controls it renames
        // using this node's InternalName.
        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            List<String> usedControlNames = GetUsedControlNames();

            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, this.InternalName);

        }

        // Returns a new list each time, because GetControlMap adds to the list it receives.
        private List<string> GetUsedControlNames()
        {
            return new List<string>(new string[] { TableMainWizadInLayoutName, "Description", "Attributes", "WizardStepComponent", "SELDAZOWizardSteps", "Previous", "Next", "Finish", "Cancel" });
        }

        // Handles four properties and throws for any other name. The AfterCompletePanelTitle
        // default resolves the panel with the model taken from the property bag, and gives null
        // when it is not a WebPanel. True is returned for every handled name, even when the value
        // is null.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveLayoutObject":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
                    return true;
                case "AfterCompletePanelTitle":
                    WebPanel afterCompletePanelObject = AfterCompletePanel?.GetKBObject(Jalnora.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties)) as WebPanel;
                    if (afterCompletePanelObject != null)
                    {                     
                        value = afterCompletePanelObject.Description;
                    }
                    else
                    {
                        value = null;
                    }
                    return true;
                case "SectionClass":
                    if (!String.IsNullOrEmpty(this.Title))
                    {
                        value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
                    }
                    else
                    {
                        value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);

                    }
                    return true;
                case "IconImage":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
                    return true;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }

        // Example: with the WebPanelBuilder generator, Title "Data" and Collapsible false,
        // IconImage and Collapsible are shown and StartCollapsed is hidden. Any unlisted property
        // name throws.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool afterCompletePanelExists = AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null;
            WebFormGenerators_Enum generator = ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator;

            switch (propertyName)
            {
                case "AfterCompletePanelAsNewStep":
                    return afterCompletePanelExists;
                case "AfterCompletePanelTitle":
                    if (!afterCompletePanelExists)
                    {
                        return false;
                    }
                    return AfterCompletePanelAsNewStep;
                case "SectionClass":
                    return generator == WebFormGenerators_Enum.WebPanelBuilder;
                case "IconImage":
                case "Collapsible":
                    if (generator != WebFormGenerators_Enum.WebPanelBuilder)
                    {
                        return false;
                    }
                    return !String.IsNullOrEmpty(this.Title);
                case "StartCollapsed":
                    if (generator != WebFormGenerators_Enum.WebPanelBuilder)
                    {
                        return false;
                    }
                    if (String.IsNullOrEmpty(this.Title))
                    {
                        return false;
                    }
                    return Collapsible;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }


        #endregion

        #region IGetCommands Members

        // Creating a step is always offered. The open commands appear only while their reference
        // is set. The three add-attributes commands are offered only while no attributes child
        // exists.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandCreateWizardStep();

            if (AfterCompletePanel != null)
            {
                yield return new CommandOpenAfterCompletePanel();
            }
            if (SDT != null)
            {
                yield return new CommandOpenWizardSDT();
            }

            if (GetChildByType<AttributesNode>() == null)
            {
                yield return new CommandAddAttributesFromTransaction();
                yield return new CommandAddAttributesFromDataProvider();
                yield return new CommandAddAttributesFromSDT();
            }
        }

        #endregion

        // Lists the step component panels in step order, then the after-complete panel. The "as
        // WebPanel" casts can add null when a reference resolves to another object type.
        public BaseCollection<WebPanel> GetWizardRelatedPanels()
        {
            BaseCollection<WebPanel> panels = new BaseCollection<WebPanel>();
            WizardStepsNode steps = GetChildByType<WizardStepsNode>();
            if (steps != null)
            {
                foreach (WizardStepNode step in steps.GetChildrenByType<WizardStepNode>())
                {
                    if (step.WebComponent != null)
                    {
                        panels.Add(step.WebComponent.GetKBObject(FormDesignerPart.Model) as WebPanel);
                    }
                }
            }
            if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
            {
                panels.Add(AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel);
            }
            return panels;
        }

        public override int GetHelpPageId()
        {
            return 21509;
        }
    }
}
