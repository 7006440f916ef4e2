/*
 * Builds the generated source text for a grid node in a web form designer, appending it to
 * StringBuilders passed in by the base grid class. The class attributes declare the controls,
 * variables and methods the grid needs, each named from a template containing {InternalName}. When
 * settings are saved, the emitted code loads the grid configuration, copies each hideable column's
 * visibility flag into it, optionally stores the freeze-titles choice, and saves it again. The
 * property getters gather attributes, variables, SDT variables and actions from the elements under
 * "Columns". On load, the emitted code selects conditional row classes through a Do Case block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Common.Collections;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // ExtendedGridUC and OrderByUC use the same name template, "ExtendedGridUC_{InternalName}".
    // The OrderByUCClick and ColumnOrderChanged handlers are bound to the OrderByChanged and
    // ColumnOrderChanged events of that name.
    [ControlDef("SelectColumns", ControlType_Enum.HyperLinkControl, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
    [MethodDef("SwitchToGridView", MethodType_Enum.ReferenceExpressionControlClick, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.HyperLinkControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.ReferenceExpressionControlClick, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.HyperLinkControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.ReferenceExpressionControlClick, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("ExportControl", ControlType_Enum.HyperLinkControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.HyperLinkControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.HyperLinkControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.HyperLinkControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.HyperLinkControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.SubroutineControl, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.SubroutineControl, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.SubroutineControl, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.ReferenceExpressionControlClick, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.SubroutineControl, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.ReferenceExpressionControlClick, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.ReferenceExpressionControlClick, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.ReferenceExpressionControlClick, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.ReferenceExpressionControlClick, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        #region Methods

        // Appends two optional blocks after the base class's output: a grid configuration
        // load/update/save sequence, and a copy of the current ordering into the SelectedOrderBy
        // variable.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {
            // The base output comes first, so the grid-specific lines below run after whatever the
            // base save code sets up.
            base.AppendSpecificSaveSettingsCode(sb);

            if (ShouldGenerateGridConfiguration())
            {
                // The grandparent is expected to be the WebFormNode that owns the
                // GridConfiguration and GridColumn variables. The as-cast yields null for any
                // other node type, and the GetVariableName calls below depend on it.
                WebFormNode formNode = this.ParentNode.ParentNode as WebFormNode;

                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    // The LoadAvailableColumns subroutine call is emitted before the configuration
                    // load, and only when runtime column selection may be generated.
                    sb.AppendLine("Do " + this.GetMethodName("LoadAvailableColumns"));
                }
                // Placeholder {1} is the bare internal name, and {0} is the form's variable. If
                // the grid is "Grid1" and the variable name is "Cfg", the line is
                // K2BLoadGridConfiguration.Call(&Pgmname, !"Grid1", &Cfg).
                sb.AppendLine(String.Format("K2BLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})", formNode.GetVariableName("GridConfiguration"), this.InternalName));

                IEnumerable<AttributeNode> hideableAtts;
                IEnumerable<VariableNode> hideableVars;
                IEnumerable<SDTVariableNode> hideableSDTVars;
                // Because && short-circuits, the hideable-column queries are only built when
                // runtime column selection is allowed. The out values are read only inside this
                // branch.
                if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
                {
                    // The emitted loop visits every column stored in the loaded configuration and
                    // uses one Case per hideable column to copy that column's visibility variable
                    // into ShowAttribute.
                    sb.AppendLine(String.Format("For &{0} In &{1}", formNode.GetVariableName("GridColumn"), formNode.GetVariableName("GridConfiguration") + ".GridColumns"));
                    sb.AppendLine("\tDo Case");

                    foreach (AttributeNode att in hideableAtts)
                    {
                        // Attributes are matched by their bare internal name. With GridColumn
                        // named "Col", an attribute "CustomerName" gives: Case &Col.AttributeName
                        // = !"CustomerName".
                        sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.InternalName, formNode.GetVariableName("GridColumn")));
                        sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetVariableName("IsVisibleVariable"), formNode.GetVariableName("GridColumn")));
                    }

                    foreach (VariableNode var in hideableVars)
                    {
                        // Variables are matched with a leading ampersand, so a variable "Total" is
                        // matched against the stored name "&Total".
                        sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.InternalName, formNode.GetVariableName("GridColumn")));
                        sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleVariable"), formNode.GetVariableName("GridColumn")));
                    }

                    foreach (SDTVariableNode var in hideableSDTVars)
                    {
                        // SDT variables are matched with an "SDT:" prefix, so "Items" is matched
                        // against "SDT:Items". These columns take their flag from
                        // IsVisibleSDTVariable rather than IsVisibleVariable.
                        sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.InternalName, formNode.GetVariableName("GridColumn")));
                        sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleSDTVariable"), formNode.GetVariableName("GridColumn")));
                    }

                    sb.AppendLine("\t\tEndCase");
                    sb.AppendLine("EndFor");
                }

                // The runtime FreezeColumnTitles variable is written into the configuration only
                // when the user decides. For other enum values, nothing is emitted here.
                if (this.FreezeColumnTitles == FreezeColumnTitlesEnum.UserDecision)
                {
                    sb.AppendLine("&" + formNode.GetVariableName("GridConfiguration") + ".FreezeColumnTitles = &" + this.GetRuntimeVariableName("FreezeColumnTitles"));
                }
                // The save call receives the same program name and grid name as the load call, so
                // it writes back the configuration read earlier.
                sb.AppendLine(String.Format("K2BSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)", formNode.GetVariableName("GridConfiguration"), this.InternalName));
            }

            // The order is only copied when both the order-by user control and the order-by UI are
            // generated.
            if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
            {
                sb.AppendLine("&" + this.GetRuntimeVariableName("SelectedOrderBy") + " = &" + this.GetRuntimeVariableName("GridSettingsOrderedBy"));
            }
        }

        // Builds three filtered queries over the grid's columns node and reports whether any of
        // them yields an element. The queries are deferred LINQ, so the caller enumerates them
        // again and sees the columns as they are at that time.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
        {
            // An attribute qualifies when it is visible and allows hiding.
            var atts = from att in GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
                       where att.IsVisible && att.AllowHide
                       select att;
            // Key variables are excluded even if they are visible and hideable. This condition
            // applies only to plain variables, not to attributes or SDT variables.
            var vars = from var in GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
                       where var.IsVisible && !var.IsKey && var.AllowHide
                       select var;
            var sdtVars = from var in GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
                          where var.IsVisible && var.AllowHide
                          select var;

            hideableAtts = atts;
            hideableVars = vars;
            hideableSDTVars = sdtVars;
            // Returns true when at least one of the three sets is non-empty. If all three are
            // empty, no column loop is emitted.
            return !atts.IsEmpty() || !vars.IsEmpty() || !sdtVars.IsEmpty();

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void LoadComboActions(StringBuilder sb)
        {
            // Each ActionGroup under Columns is initialized for the Load event with an empty
            // string and two null arguments. The text each group returns is appended in document
            // order.
            foreach (IInitialize actionGroup in SelectElements("Columns/ActionGroup").Cast<IInitialize>())
            {
                sb.Append(actionGroup.Initialize(String.Empty, Event_Type.Load, null, null));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            // OfType silently drops any element on the ColumnsVariable path that does not
            // implement IGridVariableNode.
            return SelectElements(KnownVariablePaths.ColumnsVariable).OfType<IGridVariableNode>();
        }

        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A new collection is built on every get, so changes a caller makes to it do not
                // affect the node's children.
                BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();
                foreach (VariableNode variable in SelectElements("Columns/Variable"))
                {
                    // The explicit cast throws InvalidCastException if a selected Variable element
                    // does not implement IGridVariableNode.
                    gridVariables.Add((IGridVariableNode)variable);
                }

                return gridVariables;
            }
        }

        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();
                foreach (SDTVariableNode sdtVariable in SelectElements("Columns/SDTVariable"))
                {
                    // The explicit cast throws InvalidCastException if a selected SDTVariable
                    // element does not implement IGridSDTVariableNode.
                    gridSDTVariables.Add((IGridSDTVariableNode)sdtVariable);
                }
                return gridSDTVariables;
            }
        }

        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();
                foreach (AttributeNode attribute in SelectElements("Columns/Attribute"))
                {
                    // The explicit cast throws InvalidCastException if a selected Attribute
                    // element does not implement IGridAttributeNode.
                    gridAttributes.Add((IGridAttributeNode)attribute);
                }
                return gridAttributes;
            }
        }

        internal override BaseCollection<IInitialize> InGridActions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
                // The choice depends on the root form's generator. With the GeneXus generator,
                // ActionGroup nodes are returned as whole units. Otherwise, the Action children
                // inside each group are listed individually alongside the direct actions.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus)
                {
                    actions.AddRange(SelectElements("Columns/Action | Columns/ActionGroup").Cast<IInitialize>());
                }
                else
                {
                    actions.AddRange(SelectElements("Columns/Action | Columns/ActionGroup/Action").Cast<IInitialize>());
                }
                return actions;
            }
        }

        // Always reports that this grid handles order selection itself.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool HandlesOrderSelectionInGrid()
        {
            return true;
        }

        // Emits row-class selection code only when the grid or its columns carry conditional row
        // or cell classes.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            GridColumnsNode gridColumns = GetChildByType<GridColumnsNode>();
            if (HasConditionalRowOrCellClasses(gridColumns))
            {
                // Each conditional row class becomes one Case, with its condition text written
                // verbatim. The Otherwise branch passes null as the class, so rows matching no
                // condition still get the child code.
                if (HasConditionalRowClasses())
                {
                    sb.AppendLine("Do Case");
                    foreach (Jalnora.SELDAZO.Common.Types.ConditionalThemeClass condClass in this.ConditionalRowClasses.ConditionalClasses)
                    {
                        sb.AppendLine("Case " + condClass.Condition);
                        this.AppendChildConditionalClassCodeForRowClass(sb, (string)condClass.ThemeClass);
                    }
                    sb.AppendLine("Otherwise");
                    AppendChildConditionalClassCodeForRowClass(sb, null);
                    sb.AppendLine("EndCase");
                }
                else
                {
                    // When only cell classes exist, no Do Case is emitted, and the child code is
                    // generated once with a null row class.
                    AppendChildConditionalClassCodeForRowClass(sb, null);
                }
            }
        }
        #endregion
    }
}
