/*
 * Defines the designer node that groups wizard steps, with a fixed caption, a fixed help page id
 * and one command for adding a step.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Grids.LayoutProperties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The node is registered under the name WizardSteps, with its internal name hidden.
	/// </summary>
	[NodeDefinition("WizardSteps", false, TypeIcons: typeof(LanviRa.Resources.Icons), Icon: "Steps_Wizard", InternalNameVisible = false, InternalNameDescription = "WizardSteps")]
	public class WizardStepsNode : BaseDesignerNode, IGetCommands
	{
		public override string InternalCaption { get { return "Steps"; } }

		public override int GetHelpPageId ()
		{
			return 21510;
		}

		/// <summary>
		/// Each enumeration builds a new CommandCreateWizardStep; no command object is shared
		/// between calls.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands ()
		{
			yield return new CommandCreateWizardStep();
		}
	}
}
