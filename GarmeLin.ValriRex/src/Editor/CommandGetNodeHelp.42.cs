/*
 * Maps the selected pattern element's specification name to a numeric page id and, when one
 * exists, starts a process on the link built from that id. Query and Exec each compute the id from
 * BaseElement through GetNodePageId, with -1 meaning no page. This means the command is enabled
 * exactly when Exec would open something.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using System.Diagnostics;

namespace GarmeLin.ValriRex.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return GarmeLin.ValriRex.Resources.Messages.CmdGetNodeHelp;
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
			int nodeDocsPageId = GetNodePageId(BaseElement);
			status.State = (nodeDocsPageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(BaseElement);
			// This guard makes Exec do nothing for an element that Query would disable.
			if (pageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		/// <summary>
		/// Returns -1 for ControlInfoValue, ControlInfoValues and any name not listed, which
		/// disables the command.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string nodeName = baseElement.Specification.Name;
			switch (nodeName)
			{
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
				case "ControlInfoValue":
				case "ControlInfoValues":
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
				case "Variable":
					return 20006;
				case "Attribute":
					// Attribute nodes get one of two ids depending on their parent: under a parent
					// named "Attributes" they get 20007, otherwise 19988. The check reads
					// BaseElement rather than the baseElement parameter, and casts Parent to
					// PatternInstanceElement.
					if (((PatternInstanceElement)BaseElement.Parent).Specification.Name == "Attributes")
					{
						return 20007;
					}
					return 19988;
				case "VariableInFormSection":
					return 19986;
				case "Instance":
					return 20583;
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
				default:
					return -1;
			}
		}
	}
}
