/*
 * Adds a help command to the pattern editor for the selected node. GetNodePageId maps the node's
 * specification name to a numeric help page id, or to -1 when the node has no help page. Query
 * enables the command only when an id exists. Exec turns that id into a link with
 * WikiLinks.GetLinkForPageId and opens it.
 */
using System;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common;
using SELDAZO.Patterns.FendaVio.Resources;
using System.Drawing;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Services;
using Artech.Architecture.Common.Entities;
using Artech.Packages.Patterns.Specification;
using Jalnora.SELDAZO.Common.Messenger;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.UI.Documents;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects.Collections;
using Artech.Packages.Patterns;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Services.Refactoring;
using Jalnora.SELDAZO.Common.Refactoring.Objects;
using Artech.Common.Framework.Selection;
using Artech.Architecture.UI.Framework.Client;
using Artech.Architecture.UI.Framework.Packages;
using Jalnora.SELDAZO.Common.Services.Documents;
using Jalnora.SELDAZO.Common.Refactoring;
using System.Diagnostics;
using Artech.Architecture.UI.Framework;

namespace SELDAZO.Patterns.FendaVio.Editor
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

		public override Image Image
		{
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

        /// <summary>
        /// The command's state comes only from GetNodePageId. For example, a "Menu" node yields
        /// 20411 and is enabled, while an "Instance" node yields -1 and is disabled.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            Int32 nodeHelpId = GetNodePageId(this.BaseElement);

            if (nodeHelpId != -1)
                status.State = CommandState.Enabled;
            else
                status.State = CommandState.Disabled;
        }

		/// <summary>
		/// Exec recomputes the id rather than relying on Query's result, so nothing is opened when
		/// the node has no page.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
            Int32 nodeHelpId = this.GetNodePageId(this.BaseElement);

            if (nodeHelpId != -1)
            {
                String helpLink = Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodeHelpId);
                // The link string is handed to Process.Start for the system to open.
                Process.Start(helpLink);
            }
		}


		/// <summary>
		/// Names are matched by exact, case-sensitive comparison, and any name not listed falls to
		/// default and gives -1.
		/// </summary>
		private Int32 GetNodePageId(PatternInstanceElement baseElement)
		{
			String node = baseElement.Specification.Name;

			switch (node)
			{
                case "Menu":
                    return (20411);
				case "SubMenu":
                    return (20405);
				case "WebObject":
                    return (20406);
                case "Arguments":
                    return (20414);
				// "Instance" leaves the switch and reaches the final return, so it also yields -1
				// and its command stays disabled.
				case "Instance":
					break;
				case "Argument":
                    return (20430);
				case "IncludedMenu":
                    return (20804);
				default:
					return -1;
			}

			return -1;
		}
	}
}
