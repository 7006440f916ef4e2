/*
 * Opens, in the IDE document manager, the KB object stored in the selected pattern element's
 * "dynamicLayout" property, using default open options.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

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
			// With no Query override, the command's visibility is left to the base class.
			UIServices.DocumentManager.OpenDocument(((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
