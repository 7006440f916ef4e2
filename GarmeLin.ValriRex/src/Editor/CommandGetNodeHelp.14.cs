/*
 * Adds an editor command that opens a help page for the selected pattern element. Query and Exec
 * both call GetNodePageId on BaseElement. Query enables the command only when that id is not -1.
 * Exec passes the id to GetLinkForPageId and launches the resulting link with Process.Start.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.ValriRex.Resources;
using System.Diagnostics;
using System.Drawing;

namespace GarmeLin.ValriRex.Editor
{
	class CommandGetNodeHelp : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdGetNodeHelp; } }


		public override Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageID = GetNodePageId(BaseElement);
			status.State = pageID != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageID = GetNodePageId(BaseElement);

			// Exec recomputes the id and checks it again rather than relying on Query having
			// disabled the command.
			if (pageID != -1)
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageID));
		}

		int GetNodePageId(PatternInstanceElement baseElement)
		{
			string type = baseElement.Type;
			// Matches the exact type string; any type not listed falls through to the final -1.
			switch (type)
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
				// These two types return -1 like unlisted ones, so Query disables the command for
				// them.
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
				case "LineSeparator":
					return 19917;
				case "TrnWebComponent":
					return 19926;
				case "Attributes":
					return 20551;
				case "Variable":
					return 20006;
				case "Attribute":
					// Only Attribute depends on context: under a parent whose specification name
					// is "Attributes" it gets 20007, anywhere else 19988. Parent is read without a
					// null check.
					string parentType = baseElement.Parent.Specification.Name;
					if (parentType == "Attributes") return 20007;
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
			}
			return -1;
		}
	}
}
