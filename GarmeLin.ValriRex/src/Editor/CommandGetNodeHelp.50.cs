/*
 * Opens a help page for the selected pattern node from the editor. GetNodePageId maps the node's
 * specification name to a page id, or to -1 when no page is known. Query uses that value to enable
 * or disable the command. Exec works out the id again and starts the link that
 * WikiLinks.GetLinkForPageId builds from it.
 */
using System;
using System.Drawing;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			[MethodImpl]
			get
			{
				return (string)Messages.CmdGetNodeHelp;
			}
		}
		public override Image Image
		{
			[MethodImpl]
			get
			{
				return ((Icon)Jalnora.SELDAZO.Common.Resources.HelpIcon).ToBitmap();
			}
		}

		[MethodImpl]
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int num = this.GetNodePageId(base.BaseElement);
			// The command is enabled only when an id was found, so it is never offered for nodes
			// without a mapped page.
			status.State = ((num != -1) ? CommandState.Enabled : CommandState.Disabled);
		}

		[MethodImpl]
		public override void Exec(CommandData cmdData)
		{
			int nodePageId = this.GetNodePageId(base.BaseElement);
			// This check is repeated here because Exec works out the id again instead of relying
			// on Query's earlier result.
			if (nodePageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
			}
		}

		[MethodImpl]
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
            // Names are matched exactly and case-sensitively, and any name not listed falls
            // through to -1 at the end.
            switch (((PatternInstanceElement)baseElement).Specification.Name)
			{
			case "LineSeparator":
				return 19917;
			case "LevelFreeStyle":
				return 20589;
			case "Group":
				return 19922;
			case "Columns":
				return 19923;
			case "Tabs":
				return 19924;
			case "Tab":
				return 19978;
			case "AttributesInFormSection":
				return 19925;
			case "VariableInFormSection":
				return 19986;
			case "Attributes":
				return 20551;
			case "Variable":
				return 20006;
			case "Attribute":
				// Attribute nodes share one name in two places: under a parent named Attributes
				// they give 20007, and under any other parent they give 19988.
				if (((PatternInstanceElement)((PatternInstanceElement)baseElement).Parent).Specification.Name == "Attributes")
				{
					return 20007;
				}
				return 19988;
			case "BCVariable":
				return 21163;
			case "UserRegion":
				return 19931;
			case "Link":
				return 20492;
			case "Arguments":
				return 20414;
			case "Argument":
				return 20430;
			case "PromptInItem":
				return 20481;
			case "ControlInfo":
				return 20028;
			case "TrnForm":
				return 20584;
			case "TrnWebComponent":
				return 19926;
			case "TrnFormAction":
				return 20590;
			case "LevelGrid":
				return 20587;
			case "PopOver":
				return 21604;
			case "Instance":
				return 20583;
			case "Column":
				return 19990;
			// These two names return -1 on purpose, so the command stays disabled for them just as
			// for unknown names.
			case "ControlInfoValues":
			case "ControlInfoValue":
				return -1;
			}
			return -1;
		}
	}
}
