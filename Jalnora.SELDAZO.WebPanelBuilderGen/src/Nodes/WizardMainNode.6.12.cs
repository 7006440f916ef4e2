/*
 * Generates the GeneXus-side code for a wizard designer node, as a partial class whose attributes
 * declare the methods, controls and variables it produces under name patterns. Event generators
 * return short source bodies that delegate to generated subroutines. Further methods are taken
 * from the Events part of the wizard's layout web panel and returned as dynamic methods.
 * GetMappedSourceFromLayout rewrites each such method's source so that layout control names, the
 * &Steps and &StepNumber variables and calls to 'GoToStep' point at this node's own names.
 * GetControlMap builds the control renames from an XML copy of the layout's main form node.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services.Storage;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Contracts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DStockProperties;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Most name patterns below embed the {InternalName} placeholder; U_GlobalWizardNext and
	// GlobalWizardNext have none, so their names carry no per-node part.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription="Wizard")]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Published, "'U_BeforeComplete({InternalName})'")]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Published, "'U_AfterComplete({InternalName})'")]
	[MethodDef("UserLoadStep", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Published, "'U_LoadStep({InternalName})'")]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Published, "'U_WizardNext'")]
	[MethodDef("DoPrevious", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Generated, "'DoPrevious({InternalName})'")]
	[MethodDef("DoNext", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Generated, "'DoNext({InternalName})'")]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "CollapsibleImage_{InternalName}.Click")]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "TextBlock_Title_{InternalName}.Click")]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "GlobalEvents.SELDAZO_WizardNext")]
	[MethodDef("LoadStep", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Generated, "'LoadStep({InternalName})'")]
	[MethodDef("GoToStep", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Generated, "'GoToStep({InternalName})'")]
	[MethodDef("ToggleSubroutine", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Generated, "'ToggleCollapsibleSection({InternalName})'")]
	[ControlDef("TitleTextblock", ControlType_Enum.Webform, ControlVisibilityType_Enum.Generated, "TextBlock_Title_{InternalName}")]
	[ControlDef("TitleContainerTable", ControlType_Enum.Webform, ControlVisibilityType_Enum.Generated, "TitleContainerTable_{InternalName}")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Generated, "ResponsiveTable_MainAttributes_{InternalName}")]
	[ControlDef("TableMainWizard", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Generated, "TableMainWizard_{InternalName}")]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Webform, ControlVisibilityType_Enum.Generated, "SELDAZOWizardStepsUC_{InternalName}")]
	[ControlDef("WizardStepComponent", ControlType_Enum.Webform, ControlVisibilityType_Enum.Generated, "StepComponent_{InternalName}")]
	[ControlDef("TitleCell", ControlType_Enum.Webform, ControlVisibilityType_Enum.Generated, "TitleCell_Title_{InternalName}")]
	[ControlDef("Next", ControlType_Enum.Webform, ControlVisibilityType_Enum.Generated, "Next_{InternalName}")]
	[ControlDef("Previous", ControlType_Enum.Webform, ControlVisibilityType_Enum.Generated, "Previous_{InternalName}")]
	[ControlDef("Cancel", ControlType_Enum.Webform, ControlVisibilityType_Enum.Generated, "Cancel_{InternalName}")]
	[ControlDef("Finish", ControlType_Enum.Webform, ControlVisibilityType_Enum.Generated, "Finish_{InternalName}")]
	[ControlDef("CollapsibleImage", ControlType_Enum.Webform, ControlVisibilityType_Enum.Generated, "CollapsibleImage_{InternalName}")]
	[ControlDef("Description", ControlType_Enum.Webform, ControlVisibilityType_Enum.Generated, "Description_{InternalName}")]
	[ControlDef("Icon", ControlType_Enum.Webform, ControlVisibilityType_Enum.Generated, "Icon_{InternalName}")]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Webform, ControlVisibilityType_Enum.Generated, "CollapsibleImageContainer_{InternalName}")]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Generated, "IsValid_{InternalName}")]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Generated, "IsWizardStepAvailable_{InternalName}")]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Generated, "IsFinish_{InternalName}")]
	[VariableDef("Step", VariableVisibilityType_Enum.Generated, "Step_{InternalName}")]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Generated, "WizardSDT_{InternalName}")]
	[VariableDef("Steps", VariableVisibilityType_Enum.Generated, "Steps_{InternalName}")]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Generated, "StepNumber_{InternalName}")]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Generated, "Index_{InternalName}")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Generated, "WizardData_{InternalName}")]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Generated, "WizardStep_{InternalName}")]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Generated, "IncreaseStep_{InternalName}")]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'Finish({InternalName})'")]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'Previous({InternalName})'")]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'Next({InternalName})'")]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Generated, "'LoadConditionalStepController({InternalName})'")]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'Cancel({InternalName})'")]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Published, "'U_InitializeWizardSDT({InternalName})'")]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		#region Cancel Event

		// Produces the Cancel event body only when HasCancelAction is true; otherwise it returns
		// null instead of an empty string.
		[BaseDesignerNodeMethodImplementer("Cancel")]
		public string GenerateCancelEvent()
		{
			if (HasCancelAction())
			{
				StringBuilder strGeneratedCode = new StringBuilder();

				// The whole body is the single line return.
				AppendLine(strGeneratedCode, "return");

				return strGeneratedCode.ToString();
			}
			return null;
		}

		#endregion

		#region Previous Event

		// The Previous event body is one Do statement calling the node's generated DoPrevious
		// subroutine, whose name comes from its MethodDef pattern.
		[BaseDesignerNodeMethodImplementer("Previous")]
		public string GeneratePreviousEvent()
		{
			StringBuilder strGeneratedCode = new StringBuilder();

			AppendLine(strGeneratedCode, "Do " + this.GetEventNameFromId("DoPrevious"));

			return strGeneratedCode.ToString();
		}

		#endregion

		#region Next Event

		[BaseDesignerNodeMethodImplementer("Next")]
		public string GenerateNextEvent()
		{
			StringBuilder strGeneratedCode = new StringBuilder();

			AppendLine(strGeneratedCode, "Do " + this.GetEventNameFromId("DoNext"));

			return strGeneratedCode.ToString();
		}

		#endregion

		#region Finish Event

		// Finish calls DoNext, the same subroutine as the Next event, so Finish and Next produce
		// identical bodies.
		[BaseDesignerNodeMethodImplementer("Finish")]
		public string GenerateFinishEvent()
		{
			StringBuilder strGeneratedCode = new StringBuilder();

			AppendLine(strGeneratedCode, "Do " + this.GetEventNameFromId("DoNext"));

			return strGeneratedCode.ToString();
		}

		#endregion

		// Only GlobalWizardNext gets a parameter list, the node's WizardData variable with an &
		// prefix; every other method returns null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (method.Id == "GlobalWizardNext")
			{
				return "&" + GetVariableNameFromId("WizardData");
			}
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Maps the layout's variable names to this node's variables, for example &Steps to
		// &Steps_W1 when GetVariableNameFromId("Steps") yields Steps_W1; GetMappedSourceFromLayout
		// applies it in its variable pass.
		public Dictionary<string, string> GetVariableNameMap()
		{
			return new Dictionary<string, string>()
					   {
						   { "&Steps", "&" + GetVariableNameFromId("Steps") },
						   { "&StepNumber", "&" + GetVariableNameFromId("StepNumber") }

					   };
		}

		// Maps the quoted layout subroutine name 'GoToStep' to this node's GoToStep name;
		// GetMappedSourceFromLayout uses it on Do statements.
		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			return new Dictionary<string, string>()
			{
					{GetWizardLayoutEvent("GoToStep"), this.GetEventNameFromId("GoToStep")}
			};
		}

		#region Toggle subroutines

		// Delegates to WebFormHelper and passes this node and its FormDesignerPart.
		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return WebFormHelper.GenerateToggleSubroutineCode(this, FormDesignerPart);
		}

		// Both the collapsible image click and the title click use this one method, so the two
		// events get the same generated code.
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			return WebFormHelper.GenerateTitleClickEvent(this, FormDesignerPart);
		}

		#endregion

		#region Generator methods

		// Wraps a subroutine name in single quotes, for example GoToStep becomes 'GoToStep', the
		// form used for quoted sub names in the parsed events.
		public string GetWizardLayoutEvent(string internalName)
		{
			return "'" + internalName + "'";
		}

		// Returns an empty collection when there is no layout web panel. Otherwise each MethodCode
		// fragment in the layout's Events source becomes a Generated MethodDefAttribute, keeping
		// its name, type and HasParentheses flag, with a name pattern built from the control map.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> dynMethods = new BaseCollection<MethodDefAttribute>();

			WebPanel wizardLayout = this.GetLayoutObjectWebPanel();
			if (wizardLayout != null)
			{
				string wizardLayoutSource = wizardLayout.Parts.Get<EventsPart>().Source;

				XmlDocument wizardLayoutCopy = new XmlDocument();
				// The control map is read from a separate XmlDocument loaded from the outer XML of
				// the layout's main wizard node.
				wizardLayoutCopy.LoadXml(GetWizardLayoutMainNode(wizardLayout.WebForm.Document).OuterXml);

				Dictionary<string, string> controlMapDefinitionGeneration = GetControlMap(wizardLayoutCopy);

				// When the source is empty or only whitespace, no fragments are parsed and the
				// collection stays empty.
				if (!string.IsNullOrEmpty(wizardLayoutSource.Trim()))
				{
					BaseCollection<CodeFragment> parsedCallbackEvent = CodeFragment.GetParsedEventLines(wizardLayoutSource);

					foreach (CodeFragment fragment in parsedCallbackEvent.Where(
						(CodeFragment c) => c is MethodCode))
					{

						MethodCode method = (MethodCode)fragment;
						// 'GoToStep' is skipped because the node declares its own GoToStep
						// subroutine, and GetMethodNameTransformationMap redirects layout calls to
						// it.
						if (method.Name != GetWizardLayoutEvent("GoToStep"))
						{
							dynMethods.Add(new MethodDefAttribute(method.Name,
																  method.Type,
																  MethodVisibilityType_Enum.Generated,
																  CommonHelpers.GetFinalGenerationEventNamePattern(
																		  method.Name,
																		  controlMapDefinitionGeneration,
																		  new Dictionary<string, string>(),
																		  new Dictionary<string, string>(),
																		  webControlProperties), true, method.HasParentheses));
						}
					}
				}
			}
			return dynMethods;
		}

		// Reparses the layout's Events source and takes the first fragment that is a MethodCode
		// with the same type and name as the requested method. Its content is then passed through
		// GetMappedSourceFromLayout.
		public override string GetMethod(MethodDefAttribute method)
		{
			var userLayout = CodeFragment.GetParsedEventLines(GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source);
			var methodCode = userLayout.FirstOrDefault(p => p is MethodCode && ((MethodCode)p).Type == method.Type && ((MethodCode)p).Name == method.Name) as MethodCode;

			var newSource = methodCode?.GetContent();

			return GetMappedSourceFromLayout(newSource);
		}

		#region Auxiliar methods

		// Applies three nested Regex.Replace passes; the innermost runs first. Controls come
		// first, with any word between two non-word characters; then variables, with & plus a
		// letter and then letters, digits or underscores; then Do calls. Each pass hands its
		// matches to a ControlMatchEvaluator built over one map.
		internal string GetMappedSourceFromLayout(string source)
		{
			XmlDocument wizardLayoutCopy = new XmlDocument();
			// Unlike GetDynamicMethods, the layout node here comes from the designer part's root
			// WebFormNode, not from the layout web panel's form document.
			wizardLayoutCopy.LoadXml((FormDesignerPart.RootNode as WebFormNode).GetWizardLayoutMainNode().OuterXml);
			Dictionary<string, string> controlMapMethodGeneration = GetControlMap(wizardLayoutCopy);
			Dictionary<string, string> variableMapMethodGeneration = GetVariableNameMap();

			Dictionary<string, string> methodsNameTransformation = GetMethodNameTransformationMap();

			// In the outermost pattern, .+ is greedy and cannot cross a newline. For Do 'GoToStep'
			// it captures 'GoToStep', the key in the transformation map, but with two quoted
			// strings on one line it runs to the last quote.
			return Regex.Replace(
				Regex.Replace(

					Regex.Replace(
						source,
						@"\W(\w+)\W",
						new MatchEvaluator(
								new ControlMatchEvaluator(controlMapMethodGeneration).Evaluator)),
						@"(&[a-zA-Z][a-zA-Z_0-9]*)\W?",
						new MatchEvaluator(
								new ControlMatchEvaluator(variableMapMethodGeneration).Evaluator)),
						@"Do[\s\t]+([\x27\x22].+[\x27\x22])",
						new MatchEvaluator(
							new ControlMatchEvaluator(methodsNameTransformation).Evaluator));
		}


		// Repeatedly queries the layout copy with the XPath that
		// WebFormHelper.GetChangedControlNamesXPath builds from the current used names. Each node
		// found has its controlName renamed with this node's InternalName, the rename recorded,
		// and the new name added to the used list before the next query. The loop ends only when
		// the query returns no node.
		private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
		{
			List<string> usedControlNames = GetUsedControlNames();
			Dictionary<string, string> map = new Dictionary<string, string>();

			bool foundConflictingControl = true;

			while (foundConflictingControl)
			{
				foundConflictingControl = false;
				XmlNode controlNode = wizardLayoutDoc.SelectSingleNode(WebFormHelper.GetChangedControlNamesXPath(usedControlNames));
				if (controlNode != null)
				{
					foundConflictingControl = true;
					String oldControlName = controlNode.Attributes["controlName"].Value;
					String newControlName = WebFormHelper.GetNewControlName(oldControlName, base.InternalName);
					map[oldControlName] = newControlName;
					usedControlNames.Add(newControlName);
				}
			}

			// This entry is set after the loop, so it overrides any rename the loop produced for
			// SELDAZOWizardSteps and always points at this node's steps user control.
			map["SELDAZOWizardSteps"] = base.GetControlNameFromId("SELDAZOWizardStepsUC");

			return map;
		}

		// Collects panels in order: first those of each WizardStepNode child, in child order, then
		// the after-complete panel. Steps with a null WebComponent are skipped.
		public BaseCollection<WebPanel> GetWizardRelatedPanels()
		{
			var referencedPanels = new BaseCollection<WebPanel>();
			// Without a WizardStepsNode child, only the after-complete panel is considered.
			var wizardStepsNode = base.GetChildByType<WizardStepsNode>();
			if (wizardStepsNode != null)
			{
				foreach (var wizardStep in wizardStepsNode.GetChildrenByType<WizardStepNode>())
				{
					if (wizardStep.WebComponent != null)
					{
						// ReSharper disable once PossibleNullReferenceException
						referencedPanels.Add(wizardStep.WebComponent.GetKBObject(FormDesignerPart.Model) as WebPanel);
					}
				}
			}
			// The after-complete panel is added only when it is set and resolves to a KB object in
			// the designer model.
			if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
			{
				// ReSharper disable once PossibleNullReferenceException
				referencedPanels.Add(this.AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel);
			}

			return referencedPanels;
		}

		// Returns a fixed help page identifier for this node type.
		public override int GetHelpPageId()
		{
			return 21509;
		}

		#endregion

		#endregion
	}
}
