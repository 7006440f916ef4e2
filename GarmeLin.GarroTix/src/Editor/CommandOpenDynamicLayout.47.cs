/*
 * Editor command that opens the knowledge base object held in the base element's dynamicLayout
 * property as a document, using default open options.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdOpenDynamicLayout; }
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(((PatternEditorCommand)this).BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
