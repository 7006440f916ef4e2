/*
 * Adds an editor command that opens a help page for the selected pattern node. GetNodePageId maps
 * the node's specification name to a page id, with -1 meaning there is no page. Query enables the
 * command only when an id exists. Exec repeats the lookup and starts the link that
 * WikiLinks.GetLinkForPageId returns for that id.
 */
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Resources.Messages.CmdGetNodeHelp;
			}
		}

		public override Image Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(BaseElement);
			// Returning -1 disables the command for any name that has no page, such as
			// ControlInfoValue or any name not listed.
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(BaseElement);
			// Exec checks again instead of relying on Query, so it does nothing when run for a
			// node that has no page.
			if (pageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// Names are matched exactly and case-sensitively, and any name not listed falls to the
			// default, which yields -1.
			switch (baseElement.Specification.Name)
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
				case "VariableInFormSection":
					return 19986;
				case "LineSeparator":
					return 19917;
				case "TrnWebComponent":
					return 19926;
				case "Attributes":
					return 20551;
				case "Attribute":
					// An Attribute whose parent node is named Attributes gets its own page, and
					// every other Attribute shares the page returned below.
					if (BaseElement.Parent.Specification.Name == "Attributes")
					{
						return 20007;
					}
					return 19988;
				case "Variable":
					return 20006;
				case "BCVariable":
					return 21163;
				case "PopOver":
					return 21604;
				default:
					return -1;
			}
		}
	}
}
