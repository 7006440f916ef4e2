/*
 * Editor command that opens the web panel held in the selected element's "webComponent" property
 * in a document window. Query disables the command when the element has no "webComponentReference"
 * value.
 */
using System;

using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using LanviRa.Resources;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override String Text 
		{
			get 
			{ 
				return Messages.CommandOpenPopOverPanel; 
			} 
		}

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.WebPanel>("webComponent"), new OpenDocumentOptions());
		}


		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// State is set only when the reference is null; otherwise the status is left as it
			// came in.
			if (BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("webComponentReference") == null)
				status.State = CommandState.Disabled;

		}
	}
}
