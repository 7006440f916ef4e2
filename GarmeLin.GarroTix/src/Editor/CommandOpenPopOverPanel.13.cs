/*
 * Opens the web panel held in the selected element's "webComponent" attribute as an editor
 * document. Query checks the separate "webComponentReference" attribute and disables the command
 * when it is null.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

using Resources = LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenPopOverPanel : PatternEditorCommand
	{
		#region Public Properties

		public override string Text
		{
			get { return Resources.Messages.CommandOpenPopOverPanel; }
		}

		#endregion

		#region Public Methods

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument((
				WebPanel)BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent"),
				new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Only the disabled case is set here; when a reference exists, the status is left as
			// it arrived.
			if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference") == null)
				status.State = CommandState.Disabled;
		}

		#endregion
	}
}
