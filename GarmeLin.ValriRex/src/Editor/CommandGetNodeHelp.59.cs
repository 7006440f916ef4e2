/*
 * Editor command that opens the wiki help page for the selected pattern node. Query and Exec both
 * turn the node's specification name into a numeric page id through GetNodePageId, where -1 means
 * there is no page. Query disables the command on -1. Exec builds the link and starts it only when
 * an id exists. The caption and icon come from resources.
 */
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Diagnostics;
using System.Drawing;

namespace GarmeLin.ValriRex.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get { return Resources.Messages.CmdGetNodeHelp; }
        }

        public override Image Image
        {
            get
            {
                // Converts the shared help icon into a new bitmap on each access.
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(BaseElement);
            // The command is disabled rather than hidden, so node types without a mapped page
            // still show it, greyed out.
            status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(BaseElement);
            // The id is looked up again here instead of relying on Query, so running the command
            // on an unmapped node does nothing.
            if (pageId != -1)
            {
                // The link built for the id is handed to Process.Start.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        /// <summary>
        /// Matches the specification name exactly and case-sensitively. Names not listed, and the
        /// explicit ControlInfoValues and ControlInfoValue cases, return -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string patternModelType = baseElement.Specification.Name;

            switch (patternModelType)
            {
                case "UserRegion":
                    return 19931;
                case "PromptInItem":
                    return 20481;
                case "Columns":
                    return 19923;
                case "Column":
                    return 19990;
                case "ControlInfo":
                    return 20028;
                case "BCVariable":
                    return 21163;
                case "Variable":
                    return 20006;
                case "Attribute":
                    // The Attribute spec maps to two pages depending on context. Under a parent
                    // whose spec is named "Attributes" it returns 20007; anywhere else it returns
                    // 19988.
                    if (BaseElement.Parent.Specification.Name == "Attributes")
                        return 20007;
                    return 19988;
                case "Attributes":
                    return 20551;
                case "TrnWebComponent":
                    return 19926;
                case "Tab":
                    return 19978;
                case "Tabs":
                    return 19924;
                case "Group":
                    return 19922;
                case "Link":
                    return 20492;
                case "Instance":
                    return 20583;
                case "TrnForm":
                    return 20584;
                case "TrnFormAction":
                    return 20590;
                case "ControlInfoValues":
                    //Doesn't have a specific wiki page, therefore it doens't click to go the wiki page
                    return -1;

                case "ControlInfoValue":
                    //doesn't have a wiki page. We are switching just for the awarness of this object..
                    return -1;


                    /*Free Style and Grids related behavior*/
                case "LevelFreeStyle":
                    return 20589;
                case "LevelGrid":
                    return 20587;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "AttributesInFormSection":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "LineSeparator":
                    return 19917;
                default:
                    return -1;
            }
        }
    }
}
