/*
 * Represents the column set of a grid in the web panel designer tree and expects its parent to be
 * a grid node. It picks which child node kinds may be added, based on whether the grid sits under
 * a multiple selection node or is based on an SDT. It turns candidate attributes into column
 * children. It builds web form markup by joining each child's output in child order. It also
 * answers the grid view queries, deriving control names from the parent grid's internal name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent
	{
  /// <summary>
  /// A direct cast, so it throws InvalidCastException when the parent is not a GridNode, unlike the
  /// `as` casts used elsewhere.
  /// </summary>
  private GridNode GridNode
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    get
    {
      return (GridNode)Parent;
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  protected override IEnumerable<Type> GetSupportChildsTypes()
  {
    // Under a multiple selection node only actions, combos and variables are offered, and yield
    // break keeps the grid's own list below from also being returned.
    if (Parent.Parent != null && Parent.Parent is MultipleSelectionNode)
    {
      yield return typeof(ActionNode);
      yield return typeof(ComboNode);
      yield return typeof(VariableNode);
      yield break;
    }
    // An SDT-based grid offers SDT variable columns in place of attribute columns; the variable,
    // action and combo kinds follow in both cases.
    if ((Parent as GridNode).GridSDT != null)
    {
      yield return typeof(SDTVariableNode);
    }
    else
    {
      yield return typeof(AttributeNode);
    }
    yield return typeof(VariableNode);
    yield return typeof(ActionNode);
    yield return typeof(ComboNode);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
  {
    // A null or empty list adds no children.
    if (candidateAttributes != null && candidateAttributes.Count > 0)
    {
      foreach (AbstractAttribute item in candidateAttributes)
      {
        AddAttribute(item, useAttributes);
      }
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void AddAttribute(AbstractAttribute att, bool useAttributes)
  {
    // An SDT grid wins over useAttributes: every candidate becomes an SDT field column, and the
    // method returns before the attribute or variable branches run.
    if ((Parent as BaseGridNode).GridSDT != null)
    {
      SDTVariableNode sDTVariableNode = new SDTVariableNode(this, FormDesignerPart);
      sDTVariableNode.SDT = (Parent as BaseGridNode).GridSDT;
      sDTVariableNode.CandidateInternalName = att.CandidateInternalName;
      sDTVariableNode.Field = att.Field;
      AddNewChild(sDTVariableNode);
      return;
    }
    if (useAttributes)
    {
      // With useAttributes, only candidates based on an attribute become attribute columns; any
      // other candidate is skipped without a child being added.
      if (att.BasedOn.BasedOn == BasedOnType.Attribute)
      {
        AttributeNode attributeNode = new AttributeNode(this, FormDesignerPart);
        attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
        attributeNode.Visible = att.VisibleDefault;
        AddNewChild(attributeNode);
      }
      return;
    }
    // Otherwise every candidate becomes a variable column that copies the candidate's based-on
    // definition and default visibility.
    VariableNode variableNode = new VariableNode(this, FormDesignerPart);
    variableNode.BasedOn = att.BasedOn;
    variableNode.Visible = att.VisibleDefault;
    variableNode.CandidateInternalName = att.Name;
    // Both load flags can be set at once when the grid has both a base transaction and a data
    // provider.
    if ((Parent as BaseGridNode).BaseTrn != null)
    {
      variableNode.LoadFromAttribute = true;
    }
    if ((Parent as BaseGridNode).DataProvider != null)
    {
      variableNode.LoadFromDataProvider = true;
    }
    AddNewChild(variableNode);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public string GetWebForm(WebFormPart webFormPart)
  {
    StringBuilder stringBuilder = new StringBuilder();
    // Markup follows child order, and a child that does not implement IWebFormGenerator makes the
    // cast throw InvalidCastException.
    foreach (BaseDesignerNode child in Children)
    {
      IWebFormGenerator webFormGenerator = (IWebFormGenerator)child;
      stringBuilder.Append(webFormGenerator.GetWebForm(webFormPart));
    }
    return stringBuilder.ToString();
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public string GetAbstractWebForm(WebFormPart webFormPart)
  {
    StringBuilder stringBuilder = new StringBuilder();
    foreach (BaseDesignerNode child in Children)
    {
      // Same rule as GetWebForm, but through the abstract generator interface, so every child must
      // implement both.
      IAbstractWebFormGenerator abstractWebFormGenerator = (IAbstractWebFormGenerator)child;
      stringBuilder.Append(abstractWebFormGenerator.GetAbstractWebForm(webFormPart));
    }
    return stringBuilder.ToString();
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public override int GetHelpPageId()
  {
    return 19994;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  bool Jalnora.SELDAZO.Common.IGridElementContent.HasSecurity()
  {
    return false;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  string Jalnora.SELDAZO.Common.IGridElementContent.GetOnActiveViewSecurityCondition()
  {
    return null;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  string Jalnora.SELDAZO.Common.IGridElementContent.GetCode()
  {
    return GridNode.InternalName;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  Jalnora.Genexus.Common.Objects.Image Jalnora.SELDAZO.Common.IGridElementContent.GetButtonImage()
  {
    return GlobalSettings.GridViewImage;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  string Jalnora.SELDAZO.Common.IGridElementContent.GetContainerTableName()
  {
    return ControlNames.GetMainGridContainer(GridNode.InternalName);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  IEnumerable<string> Jalnora.SELDAZO.Common.IGridElementContent.GetControlsRelatedToGridView()
  {
    // Evaluated lazily, so the names reflect the grid's state when the sequence is enumerated, and
    // the sequence is empty when no paging, settings or grid-associated actions exist.
    if (GridNode.ShouldGeneratePaging())
    {
      yield return Grid.PagingControlContainerName(GridNode.InternalName);
    }
    if (GridNode.ShouldGenerateGridSettings())
    {
      yield return Grid.SettingsControlContainerName(GridNode.InternalName);
    }
    if (GridNode.IWebFormActionsContainer != null)
    {
      // The cast throws if the actions container is not an ActionsNode; the left region name is
      // yielded before the right one.
      if (((ActionsNode)GridNode.IWebFormActionsContainer).HasActionWithPosition("Grid-Associated (Left)"))
      {
        yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
      }
      if (((ActionsNode)GridNode.IWebFormActionsContainer).HasActionWithPosition("Grid-Associated (Right)"))
      {
        yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
      }
    }
  }

  /// <summary>
  /// Grid columns add no code when the view becomes active.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  void Jalnora.SELDAZO.Common.IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
  {
  }
}
}
