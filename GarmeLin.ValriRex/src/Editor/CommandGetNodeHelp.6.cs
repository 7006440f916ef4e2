/*
 * Editor command that opens a help link for the selected pattern element. GetNodePageId maps the
 * element's Type to a numeric page id, with -1 meaning there is no page. Query and Exec both call
 * that same lookup, so the command is enabled exactly when Exec would open something. Exec builds
 * the link from the id and hands it to Process.Start.
 */
using System;
using System.Drawing;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using System.Diagnostics;
namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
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
			// The id is recomputed on each status check, so the state follows the current
			// BaseElement.
			int nodePageId = GetNodePageId(base.BaseElement);
			status.State = ((nodePageId != -1) ? CommandState.Enabled : CommandState.Disabled);
		}
		public override void Exec(CommandData cmdData)
		{
			int nodePageId = GetNodePageId(base.BaseElement);
			// This guard keeps Exec from building a link for -1 even if it is invoked without an
			// enabled Query.
			if (nodePageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
			}
		}
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// The Type is cast to string and matched exactly. Unknown types, ControlInfoValues and
			// ControlInfoValue all yield -1.
			string type = (string)baseElement.Type;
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
			case "ControlInfoValues":
				return -1;
			case "Attribute":
				// Attribute is the only case decided by context: an Attribute whose parent's
				// specification is named "Attributes" gets one id, and any other parent gets
				// another.
				if (base.BaseElement.Parent.Specification.Name == "Attributes")
				{
					return 20007;
				}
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
