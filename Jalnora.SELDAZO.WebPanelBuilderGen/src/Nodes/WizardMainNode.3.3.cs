/*
 * Defines a wizard node for the web panel designer. The class attributes list the methods,
 * variables and controls the node declares, each under a key and a name template. At run time the
 * node fills default values for several properties from the designer settings of the current form
 * part. It also decides which properties appear, based on the output type, the title and the
 * after-complete panel, and checks that its responsive layout, SDT and output type are usable
 * before generation. The rest of the members offer designer commands, add one hidden variable and
 * write the generated-code lines that load a step, choosing between two routines depending on
 * whether any step is conditional.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils.Constants;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Diagram;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.ObjectDesigner.LayoutEngine;
using SELDAZO.Packages;
using Jalnora.SELDAZO.ObjectDesigner.FlyOut;
using Jalnora.SELDAZO.WebPanelBuilderGen.Theming;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Architecture.Common.Properties;
using Artech.Common.Location;
using SELDAZO.Packages.K2BCommonProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    // Each MethodDef, VariableDef and ControlDef pairs a key with a name template containing
    // {InternalName}; code below looks members up by key, as GetVariableName("IncreaseStep") and
    // GetMethodName("LoadConditionalStepControler") do, so a key renamed here must be renamed at
    // those calls too, spelling included.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons),
        InternalNameVisible = false,
        InternalNameDescription = "Wizard"
        )]
    [MethodDef("DoNext", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Hidden, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Hidden, "'DoPrevious({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Hidden, "'GoToStep({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Visible, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Visible, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Visible, "'U_WizardNext'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Visible, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Visible, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Hidden, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Visible, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Hidden, "'LoadStep({InternalName})'", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Access, "StepNumber_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Access, "Step_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Access, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Access, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Access, "Steps_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Access, "IsFinish_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Access, "IsValid_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Access, "Index_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Access, "WizardSDT_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Access, "IncreaseStep_{InternalName}", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Finish({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Next({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Cancel({InternalName})'", true)]
    [MethodDef("FinishSub", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Hidden, "'FinishSub({InternalName})'", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Access, "WizardStep_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Button, ControlVisibilityType_Enum.Access, "Finish_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Access, "StepComponent_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Button, ControlVisibilityType_Enum.Access, "Cancel_{InternalName}", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Access, "K2BWizardStepsUC_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Button, ControlVisibilityType_Enum.Access, "Previous_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Access, "TableMainWizard_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Access, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Button, ControlVisibilityType_Enum.Access, "Next_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Button, ControlVisibilityType_Enum.Access, "Description_{InternalName}", true)]

    public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        /// <summary>
        /// Each of the four recognised property names sets value and returns true, so this method
        /// never returns false; any other name ends in the exception at the bottom. Settings are
        /// read from Context.Current cast to FormDesignerPart, so it expects to run while a form
        /// part is the current context.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "IconImage")
            {
                value = (Context.Current as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().WizardMainIconUrl;
                return true;
            }
            // The class depends on Title: a wizard titled "Customer data" gets the section title
            // container header class, while one with an empty or null title gets the section
            // border container header class.
            if (propertyName == "SectionClass")
            {
                if (!Title.IsNullOrEmpty())
                    value = new ClassType(Model, (Context.Current as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().SectionTitleContainerHeaderClass);
                else
                    value = new ClassType(Model, (Context.Current as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().SectionBorderContainerHeaderClass);
                return true;
            }

            if (propertyName == "ResponsiveLayoutObject")
            {
                value = (Context.Current as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
                return true;
            }
            // The title comes from a property of the web panel that AfterCompletePanel resolves
            // to; when it resolves to nothing or to an object that is not a WebPanel, value is
            // null but the method still reports true, so callers treat null as a valid default.
            if (propertyName == "AfterCompletePanelTitle")
            {
                var afterCompletePanel = AfterCompletePanel.GetTargetObject(Services.Helper.GetCurrentTransaction()) as WebPanel;
                if (afterCompletePanel != null)
                {
                    value = afterCompletePanel.GetPropertyValue<string>(WebPanelBuilderGenPropertiesConstants.WizardMainAfterCompletePanelTitle);
                    return true;
                }
                else
                {
                    value = null;
                    return true;
                }
            }
            // Reaching here means a property name was passed that this node has no default for;
            // the message carries the property name and the node's internal name.
            throw new WebPanelDesignerException(String.Format(WebPanelBuilderGenRES.NODE_PROPERTY_VALUE, propertyName, this.InternalName));
        }

        /// <summary>
        /// Answers whether a property should be shown; only the six names handled below are
        /// accepted and any other name throws. The show flag is computed for every call, and the
        /// null check on AfterCompletePanel comes first so GetTargetObject is never called on a
        /// null reference.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool show = AfterCompletePanel != null && AfterCompletePanel.GetTargetObject(Model) != null;
            if (propertyName == "AfterCompletePanelAsNewStep")
            {
                return show;
            }
            else if (propertyName == "AfterCompletePanelTitle")
            {
                // The title property appears only when a panel is resolved and
                // AfterCompletePanelAsNewStep is on, so turning that flag off hides the title even
                // if a panel is set.
                return show && AfterCompletePanelAsNewStep;
            }
            else if (propertyName == "SectionClass")
            {
                return (OutputType as WebFormNode).GetOutputType() == WebFormGenerators_Enum.Theme;
            }
            else if (propertyName == "IconImage" || propertyName == "Collapsible")
            {
                // Icon and collapsible options need both the Theme output type and a non-empty
                // title; with a blank title they stay hidden even under Theme.
                return (OutputType as WebFormNode).GetOutputType() == WebFormGenerators_Enum.Theme && !Title.IsNullOrEmpty();
            }
            else if (propertyName == "StartCollapsed")
            {
                // StartCollapsed adds Collapsible to the previous conditions, so it disappears as
                // soon as Collapsible is switched off.
                return (OutputType as WebFormNode).GetOutputType() == WebFormGenerators_Enum.Theme && !Title.IsNullOrEmpty() && Collapsible;
            }

            throw new WebPanelDesignerException(String.Format(WebPanelBuilderGenRES.NODE_PROPERTY_VISIBILITY, propertyName, this.InternalName));
        }

        /// <summary>
        /// Checks run in order and the first error stops validation with false: missing layout
        /// reference, reference that is not a KBObject, missing SDT, output type without wizard
        /// support. The layout checks in between only add warnings, so a non-responsive layout
        /// still lets validation return true.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            var responsiveLayoutObject = ResponsiveLayoutObject;
            if (responsiveLayoutObject == null)
            {
                output.Add(new OutputError(WebPanelBuilderGenRES.INVALID_RESPONSIVE_LAYOUT_PROPERTY, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            var kbObj = responsiveLayoutObject.GetTargetObject(Model) as KBObject;
            if (kbObj == null)
            {
                output.Add(new OutputError(WebPanelBuilderGenRES.INVALID_RESPONSIVE_LAYOUT_PROPERTY, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // The else-if means at most one warning is added: the layout type is examined only
            // when the object is flagged as a layout.
            if (!kbObj.GetPropertyValue<bool>(K2BCommonProperties.PropertiesConstants.IsLayout))
            {
                output.Add(new OutputError(String.Format(WebPanelBuilderGenRES.RESPONSIVE_LAYOUT_OBJECT_NOT_LAYOUT, kbObj.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20802", KBDocPath.ExecutableConfigurationReview)));
            }
            else if (kbObj.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Responsive)
            {
                output.Add(new OutputError(String.Format(WebPanelBuilderGenRES.RESPONSIVE_LAYOUT_OBJECT_NOT_RESPONSIVE, kbObj.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20802", KBDocPath.ExecutableConfigurationReview)));
            }

            if (this.SDT == null)
            {
                output.Add(new OutputError(WebPanelBuilderGenRES.INVALID_WIZARD_SDT, MessageLevel.Error, new FormDesignerPosition(this, "SDT"), new UrlPosition("http://wiki.example/docs/servlet/wiki?21514", KBDocPath.ExecutableConfigurationReview)));
                return false;
            }

            // SupportsWizard is asked of the output type cast to WebFormNode, so this check relies
            // on OutputType being a WebFormNode.
            if (!(OutputType as WebFormNode).SupportsWizard())
            {
                output.Add(new OutputError(WebPanelBuilderGenRES.WIZARD_OUTPUT_TYPE_NOT_SUPPORTED, MessageLevel.Error));
                return false;
            }

            return true;
        }

        #region IGetCommands Members

        /// <summary>
        /// The visibility command is always offered; the delete command is offered only when
        /// FindInSDT on the node's SDT or UsedInResponsiveLayout reports true. Because this is an
        /// iterator, those conditions are evaluated only when a caller enumerates past the first
        /// command.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new VisibilityBaseNodeCommand("K2BVis_WizardMain", "Control-Layout_Panel", NodeType.GetFromType(this.GetType()));

            if (FindInSDT(this.SDT) || this.UsedInResponsiveLayout())
                yield return new DeleteCommand();
        }

        /// <summary>
        /// Returns true when the node has a WizardStepsNode child and at least one of its
        /// WizardStepNode children reports IsInputsWizardStep; with no steps node, no steps, or no
        /// such step it returns false.
        /// </summary>
        public bool ShouldContainConditionalStep()
        {
            if (GetChildByType<WizardStepsNode>() != null)
                return GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.IsInputsWizardStep());
            return false;
        }
        #endregion

        /// <summary>
        /// Contributes a single hidden Integer variable under the WizardStep key, with its
        /// description taken from the table wizard management service.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            yield return varPart.NewVariable("WizardStep", VariableType_Enum.Integer, VariableVisibilityType_Enum.Hidden, this.Service<ITableWizardManagementService>().WizardStepVariableDescription, string.Empty, false, true);
        }

        /// <summary>
        /// Appends generated lines to sb that load a step. With a conditional step present, it
        /// first assigns increaseStep to the IncreaseStep variable, then calls the conditional step
        /// controller routine; otherwise it calls LoadStep directly and increaseStep is ignored.
        /// </summary>
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (this.ShouldContainConditionalStep())
            {
                // The bool is formatted with its default text, so for increaseStep = false this
                // line reads "&" followed by the variable name and " = False"; the generated
                // language must accept True and False in that form.
                sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableName("IncreaseStep"), increaseStep));
                sb.AppendLine(String.Concat(" Do ", this.GetMethodName("LoadConditionalStepControler")));
            }
            else
                sb.AppendLine(String.Concat("Do ", this.GetMethodName("LoadStep")));
        }
    }
}
