/*
 * Editor command that opens, through the document manager, the KB object held in the selected
 * element's "dynamicLayout" property. Its menu text comes from a resource string.
 */
using System;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using GarmeLin.GarroTix.Resources;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override String Text 
		{
			get 
			{ 
				return Messages.CmdOpenDynamicLayout; 
			} 
		}

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
