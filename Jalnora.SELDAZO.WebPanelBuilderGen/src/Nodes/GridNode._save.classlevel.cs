/*
 * Generates source text for a grid node's settings-saving and load events, and exposes the grid's
 * column children as typed collections. AppendSpecificSaveSettingsCode appends to a caller-owned
 * StringBuilder after the base class's lines. When grid configuration applies, it emits a load of
 * the stored configuration, an optional loop copying each hideable column's visibility variable
 * into the matching column entry, an optional freeze-titles assignment, and then the save call.
 * ShouldGenerateRuntimeColumnSelection supplies the hideable columns for that loop. The collection
 * properties select children under "Columns" by path and build a fresh collection on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  // The attributes below pair keys such as "GridTotals" or "OnLineActivateEvent" with name
  // patterns built around {InternalName}, so each generated name carries the grid's own name.
  [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
  [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
  [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
  [VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
  [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
  [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
  [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
  [ControlDef("ColumnFilterSections", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
  [ControlDef("ImportFromCsvCtl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
  [ControlDef("ExportToCsvControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
  [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
  [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
  [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
  [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
  [ControlDef("GridTotalsUC", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
  [ControlDef("GridFiltersUC", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
  [ControlDef("OverflowMenuUC", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}", false)]
  [ControlDef("OrderByUC", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
  [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
  [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
  [ControlDef("SelectColumns", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
  [ControlDef("ExportControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
  [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
  [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
  [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
  [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
  [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
  [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
  [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
  [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
  [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
  [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
  public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
  {
    // Emits a fixed sequence: base lines, then load, edit and save of the grid configuration, then
    // the order-by copy. The save call must come after every assignment to the configuration
    // variable, or those assignments would not be saved.
    protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
    {
      base.AppendSpecificSaveSettingsCode(sb);

      // The configuration variable is named by the root form, so the code inside this block
      // expects the root element to be a WebFormNode.
      if (this.ShouldGenerateGridConfiguration())
      {
        WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;

        if (this.ShouldGenerateAllowRuntimeColumnSelection())
        {
          // The available-columns subroutine is emitted before the configuration is loaded.
          sb.AppendLine("Do " + this.GetMethodName("LoadAvailableColumns"));
        }

        // load grid configuration
        sb.AppendLine(string.Format("K2BLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})", webForm.GetVariableName("GridConfiguration"), this.InternalName));

        IEnumerable<AttributeNode> hideableAtts;
        IEnumerable<VariableNode> hideableVars;
        IEnumerable<SDTVariableNode> hideableSDTVars;

        // The && short-circuits, so the hideable lists are computed only when runtime column
        // selection is allowed. The out values are read only inside this block.
        if (this.GetAllowRuntimeColumnSelectionValue() && this.ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
        {
          // Each stored column is matched by its AttributeName key. For example, an attribute with
          // QualifiedName CustomerName emits "Case &<column var>.AttributeName = !"CustomerName"",
          // followed by an assignment of that attribute's IsVisibleVariable to ShowAttribute.
          sb.AppendLine(string.Format("For &{0} In &{1}", webForm.GetVariableName("GridColumn"), webForm.GetVariableName("GridConfiguration") + ".GridColumns"));
          sb.AppendLine("\tDo Case");
          foreach (AttributeNode att in hideableAtts)
          {
            sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.QualifiedName, webForm.GetVariableName("GridColumn")));
            sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetVariableName("IsVisibleVariable"), webForm.GetVariableName("GridColumn")));
          }
          foreach (VariableNode var in hideableVars)
          {
            // Variables are keyed as "&Name" and SDT variables as "SDT:Name", while attributes use
            // the bare qualified name. A variable and an attribute that share a name therefore
            // still get different keys.
            sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.InternalName, webForm.GetVariableName("GridColumn")));
            sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleVariable"), webForm.GetVariableName("GridColumn")));
          }
          foreach (SDTVariableNode var in hideableSDTVars)
          {
            // SDT columns read their visibility from the "IsVisibleSDTVariable" key rather than
            // "IsVisibleVariable".
            sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.InternalName, webForm.GetVariableName("GridColumn")));
            sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleSDTVariable"), webForm.GetVariableName("GridColumn")));
          }
          sb.AppendLine("\t\tEndCase");
          sb.AppendLine("EndFor");
        }

        // The freeze-titles property variable is copied into the configuration only in the
        // UserCanChange mode. In other modes the stored value is left as loaded.
        if (this.FreezeColumnTitles == FreezeColumnTitlesEnum.UserCanChange)
        {
          sb.AppendLine($"&{webForm.GetVariableName("GridConfiguration")}.FreezeColumnTitles = &{GetPropertyVar(nameof(FreezeColumnTitles))}");
        }

        // save grid configuration
        sb.AppendLine(string.Format("K2BSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)", webForm.GetVariableName("GridConfiguration"), this.InternalName));
      }

      // The selected order is copied only when both the order-by control and its UI are generated.
      if (this.ShouldGenerateOrderByUserControl() && this.ShouldGenerateOrderByUI())
      {
        sb.AppendLine($"&{GetPropertyVar("SelectedOrderBy")} = &{GetPropertyVar("GridSettingsOrderedBy")}");
      }
    }

    // A column counts as hideable when it is a user control whose ViewMode is not Fixed. Variables
    // must also not be internal. Returns true if at least one of the three kinds has a hideable
    // column.
    public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
    {
      // The queries are deferred. IsEmpty below evaluates them, and the caller's foreach loops
      // evaluate them again against the current children.
      hideableAtts = from att in this.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
                     where att.IsUserControl() && att.ViewMode != ViewMode_Enum.Fixed
                     select att;
      hideableVars = from var in this.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
                     where var.IsUserControl() && !var.IsInternalVariable() && var.ViewMode != ViewMode_Enum.Fixed
                     select var;
      hideableSDTVars = from var in this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
                        where var.IsUserControl() && var.ViewMode != ViewMode_Enum.Fixed
                        select var;

      return !hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty();
    }

    internal override void LoadComboActions(StringBuilder sb)
    {
      // Every ActionGroup directly under Columns contributes its Load-event initialization text,
      // called with an empty string and null.
      foreach (IInitialize action in this.SelectElements("Columns/ActionGroup"))
      {
        sb.Append(action.Initialize(string.Empty, Event_Type.Load, null));
      }
    }

    internal override System.Collections.Generic.IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
    {
      // Keeps derived grid variables whose output the user cannot change, whose variable is an
      // SDTVariableNode or a subtype, and whose structure exists and is multirow. Null structures
      // are dropped before IsMultirow is read.
      return from IGridVariableNode gridVar in this.GridVariables
             where gridVar.HasDerivation && !gridVar.UserCanChangeOutput()
             where typeof(SDTVariableNode).IsAssignableFrom(gridVar.Variable.GetType())
             let sdt = gridVar.Variable.Structure
             where sdt != null && sdt.IsMultirow
             select gridVar;
    }

    // Each get builds a new collection from the current Variable children. Adding to or removing
    // from the result does not change the node.
    internal override Artech.Common.Collections.BaseCollection<IGridVariableNode> GridVariables
    {
      get
      {
        Artech.Common.Collections.BaseCollection<IGridVariableNode> vars = new Artech.Common.Collections.BaseCollection<IGridVariableNode>();
        foreach (VariableNode var in this.SelectElements("Columns/Variable"))
        {
          vars.Add(var);
        }
        return vars;
      }
    }

    // Built the same way as GridVariables, but from SDTVariable children under Columns.
    internal override Artech.Common.Collections.BaseCollection<IGridSDTVariableNode> GridSDTVariables
    {
      get
      {
        Artech.Common.Collections.BaseCollection<IGridSDTVariableNode> vars = new Artech.Common.Collections.BaseCollection<IGridSDTVariableNode>();
        foreach (SDTVariableNode var in this.SelectElements("Columns/SDTVariable"))
        {
          vars.Add(var);
        }
        return vars;
      }
    }

    // Built the same way as GridVariables, but from Attribute children under Columns.
    internal override Artech.Common.Collections.BaseCollection<IGridAttributeNode> GridAttributes
    {
      get
      {
        Artech.Common.Collections.BaseCollection<IGridAttributeNode> atts = new Artech.Common.Collections.BaseCollection<IGridAttributeNode>();
        foreach (AttributeNode att in this.SelectElements("Columns/Attribute"))
        {
          atts.Add(att);
        }
        return atts;
      }
    }

    // Classic forms take the ActionGroup nodes themselves alongside direct actions. Other
    // generators take the actions nested inside groups instead. For a group holding two actions,
    // Classic yields one entry for the group, while the others yield the two actions.
    internal override Artech.Common.Collections.BaseCollection<IInitialize> InGridActions
    {
      get
      {
        Artech.Common.Collections.BaseCollection<IInitialize> actions = new Artech.Common.Collections.BaseCollection<IInitialize>();

        if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
        {
          actions.AddRange(this.SelectElements("Columns/Action | Columns/ActionGroup").Cast<IInitialize>());
        }
        else { actions.AddRange(this.SelectElements("Columns/Action | Columns/ActionGroup/Action").Cast<IInitialize>()); }

        return actions;
      }
    }

    // Always true: this grid handles order selection itself.
    internal override bool HandlesOrderSelectionInGrid()
    {
      return true;
    }

    // Emits row-class code only when the columns node or the grid has conditional row or cell
    // classes.
    internal override void AppendSpecificLoadCode(StringBuilder sb)
    {
      GridColumnsNode gridcols = this.GetChildByType<GridColumnsNode>();
      if (this.HasConditionalRowOrCellClasses(gridcols))
      {
        // The conditions are tested in list order, so when several hold, the first listed class is
        // applied.
        if (this.HasConditionalRowClasses())
        {
          sb.AppendLine("Do Case");
          foreach (ConditionalThemeClass condClass in this.ConditionalRowClasses.ConditionalClasses)
          {
            // The condition text is written verbatim into the emitted Case line.
            sb.AppendLine("Case " + condClass.Condition);
            this.AppendChildConditionalClassCodeForRowClass(sb, condClass.ThemeClass.ThemeClassName);
          }
          // Rows matching no condition fall to Otherwise, which passes a null row class.
          sb.AppendLine("Otherwise");
          this.AppendChildConditionalClassCodeForRowClass(sb, null);
          sb.AppendLine("EndCase");
        }
        else
        {
          // With only cell-level conditional classes, the child code is still emitted once, with a
          // null row class.
          this.AppendChildConditionalClassCodeForRowClass(sb, null);
        }
      }
    }
  }
}
