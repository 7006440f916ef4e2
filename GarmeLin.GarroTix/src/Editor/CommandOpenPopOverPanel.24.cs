using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Opens the web panel held in the element's "webComponent" property as a document in the
	/// editor.
	/// </summary>
	internal class CommandOpenPopOverPanel : PatternEditorCommand
	{
        public override string Text => Messages.CommandOpenPopOverPanel;

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
            PatternInstanceElement patternInstanceElement = (PatternInstanceElement)this.BaseElement;
            WebPanel webComponent = ((PropertiesObject)patternInstanceElement.Attributes).GetPropertyValue<WebPanel>("webComponent");
            UIServices.DocumentManager.OpenDocument(webComponent, new OpenDocumentOptions());
        }
        
        public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, CommandStatus status)
		{
            PatternInstanceElement patternInstanceElement = (PatternInstanceElement)this.BaseElement;
            // Query checks the "webComponentReference" property, while Exec opens the object from
            // "webComponent".
            KBObjectReference webComponentReference = ((PropertiesObject)patternInstanceElement.Attributes).GetPropertyValue<KBObjectReference>("webComponentReference");
            // Only the disabled state is set here; when a reference exists, the status keeps the
            // state it arrived with.
            if (webComponentReference == null)
                status.State = CommandState.Disabled;
        }
	}
}
