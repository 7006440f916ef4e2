/*
 * Editor command that opens the web panel in the element's "webComponent" property. Availability
 * is decided separately from the "webComponentReference" property. When that reference is null,
 * the command is shown as disabled.
 */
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
	internal class CommandOpenPopOverPanel : PatternEditorCommand
	{
		#region Properties
		public override string Text { get {return Messages.CommandOpenPopOverPanel ; } }
		#endregion

		#region Public Methods
		public override void Exec(CommandData cmdData)
		{ 
			WebPanel webPanel  = BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent"); 

			UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			KBObjectReference WebPanelReference =  BaseElement.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference");
			// Only the disabled case is set here; otherwise the status is left as it came in.
			if(WebPanelReference == null)
				status.State = CommandState.Disabled;
		}
		#endregion
	}
 
}
