/*
 * Editor command that opens the KBObject stored in the element's "dynamicLayout" property as a
 * document, with default open options.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Messages = GarmeLin.GarroTix.Resources.Messages;
using Artech.Architecture.UI.Framework.Services;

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

        public override void Exec(Common.Framework.Commands.CommandData cmdData)
        {
            // There is no Query override, so the enabled state comes from PatternEditorCommand.
            // The property value goes to OpenDocument unchecked.
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
        }

    }
}
