/*
 * A pattern editor command that opens a help page for the selected pattern element. Query and Exec
 * both call GetNodePageId to map the element's specification name to a numeric page id, where -1
 * means no page. Query uses that value to enable or disable the command, and Exec passes a valid
 * id to LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and opens the resulting link with
 * Process.Start.
 */
using System.Windows.Forms;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Dialogs;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using Artech.Packages.Patterns;
using GarmeLin.RaltaVio.Common.Specification;
using GarmeLin.RaltaVio.Editor;
using GarmeLin.RaltaVio;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Helpers;
using System.Drawing;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using SELDAZO.Patterns.FendaVio.Resources;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
        public override string Text
        {
            get { return Messages.CmdGetNodeHelp; }
        }

		public override Image Image
		{
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		/// <summary>
		/// The id is recomputed on every query rather than stored, so the enabled state always
		/// follows the current BaseElement.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int helpId = GetNodePageId(BaseElement);

			status.State = (helpId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
            int helpId;

            helpId = GetNodePageId(BaseElement);

            // Exec repeats the -1 check itself instead of relying on the state that Query set.
            if (helpId != -1)
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(helpId));
        }

		/// <summary>
		/// Matching is exact and case-sensitive on the specification name. For example, "Menu"
		/// yields 20411, while "Instance" explicitly returns -1, which is the same result as any
		/// unlisted name.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
            string name;

            name = baseElement.Specification.Name;

            switch (name)
            {
                case "Menu":
                    return 20411;
                case "SubMenu":
                    return 20405;
                case "WebObject":
                    return 20406;
                case "Instance":
                    return -1;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "IncludedMenu":
                    return 20804;
            }

            // Any name not listed above falls through to here, which disables the command.
            return -1;

		}
	}
}
