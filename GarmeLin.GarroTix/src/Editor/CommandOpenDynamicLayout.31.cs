/*
 * Opens the KB object stored in the selected pattern element's dynamicLayout property as a
 * document, passing a fresh OpenDocumentOptions instance on each call.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text {get{return Messages.CmdOpenDynamicLayout;}}

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(((PatternInstanceElement)BaseElement).Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
