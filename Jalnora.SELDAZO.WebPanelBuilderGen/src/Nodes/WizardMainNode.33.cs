/*
 * Defines the designer node for a wizard in the web panel builder. The class attributes register
 * the controls, variables, events and subroutines whose generated names embed the node's
 * InternalName. The class body supplies property defaults, property visibility, validation,
 * context commands, extra form variables and a helper that writes step-loading code.
 * GetDefaultValue draws most defaults from the part's WebPanelDesignerSettings, while
 * IsVisibleProperty and GetVariables read the node's current Collapsible, Title and
 * AfterCompletePanel values. ShouldContainConditionalStep is shared: it decides both whether the
 * conditional-step variable is declared and whether LoadStepMethodToCall writes the plain LoadStep
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils.Constants;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using SELDAZO.Packages;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SpecialFeatures;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.ResponsiveTable;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Constants;
using System.Drawing.Design;
using Jalnora.SELDAZO.ObjectDesigner.Synchronization;
using LanviRa.Generators;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node as "WizardMain" with the Wizard_Main icon from the Icons resource, hiding
    // its internal name and describing it as "Wizard". In every control, variable and method
    // pattern below, the {InternalName} placeholder is the node's internal name, so two wizard
    // nodes with different internal names get distinct generated names.
    [NodeDefinition("WizardMain",
                    false,
                    "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons),
                    InternalNameVisible = false,
                    InternalNameDescription="Wizard")]

    #region Methods
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.AccessedByWebDesignerNode, "CollapsibleImage_{InternalName}.Click")]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.AccessedByWebDesignerNode, "TextBlock_Title_{InternalName}.Click")]
    #endregion Methods

    #region Controls
    [ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.AccessedByWebDesignerNode, "Icon_{InternalName}")]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.AccessedByWebDesignerNode, "CollapsibleImageContainer_{InternalName}")]
    [ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.AccessedByWebDesignerNode, "CollapsibleImage_{InternalName}")]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.AccessedByWebDesignerNode, "IncreaseStep_{InternalName}")]
    [ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.AccessedByWebDesignerNode, "TitleCell_Title_{InternalName}")]
    [ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.AccessedByWebDesignerNode, "TitleContainerTable_{InternalName}")]
    [ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.AccessedByWebDesignerNode, "Previous_{InternalName}")]
    [ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.AccessedByWebDesignerNode, "Finish_{InternalName}")]
    [ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.AccessedByWebDesignerNode, "StepComponent_{InternalName}")]
    [ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.AccessedByWebDesignerNode, "Description_{InternalName}")]
    [ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.AccessedByWebDesignerNode, "Cancel_{InternalName}")]
    [ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.AccessedByWebDesignerNode, "Next_{InternalName}")]
    #endregion Controls

    #region Variables
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.AccessedByWebDesignerNode, "WizardSDT_{InternalName}")]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.AccessedByWebDesignerNode, "IsValid_{InternalName}")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.AccessedByWebDesignerNode, "ResponsiveTable_MainAttributes_{InternalName}")]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.AccessedByWebDesignerNode, "TableMainWizard_{InternalName}")]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.AccessedByWebDesignerNode, "WizardStep_{InternalName}")]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.AccessedByWebDesignerNode, "StepNumber_{InternalName}")]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.AccessedByWebDesignerNode, "Index_{InternalName}")]
    [VariableDef("Step", VariableVisibilityType_Enum.AccessedByWebDesignerNode, "Step_{InternalName}")]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.AccessedByWebDesignerNode, "IsWizardStepAvailable_{InternalName}")]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.AccessedByWebDesignerNode, "IsFinish_{InternalName}")]
    [ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.AccessedByWebDesignerNode, "TextBlock_Title_{InternalName}")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.AccessedByWebDesignerNode, "WizardData_{InternalName}")]
    [VariableDef("Steps", VariableVisibilityType_Enum.AccessedByWebDesignerNode, "Steps_{InternalName}")]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.AccessedByWebDesignerNode, "SELDAZOWizardStepsUC_{InternalName}")]
    #endregion Variables

    #region Subroutines
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AccessedByGxCode, "'U_LoadStep({InternalName})'")]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.AccessedByWebDesignerNode, "GlobalEvents.SELDAZO_WizardNext")]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AccessedByWebDesignerNode, "'LoadStep({InternalName})'")]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AccessedByWebDesignerNode, "'ToggleCollapsibleSection({InternalName})'")]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AccessedByGxCode, "'U_WizardNext'")]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AccessedByWebDesignerNode, "'GoToStep({InternalName})'")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AccessedByGxCode, "'U_AfterComplete({InternalName})'")]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AccessedByWebDesignerNode, "'DoPrevious({InternalName})'")]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AccessedByGxCode, "'U_BeforeComplete({InternalName})'")]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AccessedByWebDesignerNode, "'DoNext({InternalName})'")]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.AccessedByWebDesignerNode, "'Cancel({InternalName})'")]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AccessedByGxCode, "'U_InitializeWizardSDT({InternalName})'")]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.AccessedByWebDesignerNode, "'Next({InternalName})'")]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.AccessedByWebDesignerNode, "'Previous({InternalName})'")]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.AccessedByWebDesignerNode, "'Finish({InternalName})'")]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AccessedByWebDesignerNode, "'LoadConditionalStepController({InternalName})'")]
    #endregion Subroutines
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
        #region Pblic Methods

        // Returns the default for each property name handled by the switch and always returns true
        // for those names. Any other name throws, so the method never returns false. The method
        // reads settings through base.Part cast to FormDesignerPart, so it relies on the node
        // belonging to a form designer part.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {

            switch (propertyName)
            {
                case "Title":
                    // The Title default is the WizardCaption setting wrapped in a ClassType bound
                    // to the part's KBModel, not the bare caption string.
                    value = new ClassType((KBModel)base.Part.KBModel, (string)((WebPanelDesignerSettings)((FormDesignerPart)base.Part).GetSettingsProperties<WebPanelDesignerSettings>()).WizardCaption);
                    return true;
                case "Description":
                    // Description starts empty rather than null, so string checks on it do not
                    // need a null guard.
                    value = "";
                    return true;
                case "IconImage":
                    value = (string)((WebPanelDesignerSettings)((FormDesignerPart)base.Part).GetSettingsProperties<WebPanelDesignerSettings>()).CardIcon;
                    return true;
                case "Collapsible":
                    value = false;
                    return true;
                case "StartCollapsed":
                    value = false;
                    return true;
                // Both names fall through to the same default, so the layout object and the layout
                // category both start from the ResponsiveLayoutObject setting.
                case "ResponsiveLayoutObject": 
                case "ResponsiveLayoutCategory":
                    value = new ClassType((KBModel)this.KBModel, (string)((WebPanelDesignerSettings)((FormDesignerPart)base.Part).GetSettingsProperties<WebPanelDesignerSettings>()).ResponsiveLayoutObject);
                    return true;
                case "SectionClass":
                    // The SectionClass default depends on Title. An empty Title takes the
                    // SectionClass setting as a ClassType. Otherwise the value is a plain string:
                    // the lowercased Title passed through LastPartAfterDot with "_Wiz" appended.
                    // The two branches therefore yield different value types.
                    if (this.Title.IsNullOrEmpty())
                        value = new ClassType((KBModel)this.KBModel, (string)((WebPanelDesignerSettings)((FormDesignerPart)base.Part).GetSettingsProperties<WebPanelDesignerSettings>()).SectionClass);
                    else
                        value = string.Format("{0}_Wiz", (object)Title.ToLower().LastPartAfterDot());
                    return true;
                case "AfterCompletePanel":
                    value = new ClassType((KBModel)this.KBModel, (string)((WebPanelDesignerSettings)((FormDesignerPart)base.Part).GetSettingsProperties<WebPanelDesignerSettings>()).AfterCompletePanel);
                    return true;
                case "AfterCompletePanelAsNewStep":
                    // No default is set for showing the after-complete panel as a new step, so the
                    // value stays null until the user picks one.
                    value = null;
                    return true;
                case "AfterCompletePanelTitle":
                    // The title default is looked up live from the chosen after-complete panel.
                    // The ClassType is resolved against base.Model, and only a WebPanel result is
                    // accepted; any other object kind yields null, just like an unresolved panel.
                    Jalnora.Genexus.Common.Objects.WebPanel wizardAfterCompletePanel = ((Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)this.AfterCompletePanel).FindKBObject((KBModel)base.Model) as Jalnora.Genexus.Common.Objects.WebPanel;
                    if (wizardAfterCompletePanel != null)
                       value = wizardAfterCompletePanel.Properties.GetPropertyValue<string>("FormTitle");
                    else
                       value = null;
                    return true;
                case "SDT":
                    // SDT follows the same pattern as the other ClassType defaults, but here the
                    // settings come through this.Part rather than base.Part.
                    value = new ClassType((KBModel)this.KBModel, (string)((WebPanelDesignerSettings)((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>()).SDT);
                   return true;
            }
            // Reached only for names the switch does not handle. The exception message is
            // formatted with the property name and this node's Name, so the report identifies
            // which node asked for which unknown property.
            throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources.PropertyError, propertyName, this.Name));
        }

        // Decides per property whether the property grid shows it. Under the WebPanel card
        // generator, the collapsible-related properties are forced hidden or shown regardless of
        // Collapsible. Unknown names throw instead of defaulting to visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // This is true only when an after-complete panel is set and resolves to an object in
            // the KB. It is computed up front even for properties that never use it.
            bool isVisible = this.AfterCompletePanel != null && ((Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)this.AfterCompletePanel).FindKBObject((KBModel)this.KBModel) != null;

            switch (propertyName)
            {
                case "Collapsible":
                    // With the WebPanel generator the Collapsible option is hidden; with any other
                    // generator it is always shown.
                    if (this.CardWebPanelGenerator() == CardWebPanelGenerators_Enum.WebPanel)
                        return false;
                    return true;
                case "IconImage":
                case "SectionClass":
                    // IconImage and SectionClass appear only for a collapsible card under a
                    // generator other than WebPanel. For example, Collapsible false under any
                    // other generator hides both.
                    if (this.CardWebPanelGenerator() == CardWebPanelGenerators_Enum.WebPanel)
                        return false;
                    return this.Collapsible;
                case "StartCollapsed":
                    // StartCollapsed is the reverse case: the WebPanel generator always shows it,
                    // and other generators show it only when Collapsible is true.
                    if (this.CardWebPanelGenerator() == CardWebPanelGenerators_Enum.WebPanel)
                        return true;
                    return this.Collapsible;
                case "AfterCompletePanelAsNewStep":
                    return isVisible;
                case "AfterCompletePanelTitle":
                    // The after-complete title needs both a resolvable panel and a non-empty
                    // Title. A set but unresolvable panel hides it even when a Title exists.
                    if (!isVisible)
                        return false;
                    return !this.Title.IsNullOrEmpty();
                default:
                    throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources.PropertyError, propertyName, this.Name));
            }
        }

        // Checks the node in a fixed order: layout object set, layout object found, layout flag,
        // wizard layout type, SDT set, wizard-capable parent. The first failing check adds one
        // OutputError and returns false, so later checks do not run and at most one message is
        // reported per call.
        protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.ResponsiveLayoutObject == null)
			{
				// A missing layout object is reported as an Inconsistency positioned on this node.
				output.Add((OutputMessage)new OutputError(Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources.WizardMain_ResponsiveLayoutObject_Null, MessageLevel.Inconsistency, (IPosition)new FormDesignerPosition((BaseDesignerNode)this)));
                return false;
            }

			// The layout object is resolved against this node's KBModel. Every check that follows
			// reads properties of the resolved object, so the check below must come first.
			KBObject kbObjectResponsiveObject = this.ResponsiveLayoutObject.FindKBObject(this.KBModel);
            if (kbObjectResponsiveObject == null)
			{
				output.Add((OutputMessage)new OutputError(Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources.ArtefactNotFound, MessageLevel.Inconsistency, (IPosition)new FormDesignerPosition((BaseDesignerNode)this)));
                return false;
            }

			// The resolved object must have the package IsLayout property set to true. A failure
			// here is only a Warning, yet it still makes validation fail.
			if (!kbObjectResponsiveObject.Properties.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
			{
				output.Add((OutputMessage)new OutputError(Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources.WizardMain_ResponsiveLayoutObject_Properties, MessageLevel.Warning, (IPosition)new FormDesignerPosition((BaseDesignerNode)this)));
                return false;
            }

			// The object's LanviRa_LayoutType must be LayoutWizard. Any other layout type gives a
			// Warning that also carries an online help position, and validation still fails.
			if (kbObjectResponsiveObject.Properties.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.LayoutWizard)
			{
				output.Add((OutputMessage)new OutputError(Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources.WizardMain_ResponsiveLayoutObject_LanviRaLayoutType, MessageLevel.Warning, (IPosition)new FormDesignerPosition((BaseDesignerNode)this), (IPosition)new UrlPosition("http://wiki.toolsvendor.example/servlet/hwikibypageid?20802", Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources.Online_Help)));
                return false;
            }

            // Only the presence of the SDT is checked here; unlike the layout object, it is not
            // resolved in the KB.
            if (this.SDT == null)
			{
				// The position names the "SDT" property, so the error points at that property
				// rather than at the node as a whole.
				output.Add((OutputMessage)new OutputError(Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources.WizardMain_SDT_Null, MessageLevel.Inconsistency, (IPosition)new FormDesignerPosition((BaseDesignerNode)this, "SDT"), (IPosition)new UrlPosition("http://wiki.toolsvendor.example/servlet/wiki?21514", Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources.Online_Help)));
                return false;
            }

            // The parent must be a WebFormNode that can hold a wizard; any other parent is
            // reported.
            if (!(base.ParentNode is WebFormNode) || !(base.ParentNode as WebFormNode).IsWizardContainer())
			{
				output.Add((OutputMessage)new OutputError(Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources.WizardMain_ParentNode, MessageLevel.Inconsistency, (IPosition)new FormDesignerPosition((BaseDesignerNode)this), (IPosition)new UrlPosition("http://wiki.toolsvendor.example/servlet/hwikibypageid?20802", Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources.Online_Help)));
                return false;
            }
			return true;
		}

		#region IGetCommands Members
		// Yields the three context commands in a fixed order. Each enumeration creates new command
		// instances, because the iterator runs afresh each time.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return (IBaseDesignerNodeCommand)new AddDefaultWizardSteps();
			yield return (IBaseDesignerNodeCommand)new AddNewWizardStep();
			yield return new AddNewConditionalWizardStep();
		}
		#endregion


		#region IVariablesGenerator methods

		/// <summary>
		/// Obtains all the "Instance" variables that it should add in the Web Form's ControlsPart.
		/// </summary>
		/// <returns>List with all the variables and its information</returns>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{

			// The ShowConditionalStep boolean is declared only when at least one step is
			// conditional. This matches LoadStepMethodToCall, which relies on the same test.
			if (this.ShouldContainConditionalStep())
				yield return new FormVariable(this, Jalnora.SELDAZO.WebPanelBuilderGen.Common.Constants.PropertiesConstants2.ShowConditionalStep_Name, WebTypes_Enum.Boolean);
			// A collapsible wizard also gets the StartCollapsedMainAttr boolean. When neither
			// condition holds, the method yields no variables.
			if (this.Collapsible)
				yield return new FormVariable(this, Jalnora.SELDAZO.WebPanelBuilderGen.Common.Constants.PropertiesConstants2.StartCollapsedMainAttr_Name, WebTypes_Enum.Boolean);
		}

		#endregion

		/// <summary>
		/// Indicates if it is necessary to add the "ShowConditionalStep" variable
		/// </summary>
		/// <returns></returns>
		public bool ShouldContainConditionalStep()
		{
			//Verify if exists at least one conditional step
			if (this.GetChildByType<WizardStepsNode>() != null)
				return this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.IsConditional);
            // Without a WizardStepsNode child there are no steps at all, so there is no
            // conditional step. A steps node with no WizardStepNode children also gives false
            // through Any.
            return false;
		}

		// Appends lines of generated form code to sb. First it sets the IncreaseStep variable,
		// then it calls the conditional step controller subroutine. The direct LoadStep call is
		// written only when no step is conditional.
		public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
		{
			// The {1} argument receives the bool, so with increaseStep false the line assigns
			// False to the variable named by GetFormVariableName("IncreaseStep").
			sb.WriteLine("&{0} = {1}", this.GetFormVariableName("IncreaseStep"), increaseStep);
			sb.WriteLine(" Do " + base.FormMethodName("LoadConditionalStepControler"));
			// When any step is conditional, only the controller call is written here; no direct
			// LoadStep call is emitted.
			if (!ShouldContainConditionalStep())
				sb.WriteLine("Do " + base.FormMethodName("LoadStep"));
		}

        #endregion

    }

}
