/*
 * Provides a pattern-editor help command that maps the selected element's type string to a page id
 * and opens the link built from that id. Query and Exec both call GetNodePageId on BaseElement.
 * The command is shown only when the type yields an id other than -1, and Exec checks that again
 * before starting a process.
 */
using System;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using GarmeLin.ValriRex.Resources;
using Artech.Packages.Patterns.Specification;
using LanviRa.Utils;
using GarmeLin.ValriRex.Framework.Infrastructure;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using System.Xml.Serialization;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Util;
using Jalnora.SELDAZO.Common.Serializers;
using Artech.Packages.Patterns.Objects;


namespace GarmeLin.ValriRex.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
        public override string Text
        {
            get { return Messages.CmdGetNodeHelp; }
        }

        public override System.Drawing.Image Image
        {
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }
        

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement element = this.BaseElement;
			int wwLinkPageId = GetNodePageId(element);
			// Invisible rather than Disabled, so elements with no help page, such as
			// ControlInfoValue, hide the command entirely.
			status.State = wwLinkPageId!= -1 ? CommandState.Enabled : CommandState.Invisible;
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement element = this.BaseElement;
			int pageId = GetNodePageId(element);
			// -1 is the sentinel for no page, so no link is built or opened for unmapped types.
			if (pageId != -1)
			{
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// The cast assumes Type holds a string; any type not named below falls through the
			// switch to -1.
			String elementType = (String)baseElement.Type;
			switch (elementType)
			{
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
				case "Group":
					return 19922;
				case "TrnWebComponent":
					return 19926;
				case "ControlInfo":
					return 20028;
				case "Column":
					return 19990;
				case "Columns":
					return 19923;
				case "PromptInItem":
					return 20481;
				case "Argument":
					return 20430;
				case "Arguments":
					return 20414;
				case "ControlInfoValue":
					return -1;
				case "ControlInfoValues":
					return -1;
				// Attribute is the only type resolved by context: under a parent whose
				// specification is named Attributes it gets one page, and elsewhere another.
				case "Attribute":
					if (this.BaseElement.Parent.Specification.Name == "Attributes")
					{
						return 20007;
					}
					return 19988;
				case "Attributes":
					return 20551;
				case "AttributesInFormSection":
					return 19925;
				case "Variable":
					return 20006;
				case "VariableInFormSection":
					return 19986;
				case "LineSeparator":
					return 19917;
				case "Link":
					return 20492;
				case "Tab":
					return 19978;
				case "Tabs":
					return 19924;
				case "UserRegion":
					return 19931;
			}
			return -1;
		}
	}
}
