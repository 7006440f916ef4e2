/*
 * Opens the KB object held in the selected pattern element's "dynamicLayout" property in the
 * document manager, with the command label taken from the resource messages.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.Architecture.Language.Services;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenDynamicLayout : PatternEditorCommand
    {
        public override string Text
        {
            get { return Patterns.GarroTix.Resources.Messages.CmdOpenDynamicLayout; }
        }
        public override void Exec(CommandData cmdData)
        {
            // The element is cast to PatternInstanceElement, and default OpenDocumentOptions are
            // passed.
            UIServices.DocumentManager.OpenDocument((this.BaseElement as Jalnora.Packages.Patterns.Objects.PatternInstanceElement).Attributes.GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
        }

    }
}
