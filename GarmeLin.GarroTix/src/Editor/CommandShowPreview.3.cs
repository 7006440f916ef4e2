/*
 * Opens a preview window for the selected pattern instance element: WorkWith and SubWorkWith
 * elements get a grid-object preview provider, and EntityManager elements get an entity-manager
 * provider. Query shows the command only for element types listed in supportedElements.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework;
using GarmeLin.GarroTix.Services;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Framework.Services;

using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Editor.WorkWith;
using GarmeLin.GarroTix.Editor.EntityManager;

using LanviRa.Utils.Preview;

namespace GarmeLin.GarroTix.Editor
{
    class CommandShowPreview : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return "Show Preview";
            }
        }

        /// <summary>
        /// Chooses the provider by comparing the element's Type string exactly, so any other type
        /// does nothing.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            string type = ((PatternInstanceElement)this.BaseElement).Type;
            if (type == "WorkWith" || type == "SubWorkWith")
            {
                SELDAZO.Packages.Editors.UI.LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)this.BaseElement));
                return;
            }
            if (type == "EntityManager")
            {
                SELDAZO.Packages.Editors.UI.LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)this.BaseElement));
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // Runs after base.Query and sets visibility by whether supportedElements contains the
            // element's Type.
            status.Visible(this.supportedElements.Contains((this.BaseElement as PatternInstanceElement).Type));
        }
    }
}
