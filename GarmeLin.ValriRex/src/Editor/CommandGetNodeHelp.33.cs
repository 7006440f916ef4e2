/*
 * Editor command that opens a help page for the selected pattern node. Query and Exec both turn
 * the node's specification name into a page id through GetNodePageId, where -1 means there is no
 * page. Query uses that id to enable or disable the command. Exec turns a valid id into a link and
 * opens it.
 */
using System;

using Artech.Common.Framework.Commands;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Editors;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;

namespace GarmeLin.ValriRex.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text { get { return Resources.Messages.CmdGetNodeHelp; } }
        public override System.Drawing.Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

        public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            PatternInstanceElement baseElement = BaseElement;
         
            {
                int pageId = GetNodePageId(baseElement);
                // Example: a node whose specification is "Tabs" yields 19924, so the command is
                // enabled, while "ControlInfoValue" yields -1 and disables it.
                status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
            }
        }

        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            PatternInstanceElement baseElement = BaseElement;

            int pageId = GetNodePageId(baseElement);
            // Exec repeats the lookup instead of relying on Query, so an id of -1 here simply does
            // nothing.
            if (pageId != -1)
            {
                 // Process.Start receives the link string built from the page id and leaves
                 // opening it to the system's default handler.
                 System.Diagnostics.Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        /// <summary>
        /// The switch matches Specification.Name exactly and case-sensitively, so any name not
        /// listed falls through to -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string type = baseElement.Specification.Name;
            switch (type)
            {
                case "Tab":
                    return 19978;

                case "Tabs":
                    return 19924;

                case "PopOver":
                    return 21604;

                case "Group":
                    return 19922;                

                case "UserRegion":
                    return 19931;

                case "Attributes":
                    return 20551;

                case "Attribute":
                    // The page depends on context: an Attribute whose parent specification is
                    // "Attributes" gets 20007, and any other Attribute gets 19988.
                    return BaseElement.Parent.Specification.Name == "Attributes" ? 20007 : 19988;

                case "Columns":
                    return 19923;

                case "Column":
                    return 19990;

                case "VariableInFormSection":
                    return 19986;

                case "AttributesInFormSection":
                    return 19925;

                case "Variable":
                    return 20006;

                case "ControlInfo":
                    return 20028;

                case "LineSeparator":
                    return 19917;

                case "Argument":
                    return 20430;

                case "Arguments":
                    return 20414;

                case "Instance":
                    return 20583;

                case "Link":
                    return 20492;

                case "TrnWebComponent":
                    return 19926;

                case "LevelGrid":
                    return 20587;

                case "LevelFreeStyle":
                    return 20589;

                case "TrnForm":
                    return 20584;

                case "TrnFormAction":
                    return 20590;

                case "BCVariable":
                    return 21163;

                case "PromptInItem":
                    return 20481;

                // These two names are listed explicitly but share -1, so they have no help page
                // and the command stays disabled for them.
                case "ControlInfoValue":
                case "ControlInfoValues":
                    return -1;

            }
            return -1;
        }
    }
}
