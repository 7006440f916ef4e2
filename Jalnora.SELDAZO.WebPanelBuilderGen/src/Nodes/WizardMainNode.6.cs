/*
 * Produces the generated event code and the name mappings for a wizard node by reading a separate
 * layout web panel. Four generators supply one-line event bodies for the wizard buttons.
 * GetDynamicMethods parses the layout panel's events source into method definitions. GetMethod
 * sends the matched fragment through GetMappedSourceFromLayout, which rewrites it in three regex
 * passes. Those passes use the control, variable and method maps built here, and each map is
 * derived from the node's InternalName and its generated ids. GetWizardRelatedPanels gathers the
 * step components and the after-complete panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Most name patterns embed {InternalName}, but GlobalWizardNext
	// ("GlobalEvents.SELDAZO_WizardNext") and U_GlobalWizardNext ("'U_WizardNext'") do not, so
	// those two names are identical for every wizard node on a form.
	[NodeDefinition("WizardMain", false, "Wizard_main", InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.ReadOnly, "IncreaseStep_{InternalName}", true)]
	[MethodDef("LoadStep", MethodType_Enum.User, MethodVisibilityType_Enum.ReadOnly, "'LoadStep({InternalName})'", true)]
	[ControlDef("Description", ControlType_Enum.Button, ControlVisibilityType_Enum.ReadOnly, "Description_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.ReadOnly, "IsFinish_{InternalName}", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "GlobalEvents.SELDAZO_WizardNext", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.ReadOnly, "WizardSDT_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Button, ControlVisibilityType_Enum.ReadOnly, "Cancel_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.ReadOnly, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Button, ControlVisibilityType_Enum.ReadOnly, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.ReadOnly, "StepComponent_{InternalName}", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
	[ControlDef("Next", ControlType_Enum.Button, ControlVisibilityType_Enum.ReadOnly, "Next_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Button, ControlVisibilityType_Enum.ReadOnly, "Previous_{InternalName}", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "'Previous({InternalName})'", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Button, ControlVisibilityType_Enum.ReadOnly, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "'Next({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.User, MethodVisibilityType_Enum.ReadOnly, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "'Cancel({InternalName})'", true)]
	[MethodDef("FinishSub", MethodType_Enum.User, MethodVisibilityType_Enum.ReadOnly, "'FinishSub({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.ReadOnly, "IsValid_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.ReadOnly, "Steps_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.ReadOnly, "WizardData_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.ReadOnly, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.ReadOnly, "Step_{InternalName}", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "'Finish({InternalName})'", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.ReadOnly, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.ReadOnly, "Index_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.ReadOnly, "TableMainWizard_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.ReadOnly, "WizardStep_{InternalName}", true)]
	[MethodDef("GoToStep", MethodType_Enum.User, MethodVisibilityType_Enum.ReadOnly, "'GoToStep({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.User, MethodVisibilityType_Enum.ReadOnly, "'DoPrevious({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.User, MethodVisibilityType_Enum.ReadOnly, "'DoNext({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, IMethodsGenerator, ICardComponent
	{
		// Emits a bare "return" line as the Cancel event body only when HasCancelAction() holds;
		// otherwise it returns null rather than an empty string.
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Cancel")]
		public string GenerateCancelEvent()
		{
			if (HasCancelAction())
			{
				StringBuilder code = new StringBuilder();
				code.AppendLine("return");
				return code.ToString();
			}
			return null;
		}

		// The Previous event does no work itself: it runs the DoPrevious subroutine, resolved to
		// this node's generated event name.
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Previous")]
		public string GeneratePreviousEvent()
		{
			StringBuilder code = new StringBuilder();
			code.AppendLine("Do " + this.GetEventNameFromId("DoPrevious"));
			return code.ToString();
		}

		// The Next event only runs the DoNext subroutine, so the step-advance logic lives in one
		// place.
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Next")]
		public string GenerateNextEvent()
		{
			StringBuilder code = new StringBuilder();
			code.AppendLine("Do " + this.GetEventNameFromId("DoNext"));
			return code.ToString();
		}

		// Finish runs the same DoNext subroutine as Next, so both buttons share one advance path.
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Finish")]
		public string GenerateFinishEvent()
		{
			StringBuilder code = new StringBuilder();
			code.AppendLine("Do " + this.GetEventNameFromId("DoNext"));
			return code.ToString();
		}

		// Only GlobalWizardNext takes an argument: "&" plus the generated name of the WizardData
		// variable, passed by reference in the generated call. Every other method gets null.
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (method.InternalName == "GlobalWizardNext")
			{
				return "&" + this.GetVariableNameFromId("WizardData");
			}
			return null;
		}

		// Returns false for every method, whatever its definition.
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Maps the generic &Steps and &StepNumber names written in the layout events to this
		// node's own variable names. The second regex pass of GetMappedSourceFromLayout uses this
		// map.
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Dictionary<string, string> GetVariableNameMap()
		{
			return new Dictionary<string, string>()
			{
				{ "&Steps", "&" + this.GetVariableNameFromId("Steps") },
				{ "&StepNumber", "&" + this.GetVariableNameFromId("StepNumber") },
			}
;
		}

		// Holds one entry: the quoted 'GoToStep' name as the layout events spell it, mapped to
		// this node's GoToStep event name. The third regex pass uses it to retarget "Do
		// 'GoToStep'" calls.
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			var methodMap = new Dictionary<string, string>();
			var wizardLayoutEvent = this.GetWizardLayoutEvent("GoToStep");
			var wizardMainEvent = GetEventNameFromId("GoToStep");
			methodMap.Add(wizardLayoutEvent, wizardMainEvent);
			return methodMap;
		}

		// Wraps the name in single quotes, for example GoToStep becomes 'GoToStep', so it compares
		// equal to user-subroutine names parsed from the layout events source.
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWizardLayoutEvent(string internalName)
		{
			return "\'" + internalName + "\'";
		}

		// Turns each method fragment of the layout panel's events into a read-only
		// MethodDefAttribute. It returns an empty collection when there is no layout panel or when
		// the source is blank after trimming.
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();
			var wizardPanel = this.GetLayoutObjectWebPanel();
			if (wizardPanel != null)
			{
				string source = wizardPanel.Parts.Get<EventsPart>().Source;
				XmlDocument wizardLayoutDoc = new XmlDocument();
				wizardLayoutDoc.LoadXml(this.GetWizardLayoutMainNode(wizardPanel.WebForm.Document).OuterXml);
				// The control map renames layout control names to node-specific ones, and it feeds
				// the final event name pattern of each dynamic method.
				var controlsDictionary = this.GetControlMap(wizardPanel.WebForm.Document);

				if (!string.IsNullOrEmpty(source.Trim()))
				{
					IEnumerable<CodeFragment> codeFragments = CodeFragment.GetParsedEventLines(source);
					foreach (MethodCode methodCode in codeFragments.Where(c => c is MethodCode))
					{
						// we exclude the GoToStep event from being copied in the dynamic methods because it is defined inside the wizard main
						if (methodCode.Name != this.GetWizardLayoutEvent("GoToStep"))
						{
							// The name pattern is built from the control map alone; the two empty
							// dictionaries mean no variable or method renaming applies at this
							// stage. The parsed type and parentheses flag are copied through
							// unchanged.
							methods.Add(new MethodDefAttribute(methodCode.Name, methodCode.Type, MethodVisibilityType_Enum.ReadOnly, LayoutObjectEventsHelper.GetFinalGenerationEventNamePattern(methodCode.Name, controlsDictionary, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties), true, methodCode.HasParentheses));
						}
					}
				}
			}

			return methods;
		}

		// Re-parses the layout events and takes the first method fragment whose Name equals the
		// requested InternalName. It passes that fragment's Name, or null when nothing matches, to
		// GetMappedSourceFromLayout.
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetMethod(MethodDefAttribute method)
		{
			var codeFragments = CodeFragment.GetParsedEventLines(this.GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source);
			MethodCode methodCode = codeFragments.FirstOrDefault((CodeFragment c) => c is MethodCode && (((MethodCode)c).Name == method.InternalName)) as MethodCode;
			return GetMappedSourceFromLayout(methodCode?.Name);
		}

		// Rewrites layout text in three ordered passes: control names, then &variables, then Do
		// calls. A ControlMatchEvaluator built over the matching map handles every match.
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GetMappedSourceFromLayout(string source)
		{
			// The layout document comes from LayoutObjectCache, keyed by the EntityKey of the
			// layout object on the root WebFormNode, not from the layout panel's WebForm.
			XmlDocument wizardLayoutDoc = (XmlDocument)LayoutObjectCache.GetLayoutObject((this.FormDesignerPart.RootNode as WebFormNode).LayoutObject.EntityKey, this.Model).Layout;
			Dictionary<string, string> controlsDictionary = this.GetControlMap(wizardLayoutDoc);
			Dictionary<string, string> stepVariableMap = this.GetVariableNameMap();
			Dictionary<string, string> methodNameMap = this.GetMethodNameTransformationMap();
			// The pattern consumes a non-word character on each side of the word, and regex
			// matches do not overlap. In "(A,B)" the comma is used up by the match for A, so B is
			// not matched. A word at the very start or end of the text is never matched.
			string result = Regex.Replace(source, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlsDictionary).Evaluator);
			// Captures "&" followed by a letter and then letters, digits or underscores, plus one
			// optional trailing non-word character. For example, "&StepNumber)" captures
			// "&StepNumber".
			result = Regex.Replace(result, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(stepVariableMap).Evaluator);
			// ".+" is greedy and does not cross newlines. In "Do 'GoToStep' // 'x'" the capture
			// runs from the first quote to the last quote on the line, not just 'GoToStep'.
			return Regex.Replace(result, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);
		}

		// Builds the control-name map one control per pass. Each pass re-runs the XPath against
		// the grown usedControlNames set and takes the first node whose controlName is not yet
		// used. It records the new name derived from InternalName and then marks the old name as
		// used. Each pass adds a name that was not yet present, so the loop ends once no unmatched
		// node remains.
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
		{
			var usedControlNames = GetUsedControlNames();
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			bool changed = true;

			while (changed)
			{
				changed = false;
				XmlNode tNode = wizardLayoutDoc.SelectNodes(WebFormHelper.GetChangedControlNamesXPath(usedControlNames)).Cast<XmlNode>().FirstOrDefault(changedControlNamesNode => !usedControlNames.Contains(changedControlNamesNode.Attributes["controlName"].Value));
				if (tNode != null)
				{
					changed = true;
					string before = tNode.Attributes["controlName"].Value;
					string after = WebFormHelper.GetLayoutDefiledControlNewControlName(before, this.InternalName);
					controlNameMap[before] = after;
					usedControlNames.Add(before);
				}
			}
			// Set after the loop, so this fixed entry replaces any mapping the loop produced for
			// SELDAZOWizardSteps.
			controlNameMap["SELDAZOWizardSteps"] = this.GetControlNameFromId("SELDAZOWizardStepsUC");
			return controlNameMap;
		}

		// Collects the web panel of each step under the WizardStepsNode child that has a
		// WebComponent, then the after-complete panel. Steps come first, in child order.
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BaseCollection<WebPanel> GetWizardRelatedPanels()
		{
			BaseCollection<WebPanel> wizardRelatedPanels = new BaseCollection<WebPanel>();
			WizardStepsNode wizardStepsNode = this.GetChildByType<WizardStepsNode>();
			if (wizardStepsNode != null)
			{
				foreach (WizardStepNode wizardStep in wizardStepsNode.GetChildrenByType<WizardStepNode>())
				{
					if (wizardStep.WebComponent != null)
					{
						wizardRelatedPanels.Add(wizardStep.WebComponent.GetKBObject(this.FormDesignerPart.Model) as WebPanel);
					}
				}
			}
			// The after-complete panel is added only when it resolves to a KB object in the
			// designer's model; it is resolved again for the Add.
			if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
			{
				wizardRelatedPanels.Add(this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) as WebPanel);
			}
			return wizardRelatedPanels;
		}

		// The help page id is a constant, so every wizard node reports the same page whatever its
		// configuration.
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 21509;
		}
	}
}
