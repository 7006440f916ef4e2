/*
 * Opens the KB object held in the current element's dynamicLayout property in the editor's
 * document manager.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdOpenDynamicLayout; }
		}

		public override void Exec(CommandData cmdData)
		{
			// The object is read from the element's attributes on each run and opened with default
			// options.
			UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}        
	}
}
