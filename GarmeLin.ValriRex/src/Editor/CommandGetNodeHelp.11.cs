/*
 * Turns the type of the pattern element this command acts on into a help page id, and uses it to
 * open that page's link. Query and Exec both call GetNodePageId on BaseElement, so whether the
 * command is enabled and which page opens come from the same lookup, where -1 means no page.
 */
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Objects;
using System.Drawing;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.ValriRex.Resources;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		public override Image Image
		{
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }  
		}
		
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Only a result other than -1 enables the command; for example, "ControlInfoValue"
			// gives -1, so the command is disabled.
			int page = GetNodePageId(this.BaseElement);
			
			if (page != -1)
				status.State = CommandState.Enabled;
			else
				status.State = CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int idPage;

			idPage = GetNodePageId(this.BaseElement);
			
			// Exec checks for -1 again on its own instead of relying on Query having disabled the
			// command.
			if (idPage != -1)
			{
				// Process.Start passes the link string to the operating system shell, which opens
				// it with the default handler.
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(idPage));
			}
		}
		
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// The switch compares the type name exactly and case-sensitively, so any type not
			// listed falls to the default and returns -1.
			string elementType = baseElement.Type;

			switch (elementType)
			{
				// These two types return -1 just as the default does, so they never get a help
				// page.
				case "ControlInfoValues":
				case "ControlInfoValue":
					return -1;
				// Patterns
				case "TrnForm": return 20584;		//TrnForm
				case "TrnWebComponent": return 19926;		//TrnWebComponent

				//Sections
				// Form sections
				case "UserRegion": return 19931;		//UserRegion
				// Special parts
				case "Instance": return 20583;		//Instance
				case "Group": return 19922;		//Group
				case "LineSeparator": return 19917;		//LineSeparator
				case "PopOver": return 21604;		//PopOver
				case "Link": return 20492;		//Link
				case "Attributes": return 20551;		//Attributes
				case "AttributesInFormSection": return 19925;		//Attributes In Form Section
				//Layout
				case "Columns": return 19923;		//Columns
				case "Column": return 19990;		//Column
				case "Tabs": return 19924;		//Tabs								
				case "Tab": return 19978;		//Tab

				// events (and subs)
				case "TrnFormAction": return 20590;		//TrnFormAction
				case "LevelGrid": return 20587;		//Level Grid Action
				case "LevelFreeStyle": return 20589;		//Level Freestyle Action

				// Variables
				case "Variable":  return 20006;		//Variable
				case "VariableInFormSection": return 19986;		//Variable In Form Section
				case "BCVariable": return 21163;		//BCVariable

				case "Argument": return 20430;		//Argument
				case "Arguments": return 20414;		//Arguments
				case "Attribute":
					// An Attribute gets one of two pages depending on its parent, read from
					// this.BaseElement, the element both callers pass in: 20007 under a parent
					// whose specification is named "Attributes", otherwise 19988.
					if (this.BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				case "PromptInItem": return 20481;		//PromptInItem
				case "ControlInfo": return 20028;		//ControlInfo

				default: return -1;
			}
		}
	}
}
