/*
 * Maps the command's BaseElement type name to a numeric page id and uses it both to enable the
 * help command and to open the matching link. Query and Exec each call GetNodePageId themselves,
 * with -1 meaning no help page. Exec hands the link for that id to Process.Start.
 */
using System;
using System.Drawing;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;


namespace GarmeLin.ValriRex.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text => Messages.CmdGetNodeHelp;

		public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodePage = GetNodePageId(BaseElement);

			// The -1 sentinel from GetNodePageId disables the command, so unmapped element types
			// show it greyed out.
			status.State = (nodePage != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int nodePage = GetNodePageId(BaseElement);

			// Exec does not rely on Query's earlier result; it recomputes the id and does nothing
			// when it is -1.
			if (nodePage != -1)
			{
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePage));
			}
		}

		int GetNodePageId(PatternInstanceElement baseElement)
		{
			// The switch below matches this string exactly and case-sensitively, so any other
			// spelling falls through to -1.
			var eleName = (string)baseElement.Type;

			switch (eleName)
			{
				case "Variable":
					return 20006;
				case "Arguments":
					return 20414;
				case "LevelFreeStyle":
					return 20589;
				case "Attributes":
					return 20551;
				case "PromptInItem":
					return 20481;
				case "Group":
					return 19922;
				case "LineSeparator":
					return 19917;
				case "LevelGrid":
					return 20587;
				case "UserRegion":
					return 19931;
				case "Tabs":
					return 19924;
				case "Column":
					return 19990;
				case "Columns":
					return 19923;
				case "Argument":
					return 20430;
				case "Tab":
					return 19978;
				case "Link":
					return 20492;
				// These entries return -1 explicitly, which has the same effect as an unlisted
				// type.
				case "ControlInfoValues":
					return -1;
				case "BCVariable":
					return 21163;
				case "Attribute":
					// One element type, two pages: the choice depends on whether the parent's
					// specification is named "Attributes".
					if (BaseElement.Parent.Specification.Name == "Attributes")
					{
						return 20007;
					}
					else
					{
						return 19988;
					}
				case "TrnFormAction":
					return 20590;
				case "PopOver":
					return 21604;
				case "ControlInfo":
					return 20028;
				case "VariableInFormSection":
					return 19986;
				case "TrnWebComponent":
					return 19926;
				case "AttributesInFormSection":
					return 19925;
				case "Instance":
					return 20583;
				case "ControlInfoValue":
					return -1;
				case "TrnForm":
					return 20584;
			}

			return -1;
		}
	}
}
