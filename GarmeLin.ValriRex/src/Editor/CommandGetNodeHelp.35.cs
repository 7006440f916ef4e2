/*
 * Adds a help command to the pattern editor that opens a help page for the selected node. Query
 * and Exec each look up the node's specification name in GetNodePageId, which returns a fixed page
 * id or -1 when no page exists. Query disables the command on -1, and Exec opens the link built
 * from the id with Process.Start.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Messages.CmdGetNodeHelp;
            }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int HelpPageId = GetNodePageId(BaseElement);
            // The lookup runs again on each query, so enablement follows whatever element is
            // currently selected.
            status.State = HelpPageId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int HelpPageId = GetNodePageId(BaseElement);

            // Exec checks the -1 sentinel again rather than relying on Query having disabled the
            // command, so it never builds a link for a node without a page.
            if (HelpPageId == -1)
            {
                return;
            }
            // Process.Start on a link string hands it to the shell, which opens it in the default
            // handler.
            Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(HelpPageId));
        }

        /// <summary>
        /// Maps a specification name to a page id through the switch; names not listed fall through
        /// to -1, the no-help value.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            switch (baseElement.Specification.Name)
            {
                case "TrnForm":
                    return 20584;
                case "Group":
                    return 19922;
                case "Tabs":
                    return 19924;
                case "Tab":
                    return 19978;
                case "Columns":
                    return 19923;
                case "Column":
                    return 19990;
                case "ControlInfo":
                    return 20028;
                // These two names are listed but map to -1 explicitly, giving the same disabled
                // result as an unknown name.
                case "ControlInfoValues":
                    return -1;
                case "ControlInfoValue":
                    return -1;
                case "Link":
                    return 20492;
                case "TrnWebComponent":
                    return 19926;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "Attributes":
                    return 20551;
                case "Attribute":
                    // An Attribute node gets page 20007 when its parent is an Attributes node and
                    // 19988 under any other parent.
                    if (BaseElement.Parent.Specification.Name == "Attributes")
                    {
                        return 20007;
                    }

                    return 19988;
                case "LineSeparator":
                    return 19917;
                case "UserRegion":
                    return 19931;
                case "AttributesInFormSection":
                    return 19925;
                case "PromptInItem":
                    return 20481;
                case "BCVariable":
                    return 21163;
                case "LevelGrid":
                    return 20587;
                case "VariableInFormSection":
                    return 19986;
                case "Instance":
                    return 20583;
                case "LevelFreeStyle":
                    return 20589;
                case "Variable":
                    return 20006;
                case "TrnFormAction":
                    return 20590;
                case "PopOver":
                    return 21604;
            }
            return -1;
        }
    }
}
