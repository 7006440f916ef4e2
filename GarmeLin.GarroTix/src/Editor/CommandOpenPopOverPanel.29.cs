/*
 * Opens the web panel held in the selected pattern element's "webComponent" attribute through the
 * document manager, using default open options. Query enables the command only when the element
 * has a "webComponentReference" value. Exec then reads "webComponent", which is a separate key
 * from the one Query checks.
 */
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Architecture.Common.Objects;

using Jalnora.Common.Framework.Commands;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CommandOpenPopOverPanel; }
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement modalElement = this.BaseElement as PatternInstanceElement;
			// The attribute is read as a WebPanel, so this command opens only web panel objects.
			WebPanel modalKBObject = modalElement.Attributes.GetPropertyValue<WebPanel>("webComponent");
			IDocumentManagerService docMgr = Jalnora.Architecture.UI.Framework.Services.UIServices.DocumentManager;

			docMgr.OpenDocument(modalKBObject, new Jalnora.Architecture.UI.Framework.Services.OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Without a reference the command is disabled, so it cannot open a missing
			// panel.
			if (this.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference") != null)
			{
				status.State = CommandState.Enabled;
			}
			else
			{
				status.State = CommandState.Disabled;
			}
		}
	}
}
