/*
 * Defines a wizard node for a visual web panel designer. Its attributes declare the controls,
 * variables and methods that the node contributes. Explicit interface members supply generated
 * form content: images for the controls, typed variables, and a method list that is rebuilt on
 * each read. ShouldContainConditionalStep decides whether the extra conditional-step variables,
 * the Steps_PreLoad dynamic method and the conditional flags on some method definitions are
 * produced. Visibility, enablement and the MakeMainWizard command all follow one rule: no main
 * wizard is set in the model, or the main wizard's key equals this node's Key.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Architecture.Common.Collections;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Actions;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.Genexus.Common.Output.Wiki;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Architecture.Common.HyperLinks;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name pattern in these attributes carries the {InternalName} placeholder, for example
    // Next_{InternalName} and 'GoToStep({InternalName})'. Entries marked
    // MethodVisibilityType_Enum.User are the U_ subroutines, such as U_LoadStep, U_BeforeComplete
    // and U_WizardNext, alongside the node's own Visible methods.
    [NodeDefinition("WizardMain", false,
                    "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons),
                    InternalNameVisible = false,
                    InternalNameDescription = "Wizard")]
    #region Attributes

    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "TableMainWizard_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Actions, ControlVisibilityType_Enum.Visible, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Actions, ControlVisibilityType_Enum.Visible, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Actions, ControlVisibilityType_Enum.Visible, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Actions, ControlVisibilityType_Enum.Visible, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Actions, ControlVisibilityType_Enum.Visible, "CollapsibleImage_{InternalName}", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "CollapsibleImage_{InternalName}.Click", true)]
    [ControlDef("Icon", ControlType_Enum.Actions, ControlVisibilityType_Enum.Visible, "Icon_{InternalName}", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'ToggleCollapsibleSection({InternalName})'", true)]
    [ControlDef("Description", ControlType_Enum.Actions, ControlVisibilityType_Enum.Visible, "Description_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Actions, ControlVisibilityType_Enum.Visible, "Cancel_{InternalName}", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Cancel({InternalName})'", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Visible, "Index_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Visible, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Visible, "StepNumber_{InternalName}", true)]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'GoToStep({InternalName})'", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Visible, "Step_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Visible, "WizardData_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Visible, "IsValid_{InternalName}", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Finish({InternalName})'", true)]
    [ControlDef("Finish", ControlType_Enum.Actions, ControlVisibilityType_Enum.Visible, "Finish_{InternalName}", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Next({InternalName})'", true)]
    [ControlDef("Next", ControlType_Enum.Actions, ControlVisibilityType_Enum.Visible, "Next_{InternalName}", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Previous({InternalName})'", true)]
    [ControlDef("Previous", ControlType_Enum.Actions, ControlVisibilityType_Enum.Visible, "Previous_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Actions, ControlVisibilityType_Enum.Visible, "StepComponent_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Actions, ControlVisibilityType_Enum.Visible, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Visible, "IncreaseStep_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Visible, "Steps_{InternalName}", true)]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'LoadStep({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'DoPrevious({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_InitializeWizardSDT({InternalName})'", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Visible, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Visible, "IsFinish_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Visible, "IsWizardStepAvailable_{InternalName}", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardNext'", true)]
    #endregion
    public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator,
                                                    IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        #region IAbstractWebFormGenerator

        #region Control definition

        // Explicit implementation that delegates to GetControls, so each read of the property
        // builds and returns a new sequence instead of a cached one.
        IEnumerable<FormControl> IAbstractWebFormGenerator.Controls
            {
                get { return GetControls(); }
            }

        private IEnumerable<FormControl> GetControls()
        {
            // Each AddImage pairs a declared control name with an image path under Table/Cell or
            // Table/Container, and Build must come last to turn the chain into the returned
            // controls. Eleven controls get an image here. Declared controls such as Cancel,
            // WizardStepComponent, SELDAZOWizardStepsUC and ResponsiveTable_ContainerNode are not
            // given one.
            return new WebControlGenerator(this)
                .AddImage(C.TitleCell, "Table/Cell/SELDAZOWizard/Main/Title")
                .AddImage(C.Description, "Table/Cell/SELDAZOWizard/Main/Description")
                .AddImage(C.Next, "Table/Cell/SELDAZOWizard/Main/Next")
                .AddImage(C.Finish, "Table/Cell/SELDAZOWizard/Main/Finish")
                .AddImage(C.Previous, "Table/Cell/SELDAZOWizard/Main/Previous")
                .AddImage(C.TableMainWizard, "Table/Container/SELDAZOWizard/Main/TableMain")
                .AddImage(C.Icon, "Table/Cell/SELDAZOWizard/Main/Icon")
                .AddImage(C.CollapsibleImage, "Table/Cell/SELDAZOWizard/Main/CollapsibleImage")
                .AddImage(C.CollapsibleImageContainer, "Table/Cell/SELDAZOWizard/Main/CollapsibleImageContainer")
                .AddImage(C.TitleContainerTable, "Table/Container/SELDAZOWizard/Main/ContainerTable")
                .AddImage(C.TitleTextblock, "Table/Cell/SELDAZOWizard/Main/Title/Label")

                .Build();
        }

        #endregion

        #region Variables

        // Iterator method, so nothing runs until a caller enumerates it, and the SDT lookups
        // happen only if enumeration gets that far. Seven variables are always yielded.
        // IncreaseStep, IsWizardStepAvailable and AuxIndex follow only when
        // ShouldContainConditionalStep is true, giving ten in that case.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varsPart)
        {
            // The same local is reassigned after each yield; the earlier object has already been
            // handed out, so every FormVariable wraps its own Variable created on varsPart.
            Variable variable = new Variable(varsPart);
            variable.Type = eDBType.Boolean;
            yield return new FormVariable(variable, "IsFinish");

            variable = new Variable(varsPart);
            variable.Type = eDBType.NUMERIC;
            // WizardStep and StepNumber are plain NUMERIC variables. WizardData is LONGVARCHAR and
            // IsValidWizard is Boolean; only the three SDT-based variables below take their type
            // from KB objects.
            yield return new FormVariable(variable, "WizardStep");

            variable = new Variable(varsPart);
            variable.Type = eDBType.NUMERIC;
            yield return new FormVariable(variable, "StepNumber");

            variable = new Variable(varsPart);
            variable.Type = eDBType.LONGVARCHAR;
            yield return new FormVariable(variable, "WizardData");

            variable = new Variable(varsPart);
            variable.Type = eDBType.Boolean;
            yield return new FormVariable(variable, "IsValidWizard");

            variable = new Variable(varsPart);
            // WizardSDT is typed from the SDT resolved through GetKBObject on the model. Steps and
            // Step use the SELDAZOWizardSteps SDT looked up by name.
            Jalnora.Genexus.Common.Objects.SDT sdtWizard = SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            // The as cast gives null instead of throwing when GetKBObject returns something other
            // than an SDT, and that value is passed to DefineVariableOnSDT unchanged.
            CommonHelpers.DefineVariableOnSDT(variable, sdtWizard);
            yield return new FormVariable(variable, "WizardSDT");

            variable = new Variable(varsPart);
            // The SELDAZOWizardSteps lookup is done once and the result is reused for both Steps
            // and Step, so the two variables always come from the same SDT instance.
            Jalnora.Genexus.Common.Objects.SDT wizardSDT = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
            CommonHelpers.DefineVariableOnSDT(variable, wizardSDT);
            yield return new FormVariable(variable, "Steps");

            variable = new Variable(varsPart);
            // Step is typed on the SELDAZOWizardStepsItem level of the same SDT as Steps, so it
            // holds one item of that collection.
            CommonHelpers.DefineVariableOnSDTLevel(variable, wizardSDT, "SELDAZOWizardStepsItem");
            yield return new FormVariable(variable, "Step");

            // yield break ends the sequence here, so without the conditional step the caller
            // receives exactly the seven variables above. The same predicate also gates the
            // Steps_PreLoad dynamic method and is passed to LoadStep and
            // LoadConditionalStepController.
            if (!ShouldContainConditionalStep())
                yield break;

            variable = new Variable(varsPart);
            variable.Type = eDBType.Boolean;
            yield return new FormVariable(variable, "IncreaseStep");

            variable = new Variable(varsPart);
            variable.Type = eDBType.Boolean;
            yield return new FormVariable(variable, "IsWizardStepAvailable");

            variable = new Variable(varsPart);
            variable.Type = eDBType.NUMERIC;
            yield return new FormVariable(variable, "AuxIndex");
        }

        #endregion

        #region Methods

        // Each of the three interface properties reads MethodsDefinition anew. Because that
        // property builds a fresh list every time, reading Methods, Subroutines and Events
        // constructs three separate sets of method definition objects.
        IEnumerable<MethodPartCode> IMethodsGenerator.Methods
        {
            get { return MethodsDefinition.Where(m => m is MethodPartCode).Select(m => m as MethodPartCode); }
        }

        IEnumerable<MethodCode> IMethodsGenerator.Subroutines
        {
            get { return MethodsDefinition.Where(m => m is MethodCode).Select(m => m as MethodCode); }
        }

        IEnumerable<MethodCode> IMethodsGenerator.Events
        {
            get { return MethodsDefinition.Where(m => m is MethodEvent).Select(m => m as MethodEvent); }
        }

        // Builds the node's method definitions in append order on every read. Entries guarded by
        // ModelContainsMethodDefinition are added only when the model does not already hold a
        // definition of that type, so those types are never duplicated from this node. Example:
        // with a conditional step, TitleClick is left out, and LoadStep and
        // LoadConditionalStepController both receive true.
        List<MethodCode> MethodsDefinition
        {
            get
            {
                var methods = new List<MethodCode>();
                // AfterComplete, JavaScript, InitializeWizardSDT, Collapse and
                // CollapsibleImageClick are the five definitions skipped when the model already
                // has one of their type. All other definitions here are added on every read.
                if (!CommonHelpers.ModelContainsMethodDefinition(Model, typeof(AfterCompleteSubMethodDefinition)))
                    methods.Add(new AfterCompleteSubMethodDefinition(true, false));

                // The same ShouldContainConditionalStep result feeds this constructor, the
                // TitleClick test below and LoadConditionalStepControllerMethodDef, so the three
                // stay consistent within one build of the list.
                methods.Add(new LoadStepMethodDefinition(this.ShouldContainConditionalStep()));

                //TitleClick
                if (!this.ShouldContainConditionalStep())
                    methods.Add(new TitleClickMethodDefinition());

                if (!CommonHelpers.ModelContainsMethodDefinition(Model, typeof(JavaScriptMethodDefinition)))
                    methods.Add(new JavaScriptMethodDefinition());

                if (!CommonHelpers.ModelContainsMethodDefinition(Model, typeof(InitializeWizardSDTSubMethodDef)))
                    methods.Add(new InitializeWizardSDTSubMethodDef(true, false));

                methods.Add(new BeforeCompleteWizardSubMethodDef(true, false));
                methods.Add(new NavigationNextSubMethodDef(true, false));
                methods.Add(new NavigationPreviousSubMethodDef(true, false));
                methods.Add(new CancelMethodDefinition());
                methods.Add(new FinishMethodDefinition());

                if (!CommonHelpers.ModelContainsMethodDefinition(Model, typeof(CollapseMethodDefinition)))
                    methods.Add(new CollapseMethodDefinition());

                methods.Add(new DoNextSubMethodDef());
                methods.Add(new DoPreviousSubMethodDef());
                methods.Add(new GoToStepMethodDefinition());

                // The second argument comes from Helper.IsGlobalWizardNextSubScalated on the
                // model, so the definition depends on model-wide state as well as on this node.
                // GlobalWizardNextMethodDef is then added unconditionally.
                methods.Add(new WizardNextMethodDef(true, Helper.IsGlobalWizardNextSubScalated(Model)));
                methods.Add(new GlobalWizardNextMethodDef());

                if (!CommonHelpers.ModelContainsMethodDefinition(Model, typeof(CollapsibleImageClickMethodDef)))
                    methods.Add(new CollapsibleImageClickMethodDef());

                methods.Add(new LoadConditionalStepControllerMethodDef(this.ShouldContainConditionalStep()));

                return methods;
            }
        }

        #endregion

        #endregion

        // Visible when the model has no main wizard, or when the main wizard's key equals this
        // node's Key. The fragments argument is not read, and GetMainWizard is called a second
        // time only when the first result exists.
        bool INodeIsVisibleProperty.IsVisible(GxPropertiesCollection fragments)
        {
            return !Helper.GetMainWizard(Model).Exists || Helper.GetMainWizard(Model).Equals(this.Key);
        }

        // Uses the same test as IsVisible, so the node is enabled exactly when it is visible.
        bool INodeIsVisibleProperty.IsEnabled(GxPropertiesCollection fragments)
        {
            return !Helper.GetMainWizard(Model).Exists || Helper.GetMainWizard(Model).Equals(this.Key);
        }

        #region INodeGetDefaultValue

        object INodeGetDefaultValue.GetDefaultValue(Key key, PropertyDescriptorBase propertyDescriptorBase)
        {
            // Only NodeSubTypeKey has a default here, NodeSubTypes.Visible. Every other key yields
            // null.
            if (key.Equals(Keys.NodeSubTypeKey))
            {
                return NodeSubTypes.Visible;
            }

            return null;
        }
        #endregion

        #region IGetCommands Members

        // Offers MakeMainWizard when no main wizard is set, or when this node is the main
        // wizard. When another node is main, no command is yielded at all.
        IEnumerable<Jalnora.Architecture.UI.Framework.Services.Command> IGetCommands.GetCommands(Type commandsHandlerType)
        {
            // This is the same condition used by IsVisible and IsEnabled, so the command is
            // offered exactly when the node is visible and enabled. commandsHandlerType is not
            // consulted.
            if (!Helper.GetMainWizard(Model).Exists ||
                Helper.GetMainWizard(Model).Equals(this.Key))
                yield return MakeMainWizard;
        }

        #endregion

        #region GetControlDef
        // Returns three parameters in fixed order for Icon and CollapsibleImage:
        // ImageBlobExpression, Src, then Visible. Any other name returns null. A null name throws,
        // because Equals is called on it.
        string[] ICardComponent.GetControlDef(string name)
        {
            if (name.Equals(C.Icon))
                return new string[] { GetParameter(C.Icon, "ImageBlobExpression"), GetParameter(C.Icon, "Src"), GetParameter(C.Icon, "Visible") };
            if (name.Equals(C.CollapsibleImage))
                return new string[] { GetParameter(C.CollapsibleImage, "ImageBlobExpression"), GetParameter(C.CollapsibleImage, "Src"), GetParameter(C.CollapsibleImage, "Visible") };
            return null;
        }
        #endregion
        #region IDynamicMethodsGenerator
        // Yields at most one method, the Steps_PreLoad event on FormDesignerPart, and only when
        // the conditional step applies. Otherwise the sequence is empty.
        IEnumerable<MethodInstance> IDynamicMethodsGenerator.GetDynamicMethods()
        {
            if (this.ShouldContainConditionalStep())
                yield return new MethodInstance(FormDesignerPart, new PCMethod("Steps_PreLoad"), MethodVisibilityType_Enum.Event);
        }
        #endregion
    }

}
