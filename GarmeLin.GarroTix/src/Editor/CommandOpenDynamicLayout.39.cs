/*
 * Editor command that opens, in the document manager with default options, the knowledge-base
 * object held in the element's dynamicLayout property.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Selection;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenDynamicLayout: PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Patterns.GarroTix.Resources.Messages.CmdOpenDynamicLayout;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            // This reads dynamicLayout, not the dynamicLayoutReference property that
            // CommandChangeGridLayout writes.
            UIServices.DocumentManager.OpenDocument((this.BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout")), new OpenDocumentOptions());
        }
    }

}
