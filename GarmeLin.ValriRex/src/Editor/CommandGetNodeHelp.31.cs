/*
 * Offers a help command for pattern editor nodes: the node's specification name is mapped to a
 * page id, which decides both whether the command is enabled and which link is opened. Query and
 * Exec each recompute the id from BaseElement through GetNodePageId, with -1 meaning no help page,
 * so the two stay consistent without shared state.
 */
using System;
using System.Diagnostics;

using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text => Messages.CmdGetNodeHelp;
        public override System.Drawing.Image Image => global::Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Any name without a mapped page, unknown names included, yields -1 and leaves the
            // command disabled.
            int wikiId = GetNodePageId(BaseElement);
            status.State = wikiId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // The id is looked up again rather than kept from Query, so Exec does nothing when the
            // node has no page.
            int wikiId = GetNodePageId(BaseElement);
            if (wikiId != -1)
            {
                string wikiLink = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(wikiId);
                // The link built for the page id is passed to Process.Start to be opened.
                Process.Start(wikiLink);
            }
        }

        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            // Matching uses the exact, case-sensitive specification name; for example "Tab" gives
            // 19978, while "tab" falls through to -1.
            string nodeName = baseElement.Specification.Name;

            switch (nodeName)
            {
                case "Attributes":
                    return 20551;
                case "Attribute":
                    // Attribute is the only name that also checks the parent, giving 20007 under
                    // an Attributes node and 19988 anywhere else. The cast throws
                    // InvalidCastException if the parent is not a PatternInstanceElement.
                    PatternInstanceElement parentNode = (PatternInstanceElement)BaseElement.Parent;
                    if (parentNode.Specification.Name == @"Attributes")
                        return 20007;
                    return 19988;
                case "BCVariable":
                    return 21163;
                case "Variable":
                    return 20006;
                case "Argument":
                    return 20430;
                case "Link":
                    return 20492;
                case "PromptInItem":
                    return 20481;
                case "Arguments":
                    return 20414;
                // ControlInfoValues and ControlInfoValue return -1 explicitly, so they are treated
                // like unmapped names and keep the command disabled.
                case "ControlInfoValues":
                    return -1;
                case "ControlInfoValue":
                    return -1;
                case "Instance":
                    return 20583;
                case "TrnForm":
                    return 20584;
                case "TrnFormAction":
                    return 20590;
                case "LevelFreeStyle":
                    return 20589;
                case "TrnWebComponent":
                    return 19926;
                case "UserRegion":
                    return 19931;
                case "VariableInFormSection":
                    return 19986;
                case "LineSeparator":
                    return 19917;
                case "AttributesInFormSection":
                    return 19925;
                case "LevelGrid":
                    return 20587;
                case "Tabs":
                    return 19924;
                case "Columns":
                    return 19923;
                case "Group":
                    return 19922;
                case "Tab":
                    return 19978;
                case "Column":
                    return 19990;
                case "ControlInfo":
                    return 20028;
                case "PopOver":
                    return 21604;
            }
            return -1;
        }
    }
}
