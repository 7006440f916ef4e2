/*
 * Adds an editor command that opens a help link for the selected pattern node, with a help icon as
 * its image. GetNodePageId maps the node's specification name to a numeric page id, with -1
 * meaning no help page. Query uses that id to enable or disable the command. Exec repeats the
 * lookup and, for a real id, opens the link built by LanviRaPatternsConstants.WikiLinks.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Diagnostics;
using System.Drawing;
using GarmeLin.ValriRex.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdGetNodeHelp; }
        }

        public override Image Image
        {
            // ToBitmap creates a new Bitmap from the shared help icon each time this property is
            // read.
            get { return (Jalnora.SELDAZO.Common.Resources.HelpIcon).ToBitmap(); }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int id = this.GetNodePageId(this.BaseElement);
            // The -1 sentinel from GetNodePageId disables the command, so nodes without a mapped
            // page cannot trigger it.
            status.State = (id == -1) ? CommandState.Disabled : CommandState.Enabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // The id is looked up again from the current BaseElement rather than carried over from
            // Query, so an unmapped node does nothing here either.
            int id = GetNodePageId(this.BaseElement);
            if (id != -1)
            {
                String link = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(id);
                // The link string goes to Process.Start, so whatever handler the system has for it
                // opens the page.
                Process.Start(link);
            }
        }

        /// <summary>
        /// Matching is on the exact, case-sensitive specification name, and any name not listed
        /// falls through to -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            String type = baseElement.Specification.Name;
            switch (type)
            {
                case "AttributesInFormSection":
                    return 19925;
                case "Column":
                    return 19990;
                case "Columns":
                    return 19923;
                case "Tabs":
                    return 19924;
                case "Tab":
                    return 19978;
                case "ControlInfo":
                    return 20028;
                // ControlInfoValues and ControlInfoValue are named explicitly but still return -1,
                // so the command stays disabled on them.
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
                case "LineSeparator":
                    return 19917;
                case "TrnWebComponent":
                    return 19926;
                case "Variable":
                    return 20006;
                case "Attributes":
                    return 20551;
                // For example, an Attribute whose parent is named Attributes gets 20007, and one
                // under any other parent gets 19988. This case reads baseElement.Parent without a
                // null check.
                case "Attribute":
                    {
                        // There is a NodeType for attributesSDT and another one for list attributes in the grid.
                        // In the later case, the parent node is 'Attributes'.
                        if (baseElement.Parent.Specification.Name == "Attributes")
                            return 20007;
                        else
                            return 19988;
                    }
                case "VariableInFormSection":
                    return 19986;
                case "Instance":
                    return 20583;
                case "PopOver":
                    return 21604;
                case "TrnForm":
                    return 20584;
                case "BCVariable":
                    return 21163;
                case "UserRegion":
                    return 19931;
                case "Group":
                    return 19922;
                case "LevelGrid":
                    return 20587;
                case "LevelFreeStyle":
                    return 20589;
                case "TrnFormAction":
                    return 20590;
                // -1 is the only value Query and Exec test for, so it must not be used as a real
                // page id.
                default:
                    return -1;
            }
        }
    }
}
