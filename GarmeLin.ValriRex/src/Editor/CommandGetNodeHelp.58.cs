/*
 * Opens a help page for the selected pattern node. GetNodePageId maps the node's specification
 * name to a page id, with -1 meaning no help. Query enables the command only when an id exists,
 * and Exec builds a link from the id and starts it as a process. Query and Exec each recompute the
 * id from BaseElement and keep no state between calls.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using Artech.Genexus.Common;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common;


namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return GarmeLin.ValriRex.Resources.Messages.CmdGetNodeHelp; }
		}
		public override System.Drawing.Image Image
		{
			get { return K2B.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// The -1 sentinel from GetNodePageId disables the command, so nodes without a help
			// page grey it out.
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement); 
			// Exec checks the sentinel itself rather than relying on the state Query set.
			if ( pageId != -1)					
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
		}
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
        	switch (baseElement.Specification.Name)
        	{
				case "Group":
					return 19922;
				case "Columns":
					return 19923;
				case "UserRegion":
					return 19931;
				case "LineSeparator":
					return 19917;
				case "AttributesInFormSection":
					return 19925;
				case "Tab":
					return 19978;
				case "Tabs":
						return 19924;		
				case "ControlInfo":
						return 20028;		
				// Both names map to -1 on purpose, the same result as an unlisted name, so the
				// command is disabled for them.
				case "ControlInfoValue":
				case "ControlInfoValues":
						return -1;
				case "Attributes":	
					return 20551;
				case "Attribute":
					// An Attribute's page depends on its parent: under an "Attributes" node it
					// gets 20007, anywhere else 19988.
					if (this.BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				case "LevelGrid":
						return 20587;
				case "Variable":
					return 20006;
				case "TrnWebComponent":
					return 19926;
				case "Argument":
					return 20430;
				case "Arguments":
					return 20414;
				case "Link":
					return 20492;
				case "BCVariable":
					return 21163;
				case "Instance":
					return 20583;
				case "TrnForm":
					return 20584;
				case "TrnFormAction":
					return 20590;
				case "PromptInItem":
					return 20481;
				case "LevelFreeStyle":
					return 20589;
				case "Column":
					return 19990;
				case "VariableInFormSection":
					return 19986;
			}
			// Any specification name not listed above falls through to -1.
			return -1;
		}
	}
}
