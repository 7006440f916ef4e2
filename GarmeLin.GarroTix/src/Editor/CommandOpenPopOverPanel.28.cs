/*
 * Opens the web panel stored in the selected pattern instance element's webComponent property in
 * the document manager, and through Query disables the command while that element's
 * webComponentReference property is null.
 */
using System.ComponentModel;
using LanviRa.Resources;
using System.Windows.Forms;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Properties;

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
			UIServices.DocumentManager.OpenDocument((BaseElement as PatternInstanceElement).Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
		}
		
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Only a null reference changes the state, to disabled; any other value leaves the
			// status as it came in.
			if ((BaseElement as PatternInstanceElement).Attributes.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("webComponentReference") == null)
			{
				status.State = CommandState.Disabled;
			}
		}
	}
}
