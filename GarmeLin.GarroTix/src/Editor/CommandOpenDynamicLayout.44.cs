/*
 * Adds an editor command that opens, in the document manager, the KB object stored in the selected
 * pattern element's "dynamicLayout" property.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandOpenDynamicLayout : PatternEditorCommand
    {
        /// <summary>
        /// The caption comes from the resource Messages class.
        /// </summary>
        public override string Text
        {
            get { return Messages.CmdOpenDynamicLayout; }
        }

        public override void Exec(CommandData cmdData)
        {
            UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
        }
    }
}
