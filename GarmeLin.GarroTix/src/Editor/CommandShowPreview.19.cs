/*
 * Opens a preview window for the pattern element the command runs on, choosing the preview
 * provider from the element's Type. Query controls when the command is visible, and Exec builds
 * the matching provider.
 */
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Preview;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandShowPreview : PatternEditorCommand
    {
        public override string Text { get { return "Show Preview"; } }
        
        public override void Exec(CommandData cmdData)
        {
            string type = ((PatternInstanceElement)BaseElement).Type;
            // WorkWith and SubWorkWith share the grid preview, and a type matching neither branch
            // opens nothing.
            if (type == "WorkWith" || type == "SubWorkWith")
            {
                LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)BaseElement));
            }
            else if (type == "EntityManager")
            {
                LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)BaseElement));
            }
        }

        public override void Query(CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            base.Query(cmdData, status);
            // After the base class fills in the status, visibility depends only on whether the
            // element's Type is in supportedElements.
            status.Visible(supportedElements.Contains(((PatternInstanceElement)BaseElement).Type));
        }
    }
}
