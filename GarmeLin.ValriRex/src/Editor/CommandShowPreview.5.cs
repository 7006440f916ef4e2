/*
 * Adds a Show Preview command to the pattern editor. Exec wraps the current BaseElement in a
 * ValriRexPatternPreviewProvider and passes it to LanviRaPreviewWindow.GetPreviewWindow.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Preview;
using SELDAZO.Packages.Editors.UI;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.ValriRex.Editor
{
    internal class CommandShowPreview : PatternEditorCommand
    {
        #region Properties

        public override string Text
        {
            get { return "Show Preview"; }
        }

        #endregion Properties

        #region Override Methods

        public override void Exec(CommandData cmdData)
        {
            ValriRexPatternPreviewProvider preview = new ValriRexPatternPreviewProvider(BaseElement);

            LanviRaPreviewWindow previewWindow = LanviRaPreviewWindow.GetPreviewWindow(preview);
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The base status is set first. Visibility is then narrowed so the command appears
            // only for element types contained in supportedElements.
            base.Query(cmdData, status);

            status.Visible(supportedElements.Contains(BaseElement.Type));
        }

        #endregion Override Methods
    }
}
