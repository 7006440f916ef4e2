/*
 * Describes a free-style grid as a designer node and turns it into web-form markup. Variables, SDT
 * variables, attributes and in-row actions are all found under the FreeStyleSection child. A node
 * counts for this grid only when it has no Grid ancestor and the last FreeStyleGrid ancestor
 * returned is this node. Those collections drive the refresh code, the combo load code, the
 * multirow variables and the grid-key decision. Two markup builders share
 * GetPropertiesForGridControl: GridWebForm writes table markup through WebForm, and
 * GetGridAbstractWebForm writes responsive markup through WebLayoutHelper. Several base hooks are
 * overridden to return false, null or empty, which turns those features off.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Text;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types.Structures;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  /// <summary>
  /// The element name "FreeStyleGrid" is the same name that the ancestor::FreeStyleGrid selects
  /// below use to match this node.
  /// </summary>
  [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof (Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
  public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
      : base(parent, formDesignerPart)
    {
    }

    public override ActionsNode IWebFormActionsContainer
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // The actions container is looked up from the ActionsNode child on each read and is not
        // cached.
        return this.GetChildByType<ActionsNode>();
      }
    }

    /// <summary>
    /// Returns false, so no standard actions subroutine is generated for this grid.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool GenerateStandardActionsSubroutine() => false;

    /// <summary>
    /// Returns null to match GenerateStandardActionsSubroutine returning false.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string StandardActionSubroutineCode() => (string) null;

    public override string InternalCaption
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // Uses InternalName when it is set and falls back to the base caption when it is null or
        // empty.
        return string.IsNullOrEmpty((string) this.InternalName) ? (string) base.InternalCaption : (string) this.InternalName;
      }
    }

    [DefaultValue("FreeStyleGrid_WPB")]
    [NodePropertyDefinition(new Attribute[] {})]
    [Category("Appearance")]
    [BaseDesignerNodeVisibleResolverAttribute("Scroll")]
    [System.ComponentModel.Description("Class")]
    [BaseClassType(BaseClassTypesEnum.FreeStyleGridClass)]
    public override ClassType Theme
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // The getter and setter use the same "Theme" property key, so they read and write one
        // stored value.
        return (ClassType) BaseDesignerNode.GetClassType((BaseDesignerNode) this, "Theme");
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.SetPropertyValue("Theme", (object) value);
      }
    }

    /// <summary>
    /// Forwards to the base class and adds no defaults of its own.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value) => base.GetDefaultValue(propertyName, properties, out value);

    /// <summary>
    /// Forwards to the base class and hides no extra properties.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) => base.IsVisibleProperty(propertyName, propertyBag);

    /// <summary>
    /// The FreeStyleSection child supplies the content-page settings through the cast, and these
    /// include the column and paging values.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override IContentPageProperties GetContentPageProperties() => (IContentPageProperties) this.GetChildByType<FreeStyleSectionNode>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
    {
      SelectionSummaryNode summaryNode = new SelectionSummaryNode((BaseDesignerNode) this, this.FormDesignerPart);
      // The name is only a candidate; SetNewInternalName on the part settles the final name. For
      // example, a grid named Products asks for Products_SelectionSummary.
      summaryNode.CandidateInternalName = (string) this.InternalName + "_SelectionSummary";
      this.FormDesignerPart.SetNewInternalName((BaseDesignerNode) summaryNode);
      // The summary is rendered as a grid with one field per grid item. Items A and B give two
      // fields named A and B.
      summaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
      foreach (IGridItem gridItem in this.GridItems)
      {
        SelectionSummaryFieldNode fieldNode = new SelectionSummaryFieldNode((BaseDesignerNode) summaryNode, this.FormDesignerPart);
        fieldNode.GridFieldName = (string) gridItem.InternalName;
        summaryNode.Children.Add((BaseDesignerNode) fieldNode);
      }
      // The summary is returned to the caller and is not added to this node's children here.
      return summaryNode;
    }

    internal override BaseCollection<IGridVariableNode> GridVariables
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // Starts empty, so a missing FreeStyleSection yields an empty collection rather than a
        // failed select.
        System.Collections.Generic.IEnumerable<BaseDesignerNode> baseDesignerNodes = (System.Collections.Generic.IEnumerable<BaseDesignerNode>) new List<BaseDesignerNode>();
        BaseCollection<IGridVariableNode> baseCollection = new BaseCollection<IGridVariableNode>();
        FreeStyleSectionNode childByType = this.GetChildByType<FreeStyleSectionNode>();
        if (childByType != null)
          baseDesignerNodes = childByType.SelectElements(".//Variable");
        // The foreach casts each match of ".//Variable" to VariableNode.
        foreach (VariableNode baseDesignerNode in baseDesignerNodes)
        {
          // Skips variables inside a Grid, and skips any whose last FreeStyleGrid ancestor is a
          // different free-style grid, so each variable is counted by one grid only.
          if (baseDesignerNode.SelectSingleElement("ancestor::Grid") == null && baseDesignerNode.SelectElements("ancestor::FreeStyleGrid").Last<BaseDesignerNode>() == this)
            baseCollection.Add((IGridVariableNode) baseDesignerNode);
        }
        return baseCollection;
      }
    }

    internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // Same scope rule as GridVariables, applied to SDTVariable elements.
        System.Collections.Generic.IEnumerable<BaseDesignerNode> baseDesignerNodes = (System.Collections.Generic.IEnumerable<BaseDesignerNode>) new List<BaseDesignerNode>();
        BaseCollection<IGridSDTVariableNode> baseCollection = new BaseCollection<IGridSDTVariableNode>();
        FreeStyleSectionNode childByType = this.GetChildByType<FreeStyleSectionNode>();
        if (childByType != null)
          baseDesignerNodes = childByType.SelectElements(".//SDTVariable");
        foreach (SDTVariableNode baseDesignerNode in baseDesignerNodes)
        {
          if (baseDesignerNode.SelectSingleElement("ancestor::Grid") == null && baseDesignerNode.SelectElements("ancestor::FreeStyleGrid").Last<BaseDesignerNode>() == this)
            baseCollection.Add((IGridSDTVariableNode) baseDesignerNode);
        }
        return baseCollection;
      }
    }

    internal override BaseCollection<IGridAttributeNode> GridAttributes
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // Same scope rule as GridVariables, applied to Attribute elements;
        // AppendSpecificGridRefreshCode relies on these being AttributeNode.
        System.Collections.Generic.IEnumerable<BaseDesignerNode> baseDesignerNodes = (System.Collections.Generic.IEnumerable<BaseDesignerNode>) new List<BaseDesignerNode>();
        BaseCollection<IGridAttributeNode> baseCollection = new BaseCollection<IGridAttributeNode>();
        FreeStyleSectionNode childByType = this.GetChildByType<FreeStyleSectionNode>();
        if (childByType != null)
          baseDesignerNodes = childByType.SelectElements(".//Attribute");
        foreach (AttributeNode baseDesignerNode in baseDesignerNodes)
        {
          if (baseDesignerNode.SelectSingleElement("ancestor::Grid") == null && baseDesignerNode.SelectElements("ancestor::FreeStyleGrid").Last<BaseDesignerNode>() == this)
            baseCollection.Add((IGridAttributeNode) baseDesignerNode);
        }
        return baseCollection;
      }
    }

    internal override BaseCollection<IInitialize> InGridActions
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        BaseCollection<IInitialize> baseCollection = new BaseCollection<IInitialize>();
        FreeStyleSectionNode childByType = this.GetChildByType<FreeStyleSectionNode>();
        if (childByType != null)
        {
          // One select returns both Action and Combo elements; anything that is not an ActionNode
          // is treated as a ComboNode.
          foreach (IInitialize selectElement in childByType.SelectElements(".//Action | .//Combo"))
          {
            if (selectElement is ActionNode)
            {
              // Actions whose parent is a combo are skipped here, because the combo itself is
              // collected and represents them.
              if (!(selectElement.IParent is ComboNode))
              {
                ActionNode actionNode = selectElement as ActionNode;
                // An action is kept only when the grid it reports for in-row placement is this
                // grid.
                if (this == actionNode.GetGridIfIsInRowGridAction)
                  baseCollection.Add(selectElement);
              }
            }
            else
            {
              ComboNode comboNode = selectElement as ComboNode;
              if (this == comboNode.GetGridIfIsInRowGridAction)
                baseCollection.Add((IInitialize) comboNode);
            }
          }
        }
        return baseCollection;
      }
    }

    /// <summary>
    /// Returns false: the free-style grid does not handle order selection inside the grid.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override bool HandlesOrderSelectionInGrid() => false;

    /// <summary>
    /// Adds no load code of its own.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void AppendSpecificLoadCode(StringBuilder sb)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
    {
      // Writes visibility initialization for every variable first, then free-style refresh code
      // for every attribute. The casts hold because the collections are built from those node
      // types.
      foreach (IGridVariableNode gridVariable in this.GridVariables)
        ((VariableNode) gridVariable).AppendVisibilityInitializationCode(sb);
      foreach (IGridAttributeNode gridAttribute in this.GridAttributes)
        ((AttributeNode) gridAttribute).AppendFreeStyleRefreshCode(sb);
    }

    /// <summary>
    /// Writes no deprecated check-all code.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
    {
    }

    /// <summary>
    /// No runtime column selection is rendered for a free-style grid.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart) => string.Empty;

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override string GridWebForm(
      WebFormPart webFormPart,
      string orders,
      string conditions,
      int maxRows)
    {
      StringBuilder stringBuilder = new StringBuilder();
      Dictionary<string, object> props;
      bool addCheckVariable;
      // Builds the drag/drop, base-table and collection properties and decides whether a
      // row-selection cell is needed.
      this.GetPropertiesForGridControl(out props, out addCheckVariable);
      FreeStyleSectionNode childByType = this.GetChildByType<FreeStyleSectionNode>();
      // The column count passed here comes from the FreeStyleSection child.
      stringBuilder.Append(WebForm.BeginFreeStyleGrid((string) this.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, new int?(maxRows), new int?(childByType.Columns), conditions, orders, new int?(1), new int?(0), props));
      // With row selection, the ItemSelected variable gets its own left cell and the content
      // starts a second cell. Without it, the content opens a single cell. Either way, the
      // "</TD></TR>" below closes the last open cell and the row.
      if (addCheckVariable)
      {
        stringBuilder.Append("<TR><TD align=\"left\" valign=\"top\" >");
        stringBuilder.Append(WebForm.Variable((string) this.GetVariableNameFromId("ItemSelected")));
        stringBuilder.Append("</TD><TD>");
      }
      else
        stringBuilder.Append("<TR><TD>");
      foreach (BaseDesignerNode child in this.GetChildByType<FreeStyleSectionNode>().Children)
      {
        // Only children that can write web-form markup contribute; other children are skipped.
        if (child is IWebFormGenerator)
          stringBuilder.Append(((IWebFormGenerator) child).GetWebForm(webFormPart));
      }
      stringBuilder.Append("</TD></TR>");
      stringBuilder.Append(WebForm.EndFreeStyleGrid());
      return stringBuilder.ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void GetPropertiesForGridControl(
      out Dictionary<string, object> props,
      out bool addCheckVariable)
    {
      props = new Dictionary<string, object>();
      // Multiple-selection drag and drop turns on both AllowDrag and AllowDrop whatever the two
      // individual flags say.
      if (this.HasMultipleSelectionDragAndDrop())
      {
        props.Add("AllowDrag", (object) true);
        props.Add("AllowDrop", (object) true);
      }
      else
      {
        if (this.AllowDrag)
          props.Add("AllowDrag", (object) true);
        if (this.AllowDrop)
          props.Add("AllowDrop", (object) true);
      }
      // A base table is written only when a base transaction is set and the grid type is
      // WithBaseTable. It uses the name qualified against the part's model.
      if (this.BaseTrn != (KBObjectReference) null && this.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
        props.Add("ControlBaseTable", (object) this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
      // An SDT grid binds to its SDT collection. The keys added in this method are distinct, so
      // Dictionary.Add raises no duplicate-key error.
      if (this.GridType == BaseGridNode.GridType_Enum.SDTGrid)
        props.Add("collection", (object) this.GetSDTCollection());
      // The row-selection decision is returned to the caller, which then adds the ItemSelected
      // cell.
      addCheckVariable = this.ShouldIncludeRowSelection();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override string GetRuntimeColumnSelectionAbstractWebForm(
      WebFormPart webFormPart)
    {
      // Empty, as in getRuntimeColumnSelectionWebForm: the responsive output has no column
      // selection either.
      return string.Empty;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override string GetGridAbstractWebForm(
      WebFormPart webFormPart,
      string orders,
      string conditions,
      int maxRows)
    {
      StringBuilder stringBuilder = new StringBuilder();
      Dictionary<string, object> props;
      bool addCheckVariable;
      this.GetPropertiesForGridControl(out props, out addCheckVariable);
      FreeStyleSectionNode childByType = this.GetChildByType<FreeStyleSectionNode>();
      // These use the indexer, so they set values without the duplicate-key exception Add would
      // raise. RenderingMode and the column counts are added only for responsive output.
      props["RenderingMode"] = (object) "Responsive";
      // MaxCols and the per-breakpoint counts (xs, sm, md, lg) all come from the FreeStyleSection
      // child.
      props["MaxCols"] = (object) childByType.Columns;
      props["multi_columns_xs"] = (object) childByType.ColumnsExtraSmall;
      props["multi_columns_sm"] = (object) childByType.ColumnsSmall;
      props["multi_columns_md"] = (object) childByType.ColumnsMedium;
      props["multi_columns_lg"] = (object) childByType.ColumnsLarge;
      // Paging properties are added last, after the grid-control and column values.
      ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);
      stringBuilder.Append(WebLayoutHelper.BeginGrid((string) this.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, new int?(maxRows), conditions, orders, props));
      // The grid wraps one full-width container table. Every Begin call here has an End call below
      // in reverse order: table, then grid.
      stringBuilder.Append(WebLayoutHelper.BeginTable((string) this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
      stringBuilder.Append(WebLayoutHelper.BeginTableRow());
      // The checkbox cell uses the CheckBoxCellFreeStyleClass from the designer settings. Its
      // labelPosition is "None", so the variable is shown without a label.
      if (addCheckVariable)
      {
        WebPanelDesignerSettings settingsProperties = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
        Dictionary<string, object> variableProps = new Dictionary<string, object>();
        variableProps["labelPosition"] = (object) "None";
        stringBuilder.Append(WebLayoutHelper.BeginTableCell("", settingsProperties.CheckBoxCellFreeStyleClass));
        stringBuilder.Append(WebLayoutHelper.Variable((string) this.GetVariableNameFromId("ItemSelected"), (string) null, (string) null, (ControlInfo) null, variableProps));
        stringBuilder.Append(WebLayoutHelper.EndTableCell());
      }
      stringBuilder.Append(WebLayoutHelper.BeginTableCell());
      // The content cell holds a responsive table, and each generating child gets its own row and
      // cell in it.
      stringBuilder.Append(WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes) null, (string) this.GetControlNameFromId("MainFreeStyleResponsiveTable"), (string) null));
      foreach (BaseDesignerNode child in this.GetChildByType<FreeStyleSectionNode>().Children)
      {
        if (child is IAbstractWebFormGenerator)
        {
          stringBuilder.Append(WebLayoutHelper.BeginTableRow());
          stringBuilder.Append(WebLayoutHelper.BeginTableCell());
          stringBuilder.Append(((IAbstractWebFormGenerator) child).GetAbstractWebForm(webFormPart));
          stringBuilder.Append(WebLayoutHelper.EndTableCell());
          stringBuilder.Append(WebLayoutHelper.EndTableRow());
        }
      }
      stringBuilder.Append(WebLayoutHelper.EndResponsiveTable());
      stringBuilder.Append(WebLayoutHelper.EndTableCell());
      stringBuilder.Append(WebLayoutHelper.EndTableRow());
      // When pop-over controls are needed, they go in an extra row with an invisible section,
      // inside the container table and before it is closed.
      if (PopOverHelper.ShouldGeneratePopOverControls((IPopOverGenerator) this))
      {
        stringBuilder.Append(WebLayoutHelper.BeginTableRow());
        stringBuilder.Append(WebLayoutHelper.BeginTableCell("", ""));
        stringBuilder.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
        stringBuilder.Append(PopOverHelper.GetAbstractPopOverControls((IPopOverGenerator) this, this.FormDesignerPart.Model));
        stringBuilder.AppendLine(WebLayoutHelper.EndSection());
        stringBuilder.Append(WebLayoutHelper.EndTableCell());
        stringBuilder.Append(WebLayoutHelper.EndTableRow());
      }
      // Closes the container table, then the grid, mirroring the opening order.
      stringBuilder.Append(WebLayoutHelper.EndTable());
      stringBuilder.Append(WebLayoutHelper.EndGrid());
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Returns false: the newer check-all code is not generated for this grid.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool ShouldGenerateNewCheckAll() => false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void LoadComboActions(StringBuilder sb)
    {
      // Only the combo nodes from InGridActions are initialized here, for the Load event; plain
      // in-row actions are skipped.
      foreach (IInitialize initialize in this.InGridActions.Where<IInitialize>((Func<IInitialize, bool>) (n => n is ComboNode)))
        sb.Append(initialize.Initialize(string.Empty, Event_Type.Load, null, new int?()));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
    {
      // This is an iterator, so GridVariables is read only when the result is enumerated. Only
      // variables that are selected keys or shown in the selected grid are yielded.
      foreach (IGridVariableNode gridVariable in this.GridVariables)
      {
        if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
          yield return gridVariable;
      }
    }

    internal override bool NeedGenerateGridKey
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // The checks run in order. A nested grid never needs a key, even when ForceMultirow is
        // set.
        if (this.IsNestedGrid)
          return false;
        if (this.ForceMultirow)
          return true;
        // The select starts from this node, so it can match actions outside the section or inside
        // other grids. PertainsToThisFreestyle filters those out, and one matching
        // conditional-confirm action is enough.
        foreach (ActionNode actionNode in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
        {
          if (this.PertainsToThisFreestyle((BaseDesignerNode) actionNode))
            return true;
        }
        // With no forcing and no conditional confirmation, the answer rests on whether the newer
        // row selection is generated.
        return this.ShouldGenerateNewRowSelection();
      }
    }

    /// <summary>
    /// Applies the same scope rule that the GridVariables, GridSDTVariables and GridAttributes
    /// properties apply inline.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool PertainsToThisFreestyle(BaseDesignerNode node) => node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements("ancestor::FreeStyleGrid").Last<BaseDesignerNode>() == this;
  }
}
