/*
 * Command that opens the knowledge base object stored in the element's dynamicLayout property in
 * the editor's document manager.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using GarmeLin.GarroTix.Resources;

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
            // The property is read as a KBObject and passed on with default open options.
            UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
        }
    }
}
