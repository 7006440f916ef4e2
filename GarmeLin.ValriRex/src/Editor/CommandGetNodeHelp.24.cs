/*
 * Offers a help command on pattern editor nodes by mapping the selected element's type to a help
 * page id, where -1 means no page exists. Query disables the command for -1, and Exec opens the
 * link built from the id through Process.Start.
 */
using System;
using System.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.UI.Design;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text => Messages.CmdGetNodeHelp;

		public override System.Drawing.Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodePageId = this.GetNodePageId(base.BaseElement);
			// Enabled only when the type maps to a page; ControlInfoValues, ControlInfoValue and
			// unlisted types give -1 and disable it.
			status.State = ((nodePageId != -1) ? CommandState.Enabled : CommandState.Disabled);
		}

		public override void Exec(CommandData cmdData)
		{
			// The id is looked up again here, so Exec does nothing when no page exists, even if
			// called without Query.
			int nodePageId = this.GetNodePageId(base.BaseElement);
			if (nodePageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
			}
		}

		/// <summary>
		/// Type is matched by exact, case-sensitive string, and any type not listed falls to the
		/// default and returns -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			switch (baseElement.Type)
			{
				case "Instance":
					return 20583;
				case "Group":
					return 19922;
				case "TrnWebComponent":
					return 19926;
				case "ControlInfo":
					return 20028;
				case "Column":
					return 19990;
				case "PromptInItem":
					return 20481;
				case "Argument":
					return 20430;
				case "ControlInfoValues":
					return -1;
				case "Attribute":
					// An Attribute whose parent's specification is named Attributes gets a
					// different page from an Attribute under any other parent.
					if (!"Attributes".Equals(base.BaseElement.Parent.Specification.Name))
					{
						return 19988;
					}
					return 20007;
				case "PopOver":
					return 21604;
				case "TrnFormAction":
					return 20590;
				case "Variable":
					return 20006;
				case "LineSeparator":
					return 19917;
				case "BCVariable":
					return 21163;
				case "Link":
					return 20492;
				case "Tabs":
					return 19924;
				case "LevelGrid":
					return 20587;
				case "Arguments":
					return 20414;
				case "Attributes":
					return 20551;
				case "UserRegion":
					return 19931;
				case "TrnForm":
					return 20584;
				case "VariableInFormSection":
					return 19986;
				case "ControlInfoValue":
					return -1;
				case "Columns":
					return 19923;
				case "LevelFreeStyle":
					return 20589;
				case "Tab":
					return 19978;
				case "AttributesInFormSection":
					return 19925;
				default:
					return -1;
			}
		}
	}
}
