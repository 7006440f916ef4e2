/*
 * Opens the web panel stored in the element's webComponent property in the document manager. The
 * command is disabled when the separate webComponentReference property is null.
 */
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				// The label comes from the LanviRa resource class, not the imported Messages.
				return LanviRa.Resources.Messages.CommandOpenPopOverPanel;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Status changes only in the null case; otherwise the incoming state is kept.
			if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference") == null)
			{
				status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
			}
		}
	}
}
