/*
 * Adds a Show Preview editor command for the selected pattern instance element. Exec picks a
 * preview provider by the element's Type string: a grid preview for WorkWith and SubWorkWith, and
 * an entity manager preview for EntityManager. Query shows the command only when that type is in
 * supportedElements.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

using SELDAZO.Packages.Editors.UI;


namespace GarmeLin.GarroTix.Editor
{
    internal class CommandShowPreview : PatternEditorCommand
    {
        public override string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "Show Preview";
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            string type = (string)((PatternInstanceElement)base.BaseElement).Type;
            // The string comparisons are exact, and any other type falls through both branches, so
            // Exec then does nothing.
            if (type == "WorkWith" || type == "SubWorkWith")
            {
                LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)base.BaseElement));
            }
            else if (type == "EntityManager")
            {
                LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)base.BaseElement));
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // This runs after base.Query, so this visibility setting is applied last.
            status.Visible(this.supportedElements.Contains(((PatternInstanceElement)base.BaseElement).Type));
        }
    }
}
