/*
 * Partial GridNode class for a web panel grid. The class attributes declare the grid's node
 * definition and its generated controls, variables and methods. Most properties read a designer
 * property through GetProperty and parse it into a typed value. The name properties look up one of
 * the declared attributes for this type and resolve its Name through GeneratorUtils.GetName.
 * SetStructureProperties and FixVariablesGenerationSet go the other way: they compute cell classes
 * and conditional class items from the grid's columns and store them on the node.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Metadata;
using Jalnora.SELDAZO.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.KBObjectHelper;
using Jalnora.SELDAZO.Common.MetadataHelpers;
using Jalnora.SELDAZO.Common.Providers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control, variable and method name template embeds {InternalName}, so each grid placed
	// on a panel gets its own set of generated names. CaptionProperties lists InternalName,
	// GridSDT and LevelGridSDT, separated by colons.
	[NodeDefinition("Grid", false, "Grid", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
	[ControlDef("SelectColumns", ControlType_Enum.Button, ControlVisibilityType_Enum.PUBLIC, "SELDAZOSelectColumns{InternalName}")]
  [ControlDef("OrderByUC", ControlType_Enum.Button, ControlVisibilityType_Enum.PUBLIC, "ExtendedGridUC_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.Button, ControlVisibilityType_Enum.PUBLIC, "Export_{InternalName}")]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Button, ControlVisibilityType_Enum.PUBLIC, "ExtendedGridUC_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Button, ControlVisibilityType_Enum.PUBLIC, "ExportToCsv_{InternalName}")]
	[ControlDef("ImportFromCsvCtl",ControlType_Enum.Button, ControlVisibilityType_Enum.PUBLIC, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Button, ControlVisibilityType_Enum.PUBLIC, "ColumnFilterSections_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Button, ControlVisibilityType_Enum.PUBLIC, "FreezeColumnTitlesContainer_{InternalName}", false)]
  [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.PRIVATE, "ExcelErr_{InternalName}")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.PRIVATE, "GridOrders_{InternalName}")]
  [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PRIVATE, "SelectedOrderBy_{InternalName}")]
  [VariableDef("ExcelFileName", VariableVisibilityType_Enum.PRIVATE, "ExcelFileName_{InternalName}")]
  [VariableDef("GridMetadata", VariableVisibilityType_Enum.PRIVATE, "GridMetadata_{InternalName}")]
  [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.PRIVATE, "GridMetadataColumn_{InternalName}")]
  [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.PRIVATE, "GridMetadataActionGroup_{InternalName}")]
  [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.PRIVATE, "GridMetadataColumnGroup_{InternalName}")]
  [VariableDef("GridOrder", VariableVisibilityType_Enum.PRIVATE, "GridOrder_{InternalName}")]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.PRIVATE, "FreezeColumnTitles_{InternalName}")]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.PRIVATE, "SelectedColumnOrder_{InternalName}")]
	[MethodDef("SelectColumns", MethodType_Enum.Function, MethodVisibilityType_Enum.PRIVATE, "'E_SelectColumns({InternalName})'", useDefaultMethodName: true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Function, MethodVisibilityType_Enum.PRIVATE, "'ImportFromCsv_{InternalName}'", useDefaultMethodName: true)]
  [MethodDef("ColumnOrderChanged", MethodType_Enum.Function, MethodVisibilityType_Enum.PRIVATE, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", useDefaultMethodName: true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Function, MethodVisibilityType_Enum.PRIVATE, "ExtendedGridUC_{InternalName}.OrderByChanged", useDefaultMethodName: true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Function, MethodVisibilityType_Enum.PRIVATE, "'ExportToCsv_{InternalName}'", useDefaultMethodName: true)]
  [MethodDef("ExportEvent", MethodType_Enum.Function, MethodVisibilityType_Enum.PRIVATE, "'Export_{InternalName}'", useDefaultMethodName: true)]
  [MethodDef("ApplyGridConfiguration", MethodType_Enum.Procedure, MethodVisibilityType_Enum.PRIVATE, "'E_ApplyGridConfiguration({InternalName})'", useDefaultMethodName: true)]
  [MethodDef("HideShowColumns", MethodType_Enum.Procedure, MethodVisibilityType_Enum.PRIVATE, "'E_HideShowColumns({InternalName})'", useDefaultMethodName: true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Function, MethodVisibilityType_Enum.PRIVATE, "{InternalName}.OnLineActivate", useDefaultMethodName: true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Procedure, MethodVisibilityType_Enum.PRIVATE, "'E_ApplyFreezeColumnTitles({InternalName})'", useDefaultMethodName: true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Procedure, MethodVisibilityType_Enum.PUBLIC, "'U_OnLineActivate({InternalName})'", useDefaultMethodName: true)]
	public partial class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
	{
    public FreezeColumnTitlesOptions FreezeColumnTitlesOption
    {
      // Enum.Parse is called with ignoreCase true, so "always" and "Always" map to the same
      // member. A value that matches no member throws ArgumentException, and a null value throws
      // ArgumentNullException.
      get { return (FreezeColumnTitlesOptions)Enum.Parse(typeof(FreezeColumnTitlesOptions), GetProperty(GridDesignerWrapper.PROP_GRID_FREEZECOLUMNTITLES).Value, true); }
    }

    public Int16 NumberOfFreezeColumnTitles
    {
      get
      {
        Int16 output;

        // Any value that fails Int16.TryParse, or that parses to a negative number, becomes 0. For
        // example, "abc" gives 0, "-3" gives 0, "40000" overflows Int16 and gives 0, and "2" gives
        // 2.
        if (!(Int16.TryParse(GetProperty(GridDesignerWrapper.PROP_GRID_NUMBEROFFREEZECOLUMNTITLES).Value, out output)) || ((Int16)output < 0))
          output = 0;
       
        return output;
      }
    }

    public String FreezeColumnTitlesOffset
    {
      get { 
        string freezeColumnTitlesOffset = GetProperty(GridDesignerWrapper.PROP_GRID_FREEZECOLUMNTITLESOFFSET).Value;
        string freezeColumnTitlesOffsetUnit = GetProperty(GridDesignerWrapper.PROP_GRID_FREEZECOLUMNTITLESOFFSET_UNIT).Value;

        // The stored offset and its unit are kept in two separate properties, and
        // DistanceUnits.GetValue combines them into the single string this property returns.
        return DistanceUnits.GetValue(freezeColumnTitlesOffset, freezeColumnTitlesOffsetUnit);
      }
    }

    public OrderAscDescOptions OrderAscDescComponent
    {
			// This Enum.Parse call is case-sensitive, unlike the one in FreezeColumnTitlesOption.
			// A stored value that differs from a member name only in letter case throws here.
			get { return (OrderAscDescOptions)Enum.Parse(typeof(OrderAscDescOptions), GetProperty(GridDesignerWrapper.PROP_ORDERASCDESCCOMPONENT).Value); }
    }

		public bool GenerateConditionalVisibility
		{
			// bool.Parse accepts "True" or "true" in any letter case, with surrounding white
			// space. Any other value throws FormatException, and null throws
			// ArgumentNullException.
			get { return bool.Parse(GetProperty(GridNodeWrapper.PROP_GENERATECONDITIONALVISIBILITY).Value); }
		}

    public bool ColumnResizing
    {
      get { return bool.Parse(GetProperty(GridDesignerWrapper.PROP_GRID_COLUMNRESIZING).Value); }
    }

    public bool LoadEmptyStandaloneGrid
    {
      get { return bool.Parse(GetProperty(GridDesignerWrapper.PROP_LOAD_EMPTY_STANDALONE_GRID).Value); }
    }

    public override OrderType_Enum OrderingType
    {
      get
      {
        // Conditional is the value returned when the order type property is null or empty.
        OrderType_Enum orderType = OrderType_Enum.Conditional;
        string orderTypeProp = GetProperty(GridDesignerWrapper.PROP_GRIDORDERTYPE).Value;
        if (!string.IsNullOrEmpty(orderTypeProp))
        {
          // A non-empty stored value goes through PropertyModelConverter before parsing, so the
          // stored form does not have to equal the enum member name.
          string parsedValue = PropertyModelConverter.TranslateAllPlatformPropToCSharp(GridDesignerWrapper.PROP_GRIDORDERTYPE, orderTypeProp);
          if (Enum.TryParse(parsedValue, out orderType))
            return orderType;
        }
        return orderType;
      }
    }

		public bool ShouldSelectAttributesVariablesAtRuntime
		{
			// This is an exact, case-sensitive comparison, unlike bool.Parse. "true" or "TRUE"
			// gives false here rather than throwing.
			get { return GetProperty(GridDesignerWrapper.PROP_SHOWCOLUMNSSELECTION).Value == "True"; }
		}

		protected override OrderAttributesCollection orderAttributes
		{
			get
			{
				// A new collection is built on every access. Two reads therefore return different
				// instances.
				return new OrderAttributesCollection(this);
			}
		}

		// This field backs orderOptions and stays null until the first read.
		private OrderOptionsCollection localOrderOptions;
		protected override OrderOptionsCollection orderOptions
		{
			get
			{
        // The collection is built once, from the NodeContext nodes that are attribute, variable or
        // SDT variable nodes. Later reads return the same instance even if NodeContext.Nodes
        // changes afterwards.
        if (localOrderOptions == null)
					localOrderOptions = NodeUtils.CreateOrderOptionsCollection(this, this.NodeContext.Nodes.Where(n => (n is AttributeNode || n is VariableNode || n is SDTVariableNode))); 
				return localOrderOptions;
			}
		}
    #region Import/Export

    private string ExportControlName
    {
      // The attribute found under the key is cast to ControlAttribute, so a key that maps to
      // another attribute kind throws InvalidCastException. The properties below follow the same
      // lookup pattern, casting to MethodAttribute or VariableAttribute as their keys require.
      get { return GeneratorUtils.GetName(this, ((ControlAttribute)RuntimeCacheTableCollection.GetAttribute(this.GetType(), "ctlexport")).Name); }
    }
    private string ExportToCsvControlName
    {
      get { return GeneratorUtils.GetName(this, ((ControlAttribute)RuntimeCacheTableCollection.GetAttribute(this.GetType(), "ctlexporttocsv")).Name); }
    }
    private string ImportFromCsvControlName
    {
      get { return GeneratorUtils.GetName(this, ((ControlAttribute)RuntimeCacheTableCollection.GetAttribute(this.GetType(), "ctlimportfromcsv")).Name); }
    }

    public string ImportFromCsvMethod
    {
      get { return GeneratorUtils.GetName(this, ((MethodAttribute)RuntimeCacheTableCollection.GetAttribute(this.GetType(), "ImportFromCsv")).Name); }
    }
    public string ExportToCsvMethod
    {
      get { return GeneratorUtils.GetName(this, ((MethodAttribute)RuntimeCacheTableCollection.GetAttribute(this.GetType(), "ExportToCsvEvent")).Name); }
    }

    public String ExcelFileName
    {
      get { return GeneratorUtils.GetName(this, ((VariableAttribute)RuntimeCacheTableCollection.GetAttribute(this.GetType(), "ExcelFileName")).Name); }
    }
    public String ExcelErr
    {
      get { return GeneratorUtils.GetName(this, ((VariableAttribute)RuntimeCacheTableCollection.GetAttribute(this.GetType(), "ErrorMesasge")).Name); }
    }

    private string ExportMethodName
    {
      get { return GeneratorUtils.GetName(this, ((MethodAttribute)RuntimeCacheTableCollection.GetAttribute(this.GetType(), "ExportEvent")).Name); }
    }


    public bool ShowExportCSVButton
    {
      // Like ShouldSelectAttributesVariablesAtRuntime, this property is true only for the exact
      // text "True".
      get { return this.GetProperty(GridDesignerWrapper.PROP_SHOW_EXPORT_TO_CSV_BUTTON).Value == "True"; }
    }
    public bool ShowExportExcelButton
    {
      get { return this.GetProperty(GridDesignerWrapper.PROP_SHOW_EXPORT_TO_EXCEL_BUTTON).Value == "True"; }
    }
    #endregion
    #region Column order
    private string SelectedColumnOrderVariable
    {
      get { return GeneratorUtils.GetName(this, ((VariableAttribute)RuntimeCacheTableCollection.GetAttribute(this.GetType(), "SelectedColumnOrder")).Name); }
    }
    #endregion
    #region Inherit Orders
    private string SelectedOrderByVariable
    {
      get { return GeneratorUtils.GetName(this, ((VariableAttribute)RuntimeCacheTableCollection.GetAttribute(this.GetType(), "SelectedOrderBy")).Name); }
    }
    #endregion
    #region Select Columns
    private string SelectColumnsImageListName
    {
      get { return GeneratorUtils.GetName(this, ((ControlAttribute)RuntimeCacheTableCollection.GetAttribute(this.GetType(), "selectcolumns")).Name); }
    }
    #endregion


    #region Conditional Cell Classes

    public override void FixVariablesGenerationSet()
    {
			IGrid grid = this as IGrid;
			// The Cast throws InvalidCastException if any attribute does not implement
			// IGridAttributeNode. The conditional class attributes and variables are added before
			// base.FixVariablesGenerationSet runs, so they are already present when it executes.
			GridExtensionsHelper.AddConditionalClassAttributesAndVars(grid, grid.Attributes.Cast<IGridAttributeNode>().ToList());
			base.FixVariablesGenerationSet();
		}

    public void SetStructureProperties()
    {
      // This context carries the KB model and the HTML and assignment generation types. Only the
      // variable and SDT variable builds below use it; the attribute build does not.
      NodeContext ctx = new NodeContext(this.KBModel, html: this.GetHTMLGenerationType(), assignment: this.GetAssignmentGenerationType());

      // Only visible attributes that allow runtime column selection contribute. The result is
      // typed as object so that the branch below can choose a BuildBaseClasses overload from the
      // list's runtime element type.
      object attributesCellClassesObj = this.Attributes
                                  .Where(att => att.Visible && att.AllowRuntimeColumnSelection)
                                  .Select(att => att.ConditionalCellClasses).ToList();
      string attributesCellClasses = null;
      // If ConditionalCellClasses is a List<string>, the query produces a List<List<string>>. For
      // example, two qualifying attributes with ["a"] and ["b"] give [["a"],["b"]]. Any other
      // element type falls to the else branch, where the cast throws unless the elements are
      // strings.
      if (attributesCellClassesObj is List<List<string>>)
      {
        attributesCellClasses = GridStructureHelper.BuildBaseClasses((List<List<string>>)attributesCellClassesObj);
      }
      else
      {
        attributesCellClasses = GridStructureHelper.BuildBaseClasses((List<string>)attributesCellClassesObj);
      }
      this.GetProperty(GridDesignerWrapper.PROP_ATTRIBUTESCELLCLASSES).Value = attributesCellClasses;
       
      // Variables flagged by ShouldUseExistingVariable are left out of this list. The SDT variable
      // filter below has no such check.
      string variablesCellClasses = GridStructureHelper.BuildBaseClassesFromObjectWithCondition(ctx, this.Variables.
                                                                       Where(var => var.Visible && !var.ShouldUseExistingVariable() && var.AllowRuntimeColumnSelection).
                                                                       Select(var => var.ConditionalCellClasses).ToList());
      this.GetProperty(GridDesignerWrapper.PROP_VARIABLESCELLCLASSES).Value = variablesCellClasses;

      string sdtVariablesCellClasses = GridStructureHelper.BuildBaseClassesFromObjectWithCondition(ctx, this.SDTVariables.
                                                                 Where(var => var.Visible && var.AllowRuntimeColumnSelection).
                                                                 Select(var => var.ConditionalCellClasses).ToList());
      this.GetProperty(GridDesignerWrapper.PROP_SDTVARIABLESCELLCLASSES).Value = sdtVariablesCellClasses;
    }
    #endregion

    #region Order Visualization
    public bool OrderVisualization
    {
      get
      {
        var propOrderVisualization = GetProperty(GridDesignerWrapper.PROP_GRID_SHOW_ORDER_VISUALIZATION).Value;

        // Arrows visualization needs two things. First, at least one order must be dynamic or the
        // column ordering user option must be on. Second, the grid type must be
        // DynamicWithLargeDataSource. For example, arrows with one dynamic order on a grid of any
        // other type gives false.
        if (propOrderVisualization == GridDesignerWrapper.ORDER_VISUALIZATION_ARROWS)
        {
          // allow order through code or allow changing the order of columns at runtime
          return  (this.Orders.Any(o => o.Dynamically) || ShowColumnOrderingUserOption) &&
                  this.GridType == GridType_Enum.DynamicWithLargeDataSource;
        }

        // Any visualization setting other than arrows also ends here, so this property returns
        // true only for the arrows case above.
        return false;
      }
    }
    #endregion
  }
}
