/*
 * Maps the type of the selected pattern element to a numeric help page id and opens the matching
 * link. Query and Exec each compute the id from the current BaseElement through GetNodePageId.
 * Query enables the command only when an id exists, and Exec turns the same id into a link and
 * starts it. The value -1 marks a type with no help page.
 */
using System;
using System.Diagnostics;

using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using Artech.Packages.Patterns;
using GarmeLin.ValriRex.Resources;
using Jalnora.SELDAZO.Common.Helpers;


namespace GarmeLin.ValriRex.Editor
{
	public class CommandGetNodeHelp : PatternEditorCommand
	{
		#region Properties

		public override string Text
		{
			get
			{
				return Messages.CmdGetNodeHelp;
			}
		}

		#endregion


		#region Overriden methods

		/// <summary>
		/// Query does not call base.Query; its enabled state comes entirely from whether the
		/// element's type has a page id.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(BaseElement);

			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// The id is looked up again rather than cached, so Exec always uses the element that
			// is selected when it runs.
			int nodeId = GetNodePageId(BaseElement);

			if (nodeId != -1)
			{
				// Process.Start with a single string lets the shell open the link with its default
				// handler.
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodeId));
			}
		}

		#endregion



		#region Private methods

		/// <summary>
		/// Returns -1 for ControlInfoValues, ControlInfoValue and any unlisted type, and both
		/// callers test for that value.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string nodeType = baseElement.Type;

			switch (nodeType)
			{
				case "Tab":
					return 19978;
				case "Tabs":
					return 19924;
				case "Group":
					return 19922;
				case "Column":
					return 19990;
				case "Columns":
					return 19923;
				case "Attribute":
					// Attribute is the one type whose page depends on context: under a parent
					// whose specification is named "Attributes" it gives 20007, otherwise 19988.
					if (BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				case "Attributes":
					return 20551;
				case "LineSeparator":
					return 19917;
				case "UserRegion":
					return 19931;
				case "LevelFreeStyle":
					return 20589;
				case "LevelGrid":
					return 20587;
				case "ControlInfo":
					return 20028;
				case "ControlInfoValues":
					return -1;
				case "PromptInItem":
					return 20481;
				case "BCVariable":
					return 21163;
				case "Instance":
					return 20583;
				case "PopOver":
					return 21604;
				case "TrnForm":
					return 20584;
				case "TrnFormAction":
					return 20590;
				case "TrnWebComponent":
					return 19926;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "Link":
					return 20492;
				case "VariableInFormSection":
					return 19986;
				case "Variable":
					return 20006;
				case "ControlInfoValue":
					return -1;
				case "AttributesInFormSection":
					return 19925;
				default:
					return -1;
			}
		}
		
		#endregion
	}
}
