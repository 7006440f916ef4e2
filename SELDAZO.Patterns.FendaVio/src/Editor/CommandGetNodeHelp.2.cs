/*
 * Offers a help link for the selected pattern node. Query and Exec both look up a help page id
 * from the element's specification name through GetNodePageId. Query enables the command only when
 * an id is found, and Exec opens the link built from that id by starting a process.
 */
using Artech.Common.Framework.Activation;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Errors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Diagnostics;
using SELDAZO.Patterns.FendaVio.Resources;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text => Messages.CmdGetNodeHelp;

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(BaseElement);
			// -1 means no help page, so the command stays disabled for any node whose name is not
			// mapped.
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(BaseElement);
			// Exec looks up the id again instead of relying on Query's state. A -1 result makes
			// the call do nothing.
			if (pageId != -1)
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string specName = baseElement.Specification.Name;
			if (specName == null)
				return -1;

			// The name is narrowed by length, then by first character, before the full comparison.
			// For example, "WebObject" has length 9 and starts with 'W', so it reaches the compare
			// and returns 20406.
			switch (specName.Length)
			{
				case 4:
					if (specName == "Menu")
						return 20411;
					break;
				case 7:
					if (specName == "SubMenu")
						return 20405;
					break;
				case 9:
				{
					char ch = specName[0];
					if(ch == 'A')
					{
						if (specName == "Arguments")
							return 20414;
					}
					else if(ch == 'W')
					{
						if (specName == "WebObject")
							return 20406;
					}
					break;	
				}
				case 8:
				{
					char ch = specName[0];
					if (ch == 'A')
					{
						if (specName == "Argument")
							return 20430;
					}
					else if (ch == 'I')
					{
						// "Instance" gives -1, the same result as an unknown name, so the command
						// stays disabled for that node.
						if (specName == "Instance")
							return -1;
					}
					break;
				}
				case 12:
					if (specName == "IncludedMenu")
						return 20804;
					break;
			}

			// Names with other lengths, and names that fail the full comparison, end here.
			return -1;
		}
	}
}
