/*
 * Offers a help command for pattern editor nodes. The selected element's type is mapped to a
 * numeric wiki page id, and that id decides both whether the command is enabled and which link is
 * opened. Query and Exec each recompute the id from BaseElement, and -1 marks a node without a
 * help page.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using System;
using System.Drawing;
using Artech.Packages.Patterns.Objects;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers;
using LanviRa.Resources;

namespace GarmeLin.ValriRex.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
        public override string Text { get { return GarmeLin.ValriRex.Resources.Messages.CmdGetNodeHelp; } }
        public override Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap() ; } }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(BaseElement);

            // Exec repeats the -1 check itself rather than relying on this enabled state.
            status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(BaseElement);
            if (pageId != -1)
            {
                // The page id is turned into a link by the constants helper and handed to
                // Process.Start to open it.
                string pageToSelect = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
                Process.Start(pageToSelect);
            }
        }
		
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			
			// Matching is by exact, case-sensitive type string. Unlisted types, and the
			// ControlInfoValue and ControlInfoValues types, give -1.
			switch (baseElement.Type)
			{		
				
				case "Attribute":
					// An Attribute node leads to one of two pages depending on its parent. If the
					// parent's specification is named Attributes it gives 20007, otherwise 19988.
					if (BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				case "TrnFormAction":
					return 20590;
				case "Link":
					return 20492;		
				case "Argument":
					return 20430;
				case "Column":
					return 19990;
				case "Tab":
					return 19978;
				case "Tabs":
					return 19924;
				case "LevelGrid":
					return 20587;
				case "LevelFreeStyle":
					return 20589;
				case "Arguments":
					return 20414;
				case "Columns":
					return 19923;

				case "TrnForm":
					return 20584;
				case "TrnWebComponent":
					return 19926;
				case "UserRegion":
					return 19931;
				case "AttributesInFormSection":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				case "ControlInfo":
					return 20028;
				case "ControlInfoValue":
					return -1;
				case "PromptInItem":
					return 20481;
				case "ControlInfoValues":
					return -1;
				case "PopOver":
					return 21604;				
				case "Attributes":
					return 20551;				
				case "Variable":
					return 20006;				
				case "BCVariable":
					return 21163;				
				case "Group":
					return 19922;				
				case "Instance":
					return 20583;				
				case "LineSeparator":
					return 19917;	

				default:
					return -1;
			}
		}

    }
}
