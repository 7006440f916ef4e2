/*
 * Opens the web panel held in the element's "webComponent" property as a document. The command is
 * enabled when the "webComponentReference" property is set.
 */
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using LanviRa.Patterns.Library;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text
		{
			// The caption comes from LanviRa's resource messages rather than this project's
			// Messages class.
			get { return LanviRa.Resources.Messages.CommandOpenPopOverPanel; }
		}

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument((WebPanel)this.BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Query only ever sets Enabled. When the reference is null, the status keeps whatever
			// state it arrived with.
			if(this.BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("webComponentReference")!=null)
			{
				status.State = CommandState.Enabled;
			}
		}
	}
}
