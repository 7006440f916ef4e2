/*
 * Defines a wizard node for a web form designer. The class attributes declare the controls,
 * variables and events the wizard owns, each named from a pattern that contains {InternalName}.
 * The methods supply default property values, decide which properties the property grid shows,
 * validate the layout, SDT and security setup, list the node's commands, declare extra form
 * variables, and write the code lines that load a step. Several of them read shared state: the
 * designer's WebPanelDesignerSettings, the root WebFormNode's DesignerWizardGenerator, Title,
 * Collapsible and the AfterCompletePanel reference.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using Artech.Common.Framework.Commands;
using Artech.Core.UI;
using Artech.Common.Properties;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Option;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Types;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Expressions.Variables;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Options;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Text;
using SELDAZO.Packages;
using System.Runtime.CompilerServices;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Common.Expressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Enum.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Support.Enum;
using Artech.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.Support;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Enum;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommandHandling;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Constants;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each name pattern carries an {InternalName} placeholder, so the generated names belong to
    // this node; for example, an internal name of Orders would give Step_Orders. GetVariables
    // builds "IncreaseStep_" + InternalName by hand, which matches the IncreaseStep pattern
    // declared here.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [ControlDef("TitleCell", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.TableMain, ControlVisibilityType_Enum.Default, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.TableMain, ControlVisibilityType_Enum.Default, "TableMainWizard_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Description_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Icon_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "CollapsibleImageContainer_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Default, "IsValid_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Default, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Default, "Step_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Default, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Default, "IsFinish_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Default, "Steps_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Default, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Default, "Index_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Default, "WizardData_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Default, "WizardStep_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Default, "IncreaseStep_{InternalName}", true)]
    [MethodDef("Cancel", MethodType_Enum.Web, MethodVisibilityType_Enum.Default, "'Cancel({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Web, MethodVisibilityType_Enum.Default, "'Finish({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Web, MethodVisibilityType_Enum.Default, "'Previous({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Web, MethodVisibilityType_Enum.Default, "'Next({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'LoadConditionalStepController({InternalName})'", true)]
    [ControlDef("Cancel", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Cancel_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Finish_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Previous_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Next_{InternalName}", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "K2BWizardStepsUC_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "StepComponent_{InternalName}", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Web, MethodVisibilityType_Enum.Default, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("DoNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'DoPrevious({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Web, MethodVisibilityType_Enum.Default, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("GoToStep", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'GoToStep({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'LoadStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
    [MethodDef("TitleClick", MethodType_Enum.Web, MethodVisibilityType_Enum.Default, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ToggleCollapsibleSection({InternalName})'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Returns a default for each property name it knows and always returns true; an unknown
        // name throws instead of returning false, so adding a defaulted property means adding a
        // case here.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                // ResponsiveLayoutObject and IconImage are not stored on the node; both are read
                // from the form designer's WebPanelDesignerSettings each time they are asked for.
                case "ResponsiveLayoutObject":
                    value = ((FormDesignerPart)this.FormDesigner).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
                    break;
                case "IconImage":
                    value = ((FormDesignerPart)this.FormDesigner).GetSettingsProperties<WebPanelDesignerSettings>().IconImage;
                    break;
                case "AfterCompletePanelTitle":
                    // The default title is the Description of the web panel the AfterCompletePanel
                    // reference points to; the value is null when there is no reference, when it
                    // does not resolve, or when the resolved object is not a WebPanel.
                    WebPanel aux = (this.AfterCompletePanel != null) ? this.AfterCompletePanel.GetObject(properties.Model) as WebPanel : null;
                    if (aux != null)
                        value = aux.Description;
                    else
                        value = null;
                    break;
                case "SectionClass":
                    // The class choice follows Title: a null or empty title gives
                    // SectionWithoutTitleClass, and any other title gives SectionClass, both taken
                    // from the designer settings.
                    if (string.IsNullOrEmpty(this.Title))
                        value = new ClassType(this.FormDesigner.Model, ((FormDesignerPart)this.FormDesigner).GetSettingsProperties<WebPanelDesignerSettings>().SectionWithoutTitleClass);
                    else
                        value = new ClassType(this.FormDesigner.Model, ((FormDesignerPart)this.FormDesigner).GetSettingsProperties<WebPanelDesignerSettings>().SectionClass);
                    break;
                default:
                    // An unknown property name is treated as an error, and the message includes
                    // the property name and this node's PublicName.
                    throw new WebPanelDesignerException(String.Format("WizardMainNode, property {0} {1}", propertyName, this.PublicName));
            }
            return true;
        }
        // Decides which properties the grid shows. As in GetDefaultValue, any unlisted property
        // name throws rather than defaulting to visible or hidden.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Resolved once, before the switch, whatever property is asked for. It is true only
            // when AfterCompletePanel is set and also resolves to an object in the model.
            bool aux = (this.AfterCompletePanel != null) && (this.AfterCompletePanel.GetObject(this.FormDesigner.Model) != null);
            switch (propertyName)
            {
                case "IconImage":
                case "Collapsible":
                    // IconImage and Collapsible appear only when the root form uses the Custom
                    // wizard generator and the wizard has a non-empty Title.
                    return ((this.FormDesigner.RootNode as WebFormNode).DesignerWizardGenerator == WebFormGenerators_Enum.Custom) && !String.IsNullOrEmpty(Title);
                case "SectionClass":
                    return ((this.FormDesigner.RootNode as WebFormNode).DesignerWizardGenerator == WebFormGenerators_Enum.Custom);
                case "StartCollapsed":
                    // StartCollapsed needs the same conditions as Collapsible, plus Collapsible
                    // itself being true, so it shows only after Collapsible has been switched on.
                    return ((this.FormDesigner.RootNode as WebFormNode).DesignerWizardGenerator == WebFormGenerators_Enum.Custom) && !String.IsNullOrEmpty(Title) && this.Collapsible;
                case "AfterCompletePanelAsNewStep":
                    return aux;
                case "AfterCompletePanelTitle":
                    // The title of the after-complete panel is relevant only when that panel
                    // resolves and is shown as its own step. For example, a resolvable panel with
                    // AfterCompletePanelAsNewStep false hides this property.
                    if (!aux)
                        return false;
                    return this.AfterCompletePanelAsNewStep;
                default:
                    throw new WebPanelDesignerException(String.Format("WizardMainNode, property {0}, {1}", propertyName, this.PublicName));
            }
        }
        // Validation runs in a fixed order, and every error returns false at once, so later checks
        // are skipped. For example, a missing layout reports only the layout error, even when SDT
        // is also null. The two layout warnings do not stop validation.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            KBObjectReference layoutReference = this.ResponsiveLayoutObject;
            // The layout reference can fail in two ways, unset here or unresolvable below; both
            // report the same LAYOUT_NOT_DEFINED error.
            if (layoutReference == null)
            {
                output.Add(new OutputError(Message.LAYOUT_NOT_DEFINED, MessageLevel.Error,
                        new FormDesignerPosition(this)));
                return false;
            }
            KBObject layout = layoutReference.GetObject(this.FormDesigner.Model);
            if (layout == null)
            {
                output.Add(new OutputError(Message.LAYOUT_NOT_DEFINED, MessageLevel.Error,
                        new FormDesignerPosition(this)));
                return false;
            }
            // A resolved object that is not flagged as a layout gives only a warning. The else-if
            // means the wizard layout-type check runs only for objects that are layouts.
            if (!layout.GetPropertyValue<bool>(global::SELDAZO.Packages.K2BCommonProperties.PropertiesConstants.IsLayout))
            {
                output.Add(new OutputError(String.Format(Message.RESPONSIVELAYOUT_OBJECTNOTLAYOUT, layout.Name), MessageLevel.Warning,
                        new FormDesignerPosition(this),
                        new UrlPosition("http://help.example/docs/servlet/hwikibypageid?20802", Message.MORE_INFORMATION)));
            }
            else if (layout.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.WIZARD)
            {
                output.Add(new OutputError(String.Format(Message.LAYOUTTYPE_NOT_WIZARD, layout.Name), MessageLevel.Warning,
                        new FormDesignerPosition(this),
                        new UrlPosition("http://help.example/docs/servlet/hwikibypageid?20802", Message.MORE_INFORMATION)));
            }
            // The SDT property is required, and its error is positioned on the "SDT" property of
            // this node.
            if (this.SDT == null)
            {
                output.Add(new OutputError(Message.WIZARD_ONMODE_COUNT_ERROR, MessageLevel.Error,
                            new FormDesignerPosition(this, "SDT"),
                            new UrlPosition("http://help.example/docs/servlet/wiki?21514", Message.MORE_INFORMATION)));
                return false;
            }
            // The integrated security check runs on the root node, cast as WebFormNode. It is
            // added with no designer position, unlike the errors above.
            if (!IntegratedSecurity.IsValid(this.FormDesigner.RootNode as WebFormNode))
            {
                output.Add(new OutputError(Message.INTEGRATED_SECURITY_NOT_VALID, MessageLevel.Error));
                return false;
            }

            return true;
        }
        // The iterator is lazy: the generator-change command always comes first, and the form
        // designer part's own commands are fetched only when enumeration goes past that first
        // item.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new ChangeDesignerGeneratorCommand(this);
            var layoutCommands = ((FormDesignerPart)this.FormDesigner).GetCommands();
            foreach (IBaseDesignerNodeCommand command in layoutCommands)
            {
                yield return command;
            }
        }

        // True only when a WizardStepsNode child exists and at least one of its WizardStepNode
        // children has IsConditional equal to true. No steps node, or no conditional step, gives
        // false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldContainConditionalStep()
        {
            if (this.GetChildByType<WizardStepsNode>() != null)
            {
                return this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.IsConditional == true);
            }
            return false;
        }

        // Lazily yields the extra variables the current object needs. The multiform part depends
        // on the Multiform property, but the IncreaseStep variable at the end does not.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            KBObject currentObject = this.Model.Get(this.RootObject);

            // In multiform mode, the step is the first child node whose InternalName begins with
            // the current object's name (IndexOf == 0). If that first match is not a
            // WizardStepNode, the cast gives null and nothing is added here.
            if (this.GetPropertyValue<bool>(PropertiesNames.Multiform))
            {
                WizardStepNode currentStep = this.Nodes.FirstOrDefault(w => w.InternalName.IndexOf(currentObject.Name) == 0) as WizardStepNode;
                if (currentStep != null)
                {
                    List<KBObjectReference> toVariables = new List<KBObjectReference>();
                    // Each variable name used by the current object in the step's multiform
                    // content is parsed as an expression in the current object's module.
                    foreach (string variable in currentStep.MultiformContent.GetAllVariableUsedBy(currentObject.Guid))
                    {
                        KBObject objectParent = null;
                        kbObjectVariableExpression replaceParameter = new kbObjectVariableExpression(variable, 0, this.Model, currentObject.Module.DefaultFullyQualifiedName);
                        // Only variables that Helper.GetVariableByReference cannot find are
                        // declared. Their dependency objects become FormVariables named and typed
                        // from each reference.
                        if (Helper.GetVariableByReference(replaceParameter.Variable, replaceParameter.FormObject, replaceParameter.TableColumn, this.Model, out objectParent) == null)
                        {
                            toVariables.AddRange(replaceParameter.GetDependencyObjects());
                            foreach (KBObjectReference objref in toVariables)
                            {
                                // A reference to the current object named WizardSubfilter is
                                // skipped, so that name is never declared from here.
                                if ((objref.SameObject(currentObject.Guid)) && (objref.Name.Equals("WizardSubfilter")))
                                    continue;
                                yield return new FormVariable(objref.Name, objref.Type);
                            }
                        }
                    }
                }

            }
            // The Boolean IncreaseStep_ variable is yielded only when IncreaseStep reports itself
            // as a design-time object. LoadStepMethodToCall assigns to the variable behind
            // "IncreaseStep" when conditional steps exist.
            if (IncreaseStep.IsDesignTimeObject())
                yield return new FormVariable("IncreaseStep_" + this.InternalName, KBObject.GetTypeFromClassName("Boolean", this.Model));
        }

        // Appends the code that loads the current step to sb. With a conditional step, the code
        // first sets the IncreaseStep variable and then calls LoadConditionalStepControler;
        // otherwise it calls LoadStep directly.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (this.ShouldContainConditionalStep())
            {
                // The bool is formatted with its default ToString, so increaseStep = true writes
                // "True" after the variable reference returned by
                // GetGxVarReference("IncreaseStep"). The assignment must come before the Do line
                // so the controller can read the direction.
                sb.AppendLine(String.Format("&{0} = {1}", GetGxVarReference("IncreaseStep"), increaseStep));
                sb.AppendLine(" Do " + this.GetGxMethodReference("LoadConditionalStepControler"));
            }
            else
            {
                // Without any conditional step, no IncreaseStep assignment is written, and the
                // direction passed in is not used.
                sb.AppendLine("Do " + this.GetGxMethodReference("LoadStep"));
            }
        }
    }
}
