/*
 * Opens the object held in the pattern element's dynamicLayout property in the document manager.
 */
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;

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

		/// <summary>
		/// There is no Query override, so the command's state comes from PatternEditorCommand.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
