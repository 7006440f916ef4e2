/*
 * Opens in the editor the knowledge base object stored in the selected pattern element's
 * "dynamicLayout" property.
 */
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdOpenDynamicLayout; }
		}

		public override void Exec(CommandData cmdData)
		{
			// Default open options are used, and the property value is passed to the document
			// manager as it is read.
			UIServices.DocumentManager.OpenDocument((BaseElement as PatternInstanceElement).Attributes.GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
