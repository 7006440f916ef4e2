/*
 * Adds a pattern-editor help command that maps the selected element's specification name to a
 * numeric page id and opens the link built from that id. Query and Exec both call GetNodePageId on
 * BaseElement, so the command is disabled exactly when Exec would open nothing. The value -1 is
 * the shared "no page" result that both callers check.
 */
using System;
using System.Drawing;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using GarmeLin.ValriRex.Resources;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text { get 
            {
                return Messages.CmdGetNodeHelp;
            }
        }
        public override Image Image
        {
            get
            {
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }
        }
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int ret = GetNodePageId(BaseElement);
            // Elements whose names are unlisted, or are ControlInfoValues or ControlInfoValue, get
            // -1 and leave the command disabled.
            status.State = (ret != -1) ? CommandState.Enabled : CommandState.Disabled;
        }
        public override void Exec(CommandData cmdData)
        {
            int id = default(int);

            // The id is looked up again here rather than reused from Query, and the -1 check keeps
            // Exec from building a link when no page is mapped.
            id = GetNodePageId(BaseElement);
            if (id != -1)
            {
                // GetLinkForPageId turns the id into a link string, which Process.Start then
                // opens.
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(id));
            }
        }
        /// <summary>
        /// Matches the element's specification name case-sensitively in the switch and returns its
        /// page id, or -1 when the name has no page.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string nameSpecification = (string)(baseElement.Specification.Name);
            switch (nameSpecification)
            {
                case "TrnForm":
                    return 20584;
                case "LevelGrid":
                    return 20587;
                case "LevelFreeStyle":
                    return 20589;
                case "Variable":
                    return 20006;
                case "ControlInfoValues":
                    return -1;    //Doesn't make sense to point to a page;
                case "ControlInfoValue":
                    return -1;  //Doesn't make sense to point to a page;
                case "Attribute":
                    {
                        // The same Attribute name maps to two pages by its parent: a parent whose
                        // specification name is "Attributes" gives 20007, and any other parent
                        // gives 19988.
                        if ("Attributes" == baseElement.Parent.Specification.Name)
                            return 20007;
                        else
                            return 19988;
                    }
                case "LineSeparator":
                    return 19917;
                case "AttributesInFormSection":
                    return 19925;
                case "Column":
                    return 19990;
                case "ControlInfo":
                    return 20028;
                case "VariableInFormSection":
                    return 19986;
                case "Argument":
                    return 20430;
                case "TrnFormAction":
                    return 20590;
                case "PromptInItem":
                    return 20481;
                case "Arguments":
                    return 20414;
                case "Columns":
                    return 19923;
                case "Link":
                    return 20492;
                case "Group":
                    return 19922;
                case "TrnWebComponent":
                    return 19926;
                case "Tabs":
                    return 19924;
                case "Tab":
                    return 19978;
                case "UserRegion":
                    return 19931;
                case "Attributes":
                    return 20551;
                case "Instance":
                    return 20583;
                case "BCVariable":
                    return 21163;
            }
            // Any name not listed in the switch falls through to -1.
            return -1;
        }
    }
}
