/*
 * Editor command that opens the web panel held in the base element's webComponent property; Query
 * disables the command when no webComponentReference is set.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;

using LanviRa.Resources;

using Artech.Common.Framework.Commands;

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
			UIServices.DocumentManager.OpenDocument(((PatternEditorCommand)this).BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Returning early leaves the incoming status as it is, so the command keeps its
			// default state whenever a reference exists.
			if (((PatternEditorCommand)this).BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("webComponentReference") != null)
				return;
			status.State = CommandState.Disabled;
		}
	}
}
