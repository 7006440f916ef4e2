/*
 * Defines the designer node for a wizard on a web panel. Its class attributes declare the methods,
 * controls and variables the node owns, each named after the node's internal name. The node stores
 * its settings in the node property store under "WizardMain." keys. It supplies the commands
 * offered while editing, the variables and methods it generates, and one dynamic handler for the
 * global wizard-next event. The AfterCompletePanel setting controls both which commands are
 * offered and which object dependency is recorded, and the generated methods depend on the node's
 * WizardStepNode children.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designer;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WWP;
using Jalnora.SELDAZO.WebPanelBuilderGen.Forms;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template here contains {InternalName}, so the generated method, control and
    // variable names are tied to this node's internal name. The VariableDef entries line up with
    // the VariableAtom tags that the Variables generator produces.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Code, MethodVisibilityType_Enum.UserDefined, "'U_AfterComplete({InternalName})'")]
    [MethodDef("ConfirmNo", MethodType_Enum.Code, MethodVisibilityType_Enum.UserDefined, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Code, MethodVisibilityType_Enum.UserDefined, "'U_BeforeComplete({InternalName})'")]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Code, MethodVisibilityType_Enum.System, "'LoadConditionalStepController({InternalName})'")]
    [MethodDef("DoNext", MethodType_Enum.Code, MethodVisibilityType_Enum.System, "'DoNext({InternalName})'")]
    [MethodDef("DoPrevious", MethodType_Enum.Code, MethodVisibilityType_Enum.System, "'DoPrevious({InternalName})'")]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Code, MethodVisibilityType_Enum.UserDefined, "'U_InitializeWizardSDT({InternalName})'")]
    [MethodDef("GoToStep", MethodType_Enum.Code, MethodVisibilityType_Enum.System, "'GoToStep({InternalName})'")]
    [MethodDef("UserLoadStep", MethodType_Enum.Code, MethodVisibilityType_Enum.UserDefined, "'U_LoadStep({InternalName})'")]
    [MethodDef("LoadStep", MethodType_Enum.Code, MethodVisibilityType_Enum.System, "'LoadStep({InternalName})'")]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "'Previous({InternalName})'")]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "'Finish({InternalName})'")]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "'Next({InternalName})'")]
    [MethodDef("FinishSub", MethodType_Enum.Code, MethodVisibilityType_Enum.System, "'FinishSub({InternalName})'")]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "'Cancel({InternalName})'")]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "GlobalEvents.K2B_WizardNext")]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Code, MethodVisibilityType_Enum.UserDefined, "'U_WizardNext'")]
    [ControlDef("Finish", ControlType_Enum.Action, ControlVisibilityType_Enum.System, "Finish_{InternalName}")]
    [ControlDef("Cancel", ControlType_Enum.Action, ControlVisibilityType_Enum.System, "Cancel_{InternalName}")]
    [ControlDef("Previous", ControlType_Enum.Action, ControlVisibilityType_Enum.System, "Previous_{InternalName}")]
    [ControlDef("TableMainWizard", ControlType_Enum.Cell, ControlVisibilityType_Enum.System, "TableMainWizard_{InternalName}")]
    [ControlDef("Next", ControlType_Enum.Action, ControlVisibilityType_Enum.System, "Next_{InternalName}")]
    [ControlDef("WizardStepComponent", ControlType_Enum.Action, ControlVisibilityType_Enum.System, "StepComponent_{InternalName}")]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Action, ControlVisibilityType_Enum.System, "K2BWizardStepsUC_{InternalName}")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Cell, ControlVisibilityType_Enum.System, "ResponsiveTable_MainAttributes_{InternalName}")]
    [ControlDef("Description", ControlType_Enum.Action, ControlVisibilityType_Enum.System, "Description_{InternalName}")]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.System, "StepNumber_{InternalName}")]
    [VariableDef("Step", VariableVisibilityType_Enum.System, "Step_{InternalName}")]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.System, "WizardStep_{InternalName}")]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.System, "IsWizardStepAvailable_{InternalName}")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.System, "WizardData_{InternalName}")]
    [VariableDef("Steps", VariableVisibilityType_Enum.System, "Steps_{InternalName}")]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.System, "IsFinish_{InternalName}")]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.System, "IsValid_{InternalName}")]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.System, "Index_{InternalName}")]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.System, "WizardSDT_{InternalName}")]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.System, "IncreaseStep_{InternalName}")]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // The step-creation command is always offered. The other commands depend on the node's
        // current state, so the list can change between calls as properties and children change.
        IEnumerable<IBaseDesignerNodeCommand> IGetCommands.Commands
        {
            get
            {
                yield return new CommandCreateWizardStep();

                // Opening the after-complete panel only makes sense once one has been set; a null
                // reference means none has been chosen.
                if (AfterCompletePanel != null)
                {
                    yield return new CommandOpenAfterCompletePanel();
                }

                // The SDT command appears only when SDT is non-null, mirroring the
                // AfterCompletePanel check above.
                if (SDT != null)
                {
                    yield return new CommandOpenWizardSDT();
                }

                // All three attribute-import commands are offered together and only while no
                // AttributesNode child exists; once one is added they all disappear.
                if (this.GetChildByType<AttributesNode>() == null)
                {
                    yield return new CommandAddAttributesFromTransaction();
                    yield return new CommandAddAttributesFromDataProvider();
                    yield return new CommandAddAttributesFromSDT();
                }
                yield break;
            }
        }

        // Yields eleven variables in a fixed order. Each one is named through GetVariableTag with
        // a VariableAtom that matches one of the VariableDef attributes on the class.
        IEnumerable<FormVariable> IVariablesGenerator.Variables
        {
            get
            {
                yield return new FormVariable(UserControlVariableTypes.intibt, this.GetVariableTag(VariableAtom.StepNumber, false), false);
                yield return new FormVariable(UserControlVariableTypes.boolean, this.GetVariableTag(VariableAtom.Step, false), false);
                // WizardStep is typed as a record from the structure category. The WizardSDT
                // variable below is instead created as an object with no name.
                yield return new FormVariable(KBObjectQualifiedName.CreateGXRecord(new KBObjectQualifiedName(null, StructureCategory.StructureFullName), "Artech.K2B.WebPanelBuilderGen.Structures.Wizard.WizardStep"), this.GetVariableTag(VariableAtom.WizardStep, false), false);
                yield return new FormVariable(UserControlVariableTypes.boolean, this.GetVariableTag(VariableAtom.IsWizardStepAvailable, false), false);
                yield return new FormVariable(UserControlVariableTypes.boolean, this.GetVariableTag(VariableAtom.WizardData, false), false);
                // Steps is the only variable whose third argument is true. Its type is an updater
                // built over every UpdaterEnum value, so adding an enum member changes this type
                // as well.
                yield return new FormVariable(UpdaterBase.NewUpdater(ITypedVariableExtensionMethods.Raise<UpdaterEnum>(5), 1, (UpdaterBase.VariableAction)null, EnumExtensionMethods.GetEnumValues<UpdaterEnum>().ToList<UpdaterEnum>()), this.GetVariableTag(VariableAtom.Steps, false), true);
                yield return new FormVariable(UserControlVariableTypes.boolean, this.GetVariableTag(VariableAtom.IsFinish, false), false);
                yield return new FormVariable(UserControlVariableTypes.boolean, this.GetVariableTag(VariableAtom.IsValidWizard, false), false);
                yield return new FormVariable(UserControlVariableTypes.intibt, this.GetVariableTag(VariableAtom.AuxIndex, false), false);
                yield return new FormVariable(KBObjectQualifiedName.CreateGXObject(new KBObjectQualifiedName(null, StructureCategory.StructureFullName), null), this.GetVariableTag(VariableAtom.WizardSDT, false), false);
                yield return new FormVariable(UserControlVariableTypes.intibt, this.GetVariableTag(VariableAtom.IncreaseStep, false), false);
                yield break;
            }
        }

        // Reads and writes the static NodeQualifiesVar field, so assigning through any instance
        // changes the predicate seen by every WizardMainNode.
        public Func<KBObjectReference, bool> NodeQualifies
        {
            get { return NodeQualifiesVar; }
            set { NodeQualifiesVar = value; }
        }

        // Stored in the property store rather than a field. A null value is treated as "no panel"
        // by both the command list and UpdateDependencies.
        public KBObjectReference AfterCompletePanel
        {
            get { return GetPropertyValue<KBObjectReference>("WizardMain.AfterCompletePanel"); }

            set
            {
                SetPropertyValue<KBObjectReference>("WizardMain.AfterCompletePanel", value);
            }
        }

        // These three settings are plain wrappers over the property store. A value is read back
        // only through the matching "WizardMain." key string, so a getter and setter must use the
        // same key.
        public Boolean HeaderVisible
        {
            get
            {
                return GetPropertyValue<Boolean>("WizardMain.HeaderVisible");
            }
            set
            {
                SetPropertyValue<Boolean>("WizardMain.HeaderVisible", value);
            }
        }

        public string WheelControlType
        {
            get
            {
                return GetPropertyValue<string>("WizardMain.WheelControlType");
            }
            set
            {
                SetPropertyValue<string>("WizardMain.WheelControlType", value);
            }
        }

        public int WizardHeaderHeight
        {
            get
            {
                return GetPropertyValue<int>("WizardMain.WizardHeaderHeight");
            }
            set
            {
                SetPropertyValue<int>("WizardMain.WizardHeaderHeight", value);
            }
        }

        // The main events block is always yielded first. A step-controller method is then added
        // for each child step that has a condition, but only if the parsed code contains at least
        // one MethodCode fragment and the step's CheckCondition is not Individually. For example,
        // three steps where two have conditions and one of those is Individually yield the main
        // block plus one controller method.
        IEnumerable<Method> IMethodsGenerator.Methods
        {
            get 
            {
                yield return GenerateMainEventsBlock();

                foreach(var wizardStep in GetChildrenByType<WizardStepNode>())
                {
                    if (wizardStep.HasCondition)
                    {
                        // The parser comes from GenerateCodeParser on this node, so the same
                        // fragments are examined for every conditional step. Any() only asks
                        // whether at least one fragment is a MethodCode.
                        IEnumerable<CodeFragment> methodCodes = GenerateCodeParser().GetCodes();

                        if (methodCodes.Any(c => c is MethodCode) &&
                            wizardStep.CheckCondition != WizardStepNode.StepCheckConditionEnum.Individually)
                        {
                            yield return GenerateLoadConditionalStepControllerMethod(wizardStep);
                        }                        
                    }
                }
            }
        }

        // Produces one public event handler for the K2B_WizardNext global event. The handler
        // raises the event with the wrapped &WizardSDT, then sets IsValidWizard to true only when
        // Errors.Count() is zero afterwards. DoNext runs only in that case, so any error added
        // while the event was handled keeps the wizard on its current step.
        IEnumerable<Method> IDynamicMethodsGenerator.Methods
        {
            get
            {
                yield return new Method(MethodInformations.GetEventName("K2B_WizardNext".GetMethodAtomIdByName(false), false), "Call('Artech.K2B.Server.UI.Events.WizardEvents.Raise',GlobalEvents.K2B_WizardNext(),'Artech.K2B.WebPanelBuilderGen.GlobalEvents.WrapWizardNextParameters', &WizardSDT)\r\nthis.IsValidWizard = Errors.Count()==0;\r\nIf this.IsValidWizard\r\n\tThis.DoNext();\r\nEndIf", new Parameters(), ResourceDescriptionHelper.GetDescription(ResourceDescriptionHelper.ENV_GLOBALEVENTS_UTIL, ResourceDescriptionHelper.KNW_WIZARDNEXT, String.Empty), VisibilityType.Public);

                yield break;
            }
        }

        // Excluded from XML serialization. The getter always returns "Wizard", while the setter
        // still forwards to the base property, so an assigned value is stored but never returned
        // here.
        [XmlIgnore]
        public override string HelpKeyword1
        {
            get
            {
                return "Wizard";
            }
            set
            {
                base.HelpKeyword1 = value;
            }
        }

        // Registers the after-complete panel as a used object so the dependency on it is recorded.
        // When no panel is set, no dependency is added.
        public override void UpdateDependencies(ObjectDependenciesUpdate updater)
        {
            if (AfterCompletePanel != null)
                updater.AddDependency(AfterCompletePanel.TargetKey, eDependencyType.UsedObject);
        }

        // Both images come from the shared Icons resources and are excluded from XML
        // serialization, so they are never written with the node.
        [XmlIgnore]
        public override System.Drawing.Image SmallImage
        {
            get { return Icons.Wizard_MainSmall; }
        }

        [XmlIgnore]
        public override System.Drawing.Image Image
        {
            get { return Icons.Wizard_Main; }
        }

        // Starts as null and is shared by all instances through the NodeQualifies property, so no
        // predicate exists until some caller assigns one.
        internal static Func<KBObjectReference, bool> NodeQualifiesVar = null;
    }
}
