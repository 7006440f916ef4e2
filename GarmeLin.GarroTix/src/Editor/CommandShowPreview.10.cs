/*
 * Opens a preview window for the pattern instance element being edited, picking a preview provider
 * from the element's type string. Query sets the command's visibility by checking that same type
 * against supportedElements, while Exec dispatches on it.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.Editor;
using GarmeLin.K2B.Common.EditorMembers;
using GarmeLin.K2B.Common.PatternEditorParts.ObjectsGrid.Descriptors;
using GarmeLin.WorkWithDevices;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils.Preview;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>Represents the command to preview the pattern instance element design</summary>
    internal class CommandShowPreview : PatternEditorCommand
    {
        public override string Text =>
            "Show Preview";

        public override void Exec(CommandData cmdData)
        {
            // The cast throws if BaseElement is not a PatternInstanceElement.
            var element = (PatternInstanceElement)BaseElement;
            string type = element.Type;
            // WorkWith and SubWorkWith share the grid provider, EntityManager gets its own, and
            // any other type opens nothing.
            if (type == "WorkWith")
                LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider(element));
            else if (type == "SubWorkWith")
                LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider(element));
            else if (type == "EntityManager")
                LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider(element));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The base status is applied first, then visibility is overridden by the type check.
            base.Query(cmdData, status);
            status.Visible(supportedElements.Contains(((PatternInstanceElement)BaseElement).Type));
        }
    }
}
