/*
 * Opens, in the document manager with default options, the KB object stored in the selected
 * pattern element's "dynamicLayout" property. The command caption comes from the
 * CmdOpenDynamicLayout resource string.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;

using GarmeLin.GarroTix;
using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandOpenDynamicLayout:PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return GarmeLin.GarroTix.Resources.Messages.CmdOpenDynamicLayout;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
            return;
        }
    }
}
