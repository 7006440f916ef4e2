/*
 * Editor command labelled "Show Preview" that wraps the selected pattern element in a
 * ValriRexPatternPreviewProvider and hands it to LanviRaPreviewWindow. Query shows the command
 * only for element types listed in supportedElements.
 */
using System;
 
 
using Jalnora.Common.Framework.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Options;
 
using Jalnora.Common.Services;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using System.Linq;
using Jalnora.SELDAZO.Common.Editors;
using SELDAZO.Packages.Editors.UI;
using Jalnora.Common.Properties;
using Jalnora.Common.UI.Help;
using LanviRa.Utils.Preview;
using LanviRa.Utils;

namespace GarmeLin.ValriRex.Editor
{
    partial class CommandShowPreview : PatternEditorCommand
    {

        #region Overrides of CommandExec

        public override string Text
        {
            get
            {
                return "Show Preview";
            }
        }

        public override void Exec(CommandData cmdData)
        {
            // A new provider is built on every run, so the preview reflects the element as it is
            // when the command runs.
            LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The base call sets the status first, and the visibility check below overrides it for
            // unsupported types.
            base.Query(cmdData, status);
            status.Visible(supportedElements.Contains(BaseElement.Type));
        }

        #endregion
    }
}
