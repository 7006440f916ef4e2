/*
 * Maps the selected pattern node's type to a help page id and opens that help link. Query and Exec
 * both call GetNodePageId on the current BaseElement, so the command is enabled exactly when Exec
 * has a page to open, with -1 meaning no help page.
 */
using System.Diagnostics;
using System.Drawing;

using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text { get => Messages.CmdGetNodeHelp; }

        public override Image Image { get => global::Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Recomputed on every query rather than stored, so the state follows whichever element
            // is currently selected.
            int nodePageId = GetNodePageId(this.BaseElement);

            if (nodePageId != -1)
                status.State = CommandState.Enabled;
            else
                status.State = CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {           
            // The same -1 guard as in Query, so nothing is started for a node type without a help
            // page.
            int pageId = GetNodePageId(this.BaseElement);

            if (pageId != -1)
            {
                // The link built from the page id is handed to Process.Start to open.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        /// <summary>
        /// Returns the page id for a node type, or -1 when the type is not listed or explicitly has
        /// no page, as with ControlInfoValues and ControlInfoValue.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            switch (baseElement.Type)
            {
                //Structure
                case "TrnForm": return 20584;
                case "PopOver": return 21604;
                case "LevelFreeStyle": return 20589;
                case "LevelGrid": return 20587;
                case "ControlInfo": return 20028;
                case "ControlInfoValues": return -1;
                case "ControlInfoValue": return -1;
                case "Tabs": return 19924;
                case "Tab": return 19978;
                case "Group": return 19922;
                case "AttributesInFormSection": return 19925;
                case "VariableInFormSection": return 19986;
                case "TrnWebComponent": return 19926;
                case "Columns": return 19923;
                case "Column": return 19990;
                case "Arguments": return 20414;
                case "Argument": return 20430;
                //Format
                case "Attributes": return 20551;
                case "Attribute":
                    // Attribute resolves by context: under a parent whose specification is named
                    // "Attributes" it gets 20007, anywhere else 19988.
                    if (this.BaseElement.Parent.Specification.Name != "Attributes") return 19988;
                    else return 20007;
                case "Variable": return 20006;
                case "LineSeparator": return 19917;
                case "PromptInItem": return 20481;
                //WebControl
                case "UserRegion": return 19931;
                case "Link": return 20492;
                //Behavior
                case "TrnFormAction": return 20590;
                case "BCVariable": return 21163;
                case "Instance": return 20583;
            }
            return -1;
        }
    }
}
