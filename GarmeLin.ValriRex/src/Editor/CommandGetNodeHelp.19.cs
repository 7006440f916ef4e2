/*
 * Opens a help page for the pattern element selected in the editor. Query and Exec both turn the
 * element's type into a numeric page id through GetNodePageId, where -1 means no help exists.
 * Query uses that id to enable or disable the command. Exec passes the link built from the id to
 * Process.Start, which opens it with the system's default handler.
 */
using Jalnora.Common.Framework.Commands;
using GarmeLin.ValriRex.Resources;
using System;
using GarmeLin.ValriRex.Editor;
using Jalnora.Packages.Patterns.Custom;
using System.Diagnostics;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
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
			int pageId = GetNodePageId(this.BaseElement);
			// Any type without a page, including unknown ones, gives -1, so the command shows up
			// disabled instead of failing when run.
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);

			// The id is recomputed here rather than cached from Query, so Exec checks it again
			// before building a link.
			if (pageId != -1)
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{	
			string type = baseElement.Type;

			switch (type)
			{
				case "UserRegion": return 19931;
				case "TrnForm": return 20584;
				case "TrnFormAction": return 20590;
				case "LevelFreeStyle": return 20589;
				case "LevelGrid":return 20587;
				case "Instance": return 20583;
				case "Link": return 20492;
				case "AttributesInFormSection": return 19925;
				case "LineSeparator": return 19917;
				case "Attributes": return 20551;
				case "Arguments": return 20414;
				// The same type gets different pages depending on where it sits: under a parent
				// whose specification is named "Attributes" it maps to one id, and under any other
				// parent it maps to another.
				case "Attribute": 
				{
					string parentType = this.BaseElement.Parent.Specification.Name;
					switch (parentType)
					{
						case "Attributes": return 20007;
						default: return 19988;
					}
				}
				case "Argument": return 20430;
				case "VariableInFormSection": return 19986;
				case "Variable": return 20006;
				case "BCVariable": return 21163;
				case "Group": return 19922;
				case "TrnWebComponent": return 19926;
				case "Tabs": return 19924;
				case "Tab": return 19978;
				case "Columns": return 19923;
				case "Column": return 19990;
				case "PromptInItem": return 20481;
				case "PopOver": return 21604;
				case "ControlInfo": return 20028;
				// These two types are listed explicitly but still return -1, like the default
				// case, so help stays disabled for them.
				case "ControlInfoValue": return -1;
				case "ControlInfoValues": return -1;
				default: return -1;
			}		
		}
	}
}
