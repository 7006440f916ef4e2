/*
 * Opens the KB object held in the element's "dynamicLayout" property in the editor's document
 * manager. The class has no Query override, so whether the command is enabled follows the base
 * command.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
        public override string Text => Messages.CmdOpenDynamicLayout;

        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			PatternInstanceElement patternInstanceElement = (PatternInstanceElement)base.BaseElement;
			UIServices.DocumentManager.OpenDocument(((PropertiesObject)patternInstanceElement.Attributes).GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
