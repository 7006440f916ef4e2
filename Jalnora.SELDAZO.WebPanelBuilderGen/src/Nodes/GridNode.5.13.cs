/*
 * Generates the procedural code for a grid node on a web form, covering saving user grid settings,
 * load-time row classes and the column, variable and action sets that shared grid generation
 * reads. The save path loads the stored grid configuration, rewrites each hideable column's
 * visibility flag and the freeze-titles flag, and saves the configuration again. Column queries
 * all start from the single GridColumnsNode child. Collections are rebuilt on every property read,
 * so callers never share an instance.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Jalnora.Common.Collections;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Entities;
    using Jalnora.SELDAZO.Common.Interop;
    using Jalnora.SELDAZO.Common.RuleUtils;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
    using Jalnora.SELDAZO.WebPanelBuilderGen.GeneratorTable;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
    using Jalnora.SELDAZO.WebPanelBuilderGen.StateMgmt;
    
    // Each generated name comes from substituting the node's internal name into {InternalName}.
    // For a grid named Orders, GridOrder becomes the variable GridOrder_Orders and OrderByUCClick
    // handles ExtendedGridUC_Orders.OrderByChanged.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name",
    CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    // Order by
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    // Freeze/Unfreeze Titles
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}")]
    // Apply configuration
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    // Activate
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    // Switch view
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    // Export to excel.
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}")]
    // Import from CSV
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}")]
    // Export to CSV
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}")]
    // Select Columns
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}")]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}")]
    public class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IVariablesGenerator, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Base save code is appended first, and the grid-specific statements follow it in the same
        // builder.
        protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {
            base.AppendSpecificSaveSettingsCode(sb);
            if (this.ShouldGenerateGridConfiguration())
            {
                // The root element must be a WebFormNode; otherwise webForm is null and the first
                // GetPropertyValueString call below throws a NullReferenceException.
                WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
                if (this.ShouldGenerateAllowRuntimeColumnSelection())
                {
                    // Available columns are loaded before the configuration so that the emitted
                    // loop below sees the current column list.
                    sb.Append("Do ");
                    sb.AppendLine(this.GetMethodName("LoadAvailableColumns"));
                }
                // Argument {1} is ModelName and {0} is the configuration variable. With GridConfig
                // and Orders this emits SELDAZOLoadGridConfiguration.Call(&Pgmname, !"Orders",
                // &GridConfig).
                sb.AppendLine(string.Format("SELDAZOLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})", webForm.GetPropertyValueString("GridConfiguration"),
                    ModelName));
                IEnumerable<AttributeNode> hideableAtts;
                IEnumerable<VariableNode> hideableVars;
                IEnumerable<SDTVariableNode> hideableSDTVars;
                // Because of short-circuiting, the hideable sets are computed only when runtime
                // column selection is allowed, and they are read only inside this branch.
                if (GetAllowRuntimeColumnSelectionValue() && this.ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
                {
                    // The emitted loop walks the loaded configuration's GridColumns, with the
                    // form's GridColumn variable as the loop item.
                    sb.AppendLine(string.Format("For &{0} In &{1}", webForm.GetPropertyValueString("GridColumn"), 
                        webForm.GetPropertyValueString("GridConfiguration") + ".GridColumns"));
                    sb.AppendLine("\tDo Case");
                    foreach (AttributeNode att in hideableAtts)
                    {
                        // Attributes are matched by their bare expression. Each case copies the
                        // column's IsVisibleVariable into ShowAttribute, which records the current
                        // visibility in the saved configuration.
                        sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.Expression, webForm.GetPropertyValueString("GridColumn")));
                        sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetPropertyValueString("IsVisibleVariable"), webForm.GetPropertyValueString("GridColumn")));
                    }
                    foreach (VariableNode var in hideableVars)
                    {
                        // Variables are matched with a leading ampersand, so a variable Total
                        // matches AttributeName "&Total".
                        sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.Expression, webForm.GetPropertyValueString("GridColumn")));
                        sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetPropertyValueString("IsVisibleVariable"), webForm.GetPropertyValueString("GridColumn")));
                    }
                    foreach (SDTVariableNode var in hideableSDTVars)
                    {
                        // SDT columns are matched with an SDT: prefix and read
                        // IsVisibleSDTVariable rather than IsVisibleVariable.
                        sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.Expression, webForm.GetPropertyValueString("GridColumn")));
                        sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetPropertyValueString("IsVisibleSDTVariable"), webForm.GetPropertyValueString("GridColumn")));
                    }
                    sb.AppendLine("\t\tEndCase");
                    sb.AppendLine("EndFor");
                }
                // The freeze flag is written into the configuration only in device-adaptive mode,
                // because only that mode has a FreezeColumnTitles variable to copy from.
                if (this.FreezeColumnTitlesControlBehavior == FreezeColumnTitlesEnum.DeviceAdaptive)
                {
                    sb.AppendLine(string.Format("&{0}.FreezeColumnTitles = &{1}", webForm.GetPropertyValueString("GridConfiguration"), this.GetVariableName("FreezeColumnTitles")));
                }
                // Saving after the edits persists the loaded configuration together with the
                // visibility and freeze changes.
                sb.AppendLine(string.Format("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)", webForm.GetPropertyValueString("GridConfiguration"), 
                    ModelName));
            }
            // This copy is emitted even when no grid configuration code is generated, as long as
            // the order-by control and order-by UI are both enabled.
            if (this.ShouldGenerateOrderByUserControl() && this.ShouldGenerateOrderByUI())
            {
                sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableName("SelectedOrderBy"), this.GetVariableName("GridSettingsOrderedBy")));
            }
        }

        // Returns true when at least one column of any kind can be hidden. Each out value is a
        // deferred Where query over the columns child and is re-evaluated whenever it is
        // enumerated. Variables that auto-generate their own IsVisible variable are excluded, so
        // no case is emitted for them.
        public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
        {
            hideableAtts = base.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => AttributeIsHideable(att) && att.CanHaveIsVisible);
            hideableVars = base.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => VariableIsHideable(var) && !var.AutoGenerateIsVisibleVariable && var.CanHaveIsVisible);
            hideableSDTVars = base.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => SDTVariableIsHideable(var) && var.CanHaveIsVisible);
            // The SDT set is checked only when both the attribute set and the variable set are
            // empty.
            if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty())
                return true;
            return !hideableSDTVars.IsEmpty();
        }       
        // Appends the load-event initialization text of every action group under Columns. Each
        // group gets an empty string as its first argument.
        internal override void LoadComboActions(StringBuilder sb)
        {
            // Only groups that implement IInitialize pass the filter, so a group without it
            // contributes nothing.
            IEnumerable<ActionGroupNode> enumerable = from c in base.SelectElements<ActionGroupNode>("Columns/ActionGroup")
                                                      where c is IInitialize
                                                      select (ActionGroupNode)((IInitialize)c);
            foreach (IInitialize init in enumerable)
            {
                sb.Append(init.Initialize(string.Empty, Event_Type.Load));
            }
        }
        // This is an iterator, so nothing is evaluated until enumeration. It yields only SDT
        // columns whose CanHaveSDTIsMultiRow is true.
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (var c in base.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>())
            {
                if (c.CanHaveSDTIsMultiRow)
                {
                    yield return c;
                }
            }
        }
        // A new collection is built on each get, so additions made by a caller are not seen by
        // later reads.
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                var baseCollection = new BaseCollection<IGridVariableNode>();
                // Null results from the selection are skipped, so only real variable nodes are
                // added.
                foreach (VariableNode varNode in from c in base.SelectElements<VariableNode>("Columns/Variable")
                                                 where c != null
                                                 select c)
                {
                    baseCollection.Add(varNode);
                }
                return baseCollection;
            }
        }
        // Built fresh on each read from the SDTVariable children of Columns. Unlike GridVariables,
        // no null filter is applied.
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                var baseCollection = new BaseCollection<IGridSDTVariableNode>();
                foreach (SDTVariableNode varNode in base.SelectElements<SDTVariableNode>("Columns/SDTVariable"))
                {
                    baseCollection.Add(varNode);
                }
                return baseCollection;
            }
        }
        // Built fresh on each read from the Attribute children of Columns, in selection order.
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                var baseCollection = new BaseCollection<IGridAttributeNode>();
                foreach (AttributeNode attrNode in base.SelectElements<AttributeNode>("Columns/Attribute"))
                {
                    baseCollection.Add(attrNode);
                }
                return baseCollection;
            }
        }

        // Returns the actions that are initialized inside the grid. Which action-group entries are
        // included depends on the form's generator.
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                var baseCollection = new BaseCollection<IInitialize>();
                // With TransactionDevicesCombined3, action groups are included as whole elements.
                // Otherwise only the actions nested inside groups are selected, together with
                // direct actions.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.TransactionDevicesCombined3)
                {
                    baseCollection.AddRange(base.SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup"));
                }
                else
                {
                    baseCollection.AddRange(base.SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup/Action"));
                }
                return baseCollection;
            }
        }

        // Always true: this grid handles order selection itself.
        internal override bool HandlesOrderSelectionInGrid()
        {
            return true;
        }

        // Emits conditional class code only when the columns or rows define conditional classes.
        // Otherwise nothing is appended.
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            GridColumnsNode gridColumns = this.GetChildByType<GridColumnsNode>();
            if(this.HasConditionalRowOrCellClasses(gridColumns))
            {
                // With row conditions, a Do Case block is emitted with one case per condition in
                // collection order, followed by an Otherwise branch. For two conditions c1 and c2
                // the emitted lines are Do Case, Case c1, child code, Case c2, child code,
                // Otherwise, default child code, EndCase.
                if(this.HasConditionalRowClasses())
                {
                    sb.AppendLine("Do Case");
                    foreach (ConditionalThemeClass cond in this.ConditionalRowClasses.ConditionalClasses)
                    {
                        sb.AppendLine("Case " + cond.Condition);
                        this.AppendChildConditionalClassCodeForRowClass(sb, cond.CondClass);
                    }
                    sb.AppendLine("Otherwise");
                    // The Otherwise branch uses the call without a row class, which applies when
                    // no condition matches.
                    this.AppendChildConditionalClassCodeForRowClass(sb);
                    sb.AppendLine("EndCase");
                }
                else
                {
                    // With only cell conditions, the child class code is still appended, but
                    // without any row class.
                    this.AppendChildConditionalClassCodeForRowClass(sb);
                }
            }
        }
    }
}
