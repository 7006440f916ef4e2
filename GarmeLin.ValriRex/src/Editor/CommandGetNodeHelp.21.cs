/*
 * Maps the selected pattern element's Type to a help page id, and uses that id both to decide
 * whether the command shows and to open the matching help link. Query and Exec each call
 * GetNodePageId on BaseElement. A result of -1 hides the command and makes Exec do nothing. Any
 * other id is turned into a link by LanviRaPatternsConstants.WikiLinks.GetLinkForPageId, and
 * Process.Start opens that link. Attribute is the only case that also looks at the element's
 * parent.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using System;
using Artech.Architecture.Common.Objects;
using System.Drawing;
using Jalnora.SELDAZO.Common.Helpers;
using System.Diagnostics;
using GarmeLin.K2B.Common;
using Jalnora.SELDAZO.Common;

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
            get
            {
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // -1 is the "no help page" sentinel, and it hides the command rather than just
            // disabling it.
            int nodePageId = GetNodePageId(this.BaseElement);
            status.State = nodePageId == -1 ? CommandState.Hidden : CommandState.Enabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int pageId;
            pageId = GetNodePageId(this.BaseElement);
            // This repeats the Query test, so -1 never reaches GetLinkForPageId even if Exec runs
            // without a prior Query.
            if (pageId != -1)
            {
                // Process.Start is given the link string itself, so the system's default handler
                // for that link opens it.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        /// <summary>
        /// Type is matched by exact, case-sensitive string comparison. Unlisted types get -1, and
        /// so do ControlInfoValues and ControlInfoValue, which are listed explicitly.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string baseElementType = baseElement.Type;
            switch (baseElementType)
            {
                case "Instance":
                    return 20583;
                case "TrnForm":
                    return 20584;
                case "LevelGrid":
                    return 20587;
                case "LevelFreeStyle":
                    return 20589;
                case "TrnFormAction":
                    return 20590;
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
                case "Attribute":
                    // This reads this.BaseElement instead of the baseElement parameter; both calls
                    // pass BaseElement, so they agree. For example, an Attribute whose parent's
                    // specification is named "Attributes" gets 20007, and any other parent gives
                    // 19988.
                    if (this.BaseElement.Parent.Specification.Name == "Attributes")
                        return 20007;
                    return 19988;
                case "Variable":
                    return 20006;
                case "VariableInFormSection":
                    return 19986;
                case "BCVariable":
                    return 21163;
                case "PopOver":
                    return 21604;
                default: return -1;
            }
        }
    }
}
