/*
 * Opens a preview window for the pattern instance being edited, choosing the preview provider from
 * the element's type name. Query decides when the command appears, and Exec builds the provider
 * from the same element.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Artech.Common.Helpers;

using Artech.Architecture.Common.Objects;

using Artech.Packages.Patterns.Objects;

using Artech.Common.Framework.Commands;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Utils.Preview;
using System.Runtime.CompilerServices;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.GarroTix.Editor
{
    class CommandShowPreview : Packages.Patterns.Custom.PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return "Show Preview";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            String patternName;

            // Any type name other than EntityManager, WorkWith or SubWorkWith leaves Exec without
            // opening anything.
            patternName = (String)BaseElement.Type;
            if (patternName == "EntityManager")
            {
                LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)BaseElement));
                return;
            }

            // Both WorkWith kinds share the grid-based provider.
            if (patternName == "WorkWith" || patternName == "SubWorkWith")
            {
                LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)BaseElement));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // Runs after the base Query, so visibility follows supportedElements whatever the base
            // set.
            status.Visible(supportedElements.Contains((String)BaseElement.Type));
        }
    }
}
