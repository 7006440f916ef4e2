/*
 * Maps the selected pattern editor node to a help page id and opens that page. Query and Exec each
 * compute the id from the current BaseElement through GetNodePageId, so the command is enabled
 * exactly when the node has a mapped page. Running it opens the link built from that id. The value
 * -1 marks nodes without help: it disables the command and makes Exec return without starting
 * anything.
 */
using System.Diagnostics;

using Artech.Common.Properties;
using Artech.Common.Framework.Commands;

using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;

using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get { return GarmeLin.ValriRex.Resources.Messages.CmdGetNodeHelp; }
        }
        public override System.Drawing.Image Image
        {
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        /// <summary>
        /// Enables the command only when the current node maps to a page. For example, a "Group"
        /// node yields 19922 and is enabled, while an unlisted specification name yields -1 and is
        /// disabled.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(BaseElement);

            status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }
        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(BaseElement);

            // Exec recomputes the id instead of relying on an earlier Query result, so it needs
            // its own -1 check.
            if (pageId == -1)
                return;

            // The link is built from the page id, and Process.Start asks the system to open it.
            Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
        }
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string specificationName = baseElement.Specification.Name;

            switch (specificationName)
            {
                case "Group":
                    return 19922;
                case "VariableInFormSection":
                    return 19986;
                case "Attribute":
                    // An "Attribute" whose parent's specification is "Attributes" gets 20007, and
                    // under any other parent it gets 19988.
                    if (BaseElement.Parent.Specification.Name != "Attributes")
                        return 19988;
                    else
                        return 20007;
                case "UserRegion":
                    return 19931;
                case "LineSeparator":
                    return 19917;
                case "Instance":
                    return 20583;
                case "TrnForm":
                    return 20584;
                case "LevelGrid":
                    return 20587;
                case "TrnFormAction":
                    return 20590;
                case "LevelFreeStyle":
                    return 20589;
                // These two names are listed explicitly but give the same no-help result as
                // unknown names.
                case "ControlInfoValues":
                case "ControlInfoValue":
                    return -1;
                case "AttributesInFormSection":
                    return 19925;
                case "ControlInfo":
                    return 20028;
                case "PromptInItem":
                    return 20481;
                case "TrnWebComponent":
                    return 19926;
                case "Attributes":
                    return 20551;
                case "Column":
                    return 19990;
                case "Tab":
                    return 19978;
                case "Tabs":
                    return 19924;
                case "Columns":
                    return 19923;
                case "Variable":
                    return 20006;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "Link":
                    return 20492;
                case "BCVariable":
                    return 21163;

                default:
                    return -1;
            }
        }
    }
}
