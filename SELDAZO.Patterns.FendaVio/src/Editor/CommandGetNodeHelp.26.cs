/*
 * Adds a help command to the pattern editor that turns the selected element's specification name
 * into a numeric page id and opens the link built from that id. Query and Exec both call
 * GetNodePageId on BaseElement, so the command is disabled, and Exec does nothing, exactly when
 * the name maps to -1.
 */
using System.Drawing;
using SELDAZO.Patterns.FendaVio.Resources;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using System.Diagnostics;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    internal class CommandGetNodeHelp : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
    { 
        public override string Text    { get { return Messages.CmdGetNodeHelp; } }      
        public override Image Image    { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(this.BaseElement);
            // -1 means there is no help page. For example, a "Menu" node gets 20411 and is
            // enabled, while an "Instance" node gets -1 and is disabled.
            status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(this.BaseElement);
            // Repeats Query's check so that no link is requested for the -1 sentinel.
            if (pageId == -1)
                return;
            Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
        }

        private int GetNodePageId (Jalnora.Packages.Patterns.Objects.PatternInstanceElement baseElement)
        {
            string objectType = baseElement.Specification.Name;
            switch (objectType)
            {
                case "Menu": return 20411;
                case "Instance": return -1;
                case "SubMenu": return 20405;
                case "Argument": return 20430;
                case "Arguments": return 20414;
                case "WebObject": return 20406;
                case "IncludedMenu": return 20804;
            }
            // Any specification name not listed in the switch falls through to -1, as "Instance"
            // does explicitly.
            return -1;
        }
    }
}
