/*
 * Opens the web panel held in the element's webComponent property, and disables the command while
 * its webComponentReference property is null.
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;


namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return LanviRa.Resources.Messages.CommandOpenPopOverPanel; }
		}

		public override void Exec(CommandData cmdData)
		{
			// The web panel is taken straight from the property, with no reference resolved
			// against the model.
			UIServices.DocumentManager.OpenDocument(((Jalnora.Common.Properties.PropertiesObject)(this.BaseElement.Attributes)).GetPropertyValue<Jalnora.Genexus.Common.Objects.WebPanel>("webComponent"), new OpenDocumentOptions()); 
		}


		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// A non-null reference leaves the state unchanged rather than setting Enabled; the
			// property checked here is not the one Exec reads.
			if (((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<KBObjectReference>("webComponentReference") == null)
				status.State = CommandState.Disabled;
		}
	}
}
