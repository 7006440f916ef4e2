/*
 * Describes a wizard node in a web panel designer and tells the web form generator which of the
 * node's declared variables, methods, options and form elements it may use. The class attributes
 * declare every method, variable and control the node owns by a logical name mapped to a template
 * holding {InternalName}. Configure then refers back to those logical names through
 * AllowParameter, AllowVariable and AllowMethod. The other interface members answer designer
 * queries: default property values, which commands to offer, which properties to show, and a pass
 * over parsed method code that attaches a comment to each recognised wizard method.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Linq;

		using Artech.Genexus.Common;
		using Artech.Genexus.Common.Parts;
		using Artech.Genexus.Common.Parts.WebForm;
		using Artech.Genexus.Common.Parts.WebComponents;
		using Artech.Genexus.Common.Objects;
		using Artech.Genexus.Common.Types;
		using Artech.Common.Helpers.Structure;
		using Artech.Common.Diagnostics;

		using Jalnora.SELDAZO.ObjectDesigner.UDM;
		using Jalnora.SELDAZO.ObjectDesigner.Interop;
		using Jalnora.SELDAZO.ObjectDesigner.Generator;
		using Jalnora.SELDAZO.ObjectDesigner.Commands;
		using Jalnora.SELDAZO.Common;
		using Jalnora.SELDAZO.Common.CodeParseHelper;

		using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

		using Artech.Common.Framework.Commands;

		using LanviRa.Resources;
	

		// Each declaration pairs a logical name, used elsewhere in this class such as "DoNext" in
		// AllowMethod, with a generated name template; every template embeds {InternalName}, so
		// each generated name is tied to this node's internal name. Renaming a logical name here
		// means renaming the matching string in Configure or in the Generate name checks, or the
		// lookup no longer lines up.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
		[MethodDefAttribute("DoNext",MethodType_Enum.Script,MethodVisibilityType_Enum.Public,"'DoNext({InternalName})'", true )]
		[MethodDefAttribute("DoPrevious",MethodType_Enum.Script,MethodVisibilityType_Enum.Public,"'DoPrevious({InternalName})'", true )]
		[MethodDefAttribute("LoadStep",MethodType_Enum.Script,MethodVisibilityType_Enum.Public,"'LoadStep({InternalName})'", true )]
		[MethodDefAttribute("LoadConditionalStepControler",MethodType_Enum.Script,MethodVisibilityType_Enum.Public,"'LoadConditionalStepController({InternalName})'", true )]
		[MethodDefAttribute("InitializeWizardSDT",MethodType_Enum.Script,MethodVisibilityType_Enum.Private,"'U_InitializeWizardSDT({InternalName})'", true )]
		[MethodDefAttribute("GlobalWizardNext",MethodType_Enum.Event,MethodVisibilityType_Enum.Public,"GlobalEvents.SELDAZO_WizardNext", true )]
		[MethodDefAttribute("U_GlobalWizardNext",MethodType_Enum.Script,MethodVisibilityType_Enum.Private,"'U_WizardNext'", true )]
		[MethodDefAttribute("UserAfterCompleteSub",MethodType_Enum.Script,MethodVisibilityType_Enum.Private,"'U_AfterComplete({InternalName})'", true )]
		[MethodDefAttribute("UserBeforeCompleteWizard",MethodType_Enum.Script,MethodVisibilityType_Enum.Private,"'U_BeforeComplete({InternalName})'", true )]
		[MethodDefAttribute("GoToStep",MethodType_Enum.Script,MethodVisibilityType_Enum.Public,"'GoToStep({InternalName})'", true )]
		[MethodDefAttribute("UserLoadStep",MethodType_Enum.Script,MethodVisibilityType_Enum.Private,"'U_LoadStep({InternalName})'", true )]
		[MethodDefAttribute("Finish",MethodType_Enum.Event,MethodVisibilityType_Enum.Public,"'Finish({InternalName})'", true )]
		[MethodDefAttribute("Cancel",MethodType_Enum.Event,MethodVisibilityType_Enum.Public,"'Cancel({InternalName})'", true )]
		[MethodDefAttribute("Next",MethodType_Enum.Event,MethodVisibilityType_Enum.Public,"'Next({InternalName})'", true )]
		[MethodDefAttribute("Previous",MethodType_Enum.Event,MethodVisibilityType_Enum.Public,"'Previous({InternalName})'", true )]
		[MethodDefAttribute("CollapsibleImageClick",MethodType_Enum.Event,MethodVisibilityType_Enum.Public,"CollapsibleImage_{InternalName}.Click", true )]
		[MethodDefAttribute("TitleClick",MethodType_Enum.Event,MethodVisibilityType_Enum.Public,"TextBlock_Title_{InternalName}.Click", true )]
		[MethodDefAttribute("ToggleSubroutine",MethodType_Enum.Script,MethodVisibilityType_Enum.Public,"'ToggleCollapsibleSection({InternalName})'", true )]
		[VariableDefAttribute("IsFinish",VariableVisibilityType_Enum.Public,"IsFinish_{InternalName}", true )]
		[VariableDefAttribute("IsValidWizard",VariableVisibilityType_Enum.Public,"IsValid_{InternalName}", true )]
		[VariableDefAttribute("IsWizardStepAvailable",VariableVisibilityType_Enum.Public,"IsWizardStepAvailable_{InternalName}", true )]
		[VariableDefAttribute("Steps",VariableVisibilityType_Enum.Public,"Steps_{InternalName}", true )]
		[VariableDefAttribute("Step",VariableVisibilityType_Enum.Public,"Step_{InternalName}", true )]
		[VariableDefAttribute("AuxIndex",VariableVisibilityType_Enum.Public,"Index_{InternalName}", true )]
		[VariableDefAttribute("WizardData",VariableVisibilityType_Enum.Public,"WizardData_{InternalName}", true )]
		[VariableDefAttribute("WizardSDT",VariableVisibilityType_Enum.Public,"WizardSDT_{InternalName}", true )]
		[VariableDefAttribute("IncreaseStep",VariableVisibilityType_Enum.Public,"IncreaseStep_{InternalName}", true )]
		[VariableDefAttribute("StepNumber",VariableVisibilityType_Enum.Public,"StepNumber_{InternalName}", true )]
		[VariableDefAttribute("WizardStep",VariableVisibilityType_Enum.Public,"WizardStep_{InternalName}", true )]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Previous", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Widget, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Previous_{InternalName}", true)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Next", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Widget, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Next_{InternalName}", true)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Finish", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Widget, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Finish_{InternalName}", true)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Cancel", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Widget, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Cancel_{InternalName}", true)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("CollapsibleImageContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Widget, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "CollapsibleImageContainer_{InternalName}", true)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("SELDAZOWizardStepsUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Widget, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "SELDAZOWizardStepsUC_{InternalName}", true)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("CollapsibleImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Widget, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}", true)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("WizardStepComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Widget, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "StepComponent_{InternalName}", true)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TitleTextblock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Widget, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}", true)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Icon", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Widget, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Icon_{InternalName}", true)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Description", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Widget, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Description_{InternalName}", true)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TitleCell", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Widget, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "TitleCell_Title_{InternalName}", true)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TitleContainerTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Widget, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "TitleContainerTable_{InternalName}", true)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ResponsiveTable_ContainerNode", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}", true)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableMainWizard", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "TableMainWizard_{InternalName}", true)]
		public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Configures the rules for generating the WebForm associated to this node.
		/// </summary>
		/// <param name="webForm">The WebFormNode associated to this node.</param>
		/// <param name="sender">The object that started the generation (see <seealso cref="Object" />).</param>
		/// <remarks>Use the methods <seealso cref="WebFormNode.AddCondition" />,
		///  <seealso cref="WebFormNode.AllowVariable" />, <seealso cref="WebFormNode.AllowParameter"/>,
		/// <seealso cref="WebFormNode.AllowControl"/>, <seealso cref="WebFormNode.AllowMethod"/> and 
		/// <seealso cref="WebFormNode.AllowFormElementContainer"/>
		/// to build the generation rules for Webformnode node.
		/// </remarks> 
		void IAbstractWebFormGenerator.Configure(WebFormNode webForm, object sender)
		{
			// The web form takes this node's responsive layout object before any variables are
			// created or allowed.
			webForm.ResponsiveLayoutObject = this.ResponsiveLayoutObject;
			// Runs before every Allow call below, so the variables exist when the allow rules are
			// recorded.
			webForm.CreateVariables();

			// These seven variables are exposed as parameters of the generated form;
			// IsWizardStepAvailable is also allowed again as a plain variable further down.
			webForm.AllowParameter(this, ConditionedVariableDef.InternalName_Enum.IsFinish);
			webForm.AllowParameter(this, ConditionedVariableDef.InternalName_Enum.IsValidWizard);
			webForm.AllowParameter(this, ConditionedVariableDef.InternalName_Enum.IsWizardStepAvailable);
			webForm.AllowParameter(this, ConditionedVariableDef.InternalName_Enum.Step);
			webForm.AllowParameter(this, ConditionedVariableDef.InternalName_Enum.WizardData);
			webForm.AllowParameter(this, ConditionedVariableDef.InternalName_Enum.WizardSDT);
			webForm.AllowParameter(this, ConditionedVariableDef.InternalName_Enum.WizardStep);
			// The fullheight option is allowed with true as its value, and GetDefaultValue gives
			// the default for the same option path.
			webForm.AllowOption(this, "fullheight", true);
			webForm.ResponsiveLayoutObject = this.ResponsiveLayoutObject;
			// Script methods the form may emit; each string must match a logical name in a
			// MethodDefAttribute on the class, such as "LoadConditionalStepControler" with that
			// spelling, while its generated template reads
			// 'LoadConditionalStepController({InternalName})'.
			webForm.AllowMethod(this, "InitializeWizardSDT");
			webForm.AllowMethod(this, "LoadStep");
			webForm.AllowMethod(this, "LoadConditionalStepControler");
			webForm.AllowMethod(this, "GoToStep");
			webForm.AllowMethod(this, "DoNext");
			webForm.AllowMethod(this, "DoPrevious");
			webForm.AllowMethod(this, "ToggleSubroutine");

			// Variables allowed without being parameters: the step list, an auxiliary index, the
			// step increment and the step number.
			webForm.AllowVariable(this, ConditionedVariableDef.InternalName_Enum.IsWizardStepAvailable);
			webForm.AllowVariable(this, ConditionedVariableDef.InternalName_Enum.Steps);
			webForm.AllowVariable(this, ConditionedVariableDef.InternalName_Enum.AuxIndex);
			webForm.AllowVariable(this, ConditionedVariableDef.InternalName_Enum.IncreaseStep);
			webForm.AllowVariable(this, ConditionedVariableDef.InternalName_Enum.StepNumber);
			webForm.AllowMethod(this, "InitializeWizardSDT");
			// These are the private user hook subroutines from the class attributes, such as
			// 'U_LoadStep({InternalName})' and 'U_WizardNext'.
			webForm.AllowMethod(this, "UserLoadStep");
			webForm.AllowMethod(this, "U_GlobalWizardNext");
			webForm.AllowMethod(this, "UserAfterCompleteSub");
			webForm.AllowMethod(this, "UserBeforeCompleteWizard");

			#region WebApplication

			// The web app manifest element is allowed alongside the WebAppLink element below.
			webForm.AllowFormElement(this, "webappmanifest", true);

			webForm.AllowFormElement(this, "WebAppLink", true);

			webForm.AllowFormElement(this, "WebAppLink", true);

			webForm.AllowFormElement(this, "WebAppLink", true);

			webForm.AllowFormElement(this, "WebAppLink", true);

			#endregion
		}

		#endregion

		#region INodeGetDefaultValue Members

		// Gives the default value for a property path of this node.
		string INodeGetDefaultValue.GetDefaultValue(string path)
		{
			// Only the fullheight attribute path has a default; any other path, including null,
			// falls to the default branch and returns null.
			switch (path)
			{
				//WizardMain
				case ParsePathConstants.WIZARDMAIN_ATTRIBUTE_FULLHEIGHT:
					return ParsePathConstants.WIZARDMAIN_DEFVALUE_FULLHEIGHT;
				default:
					return null;
			}
		}

		#endregion

		#region IGetCommands Members

		// This is an iterator, so each condition below is checked when the caller enumerates, not
		// when the method is called; enumerating twice checks the node state again.
		IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetCommands()
		{
			// Creating a wizard step is always offered and always comes first.
			yield return new CommandCreateWizardStep();

			// The command to open the after complete panel appears only when a panel is linked.
			if (this.AfterCompletePanel != null)
			{
				yield return new CommandOpenAfterCompletePanel();
			}

			// Likewise, opening the wizard SDT is offered only when an SDT is set.
			if (this.SDT != null)
			{
				yield return new CommandOpenWizardSDT();
			}
			
			// The three import commands appear only while the node has no AttributesNode child;
			// once such a child exists, the list shrinks to the commands above.
			if (this.GetChildByType<AttributesNode>() == null)
			{
				yield return new CommandAddAttributesFromTransaction();
				yield return new CommandAddAttributesFromDataProvider();
				yield return new CommandAddAttributesFromSDT();
			}
		}


		// Lookup by command name gives null for any name, so commands reach the designer only
		// through GetCommands.
		IBaseDesignerNodeCommand IGetCommands.GetCommand(string commandName)
		{
			return null;
		}

		#endregion

		#region IVariablesGenerator Members

		// This node returns null here and contributes no local variable source.
		IEnumerable<string> IVariablesGenerator.GetLocalVariablesSource(Jalnora.SELDAZO.Common.CodeParseHelper.VariableCollection vars)
		{
			return null;
		}
		#endregion

		#region IMethodsGenerator Members

		// Returns null, so this node emits no static method code through this interface.
		IEnumerable<string> IMethodsGenerator.Generate(Jalnora.SELDAZO.Common.CodeParseHelper.MethodCollection methods)
		{
			return null;
		}

		#endregion

		#region INodeIsVisibleProperty Members

		// Decides whether the designer shows a named property of this node.
		bool INodeIsVisibleProperty.IsVisible(string propName)
		{
			// The after complete panel property is shown only when a panel is set; every other
			// property name gives false.
			if(propName == WizardMainNode.PropertyName.AFTERCOMPLETEPANEL)
				return this.AfterCompletePanel != null;

			return false;
		}
		#endregion

		#region IDynamicMethodsGenerator Members

		// Walks the parsed code fragments and attaches a comment to each method fragment whose
		// name is one of this wizard's methods.
		IEnumerable<string> IDynamicMethodsGenerator.Generate(CodeParseHelper scriptHelper)
		{
			// The code list starts empty and nothing is added to it below, so the caller receives
			// an empty, non-null list.
			List<string> code = new List<string>();
			bool hasCondition = this.Model.GetChildByType<WizardStepNode>().Any(w => w.HasCondition);

			// Only MethodCode fragments are kept, so the foreach below casts each item to
			// MethodCode without failing.
			List<CodeFragment> codeNodesUsingScript = scriptHelper.CodeFragments.Where(c => c is MethodCode).ToList();
			// With no method fragments the loop is skipped and the empty list is returned.
			if (codeNodesUsingScript.Any())
			{
				foreach (MethodCode code_it in codeNodesUsingScript)
				{
						// Most names are compared ordinally and ignore case, so "userloadstep"
						// matches as well.
						if (string.Compare(code_it.MethodName, "UserLoadStep", StringComparison.OrdinalIgnoreCase) == 0)
						{
							// Debug.Assert only takes effect in debug builds; in release a
							// UserLoadStep fragment with another parent still gets the comment.
							System.Diagnostics.Debug.Assert(code_it.Parent is WizardStepNode);
							code_it.AddComment("Load the wizard with SDT information.");
						}
						else if (string.Compare(code_it.MethodName, "UserAfterCompleteSub", StringComparison.OrdinalIgnoreCase) == 0)
						{
							code_it.AddComment("Load the wizard with SDT information.");
						}
						else if (string.Compare(code_it.MethodName, "UserBeforeCompleteWizard", StringComparison.OrdinalIgnoreCase) == 0)
						{
							code_it.AddComment("Load the wizard with SDT information.");
						}
						else if (string.Compare(code_it.MethodName, "GlobalWizardNext", StringComparison.OrdinalIgnoreCase) == 0)
						{
							code_it.AddComment("Load the wizard with SDT information.");
						}
						else if (string.Compare(code_it.MethodName, "GoToStep", StringComparison.OrdinalIgnoreCase) == 0)
						{
							code_it.AddComment("Load the wizard with SDT information.");
						}
						else if (code_it.MethodName.StartsWith("Next"))
						{
							code_it.AddComment("Load the wizard with SDT information.");
						}
						else if (string.Compare(code_it.MethodName, "Cancel", StringComparison.OrdinalIgnoreCase) == 0)
						{
							code_it.AddComment("Load the wizard with SDT information.");
						}
						else if (string.Compare(code_it.MethodName, "Finish", StringComparison.OrdinalIgnoreCase) == 0)
						{
							code_it.AddComment("Load the wizard with SDT information.");
						}
						else if (code_it.MethodName.StartsWith("Previous"))
						{
							code_it.AddComment("Load the wizard with SDT information.");
						}
						else if (string.Compare(code_it.MethodName, "LoadStep", StringComparison.OrdinalIgnoreCase) == 0)
						{
							code_it.AddComment("Load the wizard with SDT information.");
						}
						else if (string.Compare(code_it.MethodName, "LoadConditionalStepController", StringComparison.OrdinalIgnoreCase) == 0)
						{
							code_it.AddComment("Load the wizard with SDT information.");
						}

						else if (string.Compare(code_it.MethodName, "InitializeWizardSDT", StringComparison.OrdinalIgnoreCase) == 0)
						{
							code_it.AddComment("Load the wizard with SDT information.");
						}

						else if (string.Compare(code_it.MethodName, "DoNext", StringComparison.OrdinalIgnoreCase) == 0)
						{
							code_it.AddComment("Load the wizard with SDT information.");
						}

						else if (string.Compare(code_it.MethodName, "DoPrevious", StringComparison.OrdinalIgnoreCase) == 0)
						{
							code_it.AddComment("Load the wizard with SDT information.");
						}
				}
			}

			return code;
		}
		#endregion
	}
}
