/*
 * Defines the wizard designer node: its attributes declare the wizard's methods, controls and
 * variables, each generated name built around the {InternalName} token. At data initialization it
 * passes only those declared methods that have on-ready control events to the dynamic-method
 * generator. Before code generation it adds table-row and divider-cell markup around the form's
 * responsive container, but only for a markup-based layout template with responsive layout on and
 * at least one child step that has a condition. Both that condition test and the condition default
 * build the child step nodes anew on every call.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.WWHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils.Helpers;
using Artech.Architecture.Common.Interop.Services;
using Artech.Udm.Framework;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each method, control and variable name template embeds {InternalName}, so the names
    // generated for one wizard differ from those of another wizard node that has a different
    // internal name.
    [NodeDefinition("WizardMain", false, "Wizard_main", InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("Cancel", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'Next({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "'U_WizardNext'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("FinishSub", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "'FinishSub({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'", true)]
    [ControlDef("Previous", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "Previous_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "Next_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "Cancel_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "Finish_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "Description_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "TableMainWizard_{InternalName}", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "K2BWizardStepsUC_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "StepComponent_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Public, "StepNumber_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Public, "WizardSDT_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Public, "Step_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Public, "Steps_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Public, "IncreaseStep_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Public, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Public, "IsValid_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Public, "IsFinish_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Public, "Index_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Public, "WizardStep_{InternalName}", true)]
    public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, IMethodsGenerator, ICardComponent
    {
        #region IAbstractControl Members

        public override bool NoRenderEnabled
        {
            // Constant true: no node state or form setting is consulted.
            get { return true; }
        }

        #endregion IAbstractControl Members

        #region Methods

        void IAbstractWebFormGenerator.AddDataInitialization(AbstractFormGenerator.WebFormGeneratorTemplate formTemplate)
        {
            // Filters the declared methods down to those flagged with on-ready control events and
            // hands that subset on. When no method is flagged, an empty list is passed rather than
            // skipping the call.
            AddOnReadyDynamicMethods(formTemplate, this.Methods.FindAll(delegate(MethodDefAttribute m)
            {
                return m.HasOnReadyControlEvents;
            }));
        }

        // These generator hooks have empty bodies, so the node adds nothing at these stages and
        // only data initialization and BeforeGenerateCode do work.
        void IAbstractWebFormGenerator.BeforeShowingControls(AbstractFormGenerator.WebFormGeneratorTemplate formTemplate) { }

        void IAbstractWebFormGenerator.BeforePlaceControls(AbstractFormGenerator.WebFormGeneratorTemplate formTemplate) { }

        void IAbstractWebFormGenerator.BeforePlaceForm(AbstractFormGenerator.WebFormGeneratorTemplate formTemplate) { }

        void IAbstractWebFormGenerator.BeforeDataInitialization(AbstractFormGenerator.WebFormGeneratorTemplate formTemplate) { }

        void IAbstractWebFormGenerator.BeforeSDTControlsLoad(AbstractFormGenerator.WebFormGeneratorTemplate formTemplate) { }

        void IAbstractWebFormGenerator.BeforeRenderCode(AbstractFormGenerator.WebFormGeneratorTemplate formTemplate) { }

        void IAbstractWebFormGenerator.BeforeRefreshCall(AbstractFormGenerator.WebFormGeneratorTemplate formTemplate) { }

        #endregion Methods

        // The svapp argument is ignored. Builds the step nodes whose parent is this wizard and
        // returns a boxed bool: true if any step has a condition, and false when there are no
        // steps.
        protected virtual object GetWizardMainConditionDefault(SDTAttributesAndVariablesAttribute svapp)
        {
            var steps = DesignSurface.CreateNodeInstances<WizardStepNode>(a => a.ParentNode == this);
            var hasWizardsCondition = steps.Exists(w => w.HasCondition);
            return hasWizardsCondition;
        }

        public bool HasConditionWizard
        {
            // Recomputed on every read by creating the child step instances again, so repeated
            // reads within one generation pass rebuild the list each time.
            get
            {
                var steps = DesignSurface.CreateNodeInstances<WizardStepNode>(a => a.ParentNode == this);
                return steps.Exists(w => w.HasCondition);
            }
        }

        #region IAbstractWebFormGenerator members

        void IAbstractWebFormGenerator.BeforeGenerateCode(Jalnora.SELDAZO.ObjectDesigner.WebForms.WebFormGenerator.WebFormGeneratorTemplate formTemplate)
        {
            // The template comes from the owning web form's responsive layout object, not from the
            // formTemplate argument, which is only consulted for its IsResponsiveV3 flag.
            var wizardStepGenerator = this.Node<WebFormNode>().ResponsiveLayoutObject.GetWebFormGeneratorTemplate();

            // The `as` cast yields null for any other template type, so non-markup templates and
            // wizards with no conditional step leave the form untouched.
            if ((wizardStepGenerator as Jalnora.SELDAZO.ObjectDesigner.WebForms.AssetML.WebFormGeneratorMLTemplate) != null && HasConditionWizard)
            {
                var generatorMLTemplate = wizardStepGenerator as Jalnora.SELDAZO.ObjectDesigner.WebForms.AssetML.WebFormGeneratorMLTemplate;
                // Without responsive layout the markup-based template is still found, but no
                // markup is added.
                if (this.Node<WebFormNode>().ResponsiveLayoutEnabled)
                {
                    var tableContainerNode = this.Node<WebFormNode>().ResponsiveTableContainerNode;
                    // V3 and older layouts place the divider cell differently. In V3 the cell goes
                    // after the step main div's controls include, and the row wraps the
                    // K2BIncludes form markup. Otherwise the row and the cell are both added at
                    // the K2BIncludes form position, followed by the closing row.
                    if (formTemplate.IsResponsiveV3)
                    {
                        generatorMLTemplate.AddMarkup(tableContainerNode, PlaceHolder.Form, "K2BIncludes", "<TR>");
                        generatorMLTemplate.AddMarkupAfter(tableContainerNode, PlaceHolder.Form, "K2BIncludes", "</TR>");
                        // The include key is "DIV" plus the control name that the container
                        // resolves for the step main div id. {DIV_ZINDEX} stays a literal token
                        // inside the cell's class string.
                        generatorMLTemplate.AddMarkupAfter(tableContainerNode, PlaceHolder.ControlsInclude, "DIV" + tableContainerNode.GetControlNameFromId("ResponsiveTable_WizardStep_MainDiv"), "<TD class=\"K2BColDivider{DIV_ZINDEX}\">&nbsp;</TD>");
                        
                    }
                    else
                    {
                        generatorMLTemplate.AddMarkup(tableContainerNode, PlaceHolder.Form, "K2BIncludes", "<TR>");
                        // Added after the opening row on the same placeholder and key, so the
                        // divider cell's place depends on this call coming second.
                        generatorMLTemplate.AddMarkup(tableContainerNode, PlaceHolder.Form, "K2BIncludes", "<TD class=\"K2BColDivider{DIV_ZINDEX}\">&nbsp;</TD>");
                        generatorMLTemplate.AddMarkupAfter(tableContainerNode, PlaceHolder.Form, "K2BIncludes", "</TR>");
                    }
                }
            }
        }

        #endregion

        // Returns a new list on each access. Its nine names are the same as the nine ControlDef
        // names declared on this class.
        List<string> UsedControlNames
        {
            get
            {
                return new List<string>()
                {
                    "Previous",
                    "Next",
                    "K2BWizardStepsUC",
                    "WizardStepComponent",
                    "ResponsiveTable_ContainerNode",
                    "TableMainWizard",
                    "Cancel",
                    "Finish",
                    "Description"
                };
            }
        }

        internal bool UseResponsiveLayout
        {
            get
            {
                // Returns false as soon as the web form has responsive layout disabled, without
                // reading the layout controls.
                if (!this.Node<WebFormNode>().ResponsiveLayoutEnabled)
                {
                    return false;
                }
                else
                {
                    // Each key is a layout XML element and must carry a controlName attribute,
                    // because its value is read for every entry.
                    Dictionary<XmlNode, bool> dict = this.Node<WebFormNode>().ResponsiveLayoutObject.LayoutObjectControls;
                    // True only if every layout control is either one of the wizard's own control
                    // names or has its flag set. For example, {Next:false, Other:true} gives true,
                    // while {Other:false} gives false. An empty dictionary gives true, since All
                    // holds vacuously.
                    return dict.All(n =>
                        UsedControlNames.Any(cn => cn == n.Key.Attributes["controlName"].Value) || n.Value == true
                    );
                }
            }
        }

        public bool CardServices_SupportsViewMode()
        {
            // Constant true: view mode support does not depend on the wizard's steps or layout.
            return true;
        }
    }
}
