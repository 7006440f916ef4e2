/*
 * Opens a preview window for the pattern instance being edited, picking the preview provider from
 * the instance's type string. Query makes the command visible only when that type is in
 * supportedElements, and Exec decides what to show.
 */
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
        [MethodImpl(MethodImplOptions.NoInlining)]
        override public void Exec(CommandData cmdData)
        {
            string instanceType = ((PatternInstanceElement)this.BaseElement).Type;
            // Matching is exact and case-sensitive. "WorkWith" and "SubWorkWith" share one
            // provider, and any other type opens no window.
            if (instanceType == "EntityManager")
            {
                LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)this.BaseElement));
            }
            else if (instanceType == "WorkWith" || instanceType == "SubWorkWith")
            {
                LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)this.BaseElement));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        override public void Query(CommandData cmdData, CommandStatus status)
        {
            // The base query runs first, so the visibility set next is applied after whatever
            // status the base sets.
            base.Query(cmdData, status);
            status.Visible(supportedElements.Contains(((PatternInstanceElement)this.BaseElement).Type));
        }

        override public string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return "Show Preview";
            }
        }
    }
}
