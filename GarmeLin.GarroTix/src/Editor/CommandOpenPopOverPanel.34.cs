/*
 * An editor command that opens the web panel held in the selected element's webComponent property,
 * with its text taken from the LanviRa resources. Query disables the command while the
 * webComponentReference property is null.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Framework.Selection;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Artech.Packages.Patterns.Custom;
using LanviRa.Utils;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return LanviRa.Resources.Messages.CommandOpenPopOverPanel;
			}			
		}

		public override void Exec(CommandData cmdData)
		{
			// The webComponent property is read typed as a WebPanel and opened with default
			// document options.
			UIServices.DocumentManager.OpenDocument(((PropertiesObject)BaseElement.Attributes).GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{	
			// A null reference is the only case that sets the state here; otherwise the status is
			// left as it arrived.
			if (((PropertiesObject)BaseElement.Attributes).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("webComponentReference") == null)
				status.State = CommandState.Disabled;
		}
	}
}
