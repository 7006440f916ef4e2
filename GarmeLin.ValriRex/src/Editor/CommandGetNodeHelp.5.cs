/*
 * Adds an editor command that opens help for the selected pattern element. Query and Exec both map
 * BaseElement's Type to a page id through GetNodePageId, where -1 means there is no page. Query
 * enables the command only when an id exists. Exec repeats the lookup, builds a link with
 * WikiLinks.GetLinkForPageId and hands it to Process.Start.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        { get { return Messages.CmdGetNodeHelp; } }

        public override Image Image
        { get { return global::Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(BaseElement);
            // Types with no page, such as ControlInfoValue or any unlisted type, leave the command
            // disabled.
            status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData commandData)
        {
            int pageId = GetNodePageId(BaseElement);
            // Exec repeats the check rather than relying on Query's state, so -1 never reaches
            // GetLinkForPageId.
            if (pageId != -1)
            {
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        /// <summary>
        /// Returns a fixed page id for each listed type string, or -1 otherwise. Matching is exact
        /// and case-sensitive, so any other type falls through to the final return.
        /// </summary>
        int GetNodePageId(PatternInstanceElement baseElement)
        {
            switch (baseElement.Type)
            {
                case "TrnForm":
                    return 20584;

                case "TrnFormAction":
                    return 20590;

                case "Instance":
                    return 20583;

                case "Group":
                    return 19922;

                case "Link":
                    return 20492;

                case "Attributes":
                    return 20551;

                case "AttributesInFormSection":
                    return 19925;

                case "PromptInItem":
                    return 20481;

                case "Column":
                    return 19990;

                case "UserRegion":
                    return 19931;

                case "ControlInfo":
                    return 20028;

                // These two types are listed but have no page, so they disable the command just as
                // an unknown type does.
                case "ControlInfoValue":
                    return -1;

                case "ControlInfoValues":
                    return -1;

                case "Variable":
                    return 20006;

                case "VariableInFormSection":
                    return 19986;

                case "Attribute":
                    // Attribute is the one type resolved by context: under a parent whose
                    // specification is named Attributes it gets 20007, and otherwise 19988. This
                    // reads Parent, so it needs an Attribute element to have one.
                    if (String.Equals(baseElement.Parent.Specification.Name, "Attributes"))
                    {
                        return 20007;
                    }

                    return 19988;

                case "Arguments":
                    return 20414;

                case "Argument":
                    return 20430;

                case "LineSeparator":
                    return 19917;

                case "Columns":
                    return 19923;

                case "Tab":
                    return 19978;

                case "Tabs":
                    return 19924;

                case "PopOver":
                    return 21604;

                case "TrnWebComponent":
                    return 19926;

                case "LevelFreeStyle":
                    return 20589;

                case "LevelGrid":
                    return 20587;

                case "BCVariable":
                    return 21163;

            }

            return -1;
        }

    }
}
