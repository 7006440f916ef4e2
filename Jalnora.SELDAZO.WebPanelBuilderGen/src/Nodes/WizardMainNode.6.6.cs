/*
 * Generates the event code and name tables for a wizard node in a web panel designer. The class
 * attributes declare the node's controls, variables and subroutines by id, each with a name
 * pattern, and the generator methods resolve those ids to names and return small text blocks such
 * as "Do <subroutine>" or a Do Case over the steps. The Previous event body calls the DoPrevious
 * subroutine, and the Next and Finish bodies both call DoNext. Extra methods come from the events
 * source of a layout web panel: GetDynamicMethods lists the methods found there, and GetMethod
 * returns the body of the one whose name matches, passed through GetMappedSourceFromLayout.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Definitions;
using Jalnora.SELDAZO.Common.WebControls;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Globalization;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services.Logging;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each control, variable and method is declared by an id plus a name pattern containing
    // {InternalName}. The generator methods below refer to them only by id, through
    // GetVariableNameFromId, GetSubroutineName and GetEventNameFromId, so renaming an id here must
    // be matched in those calls.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Design, "TableMainWizard_{InternalName}")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Design, "ResponsiveTable_MainAttributes_{InternalName}")]
    [ControlDef( "TitleTextblock", ControlType_Enum.LabelReadOnly, ControlVisibilityType_Enum.Design, "TextBlock_Title_{InternalName}")]
    [ControlDef( "Icon", ControlType_Enum.LabelReadOnly, ControlVisibilityType_Enum.Design, "Icon_{InternalName}")]
    [ControlDef( "TitleContainerTable", ControlType_Enum.LabelReadOnly, ControlVisibilityType_Enum.Design, "TitleContainerTable_{InternalName}")]
    [ControlDef( "TitleCell", ControlType_Enum.LabelReadOnly, ControlVisibilityType_Enum.Design, "TitleCell_Title_{InternalName}")]

    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Design, "IsWizardStepAvailable_{InternalName}")]
    [VariableDef("Steps", VariableVisibilityType_Enum.Design, "Steps_{InternalName}")]
    [VariableDef("Step", VariableVisibilityType_Enum.Design, "Step_{InternalName}")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Design, "WizardData_{InternalName}")]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Design, "Index_{InternalName}")]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Design, "StepNumber_{InternalName}")]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Design, "WizardStep_{InternalName}")]

    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Design, "GlobalEvents.SELDAZO_WizardNext")]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.LabelReadOnly, ControlVisibilityType_Enum.Design, "SELDAZOWizardStepsUC_{InternalName}")]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Custom, "'U_LoadStep({InternalName})'")]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Design, "'DoNext({InternalName})'")]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Custom, "'U_WizardNext'")]
    [ControlDef("WizardStepComponent", ControlType_Enum.LabelReadOnly, ControlVisibilityType_Enum.Design, "StepComponent_{InternalName}")]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Design, "'LoadStep({InternalName})'")]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Design, "'LoadConditionalStepController({InternalName})'")]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Custom, "'U_InitializeWizardSDT({InternalName})'")]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Design, "WizardSDT_{InternalName}")]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Custom, "'U_BeforeComplete({InternalName})'")]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Design, "IncreaseStep_{InternalName}")]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Design, "IsFinish_{InternalName}")]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Design, "IsValid_{InternalName}")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Custom, "'U_AfterComplete({InternalName})'")]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Design, "'GoToStep({InternalName})'")]
    [ControlDef("Description", ControlType_Enum.LabelReadOnly, ControlVisibilityType_Enum.Design, "Description_{InternalName}")]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Design, "TextBlock_Title_{InternalName}.Click")]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Design, "'ToggleCollapsibleSection({InternalName})'")]
    [ControlDef("CollapsibleImage", ControlType_Enum.LabelReadOnly, ControlVisibilityType_Enum.Design, "CollapsibleImage_{InternalName}")]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.LabelReadOnly, ControlVisibilityType_Enum.Design, "CollapsibleImageContainer_{InternalName}")]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Design, "CollapsibleImage_{InternalName}.Click")]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Design, "'Previous({InternalName})'")]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Design, "'DoPrevious({InternalName})'")]
    [ControlDef("Previous", ControlType_Enum.LabelReadOnly, ControlVisibilityType_Enum.Design, "Previous_{InternalName}")]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Design, "'Next({InternalName})'")]
    [ControlDef("Next", ControlType_Enum.LabelReadOnly, ControlVisibilityType_Enum.Design, "Next_{InternalName}")]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Design, "'Cancel({InternalName})'")]
    [ControlDef("Cancel", ControlType_Enum.LabelReadOnly, ControlVisibilityType_Enum.Design, "Cancel_{InternalName}")]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Design, "'Finish({InternalName})'")]
    [ControlDef("Finish", ControlType_Enum.LabelReadOnly, ControlVisibilityType_Enum.Design, "Finish_{InternalName}")]
    public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Builds a subroutine body that refreshes the Available flag of every conditional step. It
        // returns null when the node needs no conditional step, so no code is emitted.
        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
        public string CheckConditionsInStepsSub()
        {
            if (ShouldContainConditionalStep())
            {
                StringBuilder stringBuilder = new StringBuilder();
                int num = 0;
                // The flag is set to True once, before the Do Case, so a step's flag is only
                // changed by the code emitted for that step.
                stringBuilder.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
                stringBuilder.AppendLine("Do Case");
                foreach (WizardStepNode current in base.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
                {
                    // The counter advances for every step, conditional or not, so each Case number
                    // is the step's 1-based position. Example: with steps A (plain), B
                    // (conditional) and C (conditional), the emitted cases are "= 2" and "= 3",
                    // and no case is emitted for 1.
                    num++;
                    if (current.ShouldContainConditionalStep())
                    {
                        stringBuilder.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), num));
                        // The current wizard step variable is passed as the index, so only the
                        // step being shown is recalculated on each call.
                        DisableStepCode(stringBuilder, current, "&" + GetVariableNameFromId("WizardStep"));
                    }
                }
                stringBuilder.AppendLine("EndCase");
                return stringBuilder.ToString();
            }
            return null;
        }
        // Returns only a comment line, which becomes the default body of the user's after-complete
        // subroutine.
        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public string GenerateAfterCompleteSub()
        {
            return "// This method is excecuted after the wizard is completed.";
        }
        // Emits a line that parses the JSON held in the WizardData variable into the WizardSDT
        // variable; the caller places it where that data must be read.
        public void LoadSDTCode(StringBuilder sb)
        {
            sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
        }
        // Emits a call to the subroutine named by the step's IsStepAvailable property, then copies
        // the shared availability variable into that step's Available field. For example, with
        // indexCode "&WizardStep_X" the second line sets Steps.Item(&WizardStep_X).Available.
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            sb.AppendLine("Do " + wizardStep.GetPropertyValueAsString("IsStepAvailable"));
            sb.AppendLine("&" + GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
        }
        // The Cancel event gets a body containing only "return" when the node has a cancel action;
        // otherwise null is returned and no body is generated.
        [BaseDesignerNodeMethodImplementer("Cancel")]
        public string GenerateCancelEvent()
        {
            if (HasCancelAction())
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("return");
                return stringBuilder.ToString();
            }
            return null;
        }
        // Previous only delegates to the DoPrevious subroutine.
        [BaseDesignerNodeMethodImplementer("Previous")]
        public string GeneratePreviousEvent()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("Do " + GetSubroutineName("DoPrevious"));
            return stringBuilder.ToString();
        }
        // Next and Finish emit the same call to DoNext, so any difference between the two buttons
        // has to come from code inside that subroutine.
        [BaseDesignerNodeMethodImplementer("Next")]
        public string GenerateNextEvent()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("Do " + GetSubroutineName("DoNext"));
            return stringBuilder.ToString();
        }
        [BaseDesignerNodeMethodImplementer("Finish")]
        public string GenerateFinishEvent()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("Do " + GetSubroutineName("DoNext"));
            return stringBuilder.ToString();
        }
        // Only the GlobalWizardNext event receives a parameter, the WizardData variable; every
        // other method gets null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (Extensions.IsStringEquals(method.InternalName, "GlobalWizardNext"))
            {
                return "&" + GetVariableNameFromId("WizardData");
            }
            return null;
        }
        // The toggle subroutine and the click events below return the same layout event name, so
        // clicking the title or the collapsible image runs the same visibility change.
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return GetMethodName(GetLayoutEventChangeImageVisibility());
        }
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        public string GenerateTitleClickEvent()
        {
            return GetMethodName(GetLayoutEventChangeImageVisibility());
        }
        // Always false, so user-supplied parameters are not kept for any method of this node.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        // Maps the generic names &Steps and &StepNumber, as written in the layout code, to this
        // node's own variable names.
        public Dictionary<string, string> GetVariableNameMap()
        {
            return new Dictionary<string, string>
            {
                {
                    "&Steps",
                    "&" + GetVariableNameFromId("Steps")
                },
                {
                    "&StepNumber",
                    "&" + GetVariableNameFromId("StepNumber")
                }
            };
        }
        // Renames the layout's 'GoToStep' subroutine to this node's GoToStep event.
        // GetDynamicMethods skips that name for the same reason.
        public Dictionary<string, string> GetMethodNameTransformationMap()
        {
            return new Dictionary<string, string>
            {
                {
                    GetWizardLayoutEvent("GoToStep"),
                    GetEventNameFromId("GoToStep")
                }
            };
        }
        // Quotes a subroutine name the way the layout source writes it, e.g. "GoToStep" becomes
        // "'GoToStep'". The comparisons in GetMethodNameTransformationMap and GetDynamicMethods
        // depend on this exact form.
        public string GetWizardLayoutEvent(string internalName)
        {
            return "'" + internalName + "'";
        }
        // Returns an empty collection when no layout web panel is found or when its events source
        // is blank.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> collection = new BaseCollection<MethodDefAttribute>();
            WebPanel layoutObjectWebPanel = GetLayoutObjectWebPanel();
            if (layoutObjectWebPanel != null)
            {
                string source = layoutObjectWebPanel.Parts.Get<EventsPart>().Source;
                new XmlDocument().LoadXml(GetWizardLayoutMainNode(layoutObjectWebPanel.WebForm.Document).OuterXml);
                Dictionary<string, string> controlMap = GetControlMap(layoutObjectWebPanel.WebForm.Document);
                // Trim makes a source made only of whitespace count as empty.
                if (!string.IsNullOrEmpty(source.Trim()))
                {
                    foreach (MethodCode current in from c in CodeFragment.GetParsedEventLines(source)
                                                   where c is MethodCode
                                                   select(MethodCode)c)
                    {
                        // 'GoToStep' is left out because GetMethodNameTransformationMap already
                        // maps it to the declared GoToStep event, and adding it here too would
                        // declare it twice.
                        if (current.Name != GetWizardLayoutEvent("GoToStep"))
                        {
                            // Each layout method becomes a Design method under its layout name and
                            // type. Its final event name comes from the control map of the layout
                            // web form, with empty dictionaries for the other two maps, and its
                            // parentheses flag is taken from the parsed code.
                            collection.Add(new MethodDefAttribute(current.Name, current.Type, MethodVisibilityType_Enum.Design, CommonHelpers.GetFinalGenerationEventNamePattern(current.Name, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties), true, current.HasParentheses));
                        }
                    }
                }
            }
            return collection;
        }
        // Resolves a method listed by GetDynamicMethods by parsing the layout events source again
        // and matching on the method's internal name.
        public override string GetMethod(MethodDefAttribute method)
        {
            IEnumerable<CodeFragment> enumerable = CodeFragment.GetParsedEventLines(GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source);
            // The first MethodCode whose name equals the internal name wins, so a duplicate name
            // later in the source is ignored.
            MethodCode methodCode = enumerable.FirstOrDefault((CodeFragment c) => c is MethodCode && Equals(((MethodCode)c).Name, method.InternalName)) as MethodCode;
            // When no method matches, null is passed to GetMappedSourceFromLayout instead of code
            // text.
            return GetMappedSourceFromLayout((methodCode != null) ? methodCode.GetWriteCode() : null);
        }
    }
}
