/*
 * Editor command for WebObject nodes that reads the node's gxobject attribute as a WebPanel and
 * opens it in the document manager with default options.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Services;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandOpenObject : PatternEditorCommand
    {
        public CommandOpenObject(PatternInstanceElement onElement) : base(onElement) { }

        public override void Exec(CommandData cmdData)
        {
            // The as-cast gives null when the stored object is not a WebPanel, and that value is
            // passed to OpenDocument as is.
            WebPanel webPanel = BaseElement.Attributes[FendaVio.InstanceAttributes.WebObject.Gxobject] as WebPanel;
            UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
        }

        public override string Text
        {
            get { return "Open Object"; }
        }
    }
}
