/*
 * Adds a filter based on a variable node, taking its based-on reference from the variable's
 * BasedOn object key. Setup runs the base filter configuration first. It then gives the filter an
 * empty condition, but only for grid types other than WithBaseTable and the enum's default value.
 */
using System.Drawing;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using LanviRa.Resources;

#nullable disable
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

public class AddFilterFromVariableCommand : AddFilterFromNodeCommand
{
  public override Image Image
  {
    get => (Image) LanviRa.Resources.UI.Icons.Filters.ToBitmap();
  }

  public override string Text => Messages.CmdAddFilterForVariable;

  public override string Category => (string) null;

  protected override BasedOnReference GetBasedOnReference(BaseDesignerNode node)
  {
    // The node must be a VariableNode: for any other node the `as` cast yields null and the
    // BasedOn access throws.
    return new BasedOnReference((node as VariableNode).BasedOn.ObjKey);
  }

  protected override void ConfigureFilter(BaseDesignerNode node, VariableNode s)
  {
    base.ConfigureFilter(node, s);
    BaseGridNode parent = node.GetParent<BaseGridNode>();
    // Grids of these two types keep whatever condition the base setup gave them, so the early
    // returns skip the empty condition below.
    if (parent.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
      return;
    if (parent.GridType == default (BaseGridNode.GridType_Enum))
      return;
    // The new condition has empty text and is bound to the KB object that owns the form.
    ConditionType conditionType = new ConditionType(node.FormDesignerPart.KBObject, string.Empty);
    s.Condition = conditionType;
  }

  protected override bool FilterExists(BaseDesignerNode node)
  {
    // Returns true only when the variable has no detailed-section filter.
    return !(node as VariableNode).DetailedSectionFilterExistsForVariable();
  }
}
