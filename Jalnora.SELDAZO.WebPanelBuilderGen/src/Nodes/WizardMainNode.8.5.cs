/*
 * Generates a wizard container for a web form: the attributes declare the generated methods,
 * controls and variables, each named with a pattern containing {InternalName}, and the class
 * implements the generator interfaces that emit them. GetVariables and GetCommands feed the
 * designer, AppendMarkup writes the wizard's HTML container, and AppendMethods, active only when
 * JavaScript is embedded, passes each method context to AppendCardEvents and then
 * AppendWizardEvents. Most generator methods start by locating the parent WebFormNode through
 * GetForm and then walk its WizardStepNode children, so the steps and their WebComponent links
 * shape the output. AppendCardEvents creates one AV object per step, named WizardStepObject_ plus
 * the step's InternalName, and AppendWizardSDTLoad emits load calls on those same names.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Linq;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Encoding;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Common.Framework.Composition;
using Jalnora.Common.Framework.Services;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Helpers.Reflection;
using Jalnora.Common.Helpers.IO;
using Jalnora.Architecture.Common.Framework.Commands;

using Jalnora.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Controls;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers.Strings;
using Jalnora.Common.Helpers.XmlWriter;
using Jalnora.Common.Properties.UI;
using Jalnora.Common.Grid.View.Columns;
using Jalnora.Common.Grid.View;

using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Outputs;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesignerExtensions;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Jalnora.SELDAZO.ModelPX.Nodes;
using Jalnora.SELDAZO.ModelPX.Extensions;
using Jalnora.SELDAZO.ModelPX.Properties;
using Jalnora.SELDAZO.ModelPX;

using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.GXplorer.Common.Services;
using Jalnora.SELDAZO.Common;

using LanviRa.Utils;
using WaitDialog = Jalnora.SELDAZO.Common.Controls.WaitDialog;

using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each definition pairs a logical key with a name pattern in which {InternalName} is replaced
    // by the node's internal name. GetVariables builds several of the same variable names by hand,
    // for example "Step_" + InternalName for the Step key, so a pattern changed here must be
    // changed there as well. The AuxIndex key maps to the Index_ prefix rather than to its own
    // name.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("ToggleSubroutine", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.NotVisible, "'ToggleCollapsibleSection({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("TitleClick", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.NotVisible, "TextBlock_Title_{InternalName}.Click", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("CollapsibleImageClick", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.NotVisible, "CollapsibleImage_{InternalName}.Click", true)]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Description", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBox, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NotVisible, "Description_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Icon", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBox, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NotVisible, "Icon_{InternalName}", true)]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsWizardStepAvailable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "IsWizardStepAvailable_{InternalName}", true)]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("GlobalWizardNext", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.NotVisible, "GlobalEvents.SELDAZO_WizardNext", true)]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Previous", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBox, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NotVisible, "Previous_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Next", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBox, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NotVisible, "Next_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Cancel", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBox, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NotVisible, "Cancel_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Finish", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBox, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NotVisible, "Finish_{InternalName}", true)]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("Finish", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.NotVisible, "'Finish({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("Previous", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.NotVisible, "'Previous({InternalName})'", true)]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsValidWizard", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "IsValid_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Step", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "Step_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "WizardSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsFinish", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "IsFinish_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Steps", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "Steps_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("StepNumber", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "StepNumber_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AuxIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "Index_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "WizardData_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardStep", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "WizardStep_{InternalName}", true)]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("WizardStepComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBox, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NotVisible, "StepComponent_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("SELDAZOWizardStepsUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBox, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NotVisible, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TitleTextblock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBox, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NotVisible, "TextBlock_Title_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TitleCell", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBox, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NotVisible, "TitleCell_Title_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ResponsiveTable_ContainerNode", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ResponsiveTable, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NotVisible, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TitleContainerTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBox, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NotVisible, "TitleContainerTable_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("CollapsibleImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBox, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NotVisible, "CollapsibleImage_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableMainWizard", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ResponsiveTable, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NotVisible, "TableMainWizard_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("CollapsibleImageContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBox, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NotVisible, "CollapsibleImageContainer_{InternalName}", true)]

    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("UserLoadStep", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Visible, "'U_LoadStep({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("LoadStep", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.NotVisible, "'LoadStep({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("LoadConditionalStepControler", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.NotVisible, "'LoadConditionalStepController({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("GoToStep", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.NotVisible, "'GoToStep({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("Cancel", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.NotVisible, "'Cancel({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("DoNext", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.NotVisible, "'DoNext({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("DoPrevious", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.NotVisible, "'DoPrevious({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("Next", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.NotVisible, "'Next({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("UserAfterCompleteSub", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Visible, "'U_AfterComplete({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("UserBeforeCompleteWizard", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Visible, "'U_BeforeComplete({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("InitializeWizardSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Visible, "'U_InitializeWizardSDT({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("U_GlobalWizardNext", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Visible, "'U_WizardNext'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IncreaseStep", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "IncreaseStep_{InternalName}", true)]
    public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        #region NodeDefaultValue
        // Every property gets an empty string as its default, whatever propertyName is, including
        // null.
        public object GetDefaultValue(string propertyName)
        {
            return "";
        }
        #endregion

        #region Variables

        // Nine variables are returned, each named as key prefix plus InternalName; with
        // InternalName "W1", Step becomes "Step_W1" and AuxIndex becomes "Index_W1". Only
        // WizardSDT takes its type from GetSdtType, so its type depends on the steps present on
        // the form when this is called.
        public IEnumerable<FormVariable> GetVariables()
        {
            return new FormVariable[] {
                new FormVariable("IsValidWizard", "IsValid_" + InternalName, FormVariable.VariableTypeEnum.Boolean, false),
                new FormVariable("Step", "Step_" + InternalName, FormVariable.VariableTypeEnum.Numeric, false),
                new FormVariable("WizardSDT", "WizardSDT_" + InternalName, GetSdtType(), true),
                new FormVariable("IsFinish", "IsFinish_" + InternalName, FormVariable.VariableTypeEnum.Boolean, false),
                new FormVariable("Steps", "Steps_" + InternalName, FormVariable.VariableTypeEnum.Character, true),
                new FormVariable("StepNumber", "StepNumber_" + InternalName, FormVariable.VariableTypeEnum.Numeric, false),
                new FormVariable("AuxIndex", "Index_" + InternalName, FormVariable.VariableTypeEnum.Numeric, false),
                new FormVariable("WizardData", "WizardData_" + InternalName, FormVariable.VariableTypeEnum.DateTime, false),
                new FormVariable("WizardStep", "WizardStep_" + InternalName, FormVariable.VariableTypeEnum.Character, true, 4000, 2)
            };
        }
        #endregion

        #region Commands

        // This is an iterator, so the AttributesNode check runs when the caller enumerates the
        // result, not when GetCommands is called.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Step creation is offered on every enumeration, before the conditional commands.
            yield return new CommandCreateWizardStep();

            // The three attribute import commands appear only while the node has no AttributesNode
            // child; once one exists, only step creation is offered.
            if (GetChildByType<AttributesNode>() == null)
            {
                yield return new CommandAddAttributesFromTransaction();
                yield return new CommandAddAttributesFromDataProvider();
                yield return new CommandAddAttributesFromSDT();
            }
        }
        #endregion

        #region IControlsGenerator Members

        // Nothing happens unless JavaScript is embedded; in that case the node does not add itself
        // to HandledControls and writes no Markup value.
        public void AppendMarkup(ControlGenerationContext context)
        {
            if (context.JavaScriptEmbedded)
            {
                StringBuilder sb = new StringBuilder();
                // Placeholder {0} is InternalName and {1} is the raw IS_VISIBLE property value,
                // which fills both the id suffix and the value attribute.
                sb.AppendLine("<input type='hidden' id='ControlIsVisible{1}' name='SELDAZOControlIsVisible#{0}' value='{1}'/>".FormatWithInvariantCulture(
                    InternalName,
                    context.Properties.GetNodeProperty(NodeProperties.IS_VISIBLE)));

                // The container id uses ControlName, while the data attributes below use
                // InternalName.
                sb.AppendLine("<div id='SELDAZODiv_{0}'".FormatWithInvariantCulture(ControlName));
                sb.AppendLine("     data-role='wizard'");
                sb.AppendLine("     data-theme='" + Settings.DefaultTheme + "'");
                sb.AppendLine("     data-gx-wizard-widget='GX_Wizard'");
                sb.AppendLine("     data-gx-wizard-widget-var='" + InternalName + "'");
                sb.AppendLine("     data-gx-wizard-widget-storage='GeneXus.Programs.Wizards.WizardState'");
                // This line also closes the div's opening tag, so any new data attribute must be
                // appended before it; IsVisible converted to a boolean selects display "block" or
                // "none".
                sb.AppendLine("     data-display='" + (context.Properties.GetNodeProperty("IsVisible").ToBoolean() ? "block" : "none") + "'>");

                // The table markup is placed between the opening tag above and the closing div.
                sb.AppendLine(RenderTable());

                sb.AppendLine("</div>");
                // The finished markup goes into the shared Values dictionary under the "Markup"
                // key, replacing any earlier value stored there.
                context.Values["Markup"] = sb.ToString();

                // Registering here reports the control as handled, which happens only on the
                // embedded JavaScript path.
                context.HandledControls.Add(this);
            }
        }

        #endregion

        #region Get variable

        // The type comes from the first wizard step on the form that has a WebComponent, as
        // "SdtType:" plus that component's qualified name; if there is no form or no step has a
        // component, this node's own QualifiedName is used.
        private string GetSdtType()
        {
            WebFormNode webform = GetForm();
            if (webform != null)
            {
                foreach (WizardStepNode stepNode in webform.GetChildrenByType<WizardStepNode>())
                {
                    if (stepNode.WebComponent != null)
                        return "SdtType:" + stepNode.WebComponent.QualifiedName;
                }
            }
            return "SdtType:" + QualifiedName;
        }
        #endregion

        #region Methods

        // The node registers itself as handled before any code is written; both helpers then
        // inspect the method and parent method names to decide whether they emit anything.
        public void AppendMethods(MethodGenerationContext context)
        {
            if (context.JavaScriptEmbedded)
            {
                context.HandledMethods.Add(this);

                AppendCardEvents(context);
                AppendWizardEvents(context);
            }
        }
        #endregion

        #region Generator Code

        // Emits the wizard SDT source block. It is guarded by a three-part condition and followed
        // by a second If on COMMANDEVENT_IS_UI_REFRESH, which is emitted in every case.
        private void AppendWizardSdtSourceEvent(MethodGenerationContext context, CardEventsNode eventsNode)
        {
            // The parts are joined with &&: the parent method must be GxLoad with IsInitLoad();
            // local storage mode and IsWizardStepAvailable must both be off, with
            // IsWizardStepAvailableString appended after a space; and the Step variable must equal
            // 1. When the parent method is ON_GX_REFRESH, the third part becomes "1 == 0", which
            // makes the whole guard false.
            var wizardParentEvent = String.Format("({0}) && ({1}) && ({2})",
                String.Format("{0} == WebCommandEvents.CommandEvent.GxLoad && {1}", context.ParentMethod, IsInitLoad()),
                String.Format("!{0} && !{1} {2}", context.RenderContext.FormVariables.GetFormVariable("IsLocalStorageModeActive"), context.RenderContext.FormVariables.GetFormVariable("IsWizardStepAvailable"), context.RenderContext.FormVariables.GetFormVariable("IsWizardStepAvailableString")),
                context.ParentMethod != WebCommandEvents.ON_GX_REFRESH ? String.Format("{0} == {1}", context.RenderContext.FormVariables.GetFormVariable("Step"), "1") : "1 == 0");

            // {1} inserts the PARM lines, starting on a new line after Then; {2} is the
            // IsWizardStepAvailable variable; {3} is the WIZARD_SDT_SOURCE event code, and it
            // renders as empty when eventsNode is null because String.Format writes null arguments
            // as empty text. {4} inserts "Else" only for ON_GX_REFRESH.
            var s = String.Format(@"If {0} Then{1}
	     {2}=true
{3}Endif
{4}If {5} Then
	{2}=true
Endif ",
            wizardParentEvent,
            this.GetWizardParmRules(context.RenderContext.FormVariables),
            context.RenderContext.FormVariables.GetFormVariable("IsWizardStepAvailable"),
            eventsNode?.GetEventSource(context.RenderContext.FormGeneratorDesignerPart, WizardComponentNode.WIZARD_SDT_SOURCE),
            context.ParentMethod == WebCommandEvents.ON_GX_REFRESH ? "Else\r\n" : string.Empty,
            WebCommandEvents.COMMANDEVENT_IS_UI_REFRESH);

            context.Source.AppendCode(s, 1);
            context.Source.AppendEmptyLine();
        }

        /// <summary>
        /// Writes the code that evaluates the conditions of the wizard steps
        /// </summary>
        /// <param name="context">Method context</param>
        /// <param name="checkConditionEvent">Expression the evaluate user's event</param>
        /// <param name="resultVariable">Result variable</param>
        private void AppendWizardCheckCondition(MethodGenerationContext context, String checkConditionEvent, String resultVariable, bool renderAlways)
        {
            // The copied render context writes straight into context.Source with card labels on
            // and shares LabelsForReuse, so code produced by the form events lands in the same
            // output as the If wrapper.
            RenderContext renderContext;

            renderContext = new RenderContext(context.RenderContext)
                            {
                                Writer = context.Source,
                                WriteCardLabels = true,
                                LabelsForReuse = context.LabelsForReuse
                            };

            WebFormNode webForm = GetForm();

            // Without a form, nothing is emitted, not even the If/else wrapper, even when
            // renderAlways is true.
            if (webForm == null) { return; }

            // Only steps with HasCondition contribute. A ConditionEvent that is not a CodeFragment
            // becomes null; it still counts toward opening the If, but it is skipped below because
            // null is not MethodCode.
            List<CodeFragment> codeFragments = webForm.GetChildrenByType<WizardStepNode>()
                                                      .Where(w => w.HasCondition).Select(w => w.ConditionEvent as CodeFragment).ToList();

            // The wrapper opens when at least one step has a condition or renderAlways is set; the
            // only caller here, AppendWizardEvents, passes true.
            if (codeFragments.Count() > 0 || renderAlways)
            {
                context.Source.AppendCode("If {0}".FormatCode(checkConditionEvent));
                context.Source.AppendEmptyLine();
                context.Source.IncreaseIndent();
            }

            foreach (var codeFragment in codeFragments)
            {
                if (codeFragment is MethodCode)
                {
                    context.Source.AppendCode(((MethodCode)codeFragment).Source);
                }
            }

            // Enabled form events contribute too, except the event whose id matches
            // CHECK_CONDITIONAL_STEP, compared ignoring case. That event is left out, so the check
            // condition code does not include itself.
            IEnumerable<CodeFragment> codeFragmentFromFormEventsWithoutWizardSteps = webForm.GetChildrenByType<CardEventsNode>()
                                                                                            .Where(e => e.Enabled && !String.Equals(WizardComponentNode.CHECK_CONDITIONAL_STEP, e.EventId, StringComparison.OrdinalIgnoreCase))
                                                                                            .SelectMany(e => e.GetCode(renderContext));

            // This loop runs even when the If above was not opened, so these fragments can be
            // emitted without a wrapper.
            foreach (var codeFragment in codeFragmentFromFormEventsWithoutWizardSteps)
            {
                if (codeFragment is MethodCode)
                {
                    context.Source.AppendCode(((MethodCode)codeFragment).Source);
                }

                // The refresh code for modified UX controls follows every fragment, including
                // fragments that are not MethodCode and wrote nothing of their own.
                context.Source.AppendCode(RefreshCardComponentNode.GenerateCodeToRenderUXsModified(renderContext, false));
            }

            // This test must match the one that opened the If, so that the True/else/False/endif
            // tail and the indent changes stay balanced.
            if (codeFragments.Count() > 0 || renderAlways)
            {
                context.Source.AppendEmptyLine();

                // The result variable is set True only after all condition and event code has run
                // inside the branch; when the check expression fails, it is set False.
                context.Source.AppendCode("{0} = True".FormatCode(resultVariable));

                context.Source.DecreaseIndent();
                context.Source.AppendCode("else");
                context.Source.IncreaseIndent();
                context.Source.AppendCode("{0} = False".FormatCode(resultVariable));
                context.Source.DecreaseIndent();
                context.Source.AppendCode("endif");
            }
        }

        // Returns a leading newline and then one PARM line for each step that has a WebComponent,
        // or an empty string when the form is missing. If WizardSDT resolves to X and the
        // component variable to Y, the line reads "PARM(&XSDT, &Y);".
        private String GetWizardParmRules(FormVariables variables)
        {

            WebFormNode webForm = GetForm();

            if (webForm == null) { return ""; }

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("");
            sb.IncreaseIndent();

            foreach (WizardStepNode stepNode in webForm.GetChildrenByType<WizardStepNode>())
            {
                if (stepNode.WebComponent != null)
                {
                    sb.AppendCode("PARM(&{0}SDT, &{1});".FormatCode(
                            variables.GetFormVariable("WizardSDT"),
                            variables.GetFormVariable(stepNode.WebComponent.Name, "Variable")));

                    sb.AppendLine("");
                }
            }

            sb.DecreaseIndent();

            return sb.ToString();
        }

        // Exactly one branch is taken, chosen by context.Method: the SDT source event, a
        // conditional step check, or the wizard SDT initialisation.
        private void AppendWizardEvents(MethodGenerationContext context)
        {
            if (context.Method == WebCommandEvents.COMMANDEVENT_ON_SDT_SOURCE)
            {
                // The SDT source event receives the form's first CardEventsNode, or null when
                // there is none.
                AppendWizardSdtSourceEvent(context, GetForm().GetChildrenByType<CardEventsNode>().FirstOrDefault());
            }
            else if (context.Method.ToUpperInvariant().EndsWith(WizardComponentNode.CHECK_CONDITIONAL_STEP))
            {
                // The step number is whatever remains of the upper-cased method name once
                // CHECK_CONDITIONAL_STEP is removed. A method named "3" followed by that suffix
                // produces the check "Step_W1 = 3" for InternalName W1, and the result goes into
                // IsWizardStepAvailable.
                AppendWizardCheckCondition(
                    context,
                    "{0} = {1}".FormatCode(context.RenderContext.FormVariables.GetFormVariable("Step"), context.Method.ToUpperInvariant().Replace(WizardComponentNode.CHECK_CONDITIONAL_STEP, "")),
                    context.RenderContext.FormVariables.GetFormVariable("IsWizardStepAvailable"),
                    true);

            }
            else if (context.Method == WebCommandEvents.COMMANDEVENT_ON_INIT_WIZARD_SDT)
            {
                // Initialisation is delegated to the form's own AppendWizardSDTLoad, not to the
                // method of the same name on this node.
                GetForm().AppendWizardSDTLoad(context.Source);
            }

        }

        // Emits the Enter handler for the wizard. Button hide lines, SDT load lines and button
        // show lines are written straight to context.Source as the method runs, while the per-step
        // setup, the component loop, the LoadComponent checks and Prv_DoEnter collect in sb and
        // are appended after them at the end.
        private void AppendCardEvents(MethodGenerationContext context)
        {
            if (context.ParentMethod == WebCommandEvents.COMMANDEVENT_BUTTON_ENTER)
            {
                // When the event's HideCommands flag is set, all four wizard buttons are disabled
                // first.
                if ((context.JSEvent.Tag as JavaScriptEvent).HideCommands)
                {
                    // hide Buttons
                    AppendButtonHide(context.Source, "WIZARD_PREVIOUS_BUTTON", context.RenderContext.ButtonsCodeSettings);
                    AppendButtonHide(context.Source, "WIZARD_NEXT_BUTTON", context.RenderContext.ButtonsCodeSettings);
                    AppendButtonHide(context.Source, "WIZARD_CANCEL_BUTTON", context.RenderContext.ButtonsCodeSettings);
                    AppendButtonHide(context.Source, "WIZARD_FINISH_BUTTON", context.RenderContext.ButtonsCodeSettings);
                }

                StringBuilder sb = new StringBuilder();

                WebFormNode webForm = GetForm();

                // Returning here also skips the SetWriter(null) call at the end of the method.
                if (webForm == null) { return; }

                List<WizardStepNode> steps = webForm.GetChildrenByType<WizardStepNode>().ToList();

                foreach (WizardStepNode step in steps)
                {
                    // For each step whose component has a web name, the component's variable is
                    // sent the clear event.
                    var stepWebFormName = step.WebComponent?.GetPropertyValue(Constants.WebComponentWebName);
                    if (stepWebFormName != null)
                    {
                        sb.AppendLine("&{0}.Send(context, '{1}');"
                                .FormatWithInvariantCulture(context.RenderContext.FormVariables.GetFormVariable(stepWebFormName as string, "Variable"), WebCommandEvents.COMMANDEVENT_ON_CLEAR));
                    }
                    var stepSDTName = step.WebComponent?.GetPropertyValue(NodePropertiesExtended.WEB_COMPONENT_NAME);
                    if (stepSDTName != null)
                    {
                        // A step whose component has the name "Mod.Step1" and whose InternalName
                        // is S1 produces "AVWizardStepObject_S1 = new ModStep1(context);". The
                        // dots are removed to form the class name.
                        sb.AppendLine(@"AV{1} = new {0}(context);"
                            .FormatWithInvariantCulture((stepSDTName as String).Replace(".", ""), @"WizardStepObject_" + step.InternalName));
                    }
                    if (!String.IsNullOrEmpty(step.ConditionEventId))
                    {
                        // Only the form's first CardEventsNode is checked. ConditionalStep is set
                        // true only when that node exists and is disabled; otherwise nothing is
                        // emitted for the step.
                        CardEventsNode condition = GetForm().GetChildByType<CardEventsNode>();

                        if (condition != null)
                        {
                            if (!condition.Enabled)
                            {
                                sb.AppendLine("{0} = true;".FormatWithInvariantCulture(context.RenderContext.FormVariables.GetFormVariable("ConditionalStep", "Variable")));
                            }
                        }
                    }
                }

                sb.AppendLine("");
                // The false argument makes each load target "Wizardstep" plus the step's
                // InternalName instead of the shared step component variable, and the lines go
                // directly into context.Source.
                AppendWizardSDTLoad(context.Source, false);

                // The bound is the step count at generation time, so three steps produce "for (var
                // i = 1; i <= 3; i++){"; the doubled brace is how a literal brace is written in
                // the format string.
                sb.AppendLine("for (var i = 1; i <= {0}; i++){{".FormatWithInvariantCulture(steps.Count));

                sb.AppendLine("    context.callComponent({0}.{1}.FormCallerId);"
                            .FormatWithInvariantCulture(context.RenderContext.FormVariables.GetFormVariable(Constants.SELDAZO_WIZARD_STEP_COMPONENT_VAR_NAME, "Variable"),
                                                                    context.RenderContext.FormVariables.GetFormVariable(Constants.SELDAZO_WIZARD_STEP_COMPONENT_VAR_NAME)));

                sb.AppendLine("}");

                sb.AppendLine("");
                WebFormNode form = GetForm();
                if (form != null)
                {
                    List<WizardStepNode> sourceSteps = form.GetChildrenByType<WizardStepNode>().ToList();

                    foreach (WizardStepNode step in sourceSteps)
                    {
                        // A step qualifies only if another step with the same Name has a lower
                        // Order. With steps A (order 1), B (order 2) and A (order 3), only the
                        // third produces a LoadComponent check.
                        if (sourceSteps.Any(s => s.Name == step.Name && s.Order < step.Order))
                        {
                            // The first ISourcePart among the component's form parts is used, and
                            // the step is skipped when there is none or its source is empty.
                            ISourcePart obj = step.WebComponent?.GetFormParts().Where(p => p is ISourcePart).FirstOrDefault() as ISourcePart;
                            if (obj != null && !String.IsNullOrEmpty(obj.Source))
                            {
                                int stepIndex = sourceSteps.IndexOf(step) + 1;

                                // The condition adds "&& ConditionalStep" only for steps that have
                                // a condition event id. The body "{ &WizardStep.Send(context,
                                // '<clear>', ''); }" gets its opening brace by concatenation, and
                                // its "}}" renders as a single brace.
                                sb.AppendLine("If {0}.{1}.LoadComponent('{2}'){3}"
                                    .FormatWithInvariantCulture(context.RenderContext.FormVariables.GetFormVariable(Constants.SELDAZO_WIZARD_STEP_COMPONENT_VAR_NAME, "Variable"),
                                                                context.RenderContext.FormVariables.GetFormVariable(Constants.SELDAZO_WIZARD_STEP_COMPONENT_VAR_NAME),
                                                                 _GetComponentVarLoadStep(step.WebComponent),
                                                                (string.IsNullOrWhiteSpace(step.ConditionEventId) ? "" : " && " + context.RenderContext.FormVariables.GetFormVariable("ConditionalStep", "Variable"))))
                                        .AppendLine("{" + " 	&{0}.Send(context, '{1}', '');  }}".FormatWithInvariantCulture(context.RenderContext.FormVariables.GetFormVariable(Constants.WIZARD_STEP_VARIABLE_NAME, "Variable"), WebCommandEvents.COMMANDEVENT_ON_CLEAR)
                                        );

                                sb.AppendLine("");
                            }
                        }
                    }
                }

                // Prv_DoEnter('Start') is emitted last in sb, after all component calls and loads.
                sb.AppendLine("context.Prv_DoEnter('Start');");

                if ((context.JSEvent.Tag as JavaScriptEvent).HideCommands)
                {
                    // show Buttons
                    AppendButtonShow(context.RenderContext.FormGeneratorDesignerPart, context.Source, "WIZARD_PREVIOUS_BUTTON");
                    AppendButtonShow(context.RenderContext.FormGeneratorDesignerPart, context.Source, "WIZARD_NEXT_BUTTON");
                    AppendButtonShow(context.RenderContext.FormGeneratorDesignerPart, context.Source, "WIZARD_CANCEL_BUTTON");
                    AppendButtonShow(context.RenderContext.FormGeneratorDesignerPart, context.Source, "WIZARD_FINISH_BUTTON");
                }

                context.Source.AppendCode(sb.ToString(), 1);
                context.Source.AppendEmptyLine();

            }
            // The writer is reset whenever execution reaches this line, whether or not the parent
            // method was the Enter event.
            context.RenderContext.CodeWriteTo.SetWriter(null);

        }
        // Every WizardButtonNode under the form's first WizardButtonsMacroNode adds the line that
        // form.GetButtonHide returns for its Type with the flag false.
        private void AppendButtonShow(FormGeneratorDesignerPart form, StringBuilder block, string buttonName)
        {

            WebFormNode webForm = GetForm();

            if (webForm == null) { return; }

            var buttonMacro = webForm.GetChildByType<WizardButtonsMacroNode>();
            if (buttonMacro != null)
            {
                foreach (var ChildrenButton in buttonMacro.GetChildrenByType<WizardButtonNode>())
                {
                    block.AppendCode(form.GetButtonHide(ChildrenButton.GetPropertyValue("Type").ToString(), false));
                }
            }
        }

        // The button is the first WizardButtonNode, under the first WizardButtonsMacroNode, whose
        // Type equals buttonName.
        private void AppendButtonHide(StringBuilder block, string buttonName, ButtonsCodeSettings settings)
        {
            WebFormNode webForm = GetForm();

            if (webForm == null) { return; }

            WizardButtonNode button = webForm.GetChildrenByType<WizardButtonsMacroNode>().ToList().FirstOrDefault()?.GetChildrenByType<WizardButtonNode>().ToList().Where(b => String.Equals(b.GetPropertyValue("Type"), buttonName)).FirstOrDefault();

            var text = button?.GetPropertyValue("ButtonType");
            // A button whose ButtonType is the Button description is addressed through its
            // variable name, looked up with a VAR_ prefix, for example VAR_WIZARD_NEXT_BUTTON; any
            // other or missing button is looked up by buttonName directly.
            if (button != null && String.Equals(ButtonTypeEnum.Button.ToDescriptionString(), text))
            {

                block.AppendCode("gx.fn.setCtrlProperty('{0}','Enabled',0);".FormatWithInvariantCulture(settings.RetrieveButtonVarName("VAR_" + buttonName), "0"));
            }
            else
            {
                block.AppendCode("gx.fn.setCtrlProperty('{0}','Enabled',0);".FormatWithInvariantCulture(settings.RetrieveButtonName(buttonName), "0"));
            }

        }


        #endregion

        #region Helper Methods

        // For each step with a WebComponent, this emits "{
        // AVWizardStepObject_<InternalName>.load(this.<target>, "<qualified name>"); }" and ends
        // with a blank line. These AV names match the objects that AppendCardEvents creates.
        public void AppendWizardSDTLoad(StringBuilder block, bool retrieveComponentCall = true)
        {
            WebFormNode webForm = GetForm();

            if (webForm == null) { return; }

            List<WizardStepNode> steps = webForm.GetChildrenByType<WizardStepNode>().ToList();
            foreach (WizardStepNode step in steps)
            {
                if (step.WebComponent != null)
                {
                    // With retrieveComponentCall true, the target is the form's step component
                    // variable; with false, for a step S1 it is "WizardstepS1".
                    block.AppendCode(@"{{ AV{1}.load(this.{2}, ""{3}""); }}"
                        .FormatWithInvariantCulture(step.WebComponent.Name.Replace(".", ""),
                                                     @"WizardStepObject_" + step.InternalName,
                                                     retrieveComponentCall ? webForm.GetFormVariable(Constants.SELDAZO_WIZARD_STEP_COMPONENT_VAR_NAME) : @"Wizardstep" + step.InternalName,
                                                     step.WebComponent.QualifiedName)
                    );
                }
            }
            block.AppendLine("");
        }
        #endregion

        #region Code Customization related

        /// <summary>
        /// Appends the code related to relateds grids structures direct access.
        /// </summary>
        /// <param name="codeBlock">The code block.</param>
        public void AppendRelatedGridRefreshInWizard(StringBuilder codeBlock)
        {
            // Nothing is written when the form or its GridLayout is missing.
            WebFormNode webForm = GetForm();

            if (webForm == null) { return; }

            var gridLayout = webForm.GridLayout;
            if (gridLayout == null)
                return;

            // Each RelatedsGridNode found anywhere in the grid layout appends its own wizard Next
            // code to the shared block.
            gridLayout.GetAllComponentsEverywhere().OfType<RelatedsGridNode>().ToList().ForEach(gridComponentNode =>
            {
                gridComponentNode.AppendRelatedGridGridContainerNodeOnWizardNext(codeBlock);
            });
        }
        #endregion
    }
}
