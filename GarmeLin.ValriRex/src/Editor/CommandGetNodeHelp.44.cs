/*
 * Offers an editor command that opens a help page for the selected pattern node. Query and Exec
 * both get a numeric page id from GetNodePageId, which maps the node's specification name to an
 * id. An id of -1 means there is no page: Query then disables the command and Exec does nothing.
 * Any other id is turned into a link by WikiLinks.GetLinkForPageId and passed to Process.Start.
 */
using System;
using Artech.Common.Framework.Commands;
using System.Diagnostics;
using GarmeLin.ValriRex.Resources;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        /// <summary>
        /// Menu caption, taken from the localized Messages resources rather than a literal.
        /// </summary>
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
                // Icon.ToBitmap creates a new Bitmap, so each read of this property returns a
                // fresh Image.
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Uses the same lookup as Exec, so a node that maps to -1 shows a disabled command
            // instead of one that opens nothing.
            int nodePageId = GetNodePageId(BaseElement);

            status.State = (nodePageId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int nodePageId = GetNodePageId(BaseElement);
            // The -1 check matches Query's rule, so an unmapped node never starts a process.
            if (nodePageId != -1)
            {
                // Passing a link string to Process.Start lets the shell open it with the system's
                // default handler.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
            }
        }

        /// <summary>
        /// Matches the exact, case-sensitive specification name. Unlisted names return -1, and
        /// ControlInfoValues and ControlInfoValue return -1 explicitly.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string nodeTypeName = baseElement.Specification.Name;

            switch (nodeTypeName)
            {
                case "TrnForm":
                    return 20584;
                case "TrnFormAction":
                    return 20590;
                case "LineSeparator":
                    return 19917;
                case "TrnWebComponent":
                    return 19926;
                case "Group":
                    return 19922;
                case "Instance":
                    return 20583;
                case "VariableInFormSection":
                    return 19986;
                case "Tabs":
                    return 19924;
                case "Tab":
                    return 19978;
                case "Columns":
                    return 19923;
                case "Column":
                    return 19990;
                case "LevelFreeStyle":
                    return 20589;
                case "LevelGrid":
                    return 20587;
                case "AttributesInFormSection":
                    return 19925;
                case "ControlInfo":
                    return 20028;
                case "ControlInfoValues":
                    return -1;
                case "ControlInfoValue":
                    return -1;
                case "UserRegion":
                    return 19931;
                case "PopOver":
                    return 21604;
                case "Arguments":
                    return 20414;
                case "PromptInItem":
                    return 20481;
                case "Argument":
                    return 20430;
                case "Link":
                    return 20492;
                case "Attributes":
                    return 20551;
                case "Attribute":
                    // Attribute is the only case that depends on context: a node directly under an
                    // Attributes node gets a different page than one elsewhere.
                    if (BaseElement.Parent.Specification.Name == "Attributes")
                    {
                        return 20007;
                    }
                    return 19988;
                case "Variable":
                    return 20006;
                case "BCVariable":
                    return 21163;
                default:
                    return -1;
            }
        }
    }
}
