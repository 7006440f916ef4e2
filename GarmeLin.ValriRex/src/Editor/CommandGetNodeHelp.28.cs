/*
 * Looks up a help page id from the selected pattern element's specification name and opens the
 * link built from that id. Query and Exec both call the same lookup, so the command is enabled
 * exactly when Exec would open something. The value -1 means no page is known.
 */
using System.Diagnostics;
using System.Drawing;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.ValriRex.Resources;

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

		public override Image Image
		{
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)

		{
			int nodePageId = GetNodePageId(BaseElement);
			// Names missing from the switch fall through to -1 and leave the command disabled, as
			// do ControlInfoValues and ControlInfoValue, which return -1 explicitly.
			status.State = (nodePageId != -1 ) ? CommandState.Enabled : CommandState.Disabled;
		}
		
		public override void Exec(CommandData cmdData)

		{
			int nodePageId = GetNodePageId(BaseElement);
			if (nodePageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
			}
		}

		/// <summary>
		/// Names are matched exactly and case-sensitively.
		/// </summary>
		private int GetNodePageId(Jalnora.Packages.Patterns.Objects.PatternInstanceElement baseElement)
		{
			string text = baseElement.Specification.Name;
			switch (text)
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
					// Attribute is the only name whose id depends on where the element sits: one
					// id under a parent named Attributes, another elsewhere. The parent is read
					// from the BaseElement property, which is the object both callers pass in.
					if (BaseElement.Parent.Specification.Name == "Attributes")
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
			}
			return -1;
		}
	}
}
