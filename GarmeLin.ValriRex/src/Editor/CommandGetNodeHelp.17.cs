/*
 * Maps the selected pattern element's type name to a help page id and opens the link built from
 * that id. Query and Exec both call GetNodePageId, so the command is enabled exactly when Exec has
 * a page to open. The value -1 means no help page exists for the element. Most types map to a
 * fixed id, but Attribute also looks at its parent's specification.
 */
using System;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using System.Windows.Forms;
using System.Drawing;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
	class CommandGetNodeHelp : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Resources.Messages.CmdGetNodeHelp;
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
			int helpId = GetNodePageId(this.BaseElement);
			// Disabling on -1 keeps the entry from looking usable where Exec would do nothing.
			status.State = helpId != -1 ? Jalnora.Common.Framework.Commands.CommandState.Enabled : Jalnora.Common.Framework.Commands.CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// The id is worked out again here rather than kept from Query, and the same -1 check
			// guards the call.
			int helpId = GetNodePageId(this.BaseElement);
			if (helpId != -1)
			{
				// The link string goes to Process.Start, which hands it to the operating system to
				// open.
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(helpId));
			}
		}

		private int GetNodePageId(Jalnora.Packages.Patterns.Objects.PatternInstanceElement baseElement)
		{
			string nodeName = (string)baseElement.Type;
			switch (nodeName)
			{
				case "UserRegion":
					return 19931;
				case "Group":
					return 19922;
				case "Tabs":
					return 19924;
				case "Tab":
					return 19978;
				case "Columns":
					return 19923;
				case "Column":
					return 19990;
				case "ControlInfo":
					return 20028;
				// These two types return -1 on purpose, so the command is disabled for them, the
				// same as for any type not listed.
				case "ControlInfoValues":
					return -1;
				case "ControlInfoValue":
					return -1;
				case "Link":
					return 20492;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "PromptInItem":
					return 20481;
				case "AttributesInFormSection":
					return 19925;
				case "LineSeparator":
					return 19917;
				case "TrnWebComponent":
					return 19926;
				case "Attributes":
					return 20551;
				case "Variable":
					return 20006;
				case "Attribute":
					// One type name leads to two pages: 20007 when the parent's specification is
					// named Attributes, and 19988 otherwise.
					if (this.BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				case "VariableInFormSection":
					return 19986;
				case "Instance":
					return 20583;
				case "TrnForm":
					return 20584;
				case "TrnFormAction":
					return 20590;
				case "LevelFreeStyle":
					return 20589;
				case "LevelGrid":
					return 20587;
				case "BCVariable":
					return 21163;
				case "PopOver":
					return 21604;
			}

			// Any type name not matched above ends here, and so does a null name, because a switch
			// on a null string matches no case.
			return -1;
		}
	}
}
