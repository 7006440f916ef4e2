/*
 * Adds an editor command that opens the web panel held in the element's "webComponent" attribute.
 * Query disables the command when the separate "webComponentReference" attribute is null. Its text
 * comes from the LanviRa resource messages.
 */
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;

using Artech.Common.Framework.Commands;
using Artech.Common.Framework.UI;
using Artech.Common.Helpers.Errors;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Common.UI;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Enumerations;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;

using Artech.Packages.Patterns.Custom;

using GeneXus.Utils;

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
			// Exec reads "webComponent" as a WebPanel, not the reference property that Query
			// checks.
			UIServices.DocumentManager.OpenDocument(
				(BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent")),
				new OpenDocumentOptions());
			
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Query only ever sets Disabled. When a reference exists, the status keeps whatever
			// state it arrived with.
			if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference") == null)
				status.State = CommandState.Disabled;
		}


	}
}
