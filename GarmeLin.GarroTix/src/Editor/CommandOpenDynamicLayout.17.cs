/*
 * Opens, through the document manager, the KB object stored in the current element's dynamicLayout
 * property. Query is not overridden here, so the base class decides when the command is shown or
 * enabled.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Messages = GarmeLin.GarroTix.Resources.Messages;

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
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
        }
    }
}
