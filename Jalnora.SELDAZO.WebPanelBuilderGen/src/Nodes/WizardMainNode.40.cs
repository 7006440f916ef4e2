/*
 * Describes a wizard node for the web panel designer. The class attributes list the controls,
 * variables and methods it declares, each under a logical name with an "{InternalName}" naming
 * template. The node gives default values and visibility for a few properties of its own. It
 * validates its layout, SDT and generation settings, and gets its commands from
 * WebWizardDesignerPart. It yields three panel variables. Through ShouldContainConditionalStep it
 * picks which generated routine loads a wizard step, so LoadStepMethodToCall depends on the
 * current WizardStepNode children.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Nodes.Sections;
using Jalnora.SELDAZO.Common.ActionFilters;
using Jalnora.SELDAZO.Common.Commands;
using Jalnora.SELDAZO.Common.Rules;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Sections;
using Jalnora.SELDAZO.Common.Sections.Properties;
using Jalnora.SELDAZO.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Rules.Sections;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Validation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Parts.WinForms;
using Jalnora.Genexus.Common.Parts.SDPanel;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Udm.Framework.References;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.BusinessIdentity;
using Jalnora.Udm.Framework;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Commands;
using LanviRa.Resources;
using LanviRa.Utils.BusinessEntity;
using LanviRa.Utils.Constants;
using LanviRa.Utils.Extensions;
using SELDAZO.Packages.SELDAZOCommonProperties;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.Common.Sections.Validation;
using System.Windows.Forms;
using Jalnora.Common.Location;
using Jalnora.Common.Framework.Commands;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Core.UI.Services.KBRefresh;
using System.Drawing;
using Jalnora.Architecture.UI.Framework.Helper;
using System.Xml.XPath;
using Jalnora.Common;
using Jalnora.Common.Framework.Progress.ProgressBar;
using Jalnora.SELDAZO.ObjectDesigner.Sections;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Sections;
using Jalnora.Architecture.Common.Events;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each entry pairs a logical name with a naming template that contains "{InternalName}".
	// LoadStepMethodToCall looks up "IncreaseStep", "LoadStep" and "LoadConditionalStepControler"
	// by their logical names through m_designerPart.GetRawName. The quoted templates such as
	// "'LoadStep({InternalName})'" are the ones emitted after "Do", while templates like
	// "CollapsibleImage_{InternalName}.Click" name control events.
	[NodeDefinition("WizardMain", false, _ImageResourceName: "LanviRa.Resources.Icons, Wizard_Main", _ImageResourceType: typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Fossil, ControlVisibilityType_Enum.Customize, "ResponsiveTable_MainAttributes_{InternalName}")]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Customize, "WizardStep_{InternalName}")]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Customize, "StepNumber_{InternalName}")]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Customize, "Index_{InternalName}")]
	[MethodDef("GoToStep", MethodType_Enum.Base, MethodVisibilityType_Enum.Customize, "'GoToStep({InternalName})'")]
	[VariableDef("Step", VariableVisibilityType_Enum.Customize, "Step_{InternalName}")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Customize, "WizardData_{InternalName}")]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Customize, "IsValid_{InternalName}")]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Customize, "TextBlock_Title_{InternalName}.Click")]
	[ControlDef("TableMainWizard", ControlType_Enum.Fossil, ControlVisibilityType_Enum.Customize, "TableMainWizard_{InternalName}")]
	[ControlDef("TitleTextblock", ControlType_Enum.Base, ControlVisibilityType_Enum.Customize, "TextBlock_Title_{InternalName}")]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Base, MethodVisibilityType_Enum.Base, "'U_AfterComplete({InternalName})'")]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Base, MethodVisibilityType_Enum.Customize, "'ToggleCollapsibleSection({InternalName})'")]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Customize, "IsWizardStepAvailable_{InternalName}")]
	[MethodDef("LoadStep", MethodType_Enum.Base, MethodVisibilityType_Enum.Customize, "'LoadStep({InternalName})'")]
	[MethodDef("UserLoadStep", MethodType_Enum.Base, MethodVisibilityType_Enum.Base, "'U_LoadStep({InternalName})'")]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Customize, "GlobalEvents.SELDAZO_WizardNext")]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Base, MethodVisibilityType_Enum.Base, "'U_InitializeWizardSDT({InternalName})'")]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Base, MethodVisibilityType_Enum.Customize, "'LoadConditionalStepController({InternalName})'")]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Base, MethodVisibilityType_Enum.Base, "'U_WizardNext'")]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Customize, "IncreaseStep_{InternalName}")]
	
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Base, ControlVisibilityType_Enum.Customize, "CollapsibleImageContainer_{InternalName}")]
	
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Customize, "WizardSDT_{InternalName}")]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Customize, "IsFinish_{InternalName}")]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Base, MethodVisibilityType_Enum.Base, "'U_BeforeComplete({InternalName})'")]
	[MethodDef("DoNext", MethodType_Enum.Base, MethodVisibilityType_Enum.Customize, "'DoNext({InternalName})'")]
	[MethodDef("DoPrevious", MethodType_Enum.Base, MethodVisibilityType_Enum.Customize, "'DoPrevious({InternalName})'")]
	[VariableDef("Steps", VariableVisibilityType_Enum.Customize, "Steps_{InternalName}")]
	[ControlDef("Finish", ControlType_Enum.Base, ControlVisibilityType_Enum.Customize, "Finish_{InternalName}")]
	[ControlDef("WizardStepComponent", ControlType_Enum.Base, ControlVisibilityType_Enum.Customize, "StepComponent_{InternalName}")]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Customize, "'Finish({InternalName})'")]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Customize, "'Cancel({InternalName})'")]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Customize, "'Previous({InternalName})'")]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Customize, "'Next({InternalName})'")]
	
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Base, ControlVisibilityType_Enum.Customize, "SELDAZOWizardStepsUC_{InternalName}")]
	
	
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Customize, "CollapsibleImage_{InternalName}.Click")]
	[ControlDef("Next", ControlType_Enum.Base, ControlVisibilityType_Enum.Customize, "Next_{InternalName}")]
	[ControlDef("TitleContainerTable", ControlType_Enum.Base, ControlVisibilityType_Enum.Customize, "TitleContainerTable_{InternalName}")]
	[ControlDef("TitleCell", ControlType_Enum.Base, ControlVisibilityType_Enum.Customize, "TitleCell_Title_{InternalName}")]
	[ControlDef("Previous", ControlType_Enum.Base, ControlVisibilityType_Enum.Customize, "Previous_{InternalName}")]
	[ControlDef("Description", ControlType_Enum.Base, ControlVisibilityType_Enum.Customize, "Description_{InternalName}")]
	[ControlDef("Cancel", ControlType_Enum.Base, ControlVisibilityType_Enum.Customize, "Cancel_{InternalName}")]
	[ControlDef("Icon", ControlType_Enum.Base, ControlVisibilityType_Enum.Customize, "Icon_{InternalName}")]
	
	[ControlDef("CollapsibleImage", ControlType_Enum.Base, ControlVisibilityType_Enum.Customize, "CollapsibleImage_{InternalName}")]
	
	public partial class WizardMainNode: BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		#region INodeGetDefaultValue Members
		
		// Handles exactly four property names and returns true for each of them; any other name
		// throws. A true result can still come with a null value, because AfterCompletePanelTitle
		// yields null when no panel can be resolved.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanel panel = null;
			switch(propertyName)
			{
				// The default is read from the designer part's WebPanelDesignerSettings on every
				// call rather than cached on the node.
				case "ResponsiveLayoutObject": value = (this.GetPart<WebWizardDesignerPart>()).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject; return true;
				// The reference is resolved against the node's model, and the "as WebPanel" cast
				// gives null when the object resolves to another kind of object. For example, an
				// unset AfterCompletePanel leaves panel null and the title default null.
				case "AfterCompletePanelTitle": panel = (this.AfterCompletePanel != null) ? this.AfterCompletePanel.GetKBObject(this.Model as KBModel) as WebPanel : null;
							value = (panel != null) ? panel.Description : null; return true;
				// An untitled wizard gets DefaultSectionClass and a titled one gets Section_Class.
				// Both are wrapped in a ClassType bound to the model. For example, Title "" takes
				// the first branch; Title "Order" takes the second.
				case "SectionClass": if(String.IsNullOrEmpty(this.Title)) { value = new ClassType(this.Model as KBModel, (this.GetPart<WebWizardDesignerPart>()).GetSettingsProperties<WebPanelDesignerSettings>().DefaultSectionClass); return true; }
							value = new ClassType(this.Model as KBModel, (this.GetPart<WebWizardDesignerPart>()).GetSettingsProperties<WebPanelDesignerSettings>().Section_Class); return true;
				case "IconImage": value = (this.GetPart<WebWizardDesignerPart>()).GetSettingsProperties<WebPanelDesignerSettings>().ImageWizardProperties; return true; 
			}
			// Callers must only ask for the names handled above; any other name produces an
			// exception whose message includes the property name and the node's text.
			throw new WebPanelDesignerException(String.Format(MessageManager.GetMessage("WizardMainNode_Generic_PropertyNotHandled"), propertyName, this.AsString())); 
		}
		#endregion
		
		#region INodeIsVisibleProperty Members
		// Handles six property names; any other name throws like GetDefaultValue does. Most of the
		// visibility rules depend on the designer part using the ResponsiveDesign generator and on
		// the node having a non-empty Title.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Computed once before the switch, even for names that do not use it. It is true only
			// when AfterCompletePanel is set and also resolves to an object in the model.
			bool onCompleteWizardVisible = (this.AfterCompletePanel != null && (this.AfterCompletePanel.GetKBObject(this.Model as KBModel)) != null);
			switch(propertyName)
			{
				case "AfterCompletePanelAsNewStep":
					return onCompleteWizardVisible;
				case "AfterCompletePanelTitle":
					// The title is shown only after the panel exists and is chosen to appear as an
					// extra step.
					return onCompleteWizardVisible && this.AfterCompletePanelAsNewStep;
				case "StartCollapsed":
					// StartCollapsed needs Collapsible to be true, and Collapsible itself is only
					// visible under ResponsiveDesign with a title. For example, ResponsiveDesign
					// with Title "Order" and Collapsible false hides StartCollapsed.
					return ((this.GetPart<WebWizardDesignerPart>()).Generator == WebFormGenerators_Enum.ResponsiveDesign) && !String.IsNullOrEmpty(this.Title) && this.Collapsible;
				case "SectionClass":
					return ((this.GetPart<WebWizardDesignerPart>()).Generator == WebFormGenerators_Enum.ResponsiveDesign);
				case "IconImage":
					return ((this.GetPart<WebWizardDesignerPart>()).Generator == WebFormGenerators_Enum.ResponsiveDesign) && !String.IsNullOrEmpty(this.Title);
				case "Collapsible":
					return ((this.GetPart<WebWizardDesignerPart>()).Generator == WebFormGenerators_Enum.ResponsiveDesign) && !String.IsNullOrEmpty(this.Title);
			}
		    throw new WebPanelDesignerException(String.Format(MessageManager.GetMessage("WizardMainNode_Generic_PropertyNotHandled"), propertyName, this.AsString()));
		}
		#endregion
		
		#region Node Rules
		// Runs its checks in a fixed order and stops with false at the first error. The two layout
		// warnings are added without stopping, so a non-layout object still gets the SDT and
		// generation checks.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			KBObjectReference responsiveLayoutReference = this.ResponsiveLayoutObject;
			if(responsiveLayoutReference == null)
			{
				// A missing reference and an unresolvable one produce the same message and both
				// end validation.
				output.Add(new OutputError(MessageManager.GetMessage("WizardMainNode_ValidationRule_ResponsiveLayoutInvalid"), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			KBObject responsiveFormReference = responsiveLayoutReference.GetKBObject(this.Model as KBModel);
			if(responsiveFormReference == null)
			{
				output.Add(new OutputError(MessageManager.GetMessage("WizardMainNode_ValidationRule_ResponsiveLayoutInvalid"), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			// Only one of the two layout warnings can be added. The layout type is checked only
			// when the object is marked IsLayout, and any type other than TemplateBootstrapFluid
			// gives the second warning.
			if(!responsiveFormReference.GetPropertyValue<bool>(PropertiesConstants.IsLayout))
			{
				output.Add(new OutputError(String.Format(MessageManager.GetMessage("WizardMainNode_ValidationRule_SelectedObjectIsNotALayoutObject"), responsiveFormReference.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Constants.kb_object_desiger_cap)));
			}
			else if(responsiveFormReference.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") != LanviRa.Utils.Constants.LayoutType_Enum.TemplateBootstrapFluid)
			{
				output.Add(new OutputError(String.Format(MessageManager.GetMessage("BaseWebFormNode_ValidationRule_InvalidResponsiveLayoutThemeStyle"), responsiveFormReference.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Constants.kb_object_desiger_cap)));
			}
			// The position names the "SDT" property, so this error points at that property rather
			// than at the node as a whole.
			if(SDT == null)
			{
				output.Add(new OutputError(MessageManager.GetMessage("WizardMainNode_ValidationRule_SDTNotSet"), MessageLevel.Error, new FormDesignerPosition(this, "SDT"), new UrlPosition("http://wiki.example/servlet/wiki?21514", Constants.kb_object_desiger_cap)));
				return false;
			}
			// This error carries no position, unlike the earlier ones. It is reached only after
			// the layout and SDT checks pass.
			if(!(this.GetPart<WebWizardDesignerPart>()).IsResponsiveGeneration())
			{
				output.Add(new OutputError(MessageManager.GetMessage("WizardMainNode_ValidationRule_ResponsiveGenerationRequired"), MessageLevel.Error));
				return false;
			}
			return true;

		}
		#endregion

		#region IGetCommands Members

		///<summary>
		///Devuelve la lista de comandos de este tipo de nodo.
		///</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The command list is built entirely by WebWizardDesignerPart from this node.
			return WebWizardDesignerPart.GetForwardCommands(this);
		}

		#endregion
		
		// True only when a WizardStepsNode child exists and at least one of its WizardStepNode
		// children has conditional step expressions. A steps node with no step children gives
		// false, because Any on an empty sequence is false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldContainConditionalStep()
		{
			if(this.GetChildByType<WizardStepsNode>() != null)
				return this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasConditionalStepExpressions);
			return false;
		}
		
		#region IVariablesGenerator
	
		// An iterator, so nothing is created until the caller enumerates it. It yields three
		// variables in a fixed order: WizardStep, StepNumber, AuxIndex. Each one takes its
		// validated name, type and collection flag from the definition path "//Variable_<name>",
		// created with the flag true.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// The name, type and IsCollection values all come from the same definition key and
			// path.
			yield return new FormVariable(m_designerPart.CreateVariableFromDefinition("Variable_WizardStep", "//Variable_WizardStep", true).ValidatedName, (m_designerPart.CreateVariableFromDefinition("Variable_WizardStep", "//Variable_WizardStep", true)).Type, (m_designerPart.CreateVariableFromDefinition("Variable_WizardStep", "//Variable_WizardStep", true)).IsCollection); 
		
			yield return new FormVariable(m_designerPart.CreateVariableFromDefinition("Variable_StepNumber", "//Variable_StepNumber", true).ValidatedName, (m_designerPart.CreateVariableFromDefinition("Variable_StepNumber", "//Variable_StepNumber", true)).Type, (m_designerPart.CreateVariableFromDefinition("Variable_StepNumber", "//Variable_StepNumber", true)).IsCollection); 
		
			yield return new FormVariable(m_designerPart.CreateVariableFromDefinition("Variable_AuxIndex", "//Variable_AuxIndex", true).ValidatedName, (m_designerPart.CreateVariableFromDefinition("Variable_AuxIndex", "//Variable_AuxIndex", true)).Type, (m_designerPart.CreateVariableFromDefinition("Variable_AuxIndex", "//Variable_AuxIndex", true)).IsCollection); 
		
			yield break;
		}

		#endregion
		
		// Appends code that loads a step to sb, choosing the routine with
		// ShouldContainConditionalStep. For example, with a conditional step and increaseStep
		// true, it writes "&<IncreaseStep raw name> = True" and then " Do
		// <LoadConditionalStepControler raw name>". Without one it writes only "Do <LoadStep raw
		// name>".
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
		{
			if(this.ShouldContainConditionalStep())
			{
				// Concatenating a bool emits "True" or "False". The assignment is written before
				// the Do line, so the value is set when the called routine runs.
				sb.AppendLine("&" + m_designerPart.GetRawName("IncreaseStep") + " = " + increaseStep);
				sb.AppendLine(" Do " + m_designerPart.GetRawName("LoadConditionalStepControler"));
			}
			else
			{
				// In this branch the increaseStep argument has no effect on the output.
				sb.AppendLine("Do " + m_designerPart.GetRawName("LoadStep"));
			}
		}
	}
}
