/*
 * Provides a "Show Preview" editor command for a pattern instance. Query shows the command only
 * when the instance's Type is in supportedElements. Exec uses that same Type to choose a preview
 * provider and passes it to the preview window.
 */
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.UI.Framework;
using SELDAZO.Packages.Editors.UI;
using System;
using System.Linq;
using System.Windows.Forms;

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

        public override void Exec(global::Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            string type = (string)((PatternInstanceElement)this.BaseElement).Type;
            // A Type that matches none of the cases falls out of the switch, so Exec does nothing
            // for it.
            switch (type)
            {
                case "WorkWith":
                case "SubWorkWith":
                    {
                        LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)this.BaseElement));
                        break;
                    }
                case "EntityManager":
                    {
                        LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)this.BaseElement));
                        break;
                    }
            }
        }

        public override void Query(global::Jalnora.Common.Framework.Commands.CommandData cmdData, global::Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            base.Query(cmdData, status);
            // This runs after base.Query, so the Type check is the last thing to set visibility.
            status.Visible(this.supportedElements.Contains<string>((string)((PatternInstanceElement)this.BaseElement).Type));
        }
    }
}
