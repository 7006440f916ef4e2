/*
 * Opens a help page for the pattern node that this editor command targets. Query and Exec both
 * turn the node's specification name into a numeric page id through GetNodePageId, where -1 means
 * there is no page. On -1, Query disables the command and Exec does nothing. Otherwise Exec turns
 * the id into a link and hands it to Process.Start.
 */
using System;
using System.Diagnostics;

using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;

using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{ get { return SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int targetPageId = GetNodePageId(BaseElement);
			status.State = (targetPageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int targetPageId =  GetNodePageId(BaseElement);

			if (targetPageId != -1)
			{
				string pageLink = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(targetPageId);
				Process.Start(pageLink);
			}
		}

		/// <summary>
		/// Matches on the exact specification name, so any name that is not listed falls through to
		/// default and returns -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			switch (baseElement.Specification.Name)
			{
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
				case "ControlInfo":
					return 20028;						
				case "Group":
					return 19922;						
				case "Tab":
					return 19978;						
				case "Tabs":
					return 19924;						
				case "TrnWebComponent":
					return 19926;						
				case "Link":
					return 20492;						
				case "Arguments":
					return 20414;						
				case "Argument":
					return 20430;						
				case "UserRegion":
					return 19931;						
				case "AttributesInFormSection":
					return 19925;						
				case "LineSeparator":
					return 19917;						
				case "PromptInItem":
					return 20481;						
				case "Columns":
					return 19923;						
				case "Column":
					return 19990;						
				case "Variable":
					return 20006;						
				case "VariableInFormSection":
					return 19986;						
				// These two names are listed but have no page, so the command is disabled for
				// them, just as for unknown names.
				case "ControlInfoValues":
				case "ControlInfoValue":
					return -1;
				case "Attributes":
					return 20551;						
				// Attribute maps to two pages: 20007 when the parent of the command's element has
				// the specification name "Attributes", and 19988 otherwise.
				case "Attribute":
					if (BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				default:                    
					return -1;
			}
		}
	}
}
