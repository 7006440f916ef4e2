/*
 * Adds a pattern editor command that opens a help page in a web browser for the selected pattern
 * node. Query and Exec both map the node's specification name to a page id through GetNodePageId.
 * Query enables the command only when an id is found, and Exec turns that id into a link and hands
 * it to Process.Start.
 */
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Patterns.FendaVio.Resources;

using System.Drawing;
using System.Diagnostics;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
        public override string Text
        {
            get { return Messages.CmdGetNodeHelp; }
        }

        public override Image Image
        {
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        public override void Query(CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
			int pageId = GetNodePageId(this.BaseElement);
            // -1 is the not-found value from GetNodePageId, so "Instance" nodes and unlisted
            // specification names leave the command disabled.
            status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // Get the special page id that contains the help for this specific node.
            int pageId = GetNodePageId(this.BaseElement);
            if (pageId != -1)

                // Open the link with a web browser.
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
        }

        /// <summary>
        /// Returns -1 both for "Instance" and for any name not listed, so callers treat them alike;
        /// for example, "Menu" gives 20411.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            // Obtain the specification type name.
            string specType = baseElement.Specification.Name;

            switch (specType)
            {
                case "Instance":
                    return -1;

                case "Argument":
                    return 20430;

                case "SubMenu":
                    return 20405;

                case "Menu":
                    return 20411;

                case "IncludedMenu":
                    return 20804;

                case "Arguments":
                    return 20414;

                case "WebObject":
                    return 20406;
            }

            return -1;
        }
    }
}
