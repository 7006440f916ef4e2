/*
 * Provides an editor command that opens a help page for the selected pattern-instance node. Query
 * and Exec both pass the node's Type through GetNodePageId, where -1 means no help page: Query
 * disables the command on -1, and Exec turns any other id into a link with
 * WikiLinks.GetLinkForPageId and passes it to Process.Start. The id is worked out again on each
 * call, so no state is shared between them.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.ValriRex.Resources;
using System;
using System.Diagnostics;
using System.Drawing;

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

        public override Image Image
        {
            get
            {
                // A new bitmap is made from the icon each time this property is read.
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The enabled state follows the same mapping Exec uses, so a node with no help page
            // shows a disabled entry.
            if (GetNodePageId(BaseElement) != -1)
                status.State = CommandState.Enabled;
            else
                status.State = CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(BaseElement);
            // The id is checked again here because Exec may run without Query having been called
            // first.
            if (pageId != -1)
            {
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        /// <summary>
        /// Type names must match exactly, including case; any type not listed falls through to -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            String type = baseElement.Type;
            switch (type)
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
                // These two types are listed, but they return -1 like any unlisted type, so the
                // command stays disabled for them.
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
                    // An Attribute's page depends on its parent: under a parent whose
                    // Specification.Name is "Attributes" it gets 20007, and under any other parent
                    // it gets 19988. This reads Parent directly, so an Attribute node is expected
                    // to have a parent.
                    if (baseElement.Parent.Specification.Name != "Attributes")
                    {
                        return 19988;
                    }
                    return 20007;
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
            }

            return -1;
        }
    }
}
