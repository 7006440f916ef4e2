/*
 * Provides a pattern-editor command that opens a help page for the selected element. Query and
 * Exec both get a page id from the element's specification name through GetNodePageId. A result of
 * -1 means there is no page, so the command is disabled and Exec does nothing. For any other id,
 * Exec builds a link from it and starts that link as a process.
 */
using System.ComponentModel;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Packages.Patterns.Controls;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using Artech.Packages.Patterns.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.ClientModel;
using Artech.Common.Framework;
using Artech.Packages.Patterns.Engine;
using System.Drawing;
namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text => Resources.Messages.CmdGetNodeHelp;
        public override System.Drawing.Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            var help_pageid = GetNodePageId(BaseElement);
            status.State = help_pageid != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int pageid = GetNodePageId(BaseElement);
            // Exec checks the id again on its own rather than relying on Query's state, so an
            // element without a page never starts a process.
            if (pageid != -1)
            {
                System.Diagnostics.Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageid));
            }
        }

        /// <summary>
        /// Only the six listed specification names yield a page id, and the id is passed on
        /// unchanged. Every other name, including "Instance", returns -1.
        /// </summary>
        int GetNodePageId(PatternInstanceElement baseElement)
        {
            switch (baseElement.Specification.Name)
            {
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
                case "Instance":
                    return -1;
                default:
                    return -1;
            }
        }
    }
}
