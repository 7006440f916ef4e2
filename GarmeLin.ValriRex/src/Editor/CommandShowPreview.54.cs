/*
 * Opens a preview window for the node selected in the pattern editor and shows the command only
 * for supported node types.
 */
using System.Linq;

using Artech.Common.Framework.Commands;
using Artech.Common.Properties;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;

using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;

using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.ValriRex.Editor
{
    internal class CommandShowPreview : PatternEditorCommand
    {
        public override string Text
        {
            get { return "Show Preview"; }
        }
        public override void Exec(CommandData cmdData)
        {
            // A new preview provider is built from the node selected at the moment the command
            // runs.
            LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The base class sets the status first. Visibility is then decided by whether
            // BaseElement.Type is in supportedElements.
            base.Query(cmdData, status);

            status.Visible(supportedElements.Contains(BaseElement.Type));
        }
    }
}
