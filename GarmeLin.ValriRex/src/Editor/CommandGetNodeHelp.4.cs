/*
 * Supplies a context command that opens the help page for the selected pattern-editor node. Query
 * and Exec both map the node's type to a numeric page id through GetNodePageId, where -1 means
 * there is no page. Query uses that id to enable or disable the command, and Exec turns it into a
 * link and hands it to Process.Start.
 */
using System;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Shells;
using Jalnora.Common.Framework.PropertyEditing;
using System.Diagnostics;
using System.ComponentModel;
using Jalnora.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get { return Resources.Messages.CmdGetNodeHelp; }
        }

        public override System.Drawing.Image Image
        {
            // Converts the shared help icon resource with ToBitmap each time the property is read.
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        public override void Query(CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            int pageId = GetNodePageId(this.BaseElement);
            // The command is disabled whenever there is no page, so the menu never offers a help
            // link that leads nowhere. Exec repeats the check on its own.
            status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(this.BaseElement);
            if (pageId != -1)
                Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
        }

        /// <summary>
        /// Matches the type name exactly and case-sensitively. Any type not listed, including a
        /// null type, falls through to -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string elementType = baseElement.Type;
            switch (elementType)
            {
                case "TrnForm": return 20584;
                case "TrnFormAction": return 20590;
                case "TrnWebComponent": return 19926;
                case "Group": return 19922;
                case "VariableInFormSection": return 19986;
                case "AttributesInFormSection": return 19925;
                case "Attributes": return 20551;
                // An Attribute has two pages: one when its parent's specification is named
                // Attributes, another for every other parent.
                case "Attribute":
                    if (this.BaseElement.Parent.Specification.Name == "Attributes")
                        return 20007;
                    return 19988;
                case "Variable": return 20006;
                case "Tab": return 19978;
                case "Tabs": return 19924;
                case "Columns": return 19923;
                case "Link": return 20492;
                case "Column": return 19990;
                case "Arguments": return 20414;
                case "Argument": return 20430;
                case "ControlInfo": return 20028;
                // These two types map to -1, like unknown types, so the command stays disabled for
                // them.
                case "ControlInfoValues": return -1; //Control Defaults
                case "ControlInfoValue": return -1; //Control Default
                case "LineSeparator": return 19917;
                case "PromptInItem": return 20481;
                case "BCVariable": return 21163;
                case "UserRegion": return 19931;
                case "PopOver": return 21604;
                case "Instance": return 20583;
                case "LevelGrid": return 20587;
                case "LevelFreeStyle": return 20589;
            }

            return -1;
        }
    }
}
