/*
 * Opens the KBObject held in the selected pattern element's "dynamicLayout" property through
 * UIServices.DocumentManager, using default OpenDocumentOptions.
 */
using Artech.Architecture.UI.Framework.Services;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;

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
