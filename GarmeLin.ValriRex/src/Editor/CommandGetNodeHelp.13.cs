/*
 * Opens a help link for the selected pattern instance node. The node's Type string is mapped to a
 * numeric help page id, and -1 means there is no help page. Query and Exec each work the id out
 * again, so the command is disabled exactly when Exec would do nothing.
 */
using System.Drawing;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdGetNodeHelp; } }

		public override Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

		/// <summary>
		/// The command is enabled only when the node maps to a page id. Unlisted types,
		/// ControlInfoValues and ControlInfoValue all give -1.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId((PatternInstanceElement)this.BaseElement);
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId((PatternInstanceElement)this.BaseElement);

			if (pageId != -1)
			{
				// GetLinkForPageId turns the id into a link, which is then started as a process.
				// The -1 check repeats the one in Query in case Exec is reached without it.
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		/// <summary>
		/// Only the Type string is matched, case-sensitively, by the switch. Any type not listed
		/// falls through to the final -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string nodeName = baseElement.Type;

			switch (nodeName)
			{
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

				case "PopOver":
					return 21604;

				case "Group":
					return 19922;

				case "Tab":
					return 19978;

				case "UserRegion":
					return 19931;

				case "Tabs":
					return 19924;

				case "Column":
					return 19990;

				case "Columns":
					return 19923;

				case "Instance":
					return 20583;

				case "TrnWebComponent":
					return 19926;

				case "Attribute":
					// Attribute is the only type whose page depends on context. Under a parent
					// whose specification is named Attributes it gets 20007, and under any other
					// parent it gets 19988. This line reads this.BaseElement, which is the same
					// element both callers pass in as baseElement.
					if (((PatternInstanceElement)this.BaseElement).Parent.Specification.Name == "Attributes")
					{
						return 20007;
					}
					else
					{
						return 19988;
					}

				case "VariableInFormSection":
					return 19986;

				case "Variable":
					return 20006;

				case "Arguments":
					return 20414;

				case "Argument":
					return 20430;

				case "PromptInItem":
					return 20481;

				case "Link":
					return 20492;

				case "ControlInfo":
					return 20028;

				case "ControlInfoValues":
					return -1;

				case "ControlInfoValue":
					return -1;

				case "Attributes":
					return 20551;

				case "LineSeparator":
					return 19917;

				case "AttributesInFormSection":
					return 19925;
			}

			return -1;
		}
	}
}
