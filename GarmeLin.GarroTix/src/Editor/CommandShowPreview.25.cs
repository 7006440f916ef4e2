/*
 * Opens a preview window for the edited pattern element, picking the preview provider from the
 * element's type. Query controls whether the command is shown at all.
 */
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils.Preview;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandShowPreview : PatternEditorCommand
    {
        public override string Text => "Show Preview";

        public override void Exec(CommandData cmdData)
        {
            string type = (string)BaseElement.Type;
            // Types other than the three listed fall through and do nothing, so no window opens.
            switch (type)
            {
                case "EntityManager":
                    LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)BaseElement));
                    return;
                case "SubWorkWith":
                case "WorkWith":
                    LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)BaseElement));
                    return;
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // The command is visible only when the element's type is in supportedElements; that
            // list and the cases in Exec are kept separately.
            status.Visible(supportedElements.Contains((string)BaseElement.Type));
        }
    }
}
