/*
 * Opens, in the editor's document manager, the knowledge base object stored in the selected
 * pattern element's dynamicLayout property.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;
namespace GarmeLin.GarroTix.Editor
{
    internal class CommandOpenDynamicLayout : PatternEditorCommand
    {
        /// <summary>
        /// Comand text into object explorer
        /// </summary>
        public override string Text => Messages.CmdOpenDynamicLayout;

        public override void Exec(CommandData cmdData)
        {
            // The object is read as a KBObject and opened with default OpenDocumentOptions.
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
        }
    }
}
