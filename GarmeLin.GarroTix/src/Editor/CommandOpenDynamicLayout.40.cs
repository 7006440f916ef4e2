/*
 * Opens the KB object held in the selected element's dynamicLayout property in the document
 * manager, using default open options, with the menu text taken from CmdOpenDynamicLayout.
 */
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandOpenDynamicLayout : PatternEditorCommand
    {
        public override string Text { get { return Resources.Messages.CmdOpenDynamicLayout; } }

        public override void Exec(CommandData cmdData)
        {
            UIServices.DocumentManager.OpenDocument(((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
        }
    }
}
