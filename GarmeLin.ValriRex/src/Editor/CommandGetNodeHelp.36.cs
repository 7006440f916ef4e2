/*
 * Offers a help command for the selected pattern element. It maps the element's specification name
 * to a page id. Query and Exec each work out that id again, so the command is enabled, and opens a
 * page, only when a mapping exists. Exec passes the id to GetLinkForPageId and starts the returned
 * link with Process.Start.
 */
using System;
using System.Drawing;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		/// <summary>
		/// Marks names that have no page: Query disables the command and Exec does nothing when
		/// this value comes back.
		/// </summary>
		private const int NoPageId = -1;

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
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			status.State = pageId != NoPageId ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);
			if (pageId != NoPageId)
			{
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		/// <summary>
		/// Compares the exact, case-sensitive specification name against the listed names; any name
		/// not listed falls through to NoPageId.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string baseElementName = baseElement.Specification.Name;
			switch (baseElementName)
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
				case "Attribute":
					// An Attribute resolves to a different page when its parent is an Attributes
					// node, so the same name maps by context.
					if (this.BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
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
				case "Columns":
					return 19923;
				case "LevelFreeStyle":
					return 20589;
				case "Tab":
					return 19978;
				case "AttributesInFormSection":
					return 19925;
			}
			return NoPageId;
		}
	}
}
