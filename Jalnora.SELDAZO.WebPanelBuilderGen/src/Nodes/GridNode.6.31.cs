/*
 * Generates code text for a web panel grid node and supplies the design-time data the generator
 * needs for it. The class attributes declare the variables, controls and events that belong to
 * each grid, and their names are built from the node's internal name. The refresh and aggregation
 * methods write code lines into a caller-supplied StringBuilder. The other members contribute
 * export variables, list the columns offered for runtime column selection, and lazily create one
 * ExportObject that is shared by the export helper and the export generator. GetObjectGenerators
 * uses that generator together with the installed generators for conditionally visible export
 * actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Collections;
using System.Drawing.Design;
using System.ComponentModel.Design;

using LanviRa.Resources;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts.Attribute;
using Artech.Genexus.Common.Parts;
using Artech.Common.Collections;
using Artech.Common.Extensions;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.Debug;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Strings;
using Artech.Common.Helpers.String;
using Artech.Common.Services.ErrorHandling;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.DesignerCommands;
using Jalnora.SELDAZO.Common.K2BDesignerInterop;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.UIFramework;
using LanviRa.Utils;

using UClassAttributes = Jalnora.SELDAZO.WebPanelBuilderGen.K2BInternalConstants.WebPanel.ClassAttributes;
using UReferences = Jalnora.SELDAZO.WebPanelBuilderGen.Resources.WebPanelResources.Resources.Reference;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region VariableDef

    // Each name template contains the {InternalName} placeholder, which ties the declared
    // variable, control or method to this grid's internal name so that several grids in one panel
    // can have their own copies.
    [VariableDef("GridTotal",VariableVisibilityType_Enum.Visible, "GridTotal_{InternalName}", true)]
    
    #endregion

    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName",
        ManagesChildrenSet = true)]
    #region VariableDef
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Visible, "GridTotals_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Visible, "GridOrders_{InternalName}", true)]
    #endregion

    #region ControlDef
    [ControlDef("ColumnFilterSections", ControlType_Enum.User, ControlVisibilityType_Enum.Visible, "ColumnFilterSections_{InternalName}", false)]
    #endregion


    #region VariableDef
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Visible, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Visible, "GridOrder_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Visible, "GridColumns_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Visible, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Visible, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName",VariableVisibilityType_Enum.Visible, "ExcelFileName_{InternalName}", true)]
    #endregion

    #region ControlDef
    [ControlDef("ExportControl", ControlType_Enum.User, ControlVisibilityType_Enum.Visible, "Export_{InternalName}", false)]
    #endregion
    
    #region MethodDef
    [MethodDef("HideShowColumns", MethodType_Enum.Custom, MethodVisibilityType_Enum.Visible, "'E_HideShowColumns({InternalName})'", true)] 
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Custom, MethodVisibilityType_Enum.Hidden, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "{InternalName}.OnLineActivate", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "OrderByUC_{InternalName}.OrderByChanged", true)]    
    #endregion    

    #region ControlDef
    [ControlDef("OrderByUC", ControlType_Enum.User, ControlVisibilityType_Enum.Visible, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.User, ControlVisibilityType_Enum.Visible, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.User, ControlVisibilityType_Enum.Visible, "GridFiltersUC_{InternalName}", false)]
    #endregion

    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.User, ControlVisibilityType_Enum.Visible, "K2BSelectColumns{InternalName}", false)]
    public class GridNode : BaseGridNode, IVariablesGenerator, Jalnora.SELDAZO.Common.IGrid, IGenerateObject
    {
        
        // Returns true when the grid defines row classes, or when any attribute, variable or SDT
        // variable column has a non-empty set of conditional classes. Actions are not checked
        // here, although the caller initializes them.
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            // If row classes alone are enough, the method returns here and never enumerates cols.
            if(HasConditionalRowClasses())
                return true;
            
            foreach( BaseDesignerNode childNode in cols )
            {
                if( childNode is AttributeNode && ((AttributeNode)childNode).ConditionalClasses != null && 
                    !((Common.Types.ConditionalThemeClasses)((AttributeNode)childNode).ConditionalClasses).ConditionalClasses.IsEmpty() )
                    return true;
                // A VariableNode that is based on an SDT is not counted by this branch. Only the
                // SDTVariableNode check below can count that kind of column.
                if( childNode is VariableNode && !((VariableNode)childNode).IsBasedOnSDT && ((VariableNode)childNode).ConditionalClasses != null && 
                    !((Common.Types.ConditionalThemeClasses)((VariableNode)childNode).ConditionalClasses).ConditionalClasses.IsEmpty() )
                    return true;
                if( childNode is SDTVariableNode && ((SDTVariableNode)childNode).ConditionalClasses != null && 
                    !((Common.Types.ConditionalThemeClasses)((SDTVariableNode)childNode).ConditionalClasses).ConditionalClasses.IsEmpty() )
                    return true;
            }
            
            return false;            
        }

        // Each step must be non-null and the class list must be non-empty. Otherwise no row-class
        // initialization is emitted.
        private bool HasConditionalRowClasses()
        {
            return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }

        // The emitted steps keep this order: restore the order-by selection, reapply column
        // visibility, initialize conditional classes, then initialize the filters user control.
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            if (ShouldGenerateOrderByUserControl())
                sb.AppendLine("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("OrderedBy")); // mantener la seleccion por si se vuelve a sortear
            // This emits a Do call of the HideShowColumns subroutine, so the user's column
            // visibility choice is applied again on every refresh.
            if (GetAllowRuntimeColumnSelectionValue())
                sb.AppendLine("Do " + GetMethodName("HideShowColumns"));

            AppendConditionalRowClassesInitializationCode(sb);
            AppendGridFiltersUCInitializationCode(sb);
        }

        // Nothing is emitted unless some conditional class exists. When one does, items are
        // initialized grouped by type (attributes, then variables, SDT variables and actions), not
        // in column order.
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            GridColumnsNode cols = GetChildByType<GridColumnsNode>();
            if (HasConditionalRowOrCellClasses(cols))
            {
                // The row selection column gets the theme's column header class, read from the
                // designer settings of the part that owns this node.
                if (ShouldIncludeRowSelection())
                    sb.AppendLine("&" + GetVariableName("ItemSelected") + ".ColumnHeaderClass = ThemeClass:" + ((FormDesignerPart)Part).GetSettingsProperties<Nodes.Settings.WebPanelDesignerSettings>().ThemeColumnHeaderClass); 

                foreach( AttributeNode attNode in cols.GetChildrenByType<AttributeNode>() )
                    AppendInitializeCustomItemCode(attNode, sb);

                foreach( VariableNode varNode in cols.GetChildrenByType<VariableNode>() )
                    AppendInitializeCustomItemCode(varNode, sb);

                foreach( SDTVariableNode varNode in cols.GetChildrenByType<SDTVariableNode>() )
                    AppendInitializeCustomItemCode(varNode, sb);

                foreach( ActionNode action in cols.GetChildrenByType<ActionNode>() )
                    AppendInitializeCustomItemCode(action, sb);
            }
        }
        
        // Writes a title for the ItemSelected column that renders an all-rows checkbox.
        // TitleFormat 1 is set before Title, and the variable name is used twice: as the
        // assignment target and as the argument passed to checkallgrid.
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {       
            sb.AppendLine(string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected"))); 
            // The class attribute is filled with string.Empty, so the checkbox is written with an
            // empty class value.
            sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName("ItemSelected"), string.Empty)); 
        }
        
        // Appends code after the base aggregation code. It binds the totals user control to the
        // grid's control, clears the totals collection, and then adds one total item for each
        // column whose aggregation is not None.
        internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
        {
            base.AppendGridRefreshAggregationSpecificCode(sb);
            sb.AppendLine(GetControlName("GridTotalsUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");
            sb.AppendLine("&" + GetVariableName("GridTotals") + ".Clear()");
            
            GridColumnsNode cols = GetChildByType<GridColumnsNode>();
            // When row selection is included, its column comes first, so data columns start at
            // index 2 instead of 1.
            int columnIndex = ShouldIncludeRowSelection() ? 2 : 1;
            foreach(BaseDesignerNode child in cols)
            {
                // Any aggregation other than Sum gets the Average caption.
                if((child is IGridItem) && (child as IGridItem).IncludeAggregation != IncludeAggregation_Enum.None)
                {
                    string aggregationName = "K2BT_ColumnAggregation_Average";
                    if((child as IGridItem).IncludeAggregation == IncludeAggregation_Enum.Sum)
                        aggregationName = "K2BT_ColumnAggregation_Sum";
                    
                    sb.AppendLine("&" + GetVariableName("GridTotal") + " = new()");
                    sb.AppendLine(string.Format("&{0}.ColumnIndex = {1}", GetVariableName("GridTotal"), columnIndex));
                    sb.AppendLine("&" + GetVariableName("GridTotal") + ".Caption = \"" + aggregationName + "\"");
                    // The value comes from a variable named after the item's Name, formatted as a
                    // string. For an item named Price this emits "&Price.ToFormattedString()".
                    sb.AppendLine("&" + GetVariableName("GridTotal") + ".Value = &" + (child as IGridItem).Name + ".ToFormattedString()");
                    sb.AppendLine("&" + GetVariableName("GridTotals") + ".Add(&" + GetVariableName("GridTotal") + ")");
                }

                // The index advances for every child, including non-aggregated and non-IGridItem
                // nodes, so it follows column position. Example: with row selection on and
                // children [A without aggregation, B with Sum], B gets ColumnIndex 3.
                ++columnIndex;
            }
        }

        // Lazily yields the base variables first. When the Export flag is set, it then yields a
        // 255-character file name variable and a 100-length VARCHAR error message variable with
        // dimension 1. This depends on the Export flag only, not on IsExportSupported.
        public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            foreach (FormVariable field in base.GetVariables(varPart))
                yield return field;

            if(Export)
            {
                FormVariable excelFileNameVar = new FormVariable();
                excelFileNameVar.Part = varPart;
                excelFileNameVar.DataType = Jalnora.Genexus.Common.eDBType.CHARACTER;
                excelFileNameVar.Length = 255;
                excelFileNameVar.Name = "&" + VariableCode.Name_ExcelFileName;
                yield return excelFileNameVar;

                FormVariable excelErrMsg = new FormVariable();
                excelErrMsg.Part = varPart;
                excelErrMsg.DataType = Jalnora.Genexus.Common.eDBType.VARCHAR;
                excelErrMsg.Dimension = 1;
                excelErrMsg.Length = 100;
                excelErrMsg.Name = "&" + VariableCode.Name_ErrorMessage;
                yield return excelErrMsg;
            }
        }

        // The order is the base table's attribute nodes (only when BaseTable is set), then the
        // grid attributes, then the grid variables. Items are yielded as found, without filtering.
        protected override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
        {
            // Filters and attributes of main table
            if (BaseTable != null )
            {
                foreach (AttributeNode attNode in BaseTable.GetChildrenByType<AttributeNode>())
                    yield return attNode;
            } 
            
            foreach (AttributeNode attNode in this.GridAttributes)
                yield return attNode;

            foreach (VariableNode varNode in this.GridVariables)
                yield return varNode;
            
        }

        // The same _exportObject field is used by InitializeExportObjects, so the helper returned
        // here and the export generator share one ExportObject instance.
        public IBaseReportHelper ExportHelperCode
        {
            get
            {
                if (_exportObject == null)
                {
                    _exportObject = new ExportObject(this);
                }

                return _exportObject;
            }
        }

        // Both conditions are needed: the user flag and a supported destination and grid type.
        public bool ShouldGenerateExport()
        {
            return this.Export && IsExportSupported();
        }

        public bool IsExportSupported()
        {
            // Export is supported only when the web form targets the LanviRa generator and the
            // grid has a base table or an inferred For Each.
            return (((FormDesignerPart)Part).RootNode as WebFormNode).CalculatedDestinationDevice == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.LanviRa &&
                (this.GridType == BaseGridNode.GridType_Enum.WithBaseTable || this.GridType == BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered);
        }

        // Yields nothing for unsupported grids. Otherwise it yields the installed generators that
        // match each conditionally visible export action, and then the grid's own export generator
        // if that generator produces an object.
        public IEnumerable<IObjectGenerator> GetObjectGenerators()
        {
            if (!this.IsExportSupported())
                yield break;

            // The installed generators are materialized once, so the lookup is not repeated for
            // each action.
            List<IObjectGenerator> designObjGenerators = ObjectDesigner.Wegen.GetInstalledGenerators(true).ToList();
            foreach (IWebFormAction action in this.IWebFormActionsContainer.FindWebFormActions())
                if (action.ActionType == WebFormActionTypes_Enum.Export && action.HasConditionalVisibility())
                {

                    // A generator matches when it generates an object, its editor name is the
                    // Report action type, and its variant equals the action's type. A generator
                    // that matches is yielded again for each qualifying action.
                    foreach (Generator.WebPanelBuilderGen generator in designObjGenerators)
                    {
                        if (generator.GenerateObject &&
                            generator.EditorName == eWebFormActionType.Report.ToString() &&
                            generator.EditorVariant == action.ActionType.ToString())
                            yield return generator;
                    }
                }
                
            // Reading ExportGenerator creates the export objects if they do not exist yet.
            if(this.ExportGenerator.GenerateObject)
                yield return this.ExportGenerator;
        }
        
        // The ExportObject must exist first, because the generator's constructor receives it. Both
        // are created only once.
        private void InitializeExportObjects()
        {
            if(_exportObject == null)
                _exportObject = new ExportObject(this);
                
            if(_exportGenerator == null)
                _exportGenerator = new ExportGenerator(this, _exportObject);
        }

        public ExportGenerator ExportGenerator
        {
            get
            {
                InitializeExportObjects();
                return _exportGenerator;
            }
        }

        // Returns false when the option has no attribute. It returns true when any grid
        // attribute's name or any grid variable's VariableVar equals the option's Attribute.
        private bool HasOrderByUserVariables(OrderOption or)
        {
            if (or.Attribute == null)
                return false;
            if (GridAttributes.Any(a => a.AttributeName == or.Attribute))
                return true;
            if (GridVariables.Any(v => v.VariableVar == or.Attribute))
                return true;

            return false;
        }
    }
}
