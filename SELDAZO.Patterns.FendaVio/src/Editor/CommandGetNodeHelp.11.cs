/*
 * Adds a help entry to the pattern editor that maps the selected element's specification name to a
 * page id and opens the link built from it. Query and Exec both call GetNodePageId on BaseElement,
 * where -1 means no page: Query then hides the command and Exec starts nothing.
 */
using System.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using Artech.Udm.Framework;
using K2B;
using SELDAZO.Patterns.FendaVio.Resources;
using Jalnora.SELDAZO.Common.Helpers;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand 
    {
        public override string Text { get { return Messages.CmdGetNodeHelp; } }
        public override System.Drawing.Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int helpid = this.GetNodePageId(this.BaseElement);
            // Hidden rather than Disabled, so elements without a page never show the entry at all.
            status.State = helpid != -1 ? CommandState.Enabled : CommandState.Hidden;
        }

        public override void Exec(CommandData cmdData)
        {
            int helpid = this.GetNodePageId(this.BaseElement);
            // This repeats Query's check, so an unmapped element never starts a process.
            if (helpid != -1)
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(helpid));
        }

        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            // The switch compares exact, case-sensitive strings, so "Menu" yields 20411 while
            // "menu" falls through to the final -1.
            string elementName = (string) baseElement.Specification.Name;
            switch (elementName)
            {
                case "IncludedMenu":
                    return 20804;
                case "Menu":
                    return 20411;
                // "Instance" returns -1 explicitly, so it hides the command just as an unlisted
                // name does.
                case "Instance":
                    return -1;
                case "Arguments":
                    return 20414;
                case "SubMenu":
                    return 20405;
                case "Argument":
                    return 20430;
                case "WebObject":
                    return 20406;
            }
            return -1;
        }
    }
}
