/*
 * Reads the wizard layout web panel, both its events source and its web form XML, and uses it to
 * build maps from layout names to generated names. These maps let the layout's event code be
 * rewritten for this node and its events be exposed as dynamic methods. GetDynamicMethods and
 * GetMappedSourceFromLayout each rebuild the control map from the layout document on every call.
 * GetControlMap grows its map step by step from the set returned by GetUsedControlNames. The class
 * also collects the web panels tied to the wizard's steps and after-complete panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef declares a fixed member with a name pattern that
	// embeds {InternalName}, so two wizards on one panel produce different names for the same
	// role.
	[ControlDef("Finish", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
	[MethodDef("DoNext", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Default, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Default, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Default, "'U_WizardNext'", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Default, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Default, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Default, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
	[MethodDef("FinishSub", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'FinishSub({InternalName})'", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
        /// <summary>
        /// Gets the dynamic methods
        /// </summary>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			// The collection starts empty and is returned as is when there is no usable layout web
			// panel or the layout has no events source.
			ICollection<MethodDefAttribute> methodDefAttributes = new BaseCollection<MethodDefAttribute>();
			// Source
			KBObject layoutObject = GetLayoutObjectWebPanel();
			// The is test is also false for null, so a missing layout object gives an empty result
			// rather than an exception.
			if (!(layoutObject is WebPanel))
			{
				return methodDefAttributes;
			}

			String source = ((WebPanel)layoutObject).Parts.Get<EventsPart>().Source;
			XmlDocument xmlDocWizardLayout = new XmlDocument();
			xmlDocWizardLayout.LoadXml(GetWizardLayoutMainNode(((WebPanel)layoutObject).WebForm.Document).OuterXml);
			// The control map feeds the name pattern built for each method below, so event names
			// that refer to layout controls follow the renamed controls.
			Dictionary<String, String> controlMap = GetControlMap(((WebPanel)layoutObject).WebForm.Document);

			// A source made only of whitespace yields no dynamic methods.
			if (!String.IsNullOrEmpty(source.Trim()))
			{
				// Only parsed fragments that are MethodCode become methods; other event lines are
				// skipped.
				foreach (MethodCode methodCode in CodeFragment.GetParsedEventLines(source).Where(c => c is MethodCode))
				{
					// Ignore GoToStep Event because it will be overriten 
					if (methodCode.Name != GetWizardLayoutEvent("GoToStep"))
					{
						// Each layout event becomes a private MethodDef that keeps its parsed
						// name, type and parentheses flag. Its generated name pattern is mapped
						// through the control map only, because empty variable and method maps are
						// passed.
						methodDefAttributes.Add(new MethodDefAttribute(methodCode.Name, methodCode.Type, MethodVisibilityType_Enum.Private, CommonHelpers.GetFinalGenerationEventNamePattern(methodCode.Name, controlMap, new Dictionary<String, String>(), new Dictionary<String, String>(), webControlProperties), true, methodCode.HasParentheses));
					}
				}
			}
			// GoToStep is left out of this result, so the only definition for it is the one
			// declared in the class attributes.
			return methodDefAttributes;
		}

		/// <summary>
		/// Gets the method code source
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			// The events source is parsed again on each call and nothing is cached.
			var events = CodeFragment.GetParsedEventLines(GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source);
			// This matches the first parsed method whose name equals the requested name. When none
			// matches, an empty source is passed on to map.
			var wizardCode = events.FirstOrDefault(e => e is MethodCode && ((MethodCode)e).Name == method.Name) as MethodCode;
			// With no match the mapping runs on an empty string. Otherwise the method's full
			// source, header included, is rewritten so that names inside the header are mapped
			// too.
			return GetMappedSourceFromLayout(wizardCode == null ? String.Empty : wizardCode.GetSourceWithHeader());
		}

		/// <summary>
		/// Gets the code from the wizard layout source for methods like user defined methods, before/after complete, 
		/// actions for the toolbar buttons.
		/// </summary>
		/// <param name="source">Original code</param>
		/// <returns>Transformed code</returns>
		internal string GetMappedSourceFromLayout(string source)
		{
			var wizardLayoutDoc = GetLayoutObjectWebPanel().WebForm.Document;
			XmlDocument wizardLayoutMainNode = new XmlDocument();
			wizardLayoutMainNode.LoadXml(GetWizardLayoutMainNode(wizardLayoutDoc).OuterXml);
			var controlMap = GetControlMap(wizardLayoutDoc);
			var variableNameMap = GetVariableNameMap();
			// Three passes follow, in a fixed order: control names, then variables, then Do calls.
			var methodsNameMapTo = GetMethodNameTransformationMap();

			// The lookarounds take no characters, so in " Next.Visible " the word Next is matched
			// between the space and the dot. A word at the very start or end of the source has no
			// neighbour character and is not matched. Because quotes count as non-word characters,
			// a name inside Do 'X' is also offered to the control map in this pass.
			var newExpr = Regex.Replace(source, @"(?<=\W)(\w+)(?=\W)", new ControlMatchEvaluator(controlMap).Evaluator);
			// This matches an ampersand, then a letter, then letters, digits or underscores, plus
			// at most one following non-word character. In "&Step_1)" the whole match is
			// "&Step_1)" and group 1 is "&Step_1".
			newExpr = Regex.Replace(newExpr, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
			// The .+ is greedy and stops only at line ends, so in Do 'A' // 'B' the group runs
			// from the first quote to the last quote on that line.
			newExpr = Regex.Replace(newExpr, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodsNameMapTo).Evaluator);
			return newExpr;
		}
		/// <summary>
		/// Gets a map between the controls defined in the wizard panel and the new controls that will be embedded in the wizard panel.
		/// </summary>		
		/// <param name="wizardLayoutDoc">Layout document to be processed</param>
		/// <returns>Control map. The key contains old control name, and the value the control newly generated name</returns>
		private Dictionary<String, String> GetControlMap(XmlDocument wizardLayoutDoc)
		{
            // The keys are control names declared in the layout, and the values are the names
            // generated for this node.
            Dictionary<String, String> controlMap = new Dictionary<string, string>();
            HashSet<String> usedControlNames = GetUsedControlNames();

            // The loop maps one control per pass and repeats until a pass finds no unmapped
            // control. It ends because each pass adds a new key to controlMap.
            bool changedNames = true;
            while (changedNames)
            {
                changedNames = false;

                // The XPath is rebuilt from usedControlNames on each pass. That set grows below,
                // so later passes can select nodes that the first query did not select.
                XmlNode changedControlName = wizardLayoutDoc.SelectNodes(WebFormHelper.GetChangedControlNamesXPath(usedControlNames)).Cast<XmlNode>().FirstOrDefault(cn => !controlMap.ContainsKey(cn.Attributes["controlName"].Value));
                if (changedControlName != null)
                {
                    changedNames = true;

                    string declaredControlName = changedControlName.Attributes["controlName"].Value;
                    // The new name is derived from the declared name and this node's InternalName.
                    string newControlName = WebFormHelper.GetLayoutDefiledControlNewControlName(declaredControlName, InternalName);
                    controlMap[declaredControlName] = newControlName;
                    // Recording the declared name changes the next XPath query, which is why the
                    // search is repeated rather than done once.
                    usedControlNames.Add(declaredControlName);
                }
            }


            // This entry is set after the loop, so it always replaces any mapping for
            // SELDAZOWizardSteps that the loop produced, and it points at the name generated for
            // the SELDAZOWizardStepsUC control.
            controlMap["SELDAZOWizardSteps"] = GetControlNameFromId("SELDAZOWizardStepsUC");
			return controlMap;
		}

		/// <summary>
		/// Gets the panels that has something to do with the wizard panel
		/// </summary>
		public BaseCollection<WebPanel> GetWizardRelatedPanels()
		{
			// The result holds step component panels in child order, followed by the
			// after-complete panel when there is one.
			BaseCollection<WebPanel> relatedPanels = new BaseCollection<WebPanel>();

			// With no WizardStepsNode child, only the after-complete panel can be added.
			WizardStepsNode wizardSteps = GetChildByType<WizardStepsNode>();

			if (wizardSteps != null)
			{
				foreach (WizardStepNode wizardStepNode in wizardSteps.GetChildrenByType<WizardStepNode>())
				{
					// Steps with no web component are skipped.
					if (wizardStepNode.WebComponent != null)
						relatedPanels.Add(wizardStepNode.WebComponent.GetKBObject(FormDesignerPart.Model) as WebPanel);
				}
			}

			// The after-complete panel is added only when it is set and resolves to a KB object in
			// this model.
			if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null )
				relatedPanels.Add(AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel);

			return relatedPanels;
		}

		/// <summary>
		/// Get the help page number
		/// </summary>
		public override int GetHelpPageId()
		{
            // This fixed identifier is what the designer uses to pick this node's help page.
            return 0x5405;
		}
	}
}
