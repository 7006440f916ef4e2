/*
 * Looks up a help page id from the selected pattern element's type name and opens the matching
 * wiki link with Process.Start. Query and Exec both call GetNodePageId, so the command is enabled
 * only when Exec would have a page to open. The value -1 marks a type that has no help page.
 */
#region Imports

using System;
using System.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.ValriRex.Resources;
using Artech.Packages.Patterns.Objects;
#endregion

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		#region Properties
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		#endregion

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// Disabling on -1 keeps the entry from looking usable for elements that Exec would
			// ignore.
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// The check is repeated here because Exec looks the page id up again rather than
			// relying on Query's result.
			if (pageId != -1)
			{
				string link = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
				Process.Start(link);
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive on the type name. ControlInfoValues,
		/// ControlInfoValue and any unlisted type all give -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string typeName = baseElement.Type;
			switch (typeName)
			{
				case "TrnForm":
					return 20584;
				case "TrnFormAction":
					return 20590;
				case "Link":
					return 20492;
				case "Attribute":
					// An Attribute node maps to one page when its parent's specification is named
					// "Attributes", and to another page under any other parent.
					if (this.BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				case "Variable":
					return 20006;
				case "BCVariable":
					return 21163;
				case "Attributes":
					return 20551;
				case "AttributesInFormSection":
					return 19925;
				case "PromptInItem":
					return 20481;
				case "Column":
					return 19990;
				case "Columns":
					return 19923;
				case "Tab":
					return 19978;
				case "PopOver":
					return 21604;
				case "Tabs":
					return 19924;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "LineSeparator":
					return 19917;
				case "Instance":
					return 20583;
				case "ControlInfo":
					return 20028;
				case "ControlInfoValues":
				case "ControlInfoValue":
					return -1;
				case "UserRegion":
					return 19931;
				case "Group":
					return 19922;
				case "LevelGrid":
					return 20587;
				case "LevelFreeStyle":
					return 20589;
				case "VariableInFormSection":
					return 19986;
				case "TrnWebComponent":
					return 19926;
				default:
					return -1;
			}
		}
	}
}
