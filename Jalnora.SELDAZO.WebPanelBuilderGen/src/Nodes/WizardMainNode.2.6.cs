/*
 * Builds, as plain text, the source of the generated subroutines that drive a multi-step wizard,
 * based on this node's child step nodes and its after-complete panel settings.
 * GenerateInitializeStepsControlSub fills a collection variable with one record per step, and
 * GenerateLoadStepSub emits a Do Case that loads the step component and sets button visibility for
 * the current step number. Both number steps from 1 in child order, so a record's StepNumber
 * matches the Case value that loads it. Variable, control and subroutine names are looked up
 * through GetProperty, GetPropertyValue or GetPropertyValueString, using keys such as "Steps",
 * "Next" or "UserLoadStep". The remaining two methods return only comment text as starting bodies
 * for customization subroutines.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UIModel;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Explorer;
using LanviRa.ASF;
using Jalnora.SELDAZO.WebPanelBuilderGen.Control;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.ComponentModel;
using LanviRa.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.Common.UI.Exceptions;
using Jalnora.SELDAZO.Common.UI.Logs;
using LanviRa.Utils;
using Artech.Core.UI.Framework.Forms;
using Artech.Core.UI.Framework.Controls.Properties;
using Artech.Core.UI.Framework.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef, ControlDef and VariableDef pairs a key with a name pattern that embeds
    // {InternalName}; the generator methods below look names up by these keys, such as
    // "WizardStep", "WizardStepComponent" and "UserAfterCompleteSub".
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Cancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Implementation, "'Cancel({InternalName})'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Next", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Implementation, "'Next({InternalName})'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Finish", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Implementation, "'Finish({InternalName})'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Previous", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Implementation, "'Previous({InternalName})'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("FinishSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Implementation, "'FinishSub({InternalName})'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserAfterCompleteSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Customization, "'U_AfterComplete({InternalName})'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("InitializeWizardSDT", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Customization, "'U_InitializeWizardSDT({InternalName})'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserLoadStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Customization, "'U_LoadStep({InternalName})'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LoadStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Implementation, "'LoadStep({InternalName})'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserBeforeCompleteWizard", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Customization, "'U_BeforeComplete({InternalName})'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("DoNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Implementation, "'DoNext({InternalName})'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("DoPrevious", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Implementation, "'DoPrevious({InternalName})'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GoToStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Implementation, "'GoToStep({InternalName})'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LoadConditionalStepControler", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Implementation, "'LoadConditionalStepController({InternalName})'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Customization, "'U_ConfirmNo({InternalName})'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Implementation, "GlobalEvents.SELDAZO_WizardNext")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("U_GlobalWizardNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Customization, "'U_WizardNext'")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Previous", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Implementation, "Previous_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Next", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Implementation, "Next_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Finish", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Implementation, "Finish_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Cancel", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Implementation, "Cancel_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Description", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Implementation, "Description_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("SELDAZOWizardStepsUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Implementation, "SELDAZOWizardStepsUC_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableMainWizard", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Implementation, "TableMainWizard_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ResponsiveTable_ContainerNode", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Implementation, "ResponsiveTable_MainAttributes_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("WizardStepComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Implementation, "StepComponent_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Step", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Implementation, "Step_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardStep", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Implementation, "WizardStep_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepNumber", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Implementation, "StepNumber_{InternalName}")]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IsFinish", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Implementation, "IsFinish_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AuxIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Implementation, "Index_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Implementation, "WizardData_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Steps", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Implementation, "Steps_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Implementation, "WizardSDT_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IsWizardStepAvailable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Implementation, "IsWizardStepAvailable_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IsValidWizard", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Implementation, "IsValid_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IncreaseStep", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Implementation, "IncreaseStep_{InternalName}")]


    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {

        // Returns the body of the InitializeStepsControl subroutine as newline-separated lines.
        // For example, two step nodes plus an after-complete WebPanel with
        // AfterCompletePanelAsNewStep set give three records numbered 1, 2 and 3. Without a
        // WizardStepsNode child, only the line that resets the collection is emitted.
        [BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder code = new StringBuilder();

            string stepsCode,varName;
            int stepNumber;
            WizardStepsNode stepsNode;

            // stepsCode names the collection variable; varName names the single item variable that
            // is reused to build every record.
            stepsCode = (string)this.GetProperty("Steps");
            varName = (string)this.GetProperty("Step");

            // The collection is re-created before any Add, so each run of the generated subroutine
            // starts with an empty list.
            code.AppendLine("&" + stepsCode + " = new()");

            // Numbering starts at 1 to match the Case values emitted by GenerateLoadStepSub.
            stepNumber = 1;

            if ((stepsNode = GetChildByType<WizardStepsNode>()) != null)
            {
                foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    // The item is re-created with new() before each record is filled, so each Add
                    // receives a separate item.
                    code.AppendLine("&" + varName + " = new()");
                    code.AppendLine("&" + varName + ".StepNumber = " + stepNumber);
                    code.AppendLine("&" + varName + ".StepName = " + StringUtil.Quote(step.StepName));
                    // The bool is appended through its ToString, which yields True or False, the
                    // same literal form used by the generated ".Available = True" line.
                    code.AppendLine("&" + varName + ".IsMinor = " + step.IsMinor);

                    // The null-conditional yields null when the step has no ImageNode child, and
                    // "as" yields null when the link is not an Image; in both cases the IconURL
                    // line is skipped.
                    Image img = step.GetChildByType<ImageNode>()?.ReferenceLink as Image;

                    if (img != null)
                        code.AppendLine("&" + varName + ".IconURL = " + img.Name + ".Link()");

                    // Every emitted step is marked available; nothing here ever emits a False
                    // value.
                    code.AppendLine("&" + varName + ".Available = True");
                    code.AppendLine("&" + stepsCode + ".Add(&" + varName + ")");

                    // After the loop, stepNumber is the step count plus one, so with three steps
                    // the after-complete record gets number 4.
                    stepNumber++;
                }


                // The extra record is added only when the flag is set and the panel is a WebPanel,
                // and only inside the WizardStepsNode branch. It sets no IsMinor or IconURL.
                if (this.AfterCompletePanelAsNewStep && this.AfterCompletePanel != null)
                {
                    WebPanel afterCompletePanel = this.AfterCompletePanel as WebPanel;
                    if (afterCompletePanel != null)
                    {
                        code.AppendLine("&" + varName + " = new()");
                        code.AppendLine("&" + varName + ".StepNumber = " + stepNumber);
                        code.AppendLine("&" + varName + ".StepName = " + StringUtil.Quote(this.AfterCompletePanelTitle));
                        code.AppendLine("&" + varName + ".Available = True");
                        code.AppendLine("&" + stepsCode + ".Add(&" + varName + ")");
                    }
                }

            }

            return code.ToString();
        }

        // Returns two comment lines naming the WizardSDT variable, as the default body of a
        // customization subroutine; no executable line is generated.
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateInitializeWizardSDT()
        {
            StringBuilder code = new StringBuilder();
            code.AppendLine("// This method is executed before the first step is created.");
            code.AppendLine("// In this method &" + this.GetProperty("WizardSDT") + " can be initialized to pre load Wizard Data.");
            return code.ToString();
        }

        // Returns the body of the LoadStep subroutine. For three steps: Case 1 hides Previous,
        // Case 3 hides Next, shows Finish and sets IsFinish to True, and Case 4 is the completion
        // case. The user LoadStep hook follows EndCase, so it runs whatever the step value is.
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateLoadStepSub()
        {
            StringBuilder code = new StringBuilder();
            string nextControlName, previousControlName, finishControlName, cancelControlName;

            bool hasCancel;

            // The control names are read through GetPropertyValue on this node, while the variable
            // names below use GetProperty.
            nextControlName = (string)GetPropertyValue(this, "Next");
            previousControlName = (string)GetPropertyValue(this, "Previous");
            finishControlName = (string)GetPropertyValue(this, "Finish");

            // The Cancel name is fetched only when a cancel action exists; otherwise it stays
            // empty and no Cancel line is ever written.
            hasCancel = this.HasCancelAction();

            cancelControlName = string.Empty;
            if (hasCancel)
                cancelControlName = (string)GetPropertyValue(this, "Cancel");

            // Each step component is created with the serialized WizardSDT as its argument; the &
            // prefix is added where this text is used.
            string wizardSdtJson = this.GetProperty("WizardSDT") + ".ToJson()";

            // These defaults come before the Do Case, and each case overrides only what differs,
            // so a middle step keeps Next and Previous visible and Finish hidden.
            code.AppendLine(nextControlName + ".Visible = True");
            code.AppendLine(previousControlName + ".Visible = True");
            code.AppendLine(finishControlName + ".Visible = False");
            code.AppendLine("&" + GetProperty("IsFinish") + " = False");

            if (hasCancel)
                code.AppendLine(cancelControlName + ".Visible = True");

            code.AppendLine("Do Case");

            WizardStepsNode steps = base.GetChildByType<WizardStepsNode>();
            int i = 1, stepsCount;

            // The count is taken before the loop so the last step can be recognized while
            // iterating. With a single step, i is both 1 and stepsCount, so that case hides
            // Previous and Next and shows Finish.
            stepsCount = steps != null ? steps.GetChildrenByType<WizardStepNode>().Count() : 0;

            if (steps != null)
            {
                foreach (WizardStepNode stepNode in steps.GetChildrenByType<WizardStepNode>())
                {
                    code.AppendLine(string.Format("Case &{0} = {1}", GetProperty("WizardStep"), i));
                    // The step's referenced object is cast to ASFGen to get its generated name,
                    // and the WizardStepComponent control's Object is assigned the result of its
                    // Create call.
                    code.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetPropertyValue(this, "WizardStepComponent"), ((LanviRa.ASF.ASFGen)stepNode.ReferenceLink).GenName, wizardSdtJson));

                    if (i == 1)
                        code.AppendLine(previousControlName + ".Visible = False");

                    if (i == stepsCount)
                    {
                        code.AppendLine(nextControlName + ".Visible = False");
                        code.AppendLine(finishControlName + ".Visible = True");
                        code.AppendLine("&" + GetProperty("IsFinish") + " = True");
                    }

                    // After the loop, i equals stepsCount plus one, the value used for the
                    // completion case below.
                    i++;
                }

                // The completion case is emitted whenever a steps node exists, even without an
                // after-complete panel. In that case it only hides the buttons, marks the steps
                // control completed and calls the user after-complete hook.
                code.AppendLine(string.Format("Case &{0} = {1}", GetProperty("WizardStep"), i));

                // Unlike GenerateInitializeStepsControlSub, this does not check
                // AfterCompletePanelAsNewStep. The panel component is loaded whenever it is a
                // WebPanel, whether or not it also appears as a record in the steps list.
                if (this.AfterCompletePanel != null)
                {
                    WebPanel afterCompletePanel = this.AfterCompletePanel as WebPanel;
                    if (afterCompletePanel != null)
                        code.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetPropertyValue(this, "WizardStepComponent"), afterCompletePanel.GenName, wizardSdtJson));
                }

                if (hasCancel)
                    code.AppendLine(cancelControlName + ".Visible = False");

                // Hiding Next and Previous here overrides the defaults emitted before the Do Case,
                // so no navigation remains once the wizard is complete.
                code.AppendLine(nextControlName + ".Visible = False");
                code.AppendLine(previousControlName + ".Visible = False");
                code.AppendLine(GetPropertyValue(this, "SELDAZOWizardStepsUC") + ".WizardCompleted = True");
                // GetPropertyValueString gives the name of the customization subroutine that the
                // generated Do statement calls.
                code.AppendLine("Do " + GetPropertyValueString("UserAfterCompleteSub"));
            }

            // Without a WizardStepsNode child, the Do Case is closed here with no Case lines, and
            // only the defaults and the hook call take effect.
            code.AppendLine("EndCase");

            // The hook runs after the case block, so it sees the visibility and IsFinish values
            // that the selected case has just set.
            code.AppendLine("Do " + GetPropertyValueString("UserLoadStep"));

            return code.ToString();

        }

        // Returns one comment line as the default body of the user LoadStep customization
        // subroutine, which GenerateLoadStepSub calls after every step load.
        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }
    }
}
