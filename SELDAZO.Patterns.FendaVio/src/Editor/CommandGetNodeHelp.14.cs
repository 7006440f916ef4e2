/*
 * Offers a help entry for the selected pattern editor node, enabled only when that node has a help
 * page. Query and Exec each call GetNodePageId on BaseElement, which maps the node's specification
 * name to a page id, with -1 meaning there is no page. Query disables the command on -1. Exec
 * turns a valid id into a link through the wiki link helper and hands it to Process.Start.
 */
using System.Diagnostics;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Patterns.FendaVio.Resources;
using Artech.Packages.Patterns.Specification;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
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

        #region Methods

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The id is recomputed on every query, so the enabled state always follows the current
            // node.
            int returnedPageID = GetNodePageId(this.BaseElement);

            status.State = (returnedPageID != -1) ?
                CommandState.Enabled :
                CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int pageId;

            pageId = GetNodePageId(this.BaseElement);

            // Exec rechecks the sentinel itself instead of relying on Query having disabled the
            // command.
            if (pageId != -1)
            {
                string url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
                Process.Start(url);
            }
        }

        /// <summary>
        /// A matched name returns its id; for example, "Menu" yields 20411. "Instance" and any
        /// unlisted name both return -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {                
            string specification = baseElement.Specification.Name;

            switch (specification)
            {
                case "Instance":
                    return -1;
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
                default:
                    return -1;
            }
        }

        #endregion
    }
}
