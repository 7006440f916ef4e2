/*
 * Defines the designer node for a multi-step wizard on a web panel and turns its settings into
 * generated source text. The class attributes declare the routines, controls and hidden variables
 * the node owns. Each name is built from a template holding {InternalName}, which ties the
 * generated name to this node. InternalValidateData checks the layout object, the SDT and the
 * enclosing panel. GetVariables declares the working variables. AppendStartCode writes the start
 * sequence: it sets step 1, resets the steps control, calls the subs produced by
 * GenerateInitializeStepsControlSub and GenerateInitializeWizardSDT, then loads the first step.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using SELDAZO.Packages;
using LanviRa.Resources;
using LanviRa.Utils.Constants;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region MethodDefAttributes

	// Each MethodDef pairs a designer-facing name with the name used in generated code.
	// EventSubroutine entries become events and PropertyValue entries become subs. The
	// CannotBeChanged and Cannotbedisplayed visibilities decide whether a user sees or edits them
	// in the designer.
	[MethodDef("GlobalWizardNext",
	MethodType_Enum.EventSubroutine,
	MethodVisibilityType_Enum.CannotBeChanged,
	InternalName = "GlobalEvents.K2B_WizardNext")
	]
	[MethodDef("InitializeWizardSDT",
	MethodType_Enum.PropertyValue,
	MethodVisibilityType_Enum.Cannotbedisplayed,
	InternalName = "'U_InitializeWizardSDT({InternalName})'")
	]
	[MethodDef("UserBeforeCompleteWizard",
	MethodType_Enum.PropertyValue,
	MethodVisibilityType_Enum.Cannotbedisplayed,
	InternalName = "'U_BeforeComplete({InternalName})'")
	]
	[MethodDef("U_GlobalWizardNext",
	MethodType_Enum.PropertyValue,
	MethodVisibilityType_Enum.Cannotbedisplayed,
	InternalName = "'U_WizardNext'")
	]
	[MethodDef(
		name: "ConfirmNo",
		type: MethodType_Enum.PropertyValue,
		visibility: MethodVisibilityType_Enum.Cannotbedisplayed,
		TranslationKey = "",
		EnableComplexMethodExpressions = false,
		InternalName = "'U_ConfirmNo({InternalName})'")]
	[MethodDef("LoadStep",
	MethodType_Enum.PropertyValue,
	MethodVisibilityType_Enum.CannotBeChanged,
	InternalName = "'LoadStep({InternalName})'")
	]
	[MethodDef("UserLoadStep",
	MethodType_Enum.PropertyValue,
	MethodVisibilityType_Enum.Cannotbedisplayed,
	InternalName = "'U_LoadStep({InternalName})'")
	]
	[MethodDef("Cancel",
	MethodType_Enum.EventSubroutine,
	MethodVisibilityType_Enum.CannotBeChanged,
	InternalName = "'Cancel({InternalName})'")
	]
	[MethodDef("Finish",
	MethodType_Enum.EventSubroutine,
	MethodVisibilityType_Enum.CannotBeChanged,
	InternalName = "'Finish({InternalName})'")
	]
	[MethodDef("FinishSub",
	MethodType_Enum.PropertyValue,
	MethodVisibilityType_Enum.CannotBeChanged,
	InternalName = "'FinishSub({InternalName})'")
	]
	[MethodDef("Next",
	MethodType_Enum.EventSubroutine,
	MethodVisibilityType_Enum.CannotBeChanged,
	InternalName = "'Next({InternalName})'")
	]
	[MethodDef("Previous",
	MethodType_Enum.EventSubroutine,
	MethodVisibilityType_Enum.CannotBeChanged,
	InternalName = "'Previous({InternalName})'")
	]
	[MethodDef("GoToStep",
	MethodType_Enum.PropertyValue,
	MethodVisibilityType_Enum.CannotBeChanged,
	InternalName = "'GoToStep({InternalName})'")
	]
	[MethodDef("DoNext",
	MethodType_Enum.PropertyValue,
	MethodVisibilityType_Enum.CannotBeChanged,
	InternalName = "'DoNext({InternalName})'")
	]
	[MethodDef("DoPrevious",
	MethodType_Enum.PropertyValue,
	MethodVisibilityType_Enum.CannotBeChanged,
	InternalName = "'DoPrevious({InternalName})'")
	]
	[MethodDef("UserAfterCompleteSub",
	MethodType_Enum.PropertyValue,
	MethodVisibilityType_Enum.Cannotbedisplayed,
	InternalName = "'U_AfterComplete({InternalName})'")
	]
	[MethodDef("LoadConditionalStepControler",
	MethodType_Enum.PropertyValue,
	MethodVisibilityType_Enum.CannotBeChanged,
	InternalName = "'LoadConditionalStepController({InternalName})'")
	]
	#endregion
	#region ControlDefAttributes

	[ControlDef("ResponsiveTable_ContainerNode",
	ControlType_Enum.Container
	,ControlVisibilityType_Enum.CannotBeChanged
	,"ResponsiveTable_MainAttributes_{InternalName}")
	]
	[ControlDef("TableMainWizard",
	ControlType_Enum.Container
	,ControlVisibilityType_Enum.CannotBeChanged
	,"TableMainWizard_{InternalName}")
	]
	[ControlDef("WizardStepComponent",
	ControlType_Enum.Raw
	,ControlVisibilityType_Enum.CannotBeChanged
	,"StepComponent_{InternalName}")
	]
	[ControlDef("K2BWizardStepsUC",
	ControlType_Enum.Raw
	,ControlVisibilityType_Enum.CannotBeChanged
	,"K2BWizardStepsUC_{InternalName}")
	]

	[ControlDef("Description",
	ControlType_Enum.Raw
	,ControlVisibilityType_Enum.CannotBeChanged
	,"Description_{InternalName}")
	]

	[ControlDef("Cancel",
	ControlType_Enum.Raw
	,ControlVisibilityType_Enum.CannotBeChanged
	,"Cancel_{InternalName}")
	]

	[ControlDef("Previous",
	ControlType_Enum.Raw
	,ControlVisibilityType_Enum.CannotBeChanged
	,"Previous_{InternalName}")
	]

	[ControlDef("Next",
	ControlType_Enum.Raw
	,ControlVisibilityType_Enum.CannotBeChanged
	,"Next_{InternalName}")
	]

	[ControlDef("Finish",
	ControlType_Enum.Raw
	,ControlVisibilityType_Enum.CannotBeChanged
	,"Finish_{InternalName}")
	]
	#endregion
	#region VariableDefAttributes
	[VariableDef("WizardData",
	 VariableVisibilityType_Enum.CannotBeDisplayed /*Hidden*/,
	 InternalName = "WizardData_{InternalName}")
	]
	[VariableDef("Steps",
	 VariableVisibilityType_Enum.CannotBeDisplayed /*Hidden*/,
	 InternalName = "Steps_{InternalName}")
	]

	[VariableDef("Step",
	 VariableVisibilityType_Enum.CannotBeDisplayed /*Hidden*/,
	 InternalName = "Step_{InternalName}")
	]


	[VariableDef("IsValidWizard",
	 VariableVisibilityType_Enum.CannotBeDisplayed /*Hidden*/,
	 InternalName = "IsValid_{InternalName}")
	]

	[VariableDef("IncreaseStep",
	 VariableVisibilityType_Enum.CannotBeDisplayed /*Hidden*/,
	 InternalName = "IncreaseStep_{InternalName}")
	]

	[VariableDef("IsFinish",
	 VariableVisibilityType_Enum.CannotBeDisplayed /*Hidden*/,
	 InternalName = "IsFinish_{InternalName}")
	]

	[VariableDef("IsWizardStepAvailable",
	 VariableVisibilityType_Enum.CannotBeDisplayed /*Hidden*/,
	 InternalName = "IsWizardStepAvailable_{InternalName}")
	]

	[VariableDef("StepNumber",
	 VariableVisibilityType_Enum.CannotBeDisplayed /*Hidden*/,
	 InternalName = "StepNumber_{InternalName}")
	]

	[VariableDef("AuxIndex",
	 VariableVisibilityType_Enum.CannotBeDisplayed /*Hidden*/,
	 InternalName = "Index_{InternalName}")
	]


	[VariableDef("WizardSDT",
	 VariableVisibilityType_Enum.CannotBeDisplayed /*Hidden*/,
	 InternalName = "WizardSDT_{InternalName}")
	]

	[VariableDef("WizardStep",
	 VariableVisibilityType_Enum.CannotBeDisplayed /*Hidden*/,
	 InternalName = "WizardStep_{InternalName}")
	]
	#endregion
	[NodeDefinition("WizardMain",
		isInternalNameEditable: false,
		internalNamePrefix: "Wizard_main",
		InternalNameVisible = false,
		InternalNameDescription = "Wizard")]
	public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, IMethodsGenerator, ICardComponent
	{
		#region Validations
		// Missing layout, missing SDT and missing panel ancestor each return false at once with a
		// warning. A layout object that is not floating, or that lacks the layout flag, only adds
		// an error, and the later checks still run.
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Resolves the reference step by step, so an unset property and a reference whose
			// object no longer exists both end in the same warning.
			KBObjectReference layoutObj = ResponsiveLayoutObject;
			KBObject layoutKBO = layoutObj != null ? layoutObj.GetObject() : null;
			if (layoutKBO == null)
			{
				output.Add(new OutputError(Resources.LayoutPropertyEmpty.Value, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}
			// Only objects flagged as layouts are checked for type; any other object gets the
			// not-a-layout error instead.
			if (layoutKBO.GetPropertyValue<bool>(global::SELDAZO.Packages.K2BCommonProperties.PropertiesConstants.IsLayout))
			{
				// Only the Floating layout type is accepted, so any other layout type is reported
				// as an error.
				if (layoutKBO.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Floating)
				{
					output.Add(new OutputError(String.Format(Resources.LayoutPropertyInvalid.Value, layoutKBO.Name), MessageLevel.Error, new FormDesignerPosition(this),
																					new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20802",
																					ResourceHelper.DefaultCulture)));
				}
			}
			else
			{
				output.Add(new OutputError(String.Format(Resources.LayoutPropertyNotExist.Value, layoutKBO.Name), MessageLevel.Error, new FormDesignerPosition(this),
																				new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20802",
																				ResourceHelper.DefaultCulture)));
			}
			// Without an SDT the node cannot declare its WizardSDT variable; GetVariables skips it
			// in the same case.
			if (SDT == null)
			{
				output.Add(new OutputError(Resources.ThereAreAdditionalWizardMainPropertiesThatAreNotBeingUsed.Value, MessageLevel.Warning, new FormDesignerPosition(this, "SDT"),
																											new UrlPosition("http://wiki.example/docs/servlet/wiki?21514",
																											ResourceHelper.DefaultCulture)));
				return false;
			}
			// The is test is false for null, so this fails exactly when no WebFormNode ancestor is
			// returned.
			if (!(GetTopParent<WebFormNode>() is WebFormNode))
			{
				output.Add(new OutputError(Resources.TopParentMustBeAPanel.Value, MessageLevel.Warning));
				return false;
			}
			return true;

		}
		#endregion
		#region Methods
		// Returns false when there is no steps container or it has no steps, since Any on an empty
		// sequence is false. Otherwise it is true as soon as one step is marked Conditional.
		public bool ShouldContainConditionalStep()
		{
			if (GetChildByType<WizardStepsNode>() != null)			
				return GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.Conditional);
			return false;			
		}

		// This is a lazy iterator, so nothing runs until the caller enumerates it. When SDT is
		// set, the first item comes back before any entry is added to varPart, so the
		// FormVariables additions happen only if enumeration continues past it.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			
			FormVariable wizardDataVar = GetVariable(this, VariableTypes.WizardData);
		
			FormVariable stepsVar = GetVariable(this, VariableTypes.Steps);

			FormVariable stepsVarNum = GetVariable(this, VariableTypes.StepNumber);

			FormVariable isValidVar = GetVariable(this, VariableTypes.IsValidWizard);

			FormVariable incStepVar = GetVariable(this, VariableTypes.IncreaseStep);

			FormVariable isFinishVar = GetVariable(this, VariableTypes.IsFinish);

			FormVariable isWizardStepAvailable = GetVariable(this, VariableTypes.IsWizardStepAvailable);
			
			// The SDT variable takes its description and type name from the SDT's string form and
			// uses the SDT pseudo type, so its type follows whatever SDT the node points at.
			if (SDT != null)
			{			
				FormVariable sdtWiazardVar = GetVariable(this, VariableTypes.WizardSDT);
				sdtWiazardVar.Description = SDT.ToString();
				sdtWiazardVar.VariantName = KBSdtSeudoType.GetInstance();
				sdtWiazardVar.TypeName = SDT.ToString();
				yield return sdtWiazardVar;				

			}
			// Creates the list when the part has none, so the Add calls below never run on a null
			// collection.
			varPart.FormVariables = varPart.FormVariables ?? new List<FormVariable>();		

			// Each entry reuses the name and description of the matching FormVariable, so the
			// declared variable and the name used in generated code stay in step.
			varPart.FormVariables.Add(new FormVariable
			{
				FormattedName = wizardDataVar.Name,
				FormattedDescription = wizardDataVar.Description,
				Orientation = Jalnora.Common.Structure.VariableOrientation.None,
				IsStandard = false,
				VariantName = KBSdtSeudoType.GetInstance(),
				TypeName = "K2BoolToolsWizard",
			});

			// IsCollection makes Steps a list of step items; GenerateInitializeStepsControlSub
			// fills it one item at a time.
			varPart.FormVariables.Add(new FormVariable
			{
				FormattedName = stepsVar.Name,
				FormattedDescription = stepsVar.Description,
				Orientation = Jalnora.Common.Structure.VariableOrientation.None,
				IsStandard = false,
				VariantName = KBSdtSeudoType.GetInstance(),
				TypeName = "K2BoolToolsWizardStep_SDT",
				IsCollection = true
			});

			// StepNumber is declared numeric, unlike the boolean flags that follow.
			varPart.FormVariables.Add(new FormVariable
			{
				FormattedName = stepsVarNum.Name,
				FormattedDescription = stepsVarNum.Description,
				Orientation = Jalnora.Common.Structure.VariableOrientation.None,
				IsStandard = false,
				VariantName = KBObjectDomain.Names.Number,
				TypeName = KBObjectDomain.Names.Number				
			});

			// IsValidWizard, IncreaseStep and IsFinish all start as FALSE; IsWizardStepAvailable
			// is given no default value.
			varPart.FormVariables.Add(new FormVariable
			{
				FormattedName = isValidVar.Name,
				FormattedDescription = isValidVar.Description,
				Orientation = Jalnora.Common.Structure.VariableOrientation.None,
				IsStandard = false,
				VariantName = KBObjectDomain.Names.Boolean,
				TypeName = KBObjectDomain.Names.Boolean,
				DefaultValue = "FALSE"
			});

			varPart.FormVariables.Add(new FormVariable
			{
				FormattedName = incStepVar.Name,
				FormattedDescription = incStepVar.Description,
				Orientation = Jalnora.Common.Structure.VariableOrientation.None,
				IsStandard = false,
				VariantName = KBObjectDomain.Names.Boolean,
				TypeName = KBObjectDomain.Names.Boolean,
				DefaultValue = "FALSE"
			});

			varPart.FormVariables.Add(new FormVariable
			{
				FormattedName = isFinishVar.Name,
				FormattedDescription = isFinishVar.Description,
				Orientation = Jalnora.Common.Structure.VariableOrientation.None,
				IsStandard = false,
				VariantName = KBObjectDomain.Names.Boolean,
				TypeName = KBObjectDomain.Names.Boolean,
				DefaultValue = "FALSE"
			});

			varPart.FormVariables.Add(new FormVariable
			{
				FormattedName = isWizardStepAvailable.Name,
				FormattedDescription = isWizardStepAvailable.Description,
				Orientation = Jalnora.Common.Structure.VariableOrientation.None,
				IsStandard = false,
				VariantName = KBObjectDomain.Names.Boolean,
				TypeName = KBObjectDomain.Names.Boolean,				
			});

			// Yields in a fixed order after the SDT variable, if any: WizardData, Steps,
			// StepNumber, IsValidWizard, IncreaseStep, IsFinish, IsWizardStepAvailable.
			yield return wizardDataVar;
			yield return stepsVar;
			yield return stepsVarNum;
			yield return isValidVar;
			yield return incStepVar;
			yield return isFinishVar;
			yield return isWizardStepAvailable;			

		}

		// Picks how the generated code loads a step. With any conditional step it sets
		// IncreaseStep and calls the conditional controller, which can read the direction.
		// Otherwise it calls LoadStep directly and ignores increaseStep.
		public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
		{
			if (ShouldContainConditionalStep())
			{   
				// A C# bool formats as True or False, so increaseStep true emits the line with
				// True.
				sb.AppendFormat("&{0} = {1}", GetVariable("IncreaseStep"), increaseStep).AppendLine();
				sb.AppendFormat(" Do {0}", GetMethod("LoadConditionalStepControler")).AppendLine();
			}
			else
			{   
				sb.AppendFormat("Do {0}", GetMethod("LoadStep")).AppendLine();
			}
		}

		// The order matters. The step counter is set before the steps list is built, the wizard
		// data is initialized after the list exists, and the first step is loaded last, moving
		// forward.
		public void AppendStartCode(StringBuilder sb)
		{
			RuleData.GetInstance().AppendStartRule(sb, this, SeudoType.GetInstance());
			// Starts at 1 to match the first StepNumber written by
			// GenerateInitializeStepsControlSub.
			sb.AppendFormat("&{0} = 1", GetVariable("WizardStep")).AppendLine();
			// Clears the completed state on the steps control each time the start code runs.
			sb.AppendFormat("{0}.WizardCompleted = False", GetControl("K2BWizardStepsUC")).AppendLine();
			sb.AppendFormat("Do {0}", GetMethod("InitializeStepsControl")).AppendLine();
			sb.AppendFormat("Do {0}", GetMethod("InitializeWizardSDT")).AppendLine();
			LoadStepMethodToCall(sb, true);
		}
		#endregion



		#region Methods to Generate
		// Builds the body of the InitializeStepsControl sub. It resets the Steps collection and
		// then appends one item per WizardStepNode, numbered from 1 in child order.
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder sb = new StringBuilder();

			string steps = GetVariable("Steps");
			string step = GetVariable("Step");
			// Counts steps as they are added, so the optional after-complete step gets the next
			// number.
			int stepNum = 1;
			 
			// Starting from a new collection keeps repeated runs from adding the same steps twice.
			sb.AppendFormat("&{0} = new()", steps).AppendLine();

			WizardStepsNode stepNode = GetChildByType<WizardStepsNode>();

			if (stepNode != null)
			{
				foreach (WizardStepNode item in stepNode.GetChildrenByType<WizardStepNode>())
				{
					// The icon is resolved to an Image only when the step has a reference; an
					// unset or unresolvable icon leaves img null.
					KBObject wizardIconImgRef = (KBObject)item.WizardIconImage;
					Image img = wizardIconImgRef != null ? wizardIconImgRef.GetReferenceNavigationService().Get<Image>(this) : null;

					sb.AppendFormat("&{0} = new()", step).AppendLine();
					sb.AppendFormat("&{0}.StepNumber = {1}", step, stepNum).AppendLine();
					// QuoteValue turns the step name into a quoted literal for the generated code.
					sb.AppendFormat("&{0}.StepName = {1}", step, ControlUtils.QuoteValue(item.StepName)).AppendLine();
					// IsMinor is a C# bool, so it is written as True or False.
					sb.AppendFormat("&{0}.IsMinor = {1}", step, item.IsMinor).AppendLine();
					if (img != null)
					{
						// IconURL is written only when an image was found, so steps without an
						// icon leave it unset.
						sb.AppendFormat("&{0}.IconURL = {1}.Link()", step, img.Name).AppendLine();
					}
					sb.AppendFormat("&{0}.Available = True", step).AppendLine();
					sb.AppendFormat("&{0}.Add(&{1})", steps, step).AppendLine();

					// With three steps the items get 1, 2 and 3, and stepNum ends at 4 for a
					// possible after-complete step.
					stepNum = stepNum + 1;
				}

				// The extra step is added only when the option is on, a panel is referenced and it
				// resolves to a WebPanel. It gets the configured title and no icon or minor flag.
				if (AfterCompletePanelAsNewStep)
				{					
					if (AfterCompletePanel != null)
					{
						WebPanel panelUrl = AfterCompletePanel.GetReferenceNavigationService().Get<WebPanel>(this);

						if (panelUrl != null) {
							sb.AppendFormat("&{0} = new()", step).AppendLine();
							sb.AppendFormat("&{0}.StepNumber = {1}", step, stepNum).AppendLine();
							sb.AppendFormat("&{0}.StepName = {1}", step, ControlUtils.QuoteValue(AfterCompletePanelTitle)).AppendLine();
							sb.AppendFormat("&{0}.Available = True", step).AppendLine();
							sb.AppendFormat("&{0}.Add(&{1})", steps, step).AppendLine();
						}
					}
				}
			}
			// When the node has no steps container, the result holds only the line that resets the
			// collection.
			return sb.ToString();
		}

		// Emits only two comment lines naming the WizardSDT variable, as a place for user code.
		// AppendStartCode calls this sub before the first step loads.
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// This method is executed before the first step is created.");
			sb.AppendLine(String.Format("// In this method &{0} can be initialized to pre load Wizard Data.", GetVariable("WizardSDT")));
			return sb.ToString();
		}
		#endregion
	}

}
