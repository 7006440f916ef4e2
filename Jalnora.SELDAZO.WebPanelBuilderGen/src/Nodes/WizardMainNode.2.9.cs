/*
 * Defines the root node of a wizard in a web panel designer. The class attributes declare the
 * variables, controls, events and subroutines the node adds to the generated panel, each with a
 * logical key and a name template containing {InternalName}. The methods fill in defaults for
 * properties that are loaded on demand, and decide which properties the property grid shows, based
 * on the parent form's generator, the title, the collapsible flag and the after-complete panel.
 * Validation checks the responsive layout object, the SDT and the app name in a fixed order. The
 * node also emits the form variables and writes the code that loads a step.
 * ShouldContainConditionalStep is consulted both when declaring variables and when writing
 * step-loading code, so the two stay consistent about the IncreaseStep variable.
 */
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Explorer;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using SELDAZO.Packages;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils;
using LanviRa.Utils.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using System.Runtime.CompilerServices;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, ControlDef and MethodDef pairs a logical key with a name template; the
    // trailing true is passed to every definition here. The keys, such as "LoadStep",
    // "IncreaseStep" and "LoadConditionalStepControler", are what the methods below pass to
    // GetVariableNameCalculated and GetPropertyValueCalculated, so renaming a key here means
    // updating those calls.
    [NodeDefinition("WizardMain",
        false,
        "LanviRa.Resources.Icons, Wizard_Main",
        typeof(global::LanviRa.Resources.Icons),
        InternalNameVisible = false,
        InternalNameDescription = "Wizard")]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Local, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Local, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Local, "Index_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Local, "Step_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Local, "IncreaseStep_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Local, "IsWizardStepAvailable_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "TextBlock_Title_{InternalName}", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Local, "IsFinish_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.Local, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "Icon_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "StepComponent_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "Previous_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "Finish_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "Cancel_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "Next_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "Description_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Local, "WizardSDT_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Container, ControlVisibilityType_Enum.Local, "TableMainWizard_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Local, "IsValid_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Local, "Steps_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Local, "WizardData_{InternalName}", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "K2BWizardStepsUC_{InternalName}", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "CollapsibleImage_{InternalName}", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
    public partial class WizardMainNode : BaseDesignerNode,
        IAbstractWebFormGenerator,
        INodeGetDefaultValue,
        IGetCommands,
        IVariablesGenerator,
        IMethodsGenerator,
        INodeIsVisibleProperty,
        IDynamicMethodsGenerator,
        ICardComponent
    {

        // This method never returns false. Each known property name sets value and returns true,
        // and any other name throws, so callers must only ask for the four names handled here.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveLayoutObject":
                    // ResponsiveLayoutObject, like IconImage, is read straight from the web panel
                    // designer settings.
                    value = GetWebPanelDesignerSettings().ResponsiveLayoutObject;
                    return true;
                case "AfterCompletePanelTitle":
                    // The null-conditional yields null when no panel is referenced, and the as
                    // cast yields null when the reference resolves to something other than a
                    // WebPanel; both lead to the null branch.
                    WebPanel afterCompletePanel = AfterCompletePanel?.Get(Model) as WebPanel;
                    if (afterCompletePanel is null)
                    {
                        // A missing panel still counts as handled: value is null and the method
                        // reports success.
                        value = null;
                        return true;
                    }
                    // The default title is the panel's TemplateName, not its Name.
                    value = afterCompletePanel.TemplateName;
                    return true;
                case "SectionClass":
                    // The settings hold the section class value, which is wrapped in a ClassType
                    // bound to the current Model before it is returned.
                    value = new ClassType(Model, GetWebPanelDesignerSettings().SectionClass);
                    return true;
                case "IconImage":
                    value = GetWebPanelDesignerSettings().IconImage;
                    return true;
            }
            // Reaching this line means the property name has no dynamic default here; the message
            // names both the property and this node.
            throw new WebPanelDesignerException(string.Format("'{0}' is not a dynamic-loadeable property of {1}: ", propertyName, this));
        }

        // This method also throws for names it does not list. isVisible is evaluated before the
        // switch for every call, so the after-complete panel reference is resolved against Model
        // even when an unrelated property is asked about.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool isVisible = (this.AfterCompletePanel != null && this.AfterCompletePanel.Get(Model) != null);
            switch (propertyName)
            {
                case "AfterCompletePanelAsNewStep":
                    // The choice to show the panel as a new step only appears once the panel
                    // reference resolves to an object.
                    return isVisible;
                case "AfterCompletePanelTitle":
                    // The title appears only when the panel exists and AfterCompletePanelAsNewStep
                    // is on. Turning that flag off hides the title again, but any value already
                    // stored is left unchanged.
                    return isVisible && this.AfterCompletePanelAsNewStep;
                case "SectionClass":
                    // The parent found by GetParent must be a WebFormNode; the as cast gives null
                    // otherwise, and reading Generator then fails.
                    return (this.GetParent<BaseDesignerNode>() as WebFormNode).Generator == WebFormGenerators_Enum.Standard;
                case "IconImage":
                case "Collapsible":
                    // IconImage and Collapsible share this case: both need the Standard generator
                    // and a non-empty Title.
                    return (this.GetParent<BaseDesignerNode>() as WebFormNode).Generator == WebFormGenerators_Enum.Standard && !string.IsNullOrEmpty(this.Title);
                case "StartCollapsed":
                    // StartCollapsed adds Collapsible to the rule above. Clearing Title therefore
                    // hides Collapsible and StartCollapsed together.
                    return (this.GetParent<BaseDesignerNode>() as WebFormNode).Generator == WebFormGenerators_Enum.Standard && !string.IsNullOrEmpty(this.Title) && this.Collapsible;
            }
            throw new WebPanelDesignerException(string.Format("'{0}' is not a conditional property of {1}: ", propertyName, this));
        }

        // Errors return false at once, while the two layout problems are only warnings and
        // validation carries on. Checks run in this order: layout reference, resolved layout
        // object, layout kind, SDT, app name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            // A null reference and a reference that no longer resolves (next check) produce the
            // same NotFound error at this node's position.
            KBObjectReference responsiveLayoutObject = this.ResponsiveLayoutObject;
            if (responsiveLayoutObject == null)
            {
                output.Write(new OutputError(Strings.UI_Panel_ResponsiveLayoutObject_NotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            KBObject objResponsive = responsiveLayoutObject.Get(Model);
            if (objResponsive == null)
            {
                output.Write(new OutputError(Strings.UI_Panel_ResponsiveLayoutObject_NotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            // An object not flagged as a layout gets the NotResponsible warning; the wizard-type
            // check below runs only for objects that are layouts.
            if (!objResponsive.GetPropertyValue<bool>(global::SELDAZO.Packages.K2BCommonProperties.PropertiesConstants.IsLayout))
            {
                output.Write(new OutputError(string.Format(Strings.UI_Panel_ResponsiveLayoutObject_NotResponsible, objResponsive.Name), MessageLevel.Warning, new IPosition[] {
                    new FormDesignerPosition(this),
                    new  UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", LanviRa.Resources.Resources.Package_Wiki_Help)
                }));
            }
            else if (objResponsive.GetPropertyValue<global::LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") != global::LanviRa.Utils.Constants.LayoutType_Enum.Wizard)
            {
                output.Write(new OutputError(string.Format(Strings.UI_Panel_ResponsiveLayoutObject_NotWizardType, objResponsive.Name), MessageLevel.Warning, new IPosition[] {
                    new FormDesignerPosition(this),
                    new  UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", LanviRa.Resources.Resources.Package_Wiki_Help)
                }));
            }

            // The SDT error points at the "SDT" property of this node, so the designer can select
            // that field. The check has to pass because GetVariables builds the WizardSDT variable
            // type from SDT.
            if (SDT == null)
            {
                output.Write(new OutputError(Strings.SDTRequired, MessageLevel.Error, new IPosition[] {
                    new FormDesignerPosition(this, "SDT"),
                    new  UrlPosition("http://wiki.example/servlet/wiki?21514", LanviRa.Resources.Resources.Package_Wiki_Help)
                }));
                return false;
            }

            // The app-name check is the licence gate: a null, empty or whitespace-only
            // LanviRaAppName fails validation with a licence error, and nothing after it runs.
            if (!(GetWebPanelDesignerSettings().LanviRaAppName is not null && !string.IsNullOrWhiteSpace(GetWebPanelDesignerSettings().LanviRaAppName)))
            {
                // Unlike the other errors, this one is written with no position.
                output.Write(new OutputError(Strings.ValidationError_License, MessageLevel.Error));
                return false;
            }
            return true;
        }

        // This is an iterator that yields nothing, so the node contributes no commands.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield break;
		}

        // Returns false when there is no WizardStepsNode child. Otherwise it returns true if any
        // WizardStepNode from GetChildrenByType has ConditionalEvaluation set; an empty step list
        // gives false through Any.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldContainConditionalStep()
        {
            // GetChildByType is called again on the next line; both calls must find the same child
            // for the result to be meaningful.
            if (this.GetChildByType<WizardStepsNode>() == null)
                return false;

            return this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.ConditionalEvaluation);
        }

        // The iterator is lazy. SDT, Collapsible and the step tree are read only when the caller
        // enumerates, so the variable list reflects the node's state at that moment.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            // The WizardSDT variable is typed as the SDT bound to Model, which relies on
            // validation having required a non-null SDT.
            yield return new FormVariable()
            {
                Name = this.GetVariableNameCalculated(Constants.CW_WizardSDT),
                Description = Constants.WizardMain_WizardSDT_Description,
                Type = new ClassType(Model, SDT),
                ShortDescription = Constants.WizardMain_Singleton_ShortDescription
            };

            // IsValidWizard is a plain Boolean that shares the singleton short description with
            // WizardSDT.
            yield return new FormVariable()
            {
                Name = this.GetVariableNameCalculated(Constants.CW_IsValidWizard),
                Description = Constants.WizardMain_IsValidWizard_Description,
                Type = BasicType.Boolean,
                ShortDescription = Constants.WizardMain_Singleton_ShortDescription
            };

            // Steps and WizardData both use the extended Character domain and are given an empty
            // short description.
            yield return new FormVariable()
            {
                Name = this.GetVariableNameCalculated(CW_Steps),
                Description = Constants.WizardMain_Steps_Description,
                Type = DomainTypes.TypeExtended.Character,
                ShortDescription = String.Empty
            };

            yield return new FormVariable()
            {
                Name = this.GetVariableNameCalculated(CW_WizardData),
                Description = Constants.WizardMain_ExtraParameter_Description,
                Type = DomainTypes.TypeExtended.Character,
                ShortDescription = String.Empty
            };

            // IncreaseStep is declared for collapsible wizards and whenever a conditional step
            // exists, since LoadStepMethodToCall assigns it then.
            if (Collapsible || ShouldContainConditionalStep())
            {
                // Yielded at most once. A collapsible wizard with no conditional steps still
                // declares this variable even though LoadStepMethodToCall will not assign it.
                yield return new FormVariable()
                {
                    Name = this.GetVariableNameCalculated(Constants.CW_IncreaseStep),
                    Description = Constants.WizardMain_IncreaseStep_Description,
                    Type = BasicType.Boolean,
                    ShortDescription = Constants.WizardMain_CollapsibleVars_ShortDescription
                };
            }
        }

        // Appends code to sb that loads the current step. With conditional steps it emits two
        // lines: an assignment of increaseStep to the IncreaseStep variable, then a Do of the
        // conditional-step controller subroutine. Otherwise it emits one Do of LoadStep, and
        // increaseStep is ignored.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (ShouldContainConditionalStep())
            {
                // The bool is interpolated through ToString, so true is written as "True" and
                // false as "False". For example, with increaseStep true the first line reads
                // &<calculated IncreaseStep name> = True.
                sb.AppendLine($"&{this.GetVariableNameCalculated("IncreaseStep")} = {increaseStep}");
                // The key passed here must match the MethodDef key exactly as it is spelled in the
                // attribute list, or the subroutine name will not resolve.
                sb.AppendLine($" Do {GetPropertyValueCalculated("LoadConditionalStepControler")}");
            }
            else
                sb.AppendLine($"Do {GetPropertyValueCalculated("LoadStep")}");
        }
    }
}
