/*
 * Opens a preview window for the pattern element this command acts on, picking the preview
 * provider from the element's type. EntityManager elements get an entity manager provider, and
 * WorkWith or SubWorkWith elements get a grid object provider. Query decides whether the command
 * is visible.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;
using LanviRa.Resources;

using SELDAZO.Packages.Editors.UI;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandShowPreview : PatternEditorCommand
    {
        public override string Text
        {
            get { return "Show Preview"; }
        }

        public override void Exec(CommandData cmdData)
        {
            // The early return ends the command after the entity manager preview, and element
            // types matched by neither check open nothing.
            if (this.BaseElement.Type == "EntityManager")
            {
                LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((Packages.Patterns.Objects.PatternInstanceElement)BaseElement));
                return;
            }
            if (this.BaseElement.Type == "WorkWith"
                || this.BaseElement.Type == "SubWorkWith")
            {
                LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((Packages.Patterns.Objects.PatternInstanceElement)BaseElement));
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // This runs after base.Query, so the command's visibility comes from whether the
            // element type is listed in supportedElements.
            status.Visible(supportedElements.Contains(this.BaseElement.Type));
        }
    }
}
