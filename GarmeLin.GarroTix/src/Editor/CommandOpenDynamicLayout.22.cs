/*
 * Opens the KB object stored in the selected element's "dynamicLayout" property in the document
 * manager, using default open options. This command defines no Query of its own.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using GarmeLin.GarroTix.Resources;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenDynamicLayout : PatternEditorCommand
	{
 		public override string Text { get { return Messages.CmdOpenDynamicLayout; } }
 
		public override void Exec(CommandData cmdData)
		{
			((IDocumentManagerService)UIServices.DocumentManager).OpenDocument(((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
