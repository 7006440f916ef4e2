/*
 * Offers a pattern-editor command that opens a wiki help page for the selected pattern element.
 * Query and Exec both call GetNodePageId to map the element's specification name to a page id. A
 * result of -1 means there is no page: Query then disables the command and Exec does nothing.
 * Otherwise Exec builds a link from the id and hands it to Process.Start.
 */
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Diagnostics;

using GarmeLin.ValriRex.Resources;

using System;
using System.ComponentModel;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Specification;
using System.Drawing;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{

		public override string Text { get { return Messages.CmdGetNodeHelp; } }
		public override Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodePageId = GetNodePageId(BaseElement);
			status.State = (nodePageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int nodePageId = GetNodePageId(BaseElement);
			if (nodePageId != -1)
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
		}

		/// <summary>
		/// Returns a fixed page id for each known specification name. Unknown names return -1, as
		/// do ControlInfoValue and ControlInfoValues, so the command stays disabled for them.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			switch (baseElement.Specification.Name) 
			{
				case "TrnForm": return 20584;
				case "TrnWebComponent": return 19926;
				case "TrnFormAction": return 20590;
				case "Attributes": return 20551;
				// The Attribute specification maps to two pages, chosen by whether BaseElement's
				// parent is an Attributes node (20007) or anything else (19988).
				case "Attribute":
					if (BaseElement.Parent.Specification.Name == "Attributes") return 20007;
					else return 19988;
				case "Variable": return 20006;
				case "Tabs": return 19924;
				case "Tab": return 19978;
				case "Column": return 19990;
				case "LevelGrid": return 20587;
				case "LevelFreeStyle": return 20589;
				case "ControlInfo": return 20028;
				case "ControlInfoValue": return -1;
				case "ControlInfoValues": return -1;
				case "PopOver": return 21604;
				case "Link": return 20492;
				case "Columns": return 19923;
				case "Arguments": return 20414;
				case "Argument": return 20430;
				case "Group": return 19922;
				case "LineSeparator": return 19917;
				case "AttributesInFormSection": return 19925;
				case "VariableInFormSection": return 19986;
				case "PromptInItem": return 20481;
				case "BCVariable": return 21163;
				case "Instance": return 20583;
				case "UserRegion": return 19931;

				default:
					return -1;
			}
		}
	}
}
