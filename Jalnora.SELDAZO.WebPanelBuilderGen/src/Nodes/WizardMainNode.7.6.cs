/*
 * Rewrites source written for this wizard so that the control, variable and method names in it
 * line up with the names the wizard node generates in its own layout, and lists the web panels
 * tied to the wizard. GetMappedSourceFromLayout loads the node's layout XML and builds three name
 * maps. The control map comes from GetControlMap, which renames layout controls one at a time
 * against a growing list of used names. The three maps are then applied in three pattern passes,
 * in a fixed order. GetWizardRelatedPanels walks the step nodes and the after-complete panel to
 * gather the panels to recompile.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Xml;
using Jalnora.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes declare each private variable, control and method by a logical id and give
    // it a generated-name pattern containing {InternalName}. Some ids differ from their patterns:
    // IsValidWizard uses IsValid_, AuxIndex uses Index_ and WizardStepComponent uses
    // StepComponent_. Code looking names up by id must use the id, not the generated prefix.
    // Method patterns in single quotes are the kind of quoted names that the third replacement
    // pass below looks for after Do.
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("TitleClick", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("Next", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Returns a rewritten copy of the given source; the caller must use the return value. All
        // three maps are built before any replacement, so no map depends on text changed by
        // another pass.
        internal string GetMappedSourceFromLayout(string source)
        {
            #region Obtengo la estructura de controles y estados del layout propio para mergearle los que puedan estar definidos por el usuario

            // Reading Result blocks the calling thread until the layout task finishes. The
            // resulting document is the only input to the control map.
            XmlDocument wizardLayoutDoc = GetAbstractWebFormLayoutbyNode().Result;

            #endregion

            #region Instancio las equivalencias entre nombres de controles posibles

            // The control map is the only map derived from the layout document; the variable and
            // method maps take no arguments here.
            Dictionary<string, string> controlNameMapping = GetControlMap(wizardLayoutDoc);
            Dictionary<string, string> variableNameMapping = GetVariableNameMap();
            Dictionary<string, string> methodNameMapping = GetMethodNameTransformationMap();

            #endregion

            #region Remplazo el fuente del pwf de modo que se adapte a la estructura del fuente del layout propio
            // The control pass runs first. A match is a run of word characters with a non-word
            // character on each side, and group 1 is the bare name. In "\tCancel.Visible", group 1
            // is "Cancel" and is handed to an evaluator built over the control map. A name at the
            // very start or end of the text has no bordering character on that side, so this
            // pattern cannot match it.
            source = RegularExpression.Replace(source, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMapping).Evaluator);
            // Group 1 keeps the leading ampersand and must start with a letter after it; one
            // optional trailing non-word character is part of the match but not of the group. In
            // "&StepNumber += 1", group 1 is "&StepNumber".
            source = RegularExpression.Replace(source, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMapping).Evaluator);
            // This pass matches Do, then one or more spaces or tabs, then a quoted name. Because
            // .+ is greedy and stops only at a line break, group 1 runs to the last quote on the
            // line. In "Do 'LoadStep'", group 1 is "'LoadStep'", quotes included.
            source = RegularExpression.Replace(source, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMapping).Evaluator);
            #endregion
            return source;
        }

        // Builds the control map by repeatedly asking the layout for a control selected by an
        // XPath over the names already in use.
        private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
        {
            // This list grows inside the loop, so each XPath query sees every new name assigned so
            // far.
            List<string> usedControlNames = GetUsedControlNames();

            Dictionary<string, string> mapping = new Dictionary<string, string>();
            bool found = true;
            // The loop ends only when the XPath built from the current list selects no node. The
            // new name added at the end of each pass changes the query for the next pass.
            while (found)
            {
                found = false;
                XmlNode changedControl = wizardLayoutDoc.SelectSingleNode(WebFormHelper.GetChangedControlNamesXPath(usedControlNames));
                if (changedControl != null)
                {
                    found = true;
                    string controlId = changedControl.Attributes["controlName"].Value;
                    // The replacement name is derived from the layout's control name and this
                    // node's internal name.
                    string controlName = WebFormHelper.GetLayoutDefiledControlNewControlName(controlId, InternalName);
                    // Assigning by key means a control name met twice keeps only its last new
                    // name, with no exception.
                    mapping[controlId] = controlName;
                    // Recording the new name as used keeps later iterations from choosing it
                    // again. It is also what lets the XPath stop matching so that the loop can
                    // end.
                    usedControlNames.Add(controlName);
                }
            }

            // This key is set after the loop, so it replaces any entry the loop made for the same
            // name. It sends references to SELDAZOWizardSteps to the name of the control declared
            // with id SELDAZOWizardStepsUC.
            mapping["SELDAZOWizardSteps"] = GetControlNameFromId("SELDAZOWizardStepsUC");
            return mapping;
        }

        /// <summary>
        /// use on merge design, get related panels to recompile.
        /// </summary>
        /// <returns></returns>
        public BaseCollection<WebPanel> GetWizardRelatedPanels()
        {
            // An empty collection is returned when the wizard has no steps node and no resolvable
            // after-complete panel.
            BaseCollection<WebPanel> result = new BaseCollection<WebPanel>();

            // Only the first-level steps node is searched. Without one, the step loop is skipped
            // and only the after-complete panel is considered.
            WizardStepsNode wizardSteps = GetChildByType<WizardStepsNode>();
            if (wizardSteps != null)
            {
                foreach (WizardStepNode wizardStep in wizardSteps.GetChildrenByType<WizardStepNode>())
                {
                    if (wizardStep.WebComponent != null)
                    {
                        // Steps without a web component are skipped. The others contribute their
                        // model-part object cast to WebPanel, in child order.
                        result.Add((wizardStep.WebComponent.GetKBObject(FormDesignerPart.Model)) as WebPanel);
                    }
                }
            }

            // The after-complete panel is added last, and only when both the reference and its
            // model-part object are non-null.
            if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
            {
                result.Add((this.AfterCompletePanel.GetKBObject(FormDesignerPart.Model)) as WebPanel);
            }
            return result;
        }

        public override int GetHelpPageId()
        {
            // A constant help page id for this node type, overriding the base value.
            return 21509;
        }
    }
}
