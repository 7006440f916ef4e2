/*
 * Adds a help command to the pattern editor. It maps the selected node's element type to a fixed
 * page id and opens the link built from that id. Query and Exec both call GetNodePageId, so the
 * command is disabled exactly when Exec would do nothing.
 */
using System.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using SELDAZO.Patterns.FendaVio.Resources;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public CommandGetNodeHelp ( PatternInstanceElement onElement ) : base ( onElement ) { }

        public override string Text
        {
            get { return Messages.CmdGetNodeHelp; }
        }

        /// <summary>
        /// This is the same -1 check as in Exec. A node type with no page, such as the Instance
        /// root, shows the command greyed out.
        /// </summary>
        public override void Query ( CommandData cmdData , CommandStatus status )
        {
            int pageId = GetNodePageId ( BaseElement );

            if ( pageId != -1 )
                status.State = CommandState.Enabled;
            else
                status.State = CommandState.Disabled;
        }

        public override void Exec ( CommandData cmdData )
        {
            int pageId = GetNodePageId ( BaseElement );

            if ( pageId != -1 )
            {
                // The link string returned for the page id is handed straight to Process.Start.
                Process.Start ( LanviRaPatternsConstants.WikiLinks.GetLinkForPageId ( pageId ) );
            }
        }

        private int GetNodePageId ( PatternInstanceElement baseElement )
        {
            // Compares the specification name with the InstanceElements constants. For example, a
            // Menu node yields 20411 and enables the command, while Instance and any unlisted type
            // yield -1.
            switch ( baseElement.Specification.Name )
            {
                case InstanceElements.Instance:         return -1;
                case InstanceElements.Menu:             return 20411;
                case InstanceElements.SubMenu:          return 20405;
                case InstanceElements.WebObject:        return 20406;
                case InstanceElements.Arguments:        return 20414;
                case InstanceElements.Argument:         return 20430;
                case InstanceElements.IncludedMenu:     return 20804;
                default:                                return -1;
            }
        }
    }
}
