/*
 * Opens the KBObject stored in the selected pattern element's "dynamicLayout" property through the
 * editor's document manager, using default open options, under a menu text taken from the Messages
 * resources.
 */
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdOpenDynamicLayout;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
