/*
 * Opens a preview window for the selected pattern instance element: "WorkWith" and "SubWorkWith"
 * elements get a grid preview provider, and "EntityManager" elements get an entity manager
 * provider. Query sets the command's visibility from whether the element's type is listed in
 * supportedElements.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;
using System.Collections.Generic;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandShowPreview : PatternEditorCommand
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
            // Requires BaseElement to be a PatternInstanceElement whose Type holds a string; other
            // types match neither branch and nothing opens.
            string patternElementType = (string)((PatternInstanceElement)BaseElement).Type;
            // 3 options on preview: EM , SubWW and WW
            if (patternElementType == "WorkWith" || patternElementType == "SubWorkWith")
            {
                LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)BaseElement));
            }
            else if (patternElementType == "EntityManager")
            {
                LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)BaseElement));
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // Set after base.Query, so this visibility overrides any set there.
            status.Visible(((IEnumerable<string>)supportedElements).Contains((string)((PatternInstanceElement)BaseElement).Type));
        }
    }
}
