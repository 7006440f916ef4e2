/*
 * Maps the selected pattern node to a help page and opens that page. Query and Exec both call
 * GetNodePageId on BaseElement, so the command is enabled exactly when the lookup gives an id
 * other than -1. Exec turns that id into a link through WikiLinks.GetLinkForPageId and passes the
 * link to Process.Start. The lookup keys on the node's specification name, and one case also looks
 * at the parent node.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Extensions;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Support;
using GarmeLin.ValriRex.Resources;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;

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
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(BaseElement);
            // -1 means there is no help page, so unknown node types leave the command disabled.
            status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(BaseElement);
            // Exec repeats the lookup instead of relying on Query, so a call made while the
            // command would be disabled does nothing.
            if (pageId == -1)
                return;

            var url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);

            //Launch the URL
            Process.Start(url);
        }

        /// <summary>
        /// Get the page id from the base element
        /// </summary>
        /// <param name="baseElement">PatternInstanceElement</param>
        /// <returns>pageId int</returns>
        int GetNodePageId(PatternInstanceElement baseElement)
        {
            // The match is on the exact, case-sensitive specification name, and any name not
            // listed falls through to the -1 after the switch.
            string type = baseElement.Specification.Name;
            switch (type)
            {
                case "Instance":
                    return 20583;
                case "TrnForm":
                    return 20584;
                case "TrnFormAction":
                    return 20590;
                case "LevelGrid":
                    return 20587;
                case "LevelFreeStyle":
                    return 20589;
                case "Attributes":
                    return 20551;
                case "Attribute":
                    // An Attribute directly under an Attributes node gets 20007, and one under any
                    // other parent gets 19988. The parent is read from BaseElement, which is the
                    // node that both callers pass in.
                    if (BaseElement.Parent.Specification.Name != "Attributes")
                        return 19988;
                    return 20007;
                case "Variable":
                    return 20006;
                case "AttributesInFormSection":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "Columns":
                    return 19923;
                case "Column":
                    return 19990;
                case "PromptInItem":
                    return 20481;
                case "UserRegion":
                    return 19931;
                case "Tabs":
                    return 19924;
                case "Tab":
                    return 19978;
                case "Group":
                    return 19922;
                case "LineSeparator":
                    return 19917;
                case "TrnWebComponent":
                    return 19926;
                case "ControlInfo":
                    return 20028;
                case "ControlInfoValues":
                    // ControlInfoValues and ControlInfoValue are listed but give -1, the same
                    // result as an unlisted type, so the command stays disabled for them.
                    return -1;
                case "ControlInfoValue":
                    return -1;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "Link":
                    return 20492;
                case "PopOver":
                    return 21604;
                case "BCVariable":
                    return 21163;
            }

            // Reached for any specification name the switch does not list.
            return -1;
        }
    }
}
