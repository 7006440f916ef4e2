/*
 * Maps the selected element's specification name to a help page id, enabling the command only when
 * an id exists, and on execution resolves that id through WikiLinks.GetLinkForPageId and hands the
 * result to Process.Start. Query and Exec each call GetNodePageId on BaseElement, with -1 meaning
 * no page.
 */
using System.Diagnostics;
using System.Drawing;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text => Messages.CmdGetNodeHelp;
		public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(BaseElement);
			// Unlisted names and the ControlInfoValue cases both give -1, which disables the
			// command.
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(BaseElement);
			// Exec repeats the check, so it opens nothing for an element without a page even if
			// Query was skipped.
			if (pageId != -1)
			{
				string url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
				Process.Start(url);
			}
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// Names are matched exactly and case-sensitively, and any name not listed falls
			// through to -1.
			string baseName =  baseElement.Specification.Name;

			switch (baseName)
			{
				case "Tabs":
					return 19924;
				case "Tab":
					return 19978;
				case "LineSeparator":
					return 19917;
				case "TrnWebComponent":
					return 19926;

				case "Attributes":
					return 20551;
				case "AttributesInFormSection":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				case "PromptInItem":
					return 20481;

				case "Columns":
					return 19923;
				case "Column":
					return 19990;
				case "LevelGrid":
					return 20587;
				case "LevelFreeStyle":
					return 20589;

				case "TrnForm":
					return 20584;
				case "TrnFormAction":
					return 20590;
				case "Link":
					return 20492;
				
				case "Instance":
					return 20583;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;

				case "Attribute":
					// The page for Attribute depends on its parent: under a parent named
					// "Attributes" it gives 20007, and under any other parent it gives 19988.
					PatternInstanceElement parentBaseElement = BaseElement.Parent;
					string parentBaseName = parentBaseElement.Specification.Name;
					return (parentBaseName == "Attributes") ? 20007 : 19988;
				case "Variable":
					return 20006;

				case "UserRegion":
					return 19931;
				case "BCVariable":
					return 21163;

				case "ControlInfo":
					return 20028;
				case "ControlInfoValue":
				case "ControlInfoValues":
					return -1;

				case "Group":
					return 19922;
				case "PopOver": 
					return 21604;
			}

			return -1;

		}
	}
}
