/*
 * Editor command that opens, through the IDE document manager, the knowledge base object stored in
 * the selected pattern element's "dynamicLayout" property.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenDynamicLayout : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                // The menu caption comes from the localized message resources.
                return Resources.Messages.CmdOpenDynamicLayout;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
        }
    }
}
