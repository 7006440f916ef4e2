/*
 * Opens, through the IDE document manager with default open options, the knowledge base object
 * stored in the current element's dynamicLayout property, letting the user edit the layout that
 * element references.
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandOpenDynamicLayout : PatternEditorCommand
    {
        public override string Text => Resources.Messages.CmdOpenDynamicLayout;

        public override void Exec(CommandData cmdData)
        {
            var layoutRef = ((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObject>("dynamicLayout");
            UIServices.DocumentManager.OpenDocument(layoutRef, new OpenDocumentOptions());
        }
    }
}
