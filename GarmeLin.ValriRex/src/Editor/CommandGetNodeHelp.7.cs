/*
 * Gives pattern editor nodes a help command. The selected element's type is mapped to a page id.
 * Query enables the command only when such an id exists, and Exec turns the id into a link through
 * WikiLinks and opens it. Both methods recompute the id from BaseElement on each call, so no state
 * is kept between them.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Drawing;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return GarmeLin.ValriRex.Resources.Messages.CmdGetNodeHelp;
			}
		}

		public override Image Image
		{
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}


		/// <summary>
		/// The command is disabled whenever GetNodePageId returns -1, as it does for unlisted types
		/// and for ControlInfoValues and ControlInfoValue nodes.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodeId = GetNodePageId(this.BaseElement);

			status.State = (nodeId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int nodeId = this.GetNodePageId(this.BaseElement);
			if (nodeId != -1)
			{
				string link = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodeId);				
				// Process.Start hands the link string to the operating system to open, rather than
				// launching a specific program.
				System.Diagnostics.Process.Start(link);
			}
		}

		/// <summary>
		/// -1 is the "no help page" sentinel, returned both for types mapped to it explicitly and
		/// for any type missing from the switch. Matching on the type string is case-sensitive.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{						
			string elementType = baseElement.Type;

			switch (elementType)
			{
				#region NodeIds
				case "TrnForm":
					return 20584;
				case "PopOver":
					return 21604;
				case "Group":
					return 19922;
				case "Tabs":
					return 19924;
				case "Tab":
					return 19978;
				case "Instance":
					return 20583;
				case "ControlInfo":
					return 20028;
				case "ControlInfoValues":
					return -1;
				case "ControlInfoValue":
					return -1;
				case "Column":
					return 19990;
				case "Columns":
					return 19923;
				case "TrnWebComponent":
					return 19926;
				case "LineSeparator":
					return 19917;
				case "UserRegion":
					return 19931;
				case "LevelGrid":
					return 20587;
				case "LevelFreeStyle":
					return 20589;
				case "BCVariable":
					return 21163;
				case "Argument":
					return 20430;
				case "PromptInItem":
					return 20481;
				case "Attributes":
					return 20551;
				// "Attribute" nodes share one type name but get two pages: 20007 when the parent's
				// specification is named "Attributes", otherwise 19988.
				case "Attribute":
					if (this.BaseElement.Parent.Specification.Name == "Attributes")
					{
						return 20007;
					}
					return 19988;
				case "Arguments":
					return 20414;
				case "Link":
					return 20492;
				case "Variable":
					return 20006;
				case "TrnFormAction":
					return 20590;
				case "VariableInFormSection":
					return 19986;
				case "AttributesInFormSection":
					return 19925;
				#endregion
			}
			return -1;
		}
		
	}
}
