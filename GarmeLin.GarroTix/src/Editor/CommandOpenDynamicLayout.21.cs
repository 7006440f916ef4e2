/*
 * Opens the object stored in the element's "dynamicLayout" property in the document manager.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using LanviRa.Patterns.Library;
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
			// The property is read already typed as KBObject and is passed with default
			// OpenDocumentOptions.
			UIServices.DocumentManager.OpenDocument((KBObject)this.BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions()); 
		}
	}
}
