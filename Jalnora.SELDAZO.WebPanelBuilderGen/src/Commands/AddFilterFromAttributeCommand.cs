/*
 * Adds a filter variable, built from a designer node, to the filters collection of the grid that
 * encloses that node, creating that collection first if the grid lacks one. The abstract base
 * fixes the steps of Exec: find the grid, ensure a FiltersNode, build a VariableNode from the
 * reference a subclass supplies, make date and datetime bases range filters, let the subclass
 * adjust the filter, then attach it. Query shows the command inside a grid and enables it when the
 * subclass check also passes. The column variant also sets the filter to display in both places.
 */
using System;
using System.Drawing;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
  public abstract class AddFilterFromNodeCommand : IBaseDesignerNodeCommand
  {
    #region Abstract members

    public abstract Image Image { get; }

    public abstract string Text { get; }

    public abstract string Category { get; }

    protected abstract BasedOnReference GetBasedOnReference(BaseDesignerNode node);

    protected abstract bool FilterExists(BaseDesignerNode node);

    #endregion

    protected virtual void ConfigureFilter(BaseDesignerNode node, VariableNode s)
    { }

    /// <summary>
    /// Exec assumes the node sits inside a BaseGridNode, the case Query makes it visible for.
    /// </summary>
    public void Exec(BaseDesignerNode node, CommandData cmdData)
    {
      BaseGridNode grid = node.GetParent<BaseGridNode>();

      FiltersNode filters = grid.GetChildByType<FiltersNode>();

      // The filters collection is created only when a filter is added to a grid that has none.
      if (filters == null)
      {
        filters = new FiltersNode(grid, node.FormDesignerPart);

        grid.AddNewChild(filters);
      }

      VariableNode filter = new VariableNode(filters, filters.FormDesignerPart);

      filter.BasedOn = GetBasedOnReference(node);
      // Date and datetime bases become range filters; any other type keeps the VariableNode's
      // default type.
      if (filter.BasedOn.IsDate(filter.Model) || filter.BasedOn.IsDateTime(filter.Model))
      {
        filter.Type = FilterType.Range;
      }

      // Runs after the range rule, so a subclass can still change the type before the filter joins
      // the tree.
      ConfigureFilter(node, filter);

      filters.AddNewChild(filter);
    }

    public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
    {
      bool insideGrid = node.IsInsideParentType<BaseGridNode>();

      status.Visible(insideGrid);

      // Visible inside any grid, but enabled only when the subclass check also returns true.
      status.Enable(insideGrid && FilterExists(node));
    }
  }

  public class AddFilterFromAttributeCommand : AddFilterFromNodeCommand
  {
    public override Image Image
    {
      get
      {
        return LanviRa.Resources.UI.Icons.Filters.ToBitmap();
      }
    }

    public override string Text { get { return Messages.CmdAddFilterForAttribute; } }

    public override string Category { get { return null; } }

    protected override BasedOnReference GetBasedOnReference(BaseDesignerNode node)
    {
      // The cast assumes an AttributeNode; any other node yields null and the member access
      // throws.
      return new BasedOnReference((node as AttributeNode).Attribute.EntityKey);
    }

    protected override bool FilterExists(BaseDesignerNode node)
    {
      // Returns true, enabling the command, only when the called check reports false.
      return !(node as AttributeNode).DetailedSectionFilterExistsForAttribute();
    }
  }

  public class AddColumnFilterFromAttributeCommand : AddFilterFromAttributeCommand
  {
    public override string Text { get { return Messages.CmdAddColumnFilterForAttribute; } }

    protected override void ConfigureFilter(BaseDesignerNode node, VariableNode s)
    {
      base.ConfigureFilter(node, s);

      // Both is the one setting that sets a column filter apart from the plain attribute filter.
      s.DisplayIn = FilterDisplayIn_Enum.Both;
    }

    protected override bool FilterExists(BaseDesignerNode node)
    {
      // Negated like the base version but checks column filters, so the two commands enable
      // independently.
      return !(node as AttributeNode).ColumnFilterExistsForAttribute();
    }
  }
}
