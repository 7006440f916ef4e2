/*
 * Provides a pattern-editor command that opens a help page only for certain node kinds. Query and
 * Exec both call GetNodePageId on BaseElement. A result of -1 means the node has no help page:
 * Query then hides the command and Exec does nothing. Otherwise Exec turns the page id into a link
 * and starts it.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Properties;
using SELDAZO.Patterns.FendaVio.Resources;
using LanviRa.Utils;
using System;
using System.Drawing;
namespace SELDAZO.Patterns.FendaVio.Editor
{
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text { get { return Messages.CmdGetNodeHelp; } }
        public override Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

        public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            // A result of -1 makes the command Invisible rather than disabled, so it never appears
            // on nodes without a help page.
            int helpPage = GetNodePageId(this.BaseElement);
            status.State = helpPage != -1 ? Jalnora.Common.Framework.Commands.CommandState.Enabled : Jalnora.Common.Framework.Commands.CommandState.Invisible;
        }
        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            int helpPage = GetNodePageId(this.BaseElement);
            // Exec works out the id again instead of relying on Query, so running it on an
            // unmapped node does nothing.
            if (helpPage != -1)
            {
                // Process.Start with the link string hands it to the system's default handler for
                // that kind of link.
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(helpPage));
            }
        }



        /// <summary>
        /// Matches the node's specification name exactly, and case-sensitively, against the listed
        /// names. For example, "SubMenu" yields 20405, while "Instance" or any unlisted name yields
        /// -1, the value both callers test for.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {

            String specificationName = baseElement.Specification.Name;
            // Check node
            switch (specificationName)
            {
                case "Menu":
                    return 20411;
                case "IncludedMenu":
                    return 20804;
                case "Argument":
                    return 20430;
                case "Arguments":
                    return 20414;
                case "SubMenu":
                    return 20405;
                case "WebObject":
                    return 20406;
                case "Instance":
                    return -1;
                default:
                    return -1;
            }
        }

    }
}
