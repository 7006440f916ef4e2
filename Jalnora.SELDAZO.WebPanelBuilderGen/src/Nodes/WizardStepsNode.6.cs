/*
 * Defines a designer tree node for a wizard's steps, captioned "Steps", whose one command creates
 * a new wizard step.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Artech.Core.UI;
using System.Windows.Forms;
using LanviRa.UDM;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dialogs;
using Artech.Architecture.Common.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Registers the node under the name "WizardSteps" with an icon from the resources assembly,
	/// and marks its internal name as not visible.
	/// </summary>
	[NodeDefinition("WizardSteps", false, "LanviRa.Resources.Icons, Steps_Wizard", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "WizardSteps")]
	public class WizardStepsNode : BaseDesignerNode, IGetCommands
	{
        public override string InternalCaption => "Steps";

		public override int GetHelpPageId()
		{
			return 21510;
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The iterator creates a new command object on each enumeration, so callers that
			// enumerate twice get separate instances.
			yield return new CommandCreateWizardStep();
		}
	}
}
