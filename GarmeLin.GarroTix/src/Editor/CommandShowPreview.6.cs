/*
 * Adds a pattern-editor command, labelled Show Preview, that opens a preview window for the
 * selected pattern element. Exec chooses a preview provider from the element's type string and
 * hands it to the preview window. Query decides whether the command is shown at all.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Library;
using Artech.Common.Library;
using Artech.Genexus.Common.CollectionImplementation.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm; 
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Location;
using Artech.Udm.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using Artech.Common.Framework.Entities;

namespace GarmeLin.GarroTix.Editor
{
    class CommandShowPreview : PatternEditorCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            string type = BaseElement.Type;
            LanviRa.Utils.Preview.LanviRaPreviewProvider controller = null;
            // Type strings are matched exactly and case-sensitively. WorkWith and SubWorkWith
            // share the grid provider, and any other type leaves controller null.
            switch (type)
            {
                case "EntityManager":
                    controller = new EntityManagerPreviewProvider(BaseElement);
                   
                    break;
                case "WorkWith":
                case "SubWorkWith":
                    controller = new GridObjectPreviewProvider(BaseElement);
                    break;
            }

            // Unmatched types reach here with a null controller, so the command does nothing for
            // them.
            if (controller != null)
                SELDAZO.Packages.Editors.UI.LanviRaPreviewWindow.GetPreviewWindow(controller);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // Visibility depends only on supportedElements, not on the switch in Exec. The two
            // must agree for a visible command to open a preview.
            status.Visible(this.supportedElements.Contains(this.BaseElement.Type));
        }

        public override string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "Show Preview"; }
        }
    }
}
