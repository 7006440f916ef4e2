/*
 * Editor command that opens the KB object stored in the selected element's dynamicLayout property
 * in the document manager, with default open options.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using GarmeLin.GarroTix;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandOpenDynamicLayout : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Resources.Messages.CmdOpenDynamicLayout;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            // The property is read straight as a KBObject, with no model lookup, and is passed on
            // without a null check.
            UIServices.DocumentManager.OpenDocument(((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
        }
    }
}
