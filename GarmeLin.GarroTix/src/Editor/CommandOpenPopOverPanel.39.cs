/*
 * Opens, through the document manager, the web panel held in the selected pattern element's
 * webComponent property. Query disables the command when the element's webComponentReference
 * property is null, so availability depends on that reference while Exec reads webComponent.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return LanviRa.Resources.Messages.CommandOpenPopOverPanel; }
		}

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(((PatternInstanceElement)BaseElement).Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.WebPanel>("webComponent"), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The command stays in whatever state it already has when a reference is set.
			if (((PatternInstanceElement)BaseElement).Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("webComponentReference") == null)
			{
				status.State = CommandState.Disabled;
			}
		}
	}
}
