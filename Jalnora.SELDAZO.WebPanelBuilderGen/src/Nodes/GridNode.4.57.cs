/*
 * GridNode is a designer node for a grid control; it writes generated code into StringBuilders and
 * supplies column lists and form variables to the generator. The class attributes declare the
 * controls, variables and methods it owns, each named from InternalName. Column lists come either
 * from the GridColumnsNode child or from SelectElements paths under "Columns". Load code wraps
 * per-column conditional class code in a Do Case over the row classes, while refresh code emits
 * the same per-column code once with no row class. GetVariables adds extra form variables
 * depending on the types of the SDT columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Tags;
using System.Runtime.CompilerServices;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Represents a grid control node.
    /// </summary>
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("SelectColumns", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Protected, "SELDAZOSelectColumns{InternalName}", false)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
    [ControlDef("OrderByUC", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Protected, "OrderByUC_{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected , "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {
        // Returns deferred LINQ queries, so the filters run only when the caller enumerates them
        // and reflect the columns present at that time: attributes must be real and visible,
        // variables real, visible and not multi-row, and SDT variables visible and of SDT kind.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
        {
            hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where((att) => att.IsRealAttribute && !att.Invisible);
            hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where((var) => var.IsRealVariable && !var.Invisible && !var.IsMultiRow);
            hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where((var) => var.IsSDT && !var.Invisible);
        }

        // Every Combo under Columns is initialized for the Load event with an empty first argument
        // and null context, and the results are appended in the order SelectElements yields them.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize action in SelectElements("Columns/Combo"))
            {
                sb.Append(action.Initialize(String.Empty, Event_Type.Load, null));
            }
        }

        // Iterator, so nothing is evaluated until enumeration; only SDT columns whose type is a
        // Collection are yielded.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (SDTVariableNode var in GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>())
                if (var.IsSDT && var.IsOfType("Collection"))
                    yield return var;
        }

        // A new collection is built on each access; an element under Columns/Variable that is not
        // a VariableNode would throw InvalidCastException in the foreach cast.
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IGridVariableNode> list = new BaseCollection<IGridVariableNode>();
                foreach (VariableNode node in SelectElements("Columns/Variable"))
                {
                    list.Add(node);
                }
                return list;
            }
        }

        // Same pattern as GridVariables, for SDT variable columns; a fresh collection is returned
        // on every access.
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IGridSDTVariableNode> list = new BaseCollection<IGridSDTVariableNode>();
                foreach (SDTVariableNode node in SelectElements("Columns/SDTVariable"))
                {
                    list.Add(node);
                }
                return list;
            }
        }

        // Same pattern as GridVariables, for attribute columns.
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IGridAttributeNode> list = new BaseCollection<IGridAttributeNode>();
                foreach (AttributeNode node in SelectElements("Columns/Attribute"))
                {
                    list.Add(node);
                }
                return list;
            }
        }

        // The path is a union, so Action and Combo columns end up together in one list of
        // initializable nodes.
        internal override BaseCollection<IInitialize> InGridActions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IInitialize> list = new BaseCollection<IInitialize>();
                foreach (IInitialize node in SelectElements("Columns/Action | Columns/Combo"))
                {
                    list.Add(node);
                }
                return list;
            }
        }

        // This grid type unconditionally reports that order selection is handled inside the grid.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool HandlesOrderSelectionInGrid()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            // Nothing is emitted unless the grid has row classes or at least one attribute or
            // variable column has conditional classes.
            GridColumnsNode cols = GetChildByType<GridColumnsNode>();
            if (HasConditionalRowOrCellClasses(cols))
            {
                // Initialization code for conditional row or cell classes.
                if (HasConditionalRowClasses())
                {
                    // With row classes for conditions A and B this emits Do Case, Case A plus
                    // child code for A's class, Case B plus child code for B's class, then
                    // Otherwise plus child code with no row class, and EndCase.
                    LoadAssignCode(sb, "Do Case");
                    foreach (ConditionalThemeClass conditionalClass in ConditionalRowClasses.ConditionalClasses)
                    {
                        LoadAssignCode(sb, "Case " + conditionalClass.Condition);
                        AppendChildConditionalClassCodeForRowClass(sb, conditionalClass.ThemeClass);
                    }
                    LoadAssignCode(sb, "Otherwise");
                    AppendChildConditionalClassCodeForRowClass(sb, null);
                    LoadAssignCode(sb, "EndCase");
                }
                else
                {
                    // Only cell classes exist, so the child code is emitted once with no row
                    // class.
                    AppendChildConditionalClassCodeForRowClass(sb, null);
                }
            }
        }

        // Emits the column class for the multi-row selection column and then asks every column
        // kind to add its conditional class code for the given row class, which may be null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            bool isMultiRow;
            bool isCollection;
            bool isMultiRowCollection;
            if (HasMultirrow(out isMultiRow, out isCollection, out isMultiRowCollection))
            {
                List<string> classesToCombine = new List<string>();
                // The IdPrefix setting always comes first. For prefix P and row class Odd the
                // assignment becomes !"P" + !" " + !"Odd"; with a null or empty row class it is
                // just !"P".
                classesToCombine.Add(Part.GetSettingsProperties<WebPanelDesignerSettings>().IdPrefix);
                if (!String.IsNullOrEmpty(rowClass))
                    classesToCombine.Add(rowClass);

                string assign = String.Join(" + !\" \" + ", classesToCombine.Select((c) => "!\"" + c + "\"").ToArray());
                LoadAssignCode(sb, String.Format("&{0}.ColumnClass = {1}", SV("ItemSelected"), assign));
            }

            // Combos and actions are read from the columns child, while attributes and variables
            // come from the SelectElements-based properties.
            foreach (ComboNode combo in GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
                combo.AppendConditionalClassCode(sb, rowClass);

            foreach (ActionNode action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
                action.AppendConditionalClassCode(sb, rowClass);

            foreach (AttributeNode att in GridAttributes)
                att.AppendConditionalClassCode(sb, rowClass);

            foreach (VariableNode var in GridVariables)
                var.AppendConditionalClassCode(sb, rowClass);

            foreach (SDTVariableNode var in GridSDTVariables)
                var.AppendConditionalClassCode(sb, rowClass);
        }

        // Returns true when row classes exist or when any attribute, non-SDT variable or SDT
        // variable column has a non-empty conditional class list; action and combo columns are not
        // inspected.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            if (HasConditionalRowClasses())
                return true;

            foreach (BaseDesignerNode node in cols.Children)
            {
                ConditionalThemeClasses classes;
                if (node is AttributeNode)
                {
                    classes = ((AttributeNode)node).ConditionalClasses;
                    if (classes != null && !classes.ConditionalClasses.IsEmpty())
                        return true;
                }

                // A VariableNode flagged as SDT is skipped here; SDT columns are checked through
                // the SDTVariableNode branch.
                if (node is VariableNode && !((VariableNode)node).IsSDT)
                {
                    classes = ((VariableNode)node).ConditionalClasses;
                    if (classes != null && !classes.ConditionalClasses.IsEmpty())
                        return true;
                }

                if (node is SDTVariableNode)
                {
                    classes = ((SDTVariableNode)node).ConditionalClasses;
                    if (classes != null && !classes.ConditionalClasses.IsEmpty())
                        return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasConditionalRowClasses()
        {
            // The checks run left to right so that a null ConditionalRowClasses or a null inner
            // list returns false instead of throwing.
            return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }

        // Grid Refresh Code
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            // When the order-by user control is generated, the grid's SelectedOrderBy variable is
            // assigned the OrderedBy value.
            if (ShouldGenerateOrderByUserControl())
            {
                LoadAssignCode(sb, String.Format("&{0} = &{1}", SV("SelectedOrderBy"), SV("OrderedBy")));
            }

            if (AllowRuntimeColumnSelection)
            {
                // Emits a call to the HideShowColumns subroutine declared in the class attributes,
                // only when runtime column selection is allowed.
                LoadAssignCode(sb, String.Format("Do {0}", M("HideShowColumns")));
            }

            // Call Conditionals Methods
            AppendConditionalRowClassesInitializationCode(sb);
        }

        // Conditionals
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            // Refresh-time counterpart of the load code: each column emits its conditional code
            // without a row class, in the order attributes, variables, SDT variables, actions;
            // combos are not included here.
            GridColumnsNode cols = GetChildByType<GridColumnsNode>();

            if (HasConditionalRowOrCellClasses(cols))
            {
                bool isMultiRow;
                bool isCollection;
                bool isMultiRowCollection;
                if (HasMultirrow(out isMultiRow, out isCollection, out isMultiRowCollection))
                {
                    // For a multi-row grid the selection column's header class is set to the
                    // IdPrefix theme class.
                    LoadAssignCode(sb, String.Format("&{0}.ColumnHeaderClass = ThemeClass:{1}", SV("ItemSelected"), Part.GetSettingsProperties<WebPanelDesignerSettings>().IdPrefix));
                }

                foreach (AttributeNode att in cols.GetChildrenByType<AttributeNode>())
                    att.AppendConditionalClassCode(sb);

                foreach (VariableNode var in cols.GetChildrenByType<VariableNode>())
                    var.AppendConditionalClassCode(sb);

                foreach (SDTVariableNode var in cols.GetChildrenByType<SDTVariableNode>())
                    var.AppendConditionalClassCode(sb);

                foreach (ActionNode action in cols.GetChildrenByType<ActionNode>())
                    action.AppendConditionalClassCode(sb);
            }
        }
        // Sets the selection column title to raw HTML (TitleFormat 1) holding a checkbox whose
        // onClick calls checkallgrid; both {0} placeholders receive the same name, and the class
        // attribute is left empty.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GenerateCheckAllCode(StringBuilder sb)
        {
            LoadAssignCode(sb, String.Format("&{0}.TitleFormat = 1", SV("ItemSelected")));
            LoadAssignCode(sb, String.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", SV("ItemSelected"), String.Empty));
        }

        // Iterator; the type checks are independent rather than else-if, so one SDT column can
        // yield several variables, for example a description variable and
        // GridSelectedFiltersVariable for an EntityChoiceFilter column when the order-by control
        // is generated.
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            foreach (SDTVariableNode var in GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>())
            {
                if (var.IsOfType("GxSilentTrnGridCollection"))
                {
                    yield return GetGridColumnScTrnVariable(varPart.GetVariableByName(var.TypeName));
                }

                if (var.IsOfType("EntityChoiceFilter"))
                {
                    FormVariable filter = GetGridColumnEntityChoiceFilterDescriptionVariable(varPart.GetVariableByName(var.TypeName));
                    // A null description variable is skipped rather than yielded.
                    if (filter != null)
                        yield return filter;

                    if (ShouldGenerateOrderByUserControl())
                        yield return GridSelectedFiltersVariable;
                }

                if (var.IsOfType("Filter"))
                {
                    if (ShouldGenerateOrderByUserControl())
                        yield return GridSelectedFiltersVariable;
                }

                // Message columns need a model accepted by GemXModel and a table layout before
                // their type is resolved.
                if (var.IsOfType("Messages") && GemXModel.IsModel(var.Model) && var.IsTable)
                {
                    FormVariable variable = varPart.GetVariableByName(var.TypeName);
                    if (variable != null)
                    {
                        // A variable with no base type (GX_NONE) is resolved by class name,
                        // otherwise by its type name, both from the public catalog of the model's
                        // knowledge base.
                        Type type = (variable.ObjVar.GxType == eDBType.GX_NONE) ?
                                        GemXModel.GetKnowledgeBase(var.Model).GetTypes().GetType(variable.ObjVar.ClassName, eCatalogAccess.Public) :
                                        GemXModel.GetKnowledgeBase(var.Model).GetTypes().GetGxType(variable.ObjVar.GxTypeName, eCatalogAccess.Public);

                        // An unresolved type produces no variable for this column.
                        if (type != null)
                            yield return FormVariable.Create(variable.ObjectVariable, var.ErrorMessageMsgSDT(type));
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] GetAvailableClasses()
        {
            // Splits the comma-separated GridClasses setting and tags each entry with an
            // underscore and the numeric Cell target, so "A,B" yields "A_n" and "B_n" where n is
            // (int)eClassTarget.Cell. Entries are not trimmed, and an empty setting yields one
            // element that is just the underscore and number.
            return Part.GetSettingsProperties<WebPanelDesignerSettings>().GridClasses.Split(',').Select((cl) => cl + '_' + (int)eClassTarget.Cell).ToArray();
        }
    }
}
