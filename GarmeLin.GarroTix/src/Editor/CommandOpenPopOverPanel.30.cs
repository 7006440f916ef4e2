using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Opens the web component that backs the pop-over panel.
	/// </summary>
	internal class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text
		{
			get  { return Messages.CommandOpenPopOverPanel;   }
		}

		/// <summary>
		/// Opens the pop over panel web component.
		/// </summary>
		/// <param name="cmdData">The command data.</param>
		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
		}

		/// <summary>
		/// Queries the specified cmd data.
		/// </summary>
		/// <param name="cmdData">The command data.</param>
		/// <param name="status">The status.</param>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Disables the command when no web component reference is set; otherwise the state is
			// left unchanged.
			if (this.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference") == null)
				status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
		}
	}
}
