/*
 * Adds to the grid node the pieces that write its refresh code, list its variables, offer columns
 * for runtime selection and support export. The class attributes bind logical method, control and
 * variable names to templates that carry the InternalName placeholder. Refresh code is written
 * into a shared StringBuilder in a set order, and the per-column style class lines are written
 * only when some conditional class is set. The export variables, generated objects and report
 * helpers all come from ExportGenerators, keyed by report type where a single helper is looked up.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Skeletons;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Skeletons.Events;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designer;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designer.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each attribute pairs a logical name, used by helpers such as VarPropertyName and
    // NamesGenerator.ControlName, with a name template holding the InternalName placeholder; for
    // example a grid named Orders would give a GridOrders template of GridOrders_Orders.
    [MethodDef("SwitchToGridView", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, @"'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Subroutine, ControlVisibilityType_Enum.Internal, @"SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Method, MethodVisibilityType_Enum.Internal, @"'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Subroutine, ControlVisibilityType_Enum.Internal, @"ImportFromCsvControl_{InternalName}", false)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Internal, @"'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Subroutine, ControlVisibilityType_Enum.Internal, @"ExportToCsv_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Subroutine, ControlVisibilityType_Enum.Internal, @"ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Subroutine, ControlVisibilityType_Enum.Internal, @"Export_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Subroutine, ControlVisibilityType_Enum.Internal, @"ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Subroutine, ControlVisibilityType_Enum.Internal, @"ExtendedGridUC_{InternalName}", false)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Internal, @"GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Internal, @"SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Internal, @"GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Internal, @"GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Internal, @"GridMetadata_{InternalName}", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Subroutine, ControlVisibilityType_Enum.Internal, @"FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, @"GridOrders_{InternalName}", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, @"GridOrder_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, @"ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Internal, @"FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, @"SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, @"ExcelFileName_{InternalName}", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Form, MethodVisibilityType_Enum.Internal, @"'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Form, MethodVisibilityType_Enum.Internal, @"'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", (MethodType_Enum.Form), MethodVisibilityType_Enum.PublicProtected, @"'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Internal, @"{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Form, MethodVisibilityType_Enum.Internal, @"'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Method, MethodVisibilityType_Enum.Internal, @"ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Internal, @"'Export_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Method, MethodVisibilityType_Enum.Internal, @"ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Method, MethodVisibilityType_Enum.Internal, @"'E_SelectColumns({InternalName})'", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {

        #region Generator Members

        // Writes the refresh lines in a fixed order: first the order-by copy, then the
        // configuration subroutine call, then the conditional class setup, then the configuration
        // code built around the data provider initialization. A later step can rely on values set
        // by an earlier one.
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            if (ShouldGenerateOrderByUserControl())
            {
                // Writes an assignment that copies the current ordering variable into the selected
                // order-by variable, so the order-by control shows the live order after a refresh.
                sb.LineFormat("&{0} = &{1}", VarPropertyName("SelectedOrderBy"), VarPropertyName("OrderedBy"));
            }

            if (ShouldGenerateGridConfiguration())
            {
                sb.LineFormat("Do {0}", SubruotineName("ApplyGridConfiguration"));
            }

            AppendConditionalRowClassesInitializationCode(sb);
            // The data provider initialization text is built first and handed to
            // AddGridConfigurationCode, which places it within the configuration code.
            AddGridConfigurationCode(sb, GenerateDataProviderInitializationCode());
        }

        // Writes nothing unless the grid rows or at least one attribute, variable or SDT column
        // have conditional classes; once that holds, it writes class lines for every column kind,
        // actions included.
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            GridColumnsNode cols = GetChildByType<GridColumnsNode>();

            if (HasConditionalRowOrCellClasses(cols))
            {
                if (ShouldIncludeRowSelection())
                {
                    // The cast requires DesignerPart to be a FormDesignerPart and throws
                    // InvalidCastException if it is not. The header of the selection column takes
                    // the thumb style class from the web panel designer settings.
                    sb.LineFormat("&{0}.ColumnHeaderClass = StyleClass:{1}", ItemSelected, ((FormDesignerPart)DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().ThumbStyleClass);
                }

                // Lines are grouped by column kind: attributes, then variables, then SDT
                // variables, then actions, then action groups. They do not follow the on-screen
                // column order.
                foreach (AttributeNode node in cols.GetChildrenByType<AttributeNode>())
                {
                    SetClassNameCodeForAttr(node, sb);
                }

                foreach (VariableNode node2 in cols.GetChildrenByType<VariableNode>())
                {
                    SetClassNameCodeForVar(node2, sb);
                }

                foreach (SDTVariableNode node3 in cols.GetChildrenByType<SDTVariableNode>())
                {
                    SetClassNameCodeForSDT(node3, sb);
                }

                foreach (var actionDefNode in cols.GetChildrenByType<ActionNode>())
                {
                    SetClassNameCodeForCmdCol(actionDefNode, sb);
                }

                foreach (var actionGroupDefNode in cols.GetChildrenByType<ActionGroupNode>())
                {
                    SetClassNameCodeForCmdColGroup(actionGroupDefNode, sb);
                }
            }
        }

        // TitleFormat is set to 1 before the Title is assigned, and the Title holds raw checkbox
        // markup. The ItemSelected name fills both the assignment target and the argument quoted
        // into the onClick handler, because the format string reuses placeholder 0.
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            sb.LineFormat("&{0}.TitleFormat = 1", ItemSelected);
            sb.LineFormat("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", ItemSelected, string.Empty);
        }

        // Returns true as soon as the row-level classes are set, without scanning the columns.
        // Otherwise it scans only the direct children of cols and stops at the first attribute,
        // variable or SDT node whose conditional class list is non-null and non-empty. Action and
        // action-group columns are never checked here, so conditional classes on them alone do not
        // trigger the class code.
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            if (HasConditionalRowClasses())
            {
                return true;
            }

            foreach (BaseDesignerNode node in cols)
            {
                if ((node is AttributeNode) && ((AttributeNode)node).ConditionalClasses != null && !((AttributeNode)node).ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
                {
                    return true;
                }
                if ((node is VariableNode) && ((VariableNode)node).ConditionalClasses != null && !((VariableNode)node).ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
                {
                    return true;
                }
                if ((node is SDTVariableNode) && ((SDTVariableNode)node).ConditionalClasses != null && !((SDTVariableNode)node).ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
                {
                    return true;
                }
            }
            return false;
        }

        private bool HasConditionalRowClasses()
        {
            // Each level is checked for null before IsEmpty is called, so an unset property or an
            // unset inner list counts as having no row classes.
            return ((ConditionalRowClasses != null) && (ConditionalRowClasses.ConditionalClasses != null) && !ConditionalRowClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>());
        }

        #endregion

        #region IVariablesGenerator

        // Hands the whole definition of the grid metadata variables to GridExtensionsHelper,
        // passing this node and the model.
        public IEnumerable<VariableDefinition> GetVariables()
        {
            return GridExtensionsHelper.DefineGridMetadataVariables(this, base.Model);
        }



        // Runs lazily as an iterator and yields the export variables before those of the base
        // class. For example, two export generators, each with one structure of three components,
        // add six variables ahead of the base set. Nothing is added unless IsExportSupported
        // holds.
        public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (IsExportSupported())
            {
                foreach (ImportExportGenerator importExportGenerator in ExportGenerators.List)
                {
                    foreach (IDataStore store in importExportGenerator.Sdt.GetStructures())
                    {
                        foreach (StructureComponent comp in store.GetStructComponents())
                        {
                            // A component becomes a part variable when the part is a server
                            // variables part, or when the component is a records collection,
                            // whatever part it is in.
                            bool isPartVariable = varPart is ServerVariablesPart || comp.IsRecordsCollection;
                            yield return new FormVariable(store, comp.ForeignKey, GetImportExportSdtVariableName(comp.QualifiedName, varPart), isPartVariable);
                        }
                    }
                }
            }

            foreach (FormVariable var in base.GetVariables(varPart))
            {
                yield return var;
            }
        }

        #endregion 
        #region IGrid

        // The control name is built from the FreezeColumnTitlesControlContainer template and this
        // grid's InternalName.
        public override string FreezeGridColumnTitles
        {
            get { return NamesGenerator.ControlName("FreezeColumnTitlesControlContainer", InternalName); }
        }

        public override string FreezeGridColumnTitleVariableName
        {
            // The name is read by evaluating the FreezeColumnTitles property as a string, so it
            // follows any InternalName substitution that evaluation performs.
            get { return EvaluatePropertyAsString("FreezeColumnTitles"); }
        }


        // Yields lazily: first the unprotected direct GridColumnNode children, then the column
        // order properties of action groups and then of actions. Protected columns are left out of
        // runtime selection.
        public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
        {
            foreach (GridColumnNode gridCol in GetChildrenByType<GridColumnNode>())
            {
                if (!gridCol.Protected)
                {
                    yield return gridCol;
                }                
            }


            foreach (var node in GetChildrenByType<ActionGroupNode>(true))
            {
                // The column order property counts only when it is an AttributeNode. Any other
                // variable node is skipped, and only attribute nodes are cast to
                // ICustomizableColumn.
                VariableNode childIndex = node.GetColumnsOrderProperty();
                if (childIndex is AttributeNode)
                    yield return (ICustomizableColumn)childIndex;                
            }

            foreach (var node in GetChildrenByType<ActionNode>(true))
            {
                VariableNode childIndex = node.GetColumnsOrderProperty();
                if (childIndex is AttributeNode)
                    yield return (ICustomizableColumn)childIndex;
            }                       
        }

        #endregion IGrid

        #region IStandardActions
        // Export needs two things at once: the web form uses the Vertical pattern, and the grid
        // either has a base table or uses an inferred for-each without one. Any other grid type
        // returns false even in a vertical form.
        public bool IsExportSupported()
        {
            return (DesignerPartHelper.GetWebFormNode(DesignerPart) as WebFormNode).Pattern == WebFormGenerators_Enum.Vertical
                && (GridType == BaseGridNode.GridType_Enum.WithBaseTable || GridType == BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered);
        }

        #endregion IStandardActions

        #region IGenerateOject
        public IEnumerable<IObjectGenerator> GetObjectGenerators()
        {
            // Flattens the generated objects of every export generator into one sequence, built
            // lazily through SelectMany.
            return ExportGenerators.List.SelectMany(ie => ie.GetGeneratedObjects());
        }
        #endregion


        #region IExportGridElement
        // Returns null when no generator is registered for the requested report type. Otherwise it
        // casts the indexer result to ImportExportGenerator and returns its BaseReportHelper.
        public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
        {
            // The indexer result is held as object, so the cast further down is what selects the
            // generator type.
            object result = ExportGenerators[exportAction];

            if (result == null)
            {
                return null;
            }

            return ((ImportExportGenerator)result).BaseReportHelper;
        }
        #endregion
    }
}
