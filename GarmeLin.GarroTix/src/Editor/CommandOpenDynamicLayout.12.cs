/*
 * Opens the KB object held in the element's dynamicLayout property in a document window.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenDynamicLayout : PatternEditorCommand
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
			// Without a Query override, the base class decides the command's state.
			UIServices.DocumentManager.OpenDocument(((PropertiesObject)BaseElement.Attributes).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObject>("dynamicLayout"),
				new OpenDocumentOptions());
		}
	}
}
