/*
 * Builds the variable definitions a web panel form needs from this node's design tree, as a lazy
 * sequence of FormVariable pairs. Each pair joins a fresh Variable, attached to the panel's
 * variable collection and typed either by name through VariableTypeHelper or directly with an
 * eDBType, to a key that matches the first argument of one of the class's VariableDef attributes.
 * Window, Message, TrnContext, TrnContextAtt, HttpRequest, ActivityList and ActivityListItem are
 * emitted on every enumeration. The rest depend on queries over the node tree: grids, filters,
 * conditional confirm, multiple selection, runtime column selection, semantic date ranges and
 * wizard membership. Because the method is an iterator, every enumeration re-runs those queries
 * and builds new Variable objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  /// <summary>
  /// Nodo 'WebForm'.
  /// </summary>
  [NodeDefinition(
    "WebForm",
    false,
    "LanviRa.Resources.Icons, WebPanel",
    typeof(LanviRa.Resources.Icons),
    InternalNameVisible=false,
    CaptionProperties="Title"
    )]
  [ControlDef("Section_CondConf_Dialog", ControlType_Enum.NotSpecified, ControlVisibilityType_Enum.NotSpecified, "Section_CondConf_Dialog", true)] 
  [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.NotSpecified, ControlVisibilityType_Enum.NotSpecified, "Section_CondConf_Dialog_Inner", true)]
  [ControlDef("ButtonConfirmYes", ControlType_Enum.NotSpecified, ControlVisibilityType_Enum.NotSpecified, "I_ButtonConfirmYes", true)]
  [ControlDef("ButtonConfirmNo", ControlType_Enum.NotSpecified, ControlVisibilityType_Enum.NotSpecified, "I_ButtonConfirmNo", true)]
  [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.NotSpecified, ControlVisibilityType_Enum.NotSpecified, "Confirm_Hidden_ActionsTable", true)]
  [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.NotSpecified, ControlVisibilityType_Enum.NotSpecified, "Table_LineSeparator_ContextHelp_Container", true)]
  [ControlDef("ContextHelpUserControl", ControlType_Enum.NotSpecified, ControlVisibilityType_Enum.NotSpecified, "ContextHelpUserControl", true)]
  [MethodDef("ConfirmNo", MethodType_Enum.AutoGenerate, MethodVisibilityType_Enum.NotSpecified, "'ConfirmNo'", true)]
  [MethodDef("ConfirmYes", MethodType_Enum.AutoGenerate, MethodVisibilityType_Enum.NotSpecified, "'ConfirmYes'", true)]
  [MethodDef("StartPage",MethodType_Enum.GenerateUser, MethodVisibilityType_Enum.GeneratePublic, "'U_StartPage'", false)]
  [MethodDef("RefreshPage",MethodType_Enum.GenerateUser, MethodVisibilityType_Enum.GeneratePublic, "'U_RefreshPage'", false)]
  [ControlDef("TableConditionalConfirm", ControlType_Enum.NotSpecified, ControlVisibilityType_Enum.NotSpecified, "TableConditionalConfirm", true)]
  [ControlDef("LineSeparatorUserControl", ControlType_Enum.NotSpecified, ControlVisibilityType_Enum.NotSpecified, "LineSeparatorUserControl", true)]
  [MethodDef("GlobalWizardConfirm",MethodType_Enum.AutoGenerate, MethodVisibilityType_Enum.NotSpecified, "GlobalEvents.K2B_WizardConfirm", true)]
  [MethodDef("UserWizardConfirm",MethodType_Enum.GenerateUser, MethodVisibilityType_Enum.GeneratePublic, "'U_WizardConfirm'", true)]
  [VariableDef("Window", VariableVisibilityType_Enum.GenerateObject, "Window", false)]
  [VariableDef("Message", VariableVisibilityType_Enum.GenerateObject, "Message", false)]
  [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.NotSpecified, "MultiRowCurrentIndex", true)]
  [VariableDef("InCollection", VariableVisibilityType_Enum.NotSpecified, "InCollection", true)]
  [VariableDef("TrnContext", VariableVisibilityType_Enum.GenerateObject, "TrnContext", false)]
  [VariableDef("GridState", VariableVisibilityType_Enum.NotSpecified, "GridState", true)]
  [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.GenerateObject, "GridStateFilterValue", true)]
  [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.GenerateObject, "TrnContextAtt", false)]
  [VariableDef("GridStateKey", VariableVisibilityType_Enum.GenerateObject, "GridStateKey", true)]
  [VariableDef("HttpRequest", VariableVisibilityType_Enum.GenerateObject, "HttpRequest", false)]
  [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.GenerateObject, "ConfirmationRequired", true)]
  [VariableDef("ActivityListItem", VariableVisibilityType_Enum.NotSpecified, "ActivityListItem", true)]
  [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.GenerateObject, "ConfirmMessage", true)]
  [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.NotSpecified, "ConfirmationSubId", true)]
  [VariableDef("ActivityList", VariableVisibilityType_Enum.NotSpecified, "ActivityList", true)]
  [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.NotSpecified, "LineSeparatorControlsList", true)]
  [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.GenerateObject, "LineSeparatorControlsListItem", true)]
  [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.NotSpecified, "ControlsList", true)]
  [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.GenerateObject, "ControlsListItem", true)]
  [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.GenerateObject, "ServerDateVariable", true)]
  [VariableDef("GridColumn", VariableVisibilityType_Enum.GenerateObject, "GridColumn", true)]
  [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.GenerateObject, "K2BFilterValuesSDT_{InternalName}", true)]
  [VariableDef("ColumnTitle", VariableVisibilityType_Enum.GenerateObject, "ColumnTitle", true)]
  [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.GenerateObject, "GridColumnSelectedByDefault", true)]
  [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.GenerateObject, "K2BFilterValuesSDTItem_{InternalName}", true)]
  [MethodDef("Refresh", MethodType_Enum.AutoGenerate, MethodVisibilityType_Enum.OverrideApi, "Refresh",false)]
  [MethodDef("OpenPage",MethodType_Enum.GenerateUser, MethodVisibilityType_Enum.GeneratePublic, "'U_OpenPage'", false)]
  [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.GenerateObject, "MultipleFilterItem_{InternalName}", true)]
  [MethodDef("Start", MethodType_Enum.AutoGenerate, MethodVisibilityType_Enum.OverrideApi, "Start",false)]
  [VariableDef("AttributeName", VariableVisibilityType_Enum.GenerateObject, "AttributeName", true)]
  [VariableDef("StepCompleted", VariableVisibilityType_Enum.GenerateObject, "WizardStepCompleted", true)]
  [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.GenerateObject, "WizardMainSDT", true)]
  [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.GenerateObject, "ServerNowVariable", true)]
  [VariableDef("WizardData", VariableVisibilityType_Enum.GenerateObject, "WizardData", true)]  
  [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.GenerateObject, "WizardItemInCollection", true)]
  [VariableDef("GridColumns", VariableVisibilityType_Enum.GenerateObject, "GridColumns", true)]
  [VariableDef("CurrentColumn", VariableVisibilityType_Enum.GenerateObject, "CurrentColumn", true)]
  [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.GenerateObject, "WizardItemIndex", true)]  
  [VariableDef("FoundColumn", VariableVisibilityType_Enum.GenerateObject, "FoundColumn", true)]
  public partial class WebFormNode : BaseDesignerRootNode,
                             IVariablesGenerator, 
                             IMethodsGenerator, 
                             IWebFormGenerator,
                             IRulesGenerator,
                             Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
                             INodeGetDefaultValue,
                             IAbstractWebFormGenerator,
                             ISelectWebFormGenerator,
                             INodeIsVisibleProperty,
                             ILanviRaPreview,
                             Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor,
                             IDynamicVariablesGenerator
  {
    #region IDynamicVariablesGenerator
    
    // Iterator that yields variables in a fixed order, so callers see the unconditional ones
    // interleaved with the conditional groups. No code runs until the first MoveNext, so failures
    // surface during enumeration, not at the call.
    IEnumerable<FormVariable> IDynamicVariablesGenerator.GetVariables(VariablesPart varsPart)
    {
      // Precondition: the part must belong to a WebPanel. Otherwise the cast yields null and the
      // first Variable construction below dereferences it during enumeration.
      WebPanel webPanel = varsPart.KBObject as WebPanel;

      //  Window
      Variable v = new Variable(webPanel.Variables);
      // The type is resolved by name against the panel's model. The key "Window" passed to
      // FormVariable pairs it with the VariableDef of the same name.
      VariableTypeHelper.SetType(webPanel.Model, "Window", v);
      yield return new FormVariable(v, "Window");

      v = new Variable(webPanel.Variables);
      // Unlike the others, Message gets an external type: namespace "GeneXus.Common.Messages",
      // type "Message", looked up in this node's design model rather than the panel's model.
      VariableTypeHelper.SetExternalType(v, this.Model.GetDesignModel(), "GeneXus.Common.Messages", "Message");
      yield return new FormVariable(v, "Message");

      v = new Variable(webPanel.Variables);
      // Transaction context variable. It is emitted unconditionally, as is its Attribute level
      // below.
      VariableTypeHelper.SetType(webPanel.Model, "K2BTrnContext", v);
      yield return new FormVariable(v, "TrnContext");

      v = new Variable(webPanel.Variables);
      // A dotted name addresses a nested level of the named type. Here it is the Attribute item
      // inside K2BTrnContext.
      VariableTypeHelper.SetType(webPanel.Model, "K2BTrnContext.Attribute", v);
      yield return new FormVariable(v, "TrnContextAtt");

      // Contextual help lists are only considered when the Abstract web form generator is
      // selected. Other generators never get these two variables.
      if (this.WebFormGenerator == WebFormGenerators_Enum.Abstract)
      {
        // The format call builds the query //Variable[@ContextualHelpValue!=""], selecting
        // Variable nodes anywhere below this one whose contextual help value is set. The next line
        // does the same for SDTVariable nodes.
        IBaseCollection<BaseDesignerNode> helpVariables = this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
        IBaseCollection<BaseDesignerNode> helpSDTVariables = this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
        // Counts from both queries are summed. For example, 0 plain and 2 SDT variables with help
        // give 2, and the pair below is still emitted only once.
        if (helpVariables.Count + helpSDTVariables.Count > 0)
        {
          v = new Variable(webPanel.Variables);
          VariableTypeHelper.SetType(webPanel.Model, "K2BControlsList", v);
          // The VariableDef for this key maps it to the name "ControlsList", and the item key maps
          // to "ControlsListItem". So the key and the generated name differ here.
          yield return new FormVariable(v, "ContextualHelpControlsList");

          v = new Variable(webPanel.Variables);
          VariableTypeHelper.SetType(webPanel.Model, "K2BControlsList.ControlsListItem", v);
          yield return new FormVariable(v, "ContextualHelpControlsListItem");
        }
      }

      //line separator
      if (this.ShouldGenerateLineSeparatorUserControl())
      {
        // The line separator list and its item type are added together, only when
        // ShouldGenerateLineSeparatorUserControl reports true.
        v = new Variable(webPanel.Variables);
        VariableTypeHelper.SetType(webPanel.Model, "K2BLineSeparatorControlList", v);
        yield return new FormVariable(v, "LineSeparatorControlsList");

        v = new Variable(webPanel.Variables);
        VariableTypeHelper.SetType(webPanel.Model, "K2BLineSeparatorControlList.K2BLineSeparatorControlListItem", v);
        yield return new FormVariable(v, "LineSeparatorControlsListItem");
      }

      // HttpRequest is always emitted, regardless of the panel's contents.
      v = new Variable(webPanel.Variables);
      VariableTypeHelper.SetType(webPanel.Model, "HttpRequest", v);
      yield return new FormVariable(v, "HttpRequest");

      #region K2BGridState

      // SelectGrids is queried again for each condition in this method. The grid state trio is
      // emitted if any single grid saves its state.
      if (this.SelectGrids().Any(g => g.SaveGridState))
      {
        v = new Variable(webPanel.Variables);
        // The state key is a plain long varchar, not an SDT type.
        v.Type = eDBType.LONGVARCHAR;
        yield return new FormVariable(v, "GridStateKey");

        v = new Variable(webPanel.Variables);
        VariableTypeHelper.SetType(webPanel.Model, "K2BGridState", v);
        yield return new FormVariable(v, "GridState");

        v = new Variable(webPanel.Variables);
        VariableTypeHelper.SetType(webPanel.Model, "K2BGridState.FilterValue", v);
        yield return new FormVariable(v, "GridStateFilterValue");
      }

      #endregion

      // The multi-row index is needed once any grid is multi-row. One INT variable serves all such
      // grids.
      if (this.SelectGrids().Any(g => g.IsMultiRow))
      {
        v = new Variable(webPanel.Variables);
        v.Type = eDBType.INT;
        yield return new FormVariable(v, "MultiRowCurrentIndex");
      }

      #region K2BFilterValuesSDT

      // The filter values SDT and its item are emitted once when any grid has filters. Their
      // VariableDef names carry an {InternalName} placeholder.
      if (this.SelectGrids().Any(g => g.HasFilters))
      {
        v = new Variable(webPanel.Variables);
        VariableTypeHelper.SetType(webPanel.Model, "K2BFilterValuesSDT", v);
        yield return new FormVariable(v, "K2BFilterValuesSDT");

        v = new Variable(webPanel.Variables);
        VariableTypeHelper.SetType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", v);
        yield return new FormVariable(v, "K2BFilterValuesSDTItem");

        // This is checked independently across all grids, not only those that have filters. The
        // multiple-values item is added whenever some grid reports multiple-value filters and the
        // outer filter check passed.
        if (this.SelectGrids().Any(g => g.HasMultipleValueFilters))
        {
          v = new Variable(webPanel.Variables);
          VariableTypeHelper.SetType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", v);
          yield return new FormVariable(v, "MultipleFilterItem");
        }
      }

      #endregion

      //Activity
      v = new Variable(webPanel.Variables);
      // The activity list and its item level are emitted on every enumeration.
      VariableTypeHelper.SetType(webPanel.Model, "K2BActivityList", v);
      yield return new FormVariable(v, "ActivityList");

      v = new Variable(webPanel.Variables);
      VariableTypeHelper.SetType(webPanel.Model, "K2BActivityList.K2BActivityListItem", v);
      yield return new FormVariable(v, "ActivityListItem");

      // Conditional confirm needs three variables: the message text, a flag saying whether
      // confirmation is required, and a sub-identifier.
      if (this.HasConditionalConfirm())
      {
        v = new Variable(webPanel.Variables);
        v.Type = eDBType.VARCHAR;
        yield return new FormVariable(v, "ConfirmMessage");

        v = new Variable(webPanel.Variables);
        v.Type = eDBType.Boolean;
        yield return new FormVariable(v, "ConfirmationRequired");

        v = new Variable(webPanel.Variables);
        v.Type = eDBType.VARCHAR;
        yield return new FormVariable(v, "ConfirmationSubId");
      }

      // A MultipleSelection element anywhere below this node adds the Boolean InCollection
      // variable.
      if (this.SelectElement("//MultipleSelection") != null)
      {
        v = new Variable(webPanel.Variables);
        v.Type = eDBType.Boolean;
        yield return new FormVariable(v, "InCollection");
      }

      // GridColumns
      if (this.FoundGridWithRuntimeSelection())
      {
        // Runtime column selection adds the grid columns collection and its item level.
        v = new Variable(webPanel.Variables);
        VariableTypeHelper.SetType(webPanel.Model, "K2BGridColumns", v);
        yield return new FormVariable(v, "GridColumns");

        v = new Variable(webPanel.Variables);
        VariableTypeHelper.SetType(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", v);
        yield return new FormVariable(v, "GridColumn");
      }

      // ServerDateVariable
      if (this.IncludesSemanticDateRangeFilter())
      {
        // A semantic date range filter needs both the server's current date (DATE) and its current
        // timestamp (DATETIME).
        v = new Variable(webPanel.Variables);
        v.Type = eDBType.DATE;
        yield return new FormVariable(v, "ServerDateVariable");

        v = new Variable(webPanel.Variables);
        v.Type = eDBType.DATETIME;
        yield return new FormVariable(v, "ServerNowVariable");
      }

      // Wizard SDT
      if (this.IsInsideWizard())
      {
        // Wizard steps always get a varchar data holder and a Boolean step-completed flag. The
        // VariableDef maps StepCompleted to "WizardStepCompleted".
        v = new Variable(webPanel.Variables);
        v.Type = eDBType.VARCHAR;
        yield return new FormVariable(v, "WizardData");

        v = new Variable(webPanel.Variables);
        v.Type = eDBType.Boolean;
        yield return new FormVariable(v, "StepCompleted");

        // The main wizard SDT may be absent. In that case WizardMainSDT is skipped, but the
        // per-grid loop below still runs.
        SDT mainSDT = this.GetMainWizardSDT();
        if (mainSDT != null)
        {
          // This Variable is constructed from the part itself rather than from the panel's
          // Variables collection. The per-grid item variables are built the same way.
          v = new Variable(varsPart);
          VariableTypeHelper.SetSDTType(v, mainSDT);
          yield return new FormVariable(v, "WizardMainSDT");
        }

        // Both collections are filled by GetWizardSDTFields. Only selectionFields is read in this
        // method.
        BaseCollection<string> wizardSDTFields = new BaseCollection<string>();
        BaseCollection<string> selectionFields = new BaseCollection<string>();
        // Must run before the loop, because ShouldGenerateSelectionInitialization reads the
        // selectionFields collection filled here.
        this.GetWizardSDTFields(wizardSDTFields, selectionFields);

        bool hasSelectionInitialization = false;
        // One item variable is emitted per qualifying grid, named from the grid's internal name.
        // For example, two qualifying grids give two item variables, followed by one shared
        // WizardItemInCollection and one WizardItemIndex.
        foreach (BaseGridNode grid in this.SelectGrids())
        {
          if (this.ShouldGenerateSelectionInitialization(grid, selectionFields))
          {
            hasSelectionInitialization = true;
            string itemName = this.GetWizardSDTItemInternalName(grid.InternalName);
            v = new Variable(varsPart);
            // The variable is typed as the SDT level that GetSDTLevelDefinition finds in the main
            // SDT for this grid's internal name.
            VariableTypeHelper.SetSDTLevelType(v, mainSDT, this.GetSDTLevelDefinition(mainSDT, grid.InternalName));
            yield return new FormVariable(v, itemName);
          }
        }

        // The flag makes the shared helpers appear once, after all item variables, however many
        // grids qualified.
        if (hasSelectionInitialization)
        {
          v = new Variable(webPanel.Variables);
          v.Type = eDBType.Boolean;
          yield return new FormVariable(v, "WizardItemInCollection");

          v = new Variable(webPanel.Variables);
          // INT index shared by all qualifying grids, paired with the Boolean membership flag
          // above.
          v.Type = eDBType.INT;
          yield return new FormVariable(v, "WizardItemIndex");
        }
      }
    }
    #endregion IDynamicVariablesGenerator
  }
}
