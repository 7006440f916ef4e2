/*
 * Offers a pattern-editor help command that maps the selected element's Type to a numeric page id.
 * When an id exists, it starts a process with the link that
 * LanviRaPatternsConstants.WikiLinks.GetLinkForPageId returns. Query and Exec both call
 * GetNodePageId on BaseElement, so the command is enabled exactly when Exec would act. -1 marks
 * types with no page.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using GarmeLin.ValriRex.Resources;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdGetNodeHelp; } }

		public override System.Drawing.Image Image
		{
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(BaseElement);
			// Disabling on -1 keeps the menu entry in step with Exec, which does nothing for the
			// same value.
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(BaseElement);
			if (pageId != -1)
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string elementType = baseElement.Type;

			switch (elementType)
			{
				case "BCVariable":
					return 21163;
				case "TrnForm":
					return 20584;
				case "Instance":
					return 20583;
				case "ControlInfoValue":
					return -1;
				case "LineSeparator":
					return 19917;
				case "TrnWebComponent":
					return 19926;
				case "Attributes":
					return 20551;
				case "Columns":
					return 19923;
				case "Tab":
					return 19978;
				case "Tabs":
					return 19924;
				case "TrnFormAction":
					return 20590;
				// Attribute is the only type whose id depends on context: a parent whose
				// Specification.Name is "Attributes" gives 20007, and any other parent gives
				// 19988.
				case "Attribute":
					if (BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				case "ControlInfoValues":
					return -1;
				case "LevelFreeStyle":
					return 20589;
				case "LevelGrid":
					return 20587;
				case "Group":
					return 19922;
				case "Variable":
					return 20006;
				case "UserRegion":
					return 19931;
				case "PromptInItem":
					return 20481;
				case "AttributesInFormSection":
					return 19925;
				case "PopOver":
					return 21604;
				case "Column":
					return 19990;
				case "Argument":
					return 20430;
				case "ControlInfo":
					return 20028;
				case "VariableInFormSection":
					return 19986;
				case "Link":
					return 20492;
				case "Arguments":
					return 20414;
				// A null or unlisted Type lands here, so the command is disabled for it.
				default:
					return -1;
			}
		}
	}
}
