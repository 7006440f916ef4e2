/*
 * Looks up a numeric help page id from the type of the selected pattern instance element and opens
 * the link for that id with Process.Start. Query and Exec both call GetNodePageId on BaseElement,
 * so the command is disabled exactly when Exec would find no page.
 */
using System.Diagnostics;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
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

		/// <summary>
		/// Queries the state of the command.
		/// </summary>
		/// <param name="cmdData">Command data.</param>
		/// <param name="status">Command status.</param>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int helpPageId = GetNodePageId(this.BaseElement);
			// An id of -1 means no help page, so unmapped types and ControlInfoValue(s) elements
			// leave the command greyed out.
			status.State = (helpPageId == -1)
				? CommandState.Disabled
				: CommandState.Enabled;
		}


		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="cmdData">Command data</param>
		public override void Exec(CommandData cmdData)
		{
			int helpPageId = -1;
			
			// Code to use in case of all elements must have help page, including user regions
			if (HasElementHelpPages())
			{
				helpPageId = GetNodePageId(this.BaseElement);
			}

			// Open help element in a browser
			if (HasElementHelpPages() && (helpPageId == -1))
				return;
			// HasElementHelpPages returns true, so this line is reached only with an id other than
			// -1.
			Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(helpPageId));
		}

		/// <summary>
		/// Matches the exact, case-sensitive type string, and any type not listed falls to default
		/// and yields -1. For example, an element of type "Tabs" gives 19924.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			int helpPageId = -1;
			string typeName = baseElement.Type; 
			switch (typeName)
			{
				case "Instance":
					helpPageId = 20583;
					break;
				case "Group":
					helpPageId = 19922;
					break;
				case "TrnWebComponent":
					helpPageId = 19926;
					break;
				case "ControlInfo":
					helpPageId = 20028;
					break;
				case "Column":
					helpPageId = 19990;
					break;
				case "PromptInItem":
					helpPageId = 20481;
					break;
				case "Argument":
					helpPageId = 20430;
					break;
				case "ControlInfoValues":
				case "ControlInfoValue":
					helpPageId = -1;
					break;
				case "Attribute":
					// Attribute is the only type whose page depends on context: 20007 when the
					// parent's specification is named "Attributes", otherwise 19988.
					if (this.BaseElement.Parent.Specification.Name == "Attributes")
						helpPageId = 20007;
					else
						helpPageId = 19988;
					break;
				case "PopOver":
					helpPageId = 21604;
					break;
				case "TrnFormAction":
					helpPageId = 20590;
					break;
				case "Variable":
					helpPageId = 20006;
					break;
				case "LineSeparator":
					helpPageId = 19917;
					break;
				case "BCVariable":
					helpPageId = 21163;
					break;
				case "Link":
					helpPageId = 20492;
					break;
				case "Tabs":
					helpPageId = 19924;
					break;
				case "LevelGrid":
					helpPageId = 20587;
					break;
				case "Arguments":
					helpPageId = 20414;
					break;
				case "Attributes":
					helpPageId = 20551;
					break;
				case "UserRegion":
					helpPageId = 19931;
					break;
				case "TrnForm":
					helpPageId = 20584;
					break;
				case "VariableInFormSection":
					helpPageId = 19986;
					break;
				case "Columns":
					helpPageId = 19923;
					break;
				case "LevelFreeStyle":
					helpPageId = 20589;
					break;
				case "Tab":
					helpPageId = 19978;
					break;
				case "AttributesInFormSection":
					helpPageId = 19925;
					break;
				default:
					helpPageId = -1;
					break;
			}
			return helpPageId;
		}

    /// <summary>
    /// Returns a constant true, so Exec always resolves the page id and stops early on -1.
    /// </summary>
    private static bool HasElementHelpPages()
    {
      return true;
    }
  }
}
