/*
 * Editor command that opens a preview window for the selected pattern element, using a preview
 * provider built around that element. Query keeps the state set by the base class and shows the
 * command only for element types listed in supportedElements.
 */
using Artech.Architecture.UI.Framework.CommandAttributes;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using System;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
    partial class CommandShowPreview : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
    {
        public override string Text
        {
            get { return "Show Preview";  }
        }

        public override void Exec(CommandData cmdData)
        {
            // A new provider is created on each run and wraps the current BaseElement.
            global::SELDAZO.Packages.Editors.UI.LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(base.BaseElement));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
             status.Visible(supportedElements.Contains(base.BaseElement.Type));
        }
    }
}
