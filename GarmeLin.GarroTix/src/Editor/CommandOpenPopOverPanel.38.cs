/*
 * Opens the WebPanel stored in the selected element's "webComponent" property as a document, using
 * default open options. The command is disabled whenever the element's "webComponentReference"
 * property is null.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CommandOpenPopOverPanel; }
		}
		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.WebPanel>("webComponent"), new OpenDocumentOptions());
		}

		/// <summary>
		/// Query checks the reference property, not the WebPanel that Exec opens. It only ever sets
		/// Disabled and leaves the status untouched when a reference exists.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (this.BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("webComponentReference") == null)
				status.State = CommandState.Disabled;
		}
	}
}
