/*
 * Provides the pattern editor's help command, which opens a help page for the selected node. Query
 * and Exec each map the node's specification name to a page id through GetNodePageId, where -1
 * means there is no page. Query uses that id to enable or disable the command. Exec turns the id
 * into a link and starts it as a process.
 */
using System;
using System.Drawing;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Patterns.FendaVio.Resources;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;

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
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The command stays visible on every node but is enabled only when the node's type has
            // a mapped page.
            int pageId = GetNodePageId(this.BaseElement);
            status.State = pageId != -1 ? CommandState.EnabledVisible : CommandState.DisabledVisible;
        }

        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(this.BaseElement);

            // Exec checks the id again on its own, so a node without a mapped page starts nothing.
            if (pageId != -1)
            {
                System.Diagnostics.Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        /// <summary>
        /// Matching is exact on the specification name. For example, "Menu" returns 20411, while
        /// "Instance" and any name not listed return -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            String eltypename = baseElement.Specification.Name;

            switch (eltypename)
            {
                case "Instance":
                    return -1;

                case "Menu":
                    return 20411;

                case "SubMenu":
                    return 20405;

                case "WebObject":
                    return 20406;

                case "Arguments":
                    return 20414;

                case "Argument":
                    return 20430;

                case "IncludedMenu":
                    return 20804;


                default:
                    return -1;
            }
        }




    }
}
