/*
 * Designer node for a wizard's steps: it shows the fixed caption "Steps", points to a help page,
 * and offers one command, which creates a wizard step.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("WizardSteps", false, "LanviRa.Resources.Icons, Steps_Wizard", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false, InternalNameDescription = "WizardSteps")]
	public class WizardStepsNode : BaseDesignerNode, IGetCommands
	{
		public override string InternalCaption
		{
			get { return "Steps"; }
		}

		public override int GetHelpPageId()
		{
			return 21510;
		}

		/// <summary>
		/// Because this is an iterator, a new create-step command object is built on each
		/// enumeration.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			//WizardStep
			yield return new Commands.CommandCreateWizardStep();
		}
	}
}
