/*
 * Links a selected pattern element to a numbered help page. The command is enabled only when the
 * element's type maps to a page id. Running it turns that id into a link and opens the link. Query
 * and Exec each work out the id again from BaseElement, and -1 means "no page" in both.
 */
using System;
using System.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
    public class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text => Messages.CmdGetNodeHelp;

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(BaseElement);
            // An element with no page gets -1 here, which disables the command, so Exec normally
            // runs only for types that have a page.
            status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(BaseElement);
            // Exec checks for -1 again, so nothing is opened if it is called without Query having
            // enabled the command first.
            if (pageId != -1)
            {
                var url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
                // The link string from GetLinkForPageId goes straight to Process.Start.
                Process.Start(url);
            }
        }

        int GetNodePageId(PatternInstanceElement baseElement)
        {
            // The match is an exact, case-sensitive string comparison on Type. Any type not listed
            // falls out of the switch to the -1 at the end.
            switch (baseElement.Type)
            {
                case "Attribute":
                    // An Attribute gets one of two pages, depending on whether its parent's
                    // specification is named "Attributes". This reads baseElement.Parent, so an
                    // Attribute needs a parent here.
                    if (baseElement.Parent.Specification.Name == "Attributes")
                        return 20007;
                    else
                        return 19988;

                case "Attributes":
                    return 20551;

                case "Variable":
                    return 20006;

                case "Link":
                    return 20492;

                case "Tabs":
                    return 19924;

                case "Tab":
                    return 19978;

                case "Column":
                    return 19990;

                case "Columns":
                    return 19923;

                case "UserRegion":
                    return 19931;

                case "Group":
                    return 19922;

                case "ControlInfo":
                    return 20028;

                // These types are listed but return -1, the same as an unknown type, so the
                // command stays disabled for them.
                case "ControlInfoValue":
                case "ControlInfoValues":
                    return -1;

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

                case "AttributesInFormSection":
                    return 19925;

                case "VariableInFormSection":
                    return 19986;

                case "LineSeparator":
                    return 19917;

                case "PromptInItem":
                    return 20481;

                case "TrnWebComponent":
                    return 19926;

                case "PopOver":
                    return 21604;

                case "Argument":
                    return 20430;

                case "Arguments":
                    return 20414;

            }
            // -1 is the "no help page" value that Query and Exec test for.
            return -1;
        }
    }
}
