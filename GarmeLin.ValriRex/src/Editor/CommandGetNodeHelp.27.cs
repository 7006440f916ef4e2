/*
 * Opens the help page for the node selected in the pattern editor. Query and Exec both look up a
 * help page id from the base element's specification name. The command is enabled and the wiki
 * link is started only when that id is not -1.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Specification;

using J = GarmeLin.ValriRex.Resources.Messages;

namespace GarmeLin.ValriRex.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return (J.CmdGetNodeHelp);
			}
		}

		public override Image Image
		{
			get
			{
				return (Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap());
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// -1 is the sentinel for "no help page", so nodes without a mapping show the command
			// greyed out rather than hidden.
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);

			// Exec repeats the lookup rather than trusting Query's earlier state, so an unmapped
			// node starts no process.
			if (pageId != -1)
				Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
		}

		/// <summary>
		/// Maps a specification name to a wiki page id, with -1 meaning no help. Any name not
		/// listed falls to the default and also yields -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			switch (baseElement.Specification.Name)
			{
				// These two names are listed explicitly, yet they give the same result as the
				// default case.
				case "ControlInfoValues":
				case "ControlInfoValue":
					return (-1);
				case "ControlInfo":
					return (20028);
				case "Link":
					return (20492);
				case "Arguments":
					return (20414);
				case "Argument":
					return (20430);
				case "TrnWebComponent":
					return (19926);
				case "Variable":
					return (20006);
				case "PromptInItem":
					return (20481);
				case "BCVariable":
					return (21163);
				case "Tabs":
					return (19924);
				case "Tab":
					return (19978);
				case "UserRegion":
					return (19931);
				case "Group":
					return (19922);
				case "VariableInFormSection" :
					return (19986);
                case "Attributes":
                    return (20551);
                case "Attribute":
					// Attribute is the only case that depends on context: under an "Attributes"
					// parent it returns 20007, and under any other parent 19988. It reads
					// this.BaseElement, which is the same element both callers pass in.
					if (this.BaseElement.Parent.Specification.Name == "Attributes")
						return (20007);
					return (19988);
				case "AttributesInFormSection":
					return (19925);
				case "LineSeparator":
					return (19917);
				case "LevelGrid":
					return (20587);
				case "LevelFreeStyle":
					return (20589);
				case "Columns":
					return (19923);
				case "Column":
					return (19990);
				case "Instance":
					return (20583);
				case "TrnForm":
					return (20584);
				case "TrnFormAction":
					return (20590);
                case "PopOver":
                    return (21604);
				default:
					return (-1);
			}
		}
	}
}
