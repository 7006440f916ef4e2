/*
 * Opens a help page for the node selected in a pattern instance editor. Both Query and Exec map
 * the node's specification name to a help page id through GetNodePageId, so they always agree. A
 * result of -1 means the node has no help page: the command is then disabled, and Exec does
 * nothing. Exec turns the id into a link with WikiLinks.GetLinkForPageId and hands it to
 * Process.Start.
 */
using System.Diagnostics;
using Artech.Packages.Patterns.Borrar.Editor;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using SELDAZO.Patterns.FendaVio.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers;
using System.Runtime.CompilerServices;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Messages.CmdGetNodeHelp; }
        }

        public override System.Drawing.Image Image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageID = GetNodePageId(this.BaseElement);
            // The command is enabled only when a page id is found. For example, a "Menu" node
            // gives 20411 and enables it, while "Instance" gives -1 and disables it.
            status.State = pageID != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            int pageID = GetNodePageId(this.BaseElement);
            // Exec repeats the lookup and the -1 check, so nothing is started for a node with no
            // page.
            if (pageID != -1)
            {
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageID));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            // The name must match a case exactly, including letter case. "Instance" and any name
            // not listed both return -1.
            string str = baseElement.Specification.Name;
            switch (str)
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
