/*
 * Opens a help page for the selected pattern element. Query and Exec both turn the element's
 * specification name into a numeric page id through GetNodePageId. An id of -1 means there is no
 * page: Query then disables the command and Exec does nothing. Otherwise Exec gives the id to
 * WikiLinks.GetLinkForPageId and starts the returned string with Process.Start.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.ValriRex.Editor
{
	using System.Diagnostics;
	using System.Windows.Forms;
	using System.Drawing;
	using Artech.Packages.Patterns.Specification;
	using Artech.Common.Helpers;
	using GarmeLin.ValriRex.Resources;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common;
	class CommandGetNodeHelp : PatternEditorCommand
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
				return Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// Query and Exec each recompute the id rather than sharing it, so the enabled state
			// matches what Exec would do only because the mapping gives the same result for the
			// same element.
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(this.BaseElement);
            if (pageId != -1)
            {
                // Process.Start with a single string asks the shell to open it with its default
                // handler; this call is skipped entirely when the id is -1.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }

        }

        /// <summary>
        /// Matches the exact, case-sensitive specification name; any name not listed in the switch
        /// falls through to -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string specName = baseElement.Specification.Name;

            switch (specName)
            {
                case "Attribute":
                    // Only "Attribute" also looks at the parent: under an "Attributes" parent it
                    // gets 20007, anywhere else 19988.
                    if (baseElement.Parent.Specification.Name == "Attributes")
                        return 20007;
                    return 19988;
                case "TrnWebComponent":
                    return 19926;
                case "UserRegion":
                    return 19931;
                case "Attributes":
                    return 20551;
                case "LevelGrid":
                    return 20587;
                case "ControlInfo":
                    return 20028;
                case "Variable":
                    return 20006;
                case "AttributesInFormSection":
                    return 19925;
                case "LineSeparator":
                    return 19917;
                case "VariableInFormSection":
                    return 19986;
                case "TrnForm":
                    return 20584;
                case "Instance":
                    return 20583;
                case "TrnFormAction":
                    return 20590;
                case "PopOver":
                    return 21604;
                case "Tabs":
                    return 19924;
                case "Tab":
                    return 19978;
                case "PromptInItem":
                    return 20481;
                case "Arguments":
                    return 20414;
                // ControlInfoValues and ControlInfoValue are named explicitly but still yield -1,
                // so the command is disabled for them just as for unknown names.
                case "ControlInfoValues":
                    return -1;
                case "ControlInfoValue":
                    return -1;
                case "BCVariable":
                    return 21163;
                case "Argument":
                    return 20430;
                case "LevelFreeStyle":
                    return 20589;
                case "Group":
                    return 19922;
                case "Link":
                    return 20492;
                case "Column":
                    return 19990;
                case "Columns":
                    return 19923;
            }
            return -1;
        }
	}
}
