/*
 * Maps the selected pattern element's specification name to a help page id and, when one exists,
 * opens the matching wiki link as a new process. Query and Exec both call GetNodePageId on
 * BaseElement, and -1 is the "no page" value that disables the command and skips launching.
 */
using System;
using System.Drawing;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		#region PatternEditorCommand

		public override string Text => Messages.CmdGetNodeHelp;

		public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(BaseElement);
			// Enabled only when a page is mapped: a node named "Tabs" gives 19924 and enables, an
			// unlisted name gives -1 and disables.
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// The mapping is checked again here, so Exec does nothing for unmapped nodes even when
			// called without Query.
			if (GetNodePageId(BaseElement) != -1)
			{
                System.Diagnostics.Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(GetNodePageId(BaseElement)));
            }
		}

		#endregion

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// Matching is exact and case-sensitive on the specification name, and any unlisted
			// name falls to default.
			switch (baseElement.Specification.Name)
			{
				case "TrnForm":
					return 20584;
				case "Instance":
					return 20583;
				case "Tabs":
					return 19924; 
				case "Tab":
					return 19978; 
				case "Columns":
					return 19923;
				case "Group":
					return 19922;
				case "Link":
					return 20492;
				case "Variable":
					return 20006;
				case "VariableInFormSection":
					return 19986;
				case "Attributes":
					return 20551;
				case "Attribute":
					// This is the only case that looks at the parent: an Attribute whose parent is
					// named "Attributes" returns 20007, and any other parent returns 19988.
					return BaseElement.Parent.Specification.Name != "Attributes" ? 19988 : 20007;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "AttributesInFormSection":
					return 19925;
				case "BCVariable":
					return 21163;
				case "UserRegion":
					return 19931;
				case "PromptInItem":
					return 20481;
				case "LineSeparator":
					return 19917;
				case "Column":
					return 19990;
				case "TrnFormAction":
					return 20590;
				case "LevelFreeStyle":
					return 20589;
				case "LevelGrid":
					return 20587;
				case "ControlInfo":
					return 20028;
				// These two names return the same -1 as unlisted names, so the command stays
				// disabled for them.
				case "ControlInfoValue":
				case "ControlInfoValues":
					return -1;
				case "TrnWebComponent":
					return 19926;
				default:
					return -1;

			}
		}
	}
}
