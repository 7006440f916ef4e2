/*
 * Opens the knowledge-base object held in the selected element's dynamicLayout property in the
 * document manager, using default open options.
 */
namespace GarmeLin.GarroTix.Editor
{
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Common.Framework.Commands;
	using Artech.Packages.Patterns.Custom;

	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text { get => Resources.Messages.CmdOpenDynamicLayout; }

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
