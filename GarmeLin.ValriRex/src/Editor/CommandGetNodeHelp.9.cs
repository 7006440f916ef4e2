/*
 * Defines an editor command that opens a help page for the selected pattern element. Query and
 * Exec both call GetNodePageId, which maps the element's Type string to a page id, with -1 meaning
 * there is no page. Query enables the command only when the id is not -1. Exec passes the id to
 * GetLinkForPageId and hands the resulting link to Process.Start.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Messages.CmdGetNodeHelp;
			}
		}

		public override Image Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return global::Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Exec repeats this lookup, so the command's enabled state and its action agree for
			// the same element.
			int nodePageId = GetNodePageId(base.BaseElement);
			if (nodePageId != -1)
			{
				status.State = CommandState.Enabled;
			}
			else
			{
				status.State = CommandState.Disabled;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			int nodePageId = GetNodePageId(base.BaseElement);
			// A -1 id makes Exec do nothing, which covers a call made while the command is
			// disabled.
			if (nodePageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
			}
		}

		/// <summary>
		/// The match on the Type string is exact and case-sensitive. Any type that is not listed
		/// falls to default and returns -1, which disables the command.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string type = baseElement.Type;
			switch (type)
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
			// ControlInfoValues and ControlInfoValue return -1 explicitly, which is the same
			// result as default.
			case "ControlInfoValues":
				return -1;
			case "Attribute":
				// Attribute is the only type whose id depends on its parent. If the parent's
				// specification is named "Attributes" the id is 20007, and otherwise it is 19988.
				if (!(baseElement.Parent.Specification.Name == "Attributes"))
				{
					return 19988;
				}
				return 20007;
			case "TrnFormAction":
				return 20590;
			case "PopOver":
				return 21604;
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
			case "Attributes":
				return 20551;
			case "UserRegion":
				return 19931;
			case "LevelGrid":
				return 20587;
			case "Arguments":
				return 20414;
			case "Tab":
				return 19978;
			case "AttributesInFormSection":
				return 19925;
			case "Columns":
				return 19923;
			case "LevelFreeStyle":
				return 20589;
			case "TrnForm":
				return 20584;
			case "VariableInFormSection":
				return 19986;
			case "ControlInfoValue":
				return -1;
			default:
				return -1;
			}
		}
	}
}
