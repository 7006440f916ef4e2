/*
 * Opens the web panel held in the selected element's "webComponent" property in the document
 * manager. Query disables the command when the element's "webComponentReference" property is null.
 * In every other case Query leaves the state as it arrived.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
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
			PatternInstanceElement element = (PatternInstanceElement)this.BaseElement;
			// The panel is taken straight from the property as a WebPanel, not through the
			// reference that Query tests.
			WebPanel webPanel = ((PropertiesObject)element.Attributes).GetPropertyValue<WebPanel>("webComponent");

			UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, Common.Framework.Commands.CommandStatus status)
		{
			if (((PropertiesObject)((PatternInstanceElement)this.BaseElement).Attributes).GetPropertyValue<KBObjectReference>("webComponentReference") == null)
				status.State = CommandState.Disabled;
		}
	}
}
