/*
 * Adds a filter for a variable that is shown in grid columns. It reuses the base variable filter
 * setup, then places the filter in columns and ties it to the node's internal name.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;

#pragma warning disable CS8618, CS8600, CS8602
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

public class AddColumnFilterFromVariableCommand : AddFilterFromVariableCommand
{
  public override string Text => Messages.CmdAddColumnFilterForVariable;

  protected override void ConfigureFilter(BaseDesignerNode node, VariableNode s)
  {
    base.ConfigureFilter(node, s);
    // The filter is linked to this node's column by the node's internal name, so it shows in that
    // column.
    s.DisplayIn = FilterDisplayIn_Enum.Columns;
    s.AssociatedColumn = node.InternalName;
  }

  protected override bool FilterExists(BaseDesignerNode node)
  {
    // Returns true only when the variable has no column filter yet.
    return !(node as VariableNode).ColumnFilterExistsForVariable();
  }
}
