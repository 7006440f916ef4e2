/*
 * Finds a help page id for the selected pattern instance element from the name of its
 * specification, then offers a command that opens a link built from that id. Query and Exec both
 * call the same lookup, so the command is disabled exactly when Exec would do nothing. The value
 * -1 means "no help page": it is returned for unlisted names and for ControlInfoValue and
 * ControlInfoValues. The menu text and icon come from resources.
 */
using Artech.Packages.Patterns.Custom;
using GarmeLin.ValriRex.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using System.Drawing;
using System.Diagnostics;
namespace Artech . Patterns . ValriRex . Editor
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
                return global::Artech.K2B.Common.Resources.HelpIcon.ToBitmap();
            }
        }
        public override void Query ( CommandData cmdData , CommandStatus status )
        {
            // The id is looked up again on each query from the current BaseElement, so the enabled
            // state follows the selection.
            int pageId = GetNodePageId ( BaseElement ) ;
            status . State = pageId != -1 ? CommandState . Enabled : CommandState . Disabled ;
        }
        public override void Exec ( CommandData cmdData )
        {
            int pageId = GetNodePageId ( BaseElement ) ;
            // Exec does not rely on Query having run first: an id of -1 returns without starting
            // any process.
            if ( pageId == - 1 )
                return ;
            string searchQuery = LanviRaPatternsConstants . WikiLinks . GetLinkForPageId ( pageId ) ;
            // The link string goes straight to Process.Start, so what opens depends on how the
            // system handles that string.
            Process . Start ( searchQuery ) ;
        }
        private int GetNodePageId ( PatternInstanceElement baseElement )
        {
            // Names must match exactly, including case; any name not listed falls through to the
            // default branch and yields -1.
            string typeName = baseElement . Specification . Name ;
            switch ( typeName )
            {
                case "Attributes" :
                    return 20551 ;
                case "Attribute" :
                    // One name maps to two pages: an Attribute whose parent's specification is
                    // named Attributes gets 20007, and an Attribute under any other parent gets
                    // 19988.
                    if ( baseElement . Parent . Specification . Name == "Attributes" )
                        return 20007 ;
                    return 19988 ;
                case "VariableInFormSection" :
                    return 19986 ;
                case "Instance" :
                    return 20583 ;
                case "ControlInfo" :
                    return 20028 ;
                case "PromptInItem" :
                    return 20481 ;
                case "LevelFreeStyle" :
                    return 20589 ;
                case "Arguments" :
                    return 20414 ;
                case "TrnFormAction" :
                    return 20590 ;
                case "TrnWebComponent" :
                    return 19926 ;
                case "UserRegion" :
                    return 19931 ;
                case "Group" :
                    return 19922 ;
                // These cases are listed explicitly but return -1, the same as the default, so
                // these nodes show a disabled help command.
                case "ControlInfoValue" :
                    return -1 ;
                case "Column" :
                    return 19990 ;
                case "Variable" :
                    return 20006 ;
                case "BCVariable" :
                    return 21163 ;
                case "LevelGrid" :
                    return 20587 ;
                case "ControlInfoValues" :
                    return -1 ;
                case "Argument" :
                    return 20430 ;
                case "TrnForm" :
                    return 20584 ;
                case "Tab" :
                    return 19978 ;
                case "Columns" :
                    return 19923 ;
                case "Link" :
                    return 20492 ;
                case "Tabs" :
                    return 19924 ;
                case "PopOver" :
                    return 21604 ;
                case "LineSeparator" :
                    return 19917 ;
                case "AttributesInFormSection" :
                    return 19925 ;
                default :
                    return -1 ;
            }
        }
    }
}
