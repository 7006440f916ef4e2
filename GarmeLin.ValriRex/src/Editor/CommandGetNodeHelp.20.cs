/*
 * Adds a help command to the pattern editor that maps the selected element's type to a wiki page
 * id and opens that page. Query and Exec both call the same lookup, so the command is enabled
 * exactly when Exec would open a page. A return of -1 means the type has no help page.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using System.Diagnostics;

namespace GarmeLin.ValriRex.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdGetNodeHelp;
			}
		}

		public override System.Drawing.Image Image
		{
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// Types with no page return -1 and disable the command, including the
			// ControlInfoValues and ControlInfoValue nodes.
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);
			if (pageId != -1)
			{
				string fullLink = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
				// The link is passed to the operating system through Process.Start, which opens it
				// with whatever handler is registered for it.
				Process.Start(fullLink);
			}

		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string nodeName = baseElement.Type;
			const int UNRECOGNIZED_NODE = 19988; //Wiki page Id for unrecognized nodes
			switch (nodeName)
			{
				case "UserRegion":
					return 19931;
				case "Group":
					return 19922; //Group
				case "Tabs":
					return 19924; //Tabs
				case "Tab":
					return 19978; //Tab
				case "Columns":
					return 19923; //Columns
				case "Column":
					return 19990; //Column
				case "VariableInFormSection":
					return 19986; //VariableInFormSection
				case "ControlInfo":
					return 20028; //ControlInfo
				case "ControlInfoValues":
					return -1;
				case "LevelGrid":
					return 20587; //LevelGrid
				case "ControlInfoValue":
					return -1;
				case "Link":
					return 20492; //Link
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
				case "Variable":
					return 20006;
				case "Attributes":
					return 20551;
				case "Attribute":
					// An Attribute gets its own page only when its parent's specification is named
					// Attributes. Any other Attribute falls back to the unrecognized-node page
					// rather than -1, so the command stays enabled for it.
					if (this.BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return UNRECOGNIZED_NODE;
				case "Instance":
					return 20583;
				case "TrnForm":
					return 20584;
				case "TrnFormAction":
					return 20590;
				case "LevelFreeStyle":
					return 20589;
				case "BCVariable":
					return 21163;
				case "PopOver":
					return 21604;
				// Unlisted types have no page, which disables the command.
				default:
					return -1;
			}
		}
	}
}
