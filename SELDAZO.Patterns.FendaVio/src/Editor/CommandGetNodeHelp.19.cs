/*
 * Provides a help command for pattern-instance nodes in the editor: the node's specification name
 * is mapped to a numeric page id, and that id is turned into a link that Process.Start opens.
 * Query and Exec both get the id from GetNodePageId on BaseElement, so the command is hidden
 * exactly when Exec would return without opening anything.
 */
using System;
using System.Drawing;
using System.Diagnostics;

// Common framework
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;

// Obsolete
using Artech.Packages.Patterns.Actions.ActionsCommands;
using Artech.Packages.Patterns.Visualization.Arrangement.Tabular.Columns;
using Artech.Architecture.UI.Framework.Actions;

//Packages.Patterns
using Artech.Packages.Patterns.Actions;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using Artech.Packages.Patterns.Visualization.Layout;
using Artech.Packages.Patterns.Virtualization;
using Artech.Packages.Patterns.Visualization;

// Architecture
using Artech.Architecture.Common.Attributes;     //GxAttribute
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Attributes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
//

using SELDAZO.Patterns.FendaVio.Actions;
using SELDAZO.Patterns.FendaVio.Actions.Dispatcher;

using SELDAZO.Patterns.FendaVio.Resources;

using Jalnora.SELDAZO.Common.Helpers;

namespace SELDAZO.Patterns.FendaVio.Editor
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

		/// <summary>
		/// Runs when the command's status is queried; a result of -1 hides the command rather than
		/// disabling it, so nodes without a help page show no entry at all.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = this.GetNodePageId(this.BaseElement);

			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Hidden;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId;

			pageId = this.GetNodePageId(this.BaseElement);

			// Checked again here because Exec does not rely on Query having run first; without
			// this check, -1 would be passed to GetLinkForPageId.
			if (pageId == -1)
				return;
			Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
		}

        /// <summary>
        /// Matches the exact, case-sensitive specification name; for example, a node whose
        /// specification is "SubMenu" yields 20405, while "Instance" or any unlisted name yields
        /// -1, the value both callers test for.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string nodeSpecificationType = baseElement.Specification.Name;
            switch (nodeSpecificationType)
            {
                case "Menu":
                    return 20411;

                case "SubMenu":
                    return 20405;

                case "WebObject":
                    return 20406;

                case "Arguments":
                    return 20414;

                case "Argument":
                    return 20430;

                case "IncludedMenu":
                    return 20804;

                case "Instance":
                    return -1; // Not in the Patterns Wiki for the moment.
            }

            return -1;
        }
	}
}
