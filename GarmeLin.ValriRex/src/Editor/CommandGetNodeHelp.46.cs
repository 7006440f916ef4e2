/*
 * Finds a help page id for the selected pattern element from its specification name, and uses that
 * id both to enable the command and to open the page. Query and Exec each call GetNodePageId on
 * BaseElement on their own, so the command is disabled for exactly the elements Exec would skip.
 * The value -1 means "no help page". Exec passes the id to
 * LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and starts the returned string with
 * Process.Start.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Diagnostics;
using System.Drawing;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text { get { return Messages.CmdGetNodeHelp; } }
        /// <summary>
        /// The shared help icon is converted to a new Bitmap each time this property is read.
        /// </summary>
        public override Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // GetNodePageId returns -1 for elements with no help page, and those leave the command
            // disabled.
            int pageId = GetNodePageId(BaseElement);
            status.State = pageId == -1 ? CommandState.Disabled : CommandState.Enabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(BaseElement);
            // Checking for -1 again means no link is built for an element that has no page.
            if (pageId != -1)
            {
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            // The match is exact and case-sensitive on the specification name. Any name not listed
            // falls to the default and returns -1.
            switch (baseElement.Specification.Name)
            {
                case "TrnWebComponent":
                    return 19926;
                case "LineSeparator":
                    return 19917;
                case "Group":
                    return 19922;
                case "TrnForm":
                    return 20584;
                case "VariableInFormSection":
                    return 19986;
                case "Variable":
                    return 20006;
                case "AttributesInFormSection":
                    return 19925;
                case "Attributes":
                    return 20551;
                case "Attribute":
                    // Attribute is the one case that depends on context: it looks at the parent of
                    // BaseElement. An Attribute under a parent named "Attributes" gives 20007, and
                    // under any other parent it gives 19988.
                    if (BaseElement.Parent.Specification.Name != "Attributes")
                    {
                        return 19988;
                    }
                    return 20007;
                case "PromptInItem":
                    return 20481;
                case "Link":
                    return 20492;
                case "Tab":
                    return 19978;
                case "Tabs":
                    return 19924;
                case "UserRegion":
                    return 19931;
                case "LevelGrid":
                    return 20587;
                case "Columns":
                    return 19923;
                case "Column":
                    return 19990;
                case "LevelFreeStyle":
                    return 20589;
                case "TrnFormAction":
                    return 20590;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "BCVariable":
                    return 21163;
                case "PopOver":
                    return 21604;
                case "Instance":
                    return 20583;
                case "ControlInfo":
                    return 20028;
                // ControlInfoValues and ControlInfoValue return -1 just like the default, so the
                // command stays disabled for them.
                case "ControlInfoValues":
                    return -1;
                case "ControlInfoValue":
                    return -1;
                default:
                    return -1;
            }
        }
    }
}
