/*
 * Generates the FinishSub procedure. It uses the user's before-complete hook as a validation gate,
 * and when the wizard stays valid it moves WizardStep past the last step and emits the
 * step-loading call.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Wizard - Main
	/// </summary>
	public partial class WizardMainNode : BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicMethodsGenerator, ICardComponent
	{
		/// <summary>
		/// FinishSub({InternalName})
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("FinishSub")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateFinishSubroutine()
		{
			StringBuilder src = default(StringBuilder);
			src = new StringBuilder();
			string varWizardStep = default(string);
			varWizardStep = GetVariableName("WizardStep");
			// IsValidWizard is reset to True before the hook runs, so a False left from an earlier
			// attempt does not block completion. Only the hook can veto.
			src.AppendLine(String.Concat("&", GetVariableName("IsValidWizard"), " = True"));
			src.AppendLine(String.Concat("Do ", GetMethodName("UserBeforeCompleteWizard")));
			src.AppendLine(String.Concat("If &", GetVariableName("IsValidWizard")));
			WizardStepsNode stepsNode = default(WizardStepsNode);
			// When no WizardStepsNode child exists, no step number is assigned, but the
			// step-loading call is still emitted inside the If.
			stepsNode =  base.GetChildByType<WizardStepsNode>();
			if (stepsNode != null)
			{
				// The target is one past the last step. For example, with 4 WizardStepNode
				// children the generated line sets WizardStep to 5.
				src.AppendLine(String.Format("&{0} = {1}", varWizardStep, stepsNode.GetChildrenByType<WizardStepNode>().Count() + 1));
			}
			LoadStepMethodToCall(src, true);
			src.AppendLine("EndIf");
			return src.ToString();
		}
	}
}
