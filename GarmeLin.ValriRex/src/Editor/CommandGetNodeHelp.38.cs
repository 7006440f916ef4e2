/*
 * Defines a pattern editor command that opens a wiki help page for the selected pattern node.
 * GetNodePageId maps the node's specification name to a page id, with -1 meaning the node has no
 * page. Query uses that id to enable or disable the command, and Exec recomputes it and opens the
 * link built from it when a page exists.
 */
using System;
using System.Drawing;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return GarmeLin.ValriRex.Resources.Messages.CmdGetNodeHelp; }
		}
		public override Image Image
		{
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}
		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
		{				
			int nodeId = GetNodePageId(this.BaseElement);	
			// A node without a help page, which is any specification name not listed in
			// GetNodePageId, leaves the command disabled rather than hidden.
			status.State = nodeId == -1? Jalnora.Common.Framework.Commands.CommandState.Disabled : Jalnora.Common.Framework.Commands.CommandState.Enabled;					
		}
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			// The id is computed again here instead of being kept from Query, so Exec always
			// reflects the current BaseElement.
			int pageId = GetNodePageId(this.BaseElement);
			if (pageId != -1)
				System.Diagnostics.Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
				
		}
		private int GetNodePageId(PatternInstanceElement baseElement)
		{            			
			// The C# string switch matches names exactly and case-sensitively, so a name that
			// differs only in case falls to the default -1.
			switch (baseElement.Specification.Name)
			{
				case "TrnForm":
					return 20584;
				case "TrnFormAction":
					return 20590;
				case "Tabs":
					return 19924;
				case "Tab":
					return 19978;
				case "LevelFreeStyle":
					return 20589;
				case "LevelGrid":
					return 20587;
				case "Columns":
					return 19923;
				case "Column":
					return 19990;
				case "PromptInItem":
					return 20481;
				case "UserRegion":
					return 19931;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "Link":
					return 20492;
				case "Group":
					return 19922;
				case "Instance":
					return 20583;
				case "TrnWebComponent":
					return 19926;
				case "Variable":
					return 20006;
				case "BCVariable":
					return 21163;
				case "ControlInfo":
					return 20028;
				// These two names are listed explicitly but return -1, the same as the default, so
				// the command stays disabled for them.
				case "ControlInfoValues":
					return -1;
				case "ControlInfoValue":
					return -1;
				case "PopOver":
					return 21604;
				case "Attribute":
				// An Attribute gets one page when its parent is an Attributes node and a different
				// page under any other parent.
				if (baseElement.Parent.Specification.Name == "Attributes")
					return 20007;
				else return 19988;
				case "Attributes":
					return 20551;
				case "VariableInFormSection":
					return 19986;
				case "AttributesInFormSection":
					return 19925;
				case "LineSeparator":
					return 19917;
				default:
					return -1;
			}
		}
	}   
}
