/*
 * Opens the web component attached to the selected pattern element. Exec reads the element's
 * webComponent property as a WebPanel and opens it with default options. Query gates the command
 * on a different property, webComponentReference.
 */
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;

using Jalnora.Packages.Patterns.Custom;
using GarmeLin.WorkWithDevices;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.GeneratorsInfo;


namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				// The label comes from the LanviRa resources, not from this assembly's Messages
				// class.
				return LanviRa.Resources.Messages.CommandOpenPopOverPanel;  
			}
		}

		public override void Exec(CommandData cmdData)
		{
			PropertiesObject attributes = this.BaseElement.Attributes;
			WebPanel pop = attributes.GetPropertyValue<WebPanel>("webComponent");
			UIServices.DocumentManager.OpenDocument(pop, new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Only a null reference disables the command. Otherwise the state is left as it is, so
			// it keeps whatever value the status object already held.
			if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference") == null)
			{
				status.State = CommandState.Disabled;
			}
		}
	}
}
