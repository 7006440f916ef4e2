/*
 * Opens in the document manager the knowledge base object stored in the selected pattern element's
 * "dynamicLayout" property, using default open options.
 */
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdOpenDynamicLayout; }
		}

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(((PropertiesObject)((PatternInstanceElement)BaseElement).Attributes).GetPropertyValue<Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
