/*
 * Supplies the pattern editor with commands for the selected element: Open Object on web objects,
 * Scan Menu on the menu and its submenus, and node help on every element, yielded in that order.
 */
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Collections.Generic;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class FendaVioEditorHelper : PatternEditorHelper
    {
        public override IEnumerable<IPatternEditorCommand> GetCommands(PatternInstanceElement onElement)
        {
            if(onElement.Type == InstanceElements.WebObject)
            {
                yield return new CommandOpenObject(onElement);
            }
            if(onElement.Type == InstanceElements.Menu || onElement.Type == InstanceElements.SubMenu)
            {
                yield return new CommandScanMenu(onElement);
            }
            yield return new CommandGetNodeHelp(onElement);
        }
    }
}
