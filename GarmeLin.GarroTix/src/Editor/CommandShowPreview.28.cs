/*
 * Opens a preview window for the editor's current pattern element, picking the preview provider
 * from the element's type string, and shows the command only for types in the supported list.
 * EntityManager elements get their own provider, while WorkWith and SubWorkWith share the grid
 * provider.
 */
using System;
using System.Linq;

using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using GarmeLin.GarroTix.Editor;
using LanviRa.Utils.Preview;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandShowPreview : PatternEditorCommand
    {
        public override string Text => "Show Preview";

        public override void Exec(CommandData cmdData)
        {
            string type;

            type = BaseElement.Type;

            // An element of any other type matches none of the branches, so no window opens.
            if (type == "EntityManager")
            {
                LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)BaseElement));
            }
            else if (type == "WorkWith")
            {
                LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)BaseElement));
            }
            else if (type == "SubWorkWith")
            {
                LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)BaseElement));
            }
        }

        public override void Query(CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            base.Query(cmdData, status);
            // Because this runs after base.Query, its visibility setting is the one that stays:
            // the command is visible only when the element type is in supportedElements.
            status.Visible(this.supportedElements.Contains(BaseElement.Type));
        }
    }
}
