/*
 * Opens, through the document manager, the KB object held in the selected element's dynamicLayout
 * property, with default open options.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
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
			// With no Query override here, its status stays as the base command sets it.
			UIServices.DocumentManager.OpenDocument(((Common.Properties.PropertiesObject)BaseElement.Attributes).GetPropertyValue<Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
