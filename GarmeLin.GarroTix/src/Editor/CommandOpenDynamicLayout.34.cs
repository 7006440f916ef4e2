/*
 * Opens the KB object stored in the current element's dynamicLayout property as a document, with
 * default open options; no Query override is given, so its enabled state is whatever the base
 * command reports.
 */
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.Patterns.Editing;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text => Resources.Messages.CmdOpenDynamicLayout;

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout"),
				new OpenDocumentOptions());
		}
	}
}
