/*
 * Offers a help command for the selected pattern node. The node's type is looked up to get a
 * numeric page id, Query enables the command only when an id exists, and Exec opens the link built
 * from that id. Both methods recompute the id from BaseElement through the same lookup, so whether
 * the command is enabled and what it opens stay consistent.
 */
using System;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;

namespace GarmeLin.ValriRex.Editor
{
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get { return Resources.Messages.CmdGetNodeHelp; ; }
        }

        public override Image Image
        {
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Any type that maps to -1 leaves the command disabled, including types with no case
            // and the ControlInfoValues and ControlInfoValue nodes.
            int IdPage = GetNodePageId(BaseElement);
            status.State = IdPage != -1
                ? CommandState.Enabled
                : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int wikiId = 0;
            wikiId = GetNodePageId(BaseElement);
            // The guard repeats Query's check, so a direct call for a node without a page opens
            // nothing.
            if (wikiId != -1)
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(wikiId));
        }

        /// <summary>
        /// Returns -1 as the no-page value. Type names are matched exactly and case-sensitively, so
        /// "tab" falls through to the default and yields -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string elementType = baseElement.Type;
            switch (elementType)
            {
                case "UserRegion":
                    return 19931;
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
                // These two types are listed but still have no page, giving the same -1 as unknown
                // types.
                case "ControlInfoValues":
                    return -1;
                case "ControlInfoValue":
                    return -1;
                case "Link":
                    return 20492;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "PromptInItem":
                    return 20481;
                case "AttributesInFormSection":
                    return 19925;
                case "LineSeparator":
                    return 19917;
                case "TrnWebComponent":
                    return 19926;
                case "Attributes":
                    return 20551;
                case "Variable":
                    return 20006;
                case "Attribute":
                    // The Attribute type gets a different page depending on where it sits: under a
                    // parent whose specification is named Attributes it yields 20007, and
                    // elsewhere 19988.
                    if (BaseElement.Parent.Specification.Name == "Attributes")
                        return 20007;
                    return 19988;
                case "VariableInFormSection":
                    return 19986;
                case "Instance":
                    return 20583;
                case "TrnForm":
                    return 20584;
                case "TrnFormAction":
                    return 20590;
                case "LevelFreeStyle":
                    return 20589;
                case "LevelGrid":
                    return 20587;
                case "BCVariable":
                    return 21163;
                case "PopOver":
                    return 21604;
                default:
                    break;
            }

            return -1;
        }
	}
}
