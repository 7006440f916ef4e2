/*
 * Adds a "Show Preview" pattern-editor command that opens a preview window backed by a
 * ValriRexPatternPreviewProvider wrapping the selected element. Query keeps the base status and
 * then makes the command visible only when the element's type is in supportedElements.
 */
using System;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Base;
using SELDAZO.Packages.Editors.UI;

using Artech.Genexus.Common;
using Artech.Packages.Patterns.Specification;

namespace GarmeLin.ValriRex.Editor
{
    internal class CommandShowPreview: PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return "Show Preview";
            }
        }

        public override void Exec(CommandData cmdData)
        {
            LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
			status.Visible(supportedElements.Contains(BaseElement.Type));
        }

    }
}
