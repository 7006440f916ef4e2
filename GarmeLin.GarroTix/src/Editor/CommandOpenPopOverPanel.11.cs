/*
 * Opens the web component of a pattern instance element in the document manager with default
 * options. The command is disabled when the element has no web component reference.
 */
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Description;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Properties;
using Artech.Common.Helpers.Encodings;
using Artech.Common.Helpers.Errors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Collections;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text => LanviRa.Resources.Messages.CommandOpenPopOverPanel;

		/// <summary>
		/// Exec reads the webComponent property as a WebPanel. This is a different property from
		/// webComponentReference, which is the one Query tests.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			((Jalnora.Architecture.UI.Framework.Services.IDocumentManagerService)UIServices.DocumentManager).OpenDocument((KBObject)((Jalnora.Common.Properties.PropertiesObject)((PatternInstanceElement)base.BaseElement).Attributes).GetPropertyValue<Jalnora.Genexus.Common.Objects.WebPanel>("webComponent"), new OpenDocumentOptions());
		}

		/// <summary>
		/// Query only ever sets Disabled. When the reference is present, the state is left as the
		/// caller supplied it.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (((Jalnora.Common.Properties.PropertiesObject)((PatternInstanceElement)base.BaseElement).Attributes).GetPropertyValue<KBObjectReference>("webComponentReference") == null)
			{
				status.State = CommandState.Disabled;
			}
		}
	}
}
