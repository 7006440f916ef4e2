using System.Text;

using LanviRa;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using LanviRa.Resources;

#if MOBILE
using ControlType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MobileControlType_Enum;
using EventDef = Jalnora.SELDAZO.ObjectDesigner.Generator.MobileEventDefAttribute;
using ControlDef = Jalnora.SELDAZO.ObjectDesigner.Generator.MobileControlDefAttribute;
using VariableDef = Jalnora.SELDAZO.ObjectDesigner.Generator.MobileVariableDefAttribute;

using NodeDef = Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute;
using BaseDesignerNode = Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode;
#else
using ControlType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum;
using EventDef = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute;
using ControlDef = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute;
using VariableDef = Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute;

using NodeDef = Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute;
using BaseDesignerNode = Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode;
#endif

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // ==========================================================================================
    // Wizard
    // ==========================================================================================
    [EventDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Abstract, "'U_WizardNext'", true)]
    [EventDef(nameof(UserBeforeCompleteWizard), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Abstract, "'U_BeforeComplete({InternalName})'", true)]

    [EventDef(nameof(DoPrevious), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicRead, "'DoPrevious({InternalName})'", true)]
    [EventDef(nameof(DoNext), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicRead, "'DoNext({InternalName})'", true)]
    [EventDef(nameof(CollapsibleImageClick), MethodType_Enum.RootEvent, MethodVisibilityType_Enum.PublicRead, "CollapsibleImage_{InternalName}.Click", true)]
    [NodeDef("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [EventDef(nameof(TitleClick), MethodType_Enum.RootEvent, MethodVisibilityType_Enum.PublicRead, "TextBlock_Title_{InternalName}.Click", true)]
    [EventDef(nameof(UserAfterCompleteSub), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Abstract, "'U_AfterComplete({InternalName})'", true)]
    [EventDef(nameof(ToggleSubroutine), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicRead, "'ToggleCollapsibleSection({InternalName})'", true)]
    [EventDef(nameof(UserLoadStep), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Abstract, "'U_LoadStep({InternalName})'", true)]
    [EventDef(nameof(GlobalWizardNext), MethodType_Enum.RootEvent, MethodVisibilityType_Enum.PublicRead, "GlobalEvents.SELDAZO_WizardNext", true)]

    [EventDef(nameof(LoadStep), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicRead, "'LoadStep({InternalName})'", true)]
    [EventDef(nameof(GoToStep), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicRead, "'GoToStep({InternalName})'", true)]

    [ControlDef(nameof(TitleTextblock), ControlType_Enum.Item, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PublicRead, "TextBlock_Title_{InternalName}", true)]
    [ControlDef(nameof(TitleCell), ControlType_Enum.Item, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PublicRead, "TitleCell_Title_{InternalName}", true)]
    [ControlDef(nameof(ResponsiveTable_ContainerNode), ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PublicRead, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef(nameof(TableMainWizard), ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PublicRead, "TableMainWizard_{InternalName}", true)]
    [ControlDef(nameof(TitleContainerTable), ControlType_Enum.Item, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PublicRead, "TitleContainerTable_{InternalName}", true)]
    [ControlDef(nameof(CollapsibleImage), ControlType_Enum.Item, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PublicRead, "CollapsibleImage_{InternalName}", true)]
    [ControlDef(nameof(Description), ControlType_Enum.Item, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PublicRead, "Description_{InternalName}", true)]
    [ControlDef(nameof(Icon), ControlType_Enum.Item, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PublicRead, "Icon_{InternalName}", true)]
    [ControlDef(nameof(CollapsibleImageContainer), ControlType_Enum.Item, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PublicRead, "CollapsibleImageContainer_{InternalName}", true)]

    [VariableDef(nameof(IsValidWizard), VariableVisibilityType_Enum.PublicRead, "IsValid_{InternalName}", true)]
    [VariableDef(nameof(IsWizardStepAvailable), VariableVisibilityType_Enum.PublicRead, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef(nameof(Step), VariableVisibilityType_Enum.PublicRead, "Step_{InternalName}", true)]
    [VariableDef(nameof(WizardSDT), VariableVisibilityType_Enum.PublicRead, "WizardSDT_{InternalName}", true)]
    [VariableDef(nameof(IsFinish), VariableVisibilityType_Enum.PublicRead, "IsFinish_{InternalName}", true)]
    [VariableDef(nameof(Steps), VariableVisibilityType_Enum.PublicRead, "Steps_{InternalName}", true)]
    [VariableDef(nameof(StepNumber), VariableVisibilityType_Enum.PublicRead, "StepNumber_{InternalName}", true)]
    [VariableDef(nameof(AuxIndex), VariableVisibilityType_Enum.PublicRead, "Index_{InternalName}", true)]
    [VariableDef(nameof(WizardData), VariableVisibilityType_Enum.PublicRead, "WizardData_{InternalName}", true)]
    [VariableDef(nameof(WizardStep), VariableVisibilityType_Enum.PublicRead, "WizardStep_{InternalName}", true)]
    [VariableDef(nameof(IncreaseStep), VariableVisibilityType_Enum.PublicRead, "IncreaseStep_{InternalName}", true)]

    [EventDef(nameof(Finish), MethodType_Enum.RootEvent, MethodVisibilityType_Enum.PublicRead, "'Finish({InternalName})'", true)]
    [EventDef(nameof(Previous), MethodType_Enum.RootEvent, MethodVisibilityType_Enum.PublicRead, "'Previous({InternalName})'", true)]

    [EventDef(nameof(LoadConditionalStepControler), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicRead, "'LoadConditionalStepController({InternalName})'", true)]
    [EventDef(nameof(Cancel), MethodType_Enum.RootEvent, MethodVisibilityType_Enum.PublicRead, "'Cancel({InternalName})'", true)]
    [EventDef(nameof(InitializeWizardSDT), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Abstract, "'U_InitializeWizardSDT({InternalName})'", true)]
    [ControlDef(nameof(Previous), ControlType_Enum.Item, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PublicRead, "Previous_{InternalName}", true)]
    [ControlDef(nameof(Next), ControlType_Enum.Item, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PublicRead, "Next_{InternalName}", true)]
    [ControlDef(nameof(Cancel), ControlType_Enum.Item, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PublicRead, "Cancel_{InternalName}", true)]
    [ControlDef(nameof(Finish), ControlType_Enum.Item, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PublicRead, "Finish_{InternalName}", true)]
    [EventDef(nameof(Next), MethodType_Enum.RootEvent, MethodVisibilityType_Enum.PublicRead, "'Next({InternalName})'", true)]
    [ControlDef(nameof(SELDAZOWizardStepsUC), ControlType_Enum.Item, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PublicRead, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [ControlDef(nameof(WizardStepComponent), ControlType_Enum.Item, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PublicRead, "StepComponent_{InternalName}", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        [BaseDesignerNodeMethodImplementerAttribute(nameof(DoPrevious))]
        public string GenerateDoPreviousSub()
        {
            StringBuilder sb = new StringBuilder();
            AddLn(sb, "If &" + (string)GetVariableValue(nameof(WizardStep)) + " > 1");
            AddLn(sb, " &" + (string)GetVariableValue(nameof(WizardStep)) + " =  &" + (string)GetVariableValue(nameof(WizardStep)) + " - 1") ;
            LoadStepMethodToCall(sb, false);
            AddLn(sb, "EndIf");
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementerAttribute(nameof(GoToStep))]
        public string GenerateGoToStepSub()
        {
            StringBuilder sb = new StringBuilder();
            AddLn(sb, "If &" + (string)GetVariableValue(nameof(StepNumber)) + " > &" + (string)GetVariableValue(nameof(WizardStep)));
            AddLn(sb, "Do " + this.GetMethodValue(nameof(DoNext)));
            AddLn(sb, "Else");
            AddLn(sb, "If &" + (string)GetVariableValue(nameof(StepNumber)) + " < &" + (string)GetVariableValue(nameof(WizardStep)));
            AddLn(sb, "&" + (string)GetVariableValue(nameof(WizardStep)) + " = &" + (string)GetVariableValue(nameof(StepNumber)));
            LoadStepMethodToCall(sb, false);
            AddLn(sb, "EndIf");
            AddLn(sb, "EndIf");
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementerAttribute(nameof(LoadConditionalStepControler))]
        public string LoadConditionalStepController()
        {
            StringBuilder sb = new StringBuilder();
            if (ShouldContainConditionalStep())
            {
                AddLn(sb, "If not &" + (string)GetVariableValue(nameof(IncreaseStep)));
                AddLn(sb, "&" + (string)GetVariableValue(nameof(AuxIndex)) + " = 0");
                AddLn(sb, "For &" + (string)GetVariableValue(nameof(Step)) + " in &" + (string)GetVariableValue(nameof(Steps)));
                AddLn(sb, "&" + (string)GetVariableValue(nameof(AuxIndex)) + " += 1");
                AddLn(sb, "If &" + (string)GetVariableValue(nameof(AuxIndex)) + " > &" + (string)GetVariableValue(nameof(WizardStep)));
                AddLn(sb, "&" + (string)GetVariableValue(nameof(Step)) + ".Available = True");
                AddLn(sb, "EndIf");
                AddLn(sb, "EndFor");
                AddLn(sb, "EndIf");

                int index = 0;
                foreach (WizardStepNode wizardStep in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
                {
                    index++;
                    if (!wizardStep.IsConditional)
                        continue;
                    if (wizardStep.StepCheckCondition != WizardStepNode.StepCheckConditionEnum.Always)
                        continue;
                    AddLn(sb, "&" + (string)GetVariableValue(nameof(IsWizardStepAvailable)) + " = True");
                    DisableStepCode(sb, wizardStep, index.ToString());
                }

                AddLn(sb, "Do " + this.GetMethodValue(nameof(CheckConditionsInSteps)));
                AddLn(sb, "Do While not &" + (string)GetVariableValue(nameof(IsWizardStepAvailable)));
                AddLn(sb, "If &" + (string)GetVariableValue(nameof(IncreaseStep)));
                AddLn(sb, "&" + (string)GetVariableValue(nameof(WizardStep)) + " +=1");
                AddLn(sb, "Else");
                AddLn(sb, "If &" + (string)GetVariableValue(nameof(WizardStep)) + " > 1");
                AddLn(sb, "&" + (string)GetVariableValue(nameof(WizardStep)) + " -=1");
                AddLn(sb, "EndIf");
                AddLn(sb, "EndIf");
                AddLn(sb, "Do " + this.GetMethodValue(nameof(CheckConditionsInSteps)));
                AddLn(sb, "EndDo");
                AddLn(sb, "Do " + this.GetMethodValue(nameof(LoadStep)));
                return sb.ToString();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementerAttribute(nameof(CheckConditionsInSteps))]
        public string CheckConditionsInStepsSub()
        {
            StringBuilder sb = new StringBuilder();
            if (ShouldContainConditionalStep())
            {
                AddLn(sb, "&" + (string)GetVariableValue(nameof(IsWizardStepAvailable)) + " = True");
                AddLn(sb, "Do Case");

                int index = 0;
                foreach (var wizardStep in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
                {
                    index++;
                    if (!wizardStep.IsConditional)
                        continue;
                    AddLn(sb, string.Format("Case &{0} = {1}", (string)GetVariableValue(nameof(WizardStep)), index));
                    DisableStepCode(sb, wizardStep, "&" + (string)GetVariableValue(nameof(WizardStep)));
                }
                AddLn(sb, "EndCase");
                return sb.ToString();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementerAttribute(nameof(UserAfterCompleteSub))]
        public string GenerateAfterCompleteSub()
        {
            return "// This method is excecuted after the wizard is completed.";
        }

        public void LoadSDTCode(StringBuilder sb)
        {
            AddLn(sb, "&" + (string)GetVariableValue(nameof(WizardSDT)) + ".FromJson(&" + (string)GetVariableValue(nameof(WizardData)) + ")");
        }

        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            AddLn(sb, "Do " + wizardStep.GetMethodValue(nameof(wizardStep.IsStepAvailable)));
            AddLn(sb, "&" + (string)GetVariableValue(nameof(Steps)) + ".Item(" + indexCode
                + ").Available = &" + (string)GetVariableValue(nameof(IsWizardStepAvailable)));
        }
    }
}
