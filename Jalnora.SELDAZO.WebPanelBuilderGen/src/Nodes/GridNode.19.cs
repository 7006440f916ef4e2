/*
 * Describes one grid of a web panel designer and supplies the names, variables and generated code
 * the grid needs. The attributes declare the grid's methods, controls and variables as name
 * templates filled from InternalName. The IGrid members mostly look up child nodes
 * (GridColumnsNode, FiltersNode, OrdersNode, ActionsNode, BusinessAnalysisViewNode) or turn
 * declared ids into variable and control names. A single ImportExportGenerators instance is
 * created on first use and cached in m_ExportGenerators. Several members read it: standard-action
 * checks, subroutine code and the dummy ActionsNode. VariablesForGrid assembles the grid's
 * variable definitions from fixed entries, filters, columns, additional variables and order
 * definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebPanel;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.Genexus.Common.Parts.Grid.Order;
using Jalnora.Genexus.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CommonCode;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The templates are filled with the node's InternalName. For example, with InternalName
    // "Orders" the GridOrders variable becomes GridOrders_Orders and the ExportEvent method
    // becomes 'Export_Orders'. The id "ErrorMesasge" is the one the code looks up, and its
    // generated name is ExcelErr_{InternalName}.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid",typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties="InternalName",
        ManagesChildrenSet = true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Method, MethodVisibilityType_Enum.ClientCommon, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NoAccess, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Export_{InternalName}", false)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    public class GridNode : Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode,
        IVariablesGenerator,
        IGrid,
        IStandardActionsSecurity, 
        Jalnora.SELDAZO.Common.Interop.IGenerateObject,
        IVariablesDefinitionGenerator
    {
        // This constructor casts the parent's own FormDesignerPart. The overload below lets the
        // caller pass the part explicitly; both hand parent and part to BaseGridNode.
        public GridNode(BaseDesignerNode parent) : base(parent, (FormDesignerPart)parent.FormDesignerPart) { }
        public GridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

        // True when at least one export generator reports both category 'S' and category 'R'.
        // StandardActionSubroutineCode accepts a generator with either letter, so a generator can
        // contribute code even when this returns false.
        public override bool GenerateStandardActionsSubroutine()
        {
            return ExportGenerators.List.FirstOrDefault(x => x.GenerateCategory('S') && x.GenerateCategory('R')) != null;
        }

        // The instance is created once, bound to this node, and reused on every later read, so the
        // getter never returns null.
        public ImportExportGenerators ExportGenerators
        {
            get
            {
                if (m_ExportGenerators == null)
                {
                    m_ExportGenerators = new ImportExportGenerators(this);
                }
                return m_ExportGenerators;
            }
        }

        // The columns child supplies the content page properties; the result is null when the grid
        // has no GridColumnsNode child.
        public override IContentPageProperties GetContentPageProperties()
        {
            return this.GetChildByType<GridColumnsNode>();
        }

        // The result is null, not an empty string, unless the panel targets GX15 or dummy actions
        // are allowed. Otherwise, each generator with category 'S' or 'R' appends its subroutine,
        // in list order. An empty string therefore means the case applied but no generator
        // matched.
        public override string StandardActionSubroutineCode()
        {
            StringBuilder sb = null;

            if (IsWebPanelGeneratedForGX15() || CanUseDummyActions)
            {
                sb = new StringBuilder();

                foreach (ImportExportGenerator ieGenerator in ExportGenerators.List)
                {
                    if (ieGenerator.GenerateCategory('S') || ieGenerator.GenerateCategory('R'))
                    {
                        sb.Append(ieGenerator.GenerateSubroutine());
                    }
                }

                return sb.ToString();
            }
            return null;
        }

        private FiltersNode FiltersNode
        {
            get { return GetChildByType<FiltersNode>(); }
        }

        // Yields an empty sequence rather than null when the grid has no FiltersNode, so callers
        // can enumerate without a check.
        private IEnumerable<VariableNode> FilterNodes
        {
            get
            {
                FiltersNode filtersNode = FiltersNode;
                if (filtersNode != null)
                    return filtersNode.GetNodesByType<VariableNode>();
                return Enumerable.Empty<VariableNode>();
            }
        }

        // A real ActionsNode child always wins. Without one, a dynamic ActionsNode is built only
        // if the generators ask for standard actions. It is then cached and reused, and its Grid
        // is reset to this node on every read. With neither, the result is null.
        public override ActionsNode IWebFormActionsContainer
        {
            get
            {
                if (GetChildByType<ActionsNode>() != null)
                {
                    return GetChildByType<ActionsNode>();
                }
                if (ExportGenerators != null && ExportGenerators.List.GenerateStandardActions)
                {
                    if (_dummyActionsNode == null)
                    {
                        _dummyActionsNode = new ActionsNode(this, (FormDesignerPart)this.FormDesignerPart); // This will create a dynamic ActionsNode 
                    }
                    _dummyActionsNode.Grid = this;
                    return _dummyActionsNode;
                }
                return null;
            }
        }

        // Climbs the parent chain until it finds a node implementing IForm, and returns null if
        // the chain runs out first. Each parent is cast to BaseDesignerNode, so a parent of
        // another type throws instead of ending the walk.
        IForm IGrid.Form
        {
            get
            {
                BaseDesignerNode node = (BaseDesignerNode)this.Parent;
                while (node != null && !(node is IForm))
                {
                    node = (BaseDesignerNode)node.Parent;
                }
                return node as IForm;
            }
        }

        string IGrid.ControlName
        {
            get { return ControlName; }
        }

        IStandardGridContent IGrid.StandardGridContent
        {
            get { return GetChildByType<GridColumnsNode>(); }
        }

        // This grid type has no layout content, so callers always get null here.
        IGridElementContent IGrid.LayoutContent
        {
            get { return null; }
        }

        IGridElementContent IGrid.BusinessAnalysisView
        {
            get { return GetChildByType<BusinessAnalysisViewNode>(); }
        }

        // Delegates to the base class's runtime column selection value.
        bool IGrid.AllowColumnSelection
        {
            get
            {
                return GetAllowRuntimeColumnSelectionValue();
            }
        }
        // Column reordering is offered only when the root node is generated with the Bootstrap
        // generator. In that case the GridColumnsNode's AllowRuntimeColumnReorder setting is
        // returned, and Never is returned when there is no columns node. Any other generator
        // always gives Never.
        public RuntimeColumnReorderValue GetAllowRuntimeColumnOrderCustomizationEffectiveValue()
        {
            if (WebFormGenerationUtils.Instance.GetWebPanelGeneratorType(RootNode) != WebFormGenerators_Enum.Boostrap)
                return RuntimeColumnReorderValue.Never;

            if(GetChildByType<GridColumnsNode>() != null)
            {
                return GetChildByType<GridColumnsNode>().AllowRuntimeColumnReorder;
            }

            return RuntimeColumnReorderValue.Never;
        }

        // Returns the advanced conditions serialized as XML, or null when none are set.
        string IGrid.Conditions
        {
            get
            {
                Code advancedConditions = AdvancedConditions;
                if (advancedConditions == null)
                    return null;
                return advancedConditions.ToXml();
            }
        }

        // True only when a base transaction name is set and the export generators request standard
        // actions; BaseTrn is not resolved here, so it need not name a transaction.
        public bool GenerateStandardActionsSecurity
        {
            get
            {
                return BaseTrn != null && ExportGenerators.List.GenerateStandardActions;
            }
        }

        IFiltersComponent IGrid.Filters
        {
            get { return GetChildByType<FiltersNode>(); }
        }

        IGridOrders IGrid.OrdersComponent
        {
            get { return GetChildByType<OrdersNode>(); }
        }

        // These lookups turn the declared ids into concrete names. For example, "GridMetadata"
        // resolves through the template GridMetadata_{InternalName}.
        string IGrid.GetGridMetadataVariableName()
        {
            return GetVariableNameFromId("GridMetadata");
        }

        string IGrid.GetGridMetadataActionGroupVariableName()
        {
            return GetVariableNameFromId("GridMetadataActionGroup");
        }

        string IGrid.GetGridMetadataColumnVariableName()
        {
            return GetVariableNameFromId("GridMetadataColumn");
        }

        string IGrid.GetMetadataColumnGroupVariableName()
        {
            return GetVariableNameFromId("GridMetadataColumnGroup");
        }

        string IGrid.GetMultiRowItemSelectedVariableName()
        {
            return GetVariableNameFromId("ItemSelected");
        }

        string IGrid.GetGridExtensionsUCControlName()
        {
            return GetControlNameFromId("ExtendedGridUC");
        }

        // Uses the same Bootstrap test that GetAllowRuntimeColumnOrderCustomizationEffectiveValue
        // applies.
        bool IGrid.IsGeneratingResponsive()
        {
            return WebFormGenerationUtils.Instance.GetWebPanelGeneratorType(RootNode) == WebFormGenerators_Enum.Boostrap;
            
        }

        // Resolves the BaseTrn name in the model on every read. It is true only when the name is
        // set and the object found is a Transaction.
        public bool UseBaseTrn
        {
            get { return BaseTrn != null && new EntityName(BaseTrn).GetKBObject(((KBObjectPart)FormDesignerPart).Model) is Transaction; }
        }

        // Returns that same resolved Transaction, or null when BaseTrn is empty or names an object
        // of another type.
        public Transaction GetBaseTrn()
        {
            if (BaseTrn == null)
                return null;

            return (new EntityName(BaseTrn).GetKBObject(((KBObjectPart)FormDesignerPart).Model) as Transaction);
        }

        // This grid has no data selector, so both this and DataSelectorParameterValues are null.
        public DataSelector FormDataSelector
        {
            get { return null; }
        }

        public string[] DataSelectorParameterValues
        {
            get { return null; }
        }

        // Resolves the export layout reference in the model; the result is null when no reference
        // is set or the object is not a Procedure.
        public Procedure ExportToCsvLayoutProcedure
        {
            get 
            {
                KBObjectReference importFromCsvLayoutObject = ExportToCsvLayoutObject;
                return importFromCsvLayoutObject == null ? (Procedure)null : importFromCsvLayoutObject.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Procedure;
            }
        }

        // Resolves the import layout reference in the same way, returning null when it is unset or
        // the object is not a Procedure.
        public Procedure ImportFromCsvLayoutProcedure
        {
            get
            {
                KBObjectReference importFromCsvLayoutObject = ImportFromCsvLayoutObject;
                return importFromCsvLayoutObject == null ? (Procedure)null : importFromCsvLayoutObject.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Procedure;
            }
        }

        // True when at least one OrdersNode child exists.
        public bool HasOrders
        {
            get
            {
                return (GetChildByType<OrdersNode>() != null);
            }
        }

        // Builds the full list in a fixed order: optional selection variables, fixed metadata and
        // state variables, filter variables, column filter variables, additional variables, then
        // order definitions. Names are prefixed with "&" where they are built from ids. Character
        // sizes are fixed per variable, for example 256000 for the metadata strings and 2000 for
        // the file name and error text.
        public IEnumerable<VariableDefinition> VariablesForGrid()
        {
            List<VariableDefinition> varDefinition = new List<VariableDefinition>();
            // Column selection adds the column order and the freeze-title flag, the latter as 64
            // characters.
            if (this.ConfigurationDefs.List.GenerateColumnSelection)
            {
                varDefinition.Add(new VariableDefinition("&" + GetVariableNameFromId("SelectedColumnOrder", true), eDBType.CHARACTER, 256000));
                varDefinition.Add(new VariableDefinition("&" + GetVariableNameFromId("FreezeColumnTitles", true), eDBType.CHARACTER, 64));
            }
            if (this.ConfigurationDefs.List.GenerateRowSelection)
            {
                // Any "&" in the returned name is removed before one is prefixed, so the
                // definition carries exactly one leading "&".
                varDefinition.Add(new VariableDefinition("&" + GetVariableNameFromId("GridRowSelected").Replace("&", "")));
            }
            if (this.ConfigurationDefs.List.GenerateConfigurationTabs)
            {
                varDefinition.Add(new VariableDefinition("&" + GetVariableNameFromId("SelectedTab")));
            }
            varDefinition.Add(new VariableDefinition("&" + GetVariableNameFromId("SelectedColumnOrder", true), eDBType.CHARACTER, 256000));
            varDefinition.Add(new VariableDefinition("&" + GetVariableNameFromId("GridMetadataActionGroup", true), ActionGroupsMetadata_Generator.ActionGroupsMetadata_Generator.GetTypeDefinition(this)));
            varDefinition.Add(new VariableDefinition("&" + GetVariableNameFromId("GridMetadataColumnGroup", true), ColumnGroupsMetadata_Generator.ColumnGroupTextMetadata_Generator.GetTypeDefinition(this)));
            varDefinition.Add(new VariableDefinition("&" + GetVariableNameFromId("GridMetadataColumn", true), ColumnsMetadata_Generator.ColumnsMetadata_Generator.GetTypeDefinition(this)));
            varDefinition.Add(new VariableDefinition("&" + GetVariableNameFromId("SelectedBar", false), eDBType.CHARACTER, 512));
            varDefinition.Add(new VariableDefinition("&" + GetVariableNameFromId("SelectedOrderBy", true), eDBType.CHARACTER, 256000));
            varDefinition.Add(new VariableDefinition("&" + GetVariableNameFromId("GridMetadata", true), eDBType.CHARACTER, 256000));
            varDefinition.Add(new VariableDefinition("&" + GetVariableNameFromId("GridFavoriteMetadata", true), eDBType.CHARACTER, 256000));
            varDefinition.Add(new VariableDefinition("&" + GetVariableNameFromId("ExcelFileName", true), eDBType.CHARACTER, 2000));
            varDefinition.Add(new VariableDefinition("&" + GetVariableNameFromId("ErrorMesasge", true), eDBType.CHARACTER, 2000));
            varDefinition.Add(new VariableDefinition("&" + GetVariableNameFromId("GridOrders", true), GridOrders_Generator.GridOrdersList_Generator.GetTypeDefinition(this)));
            varDefinition.Add(new VariableDefinition("&" + GetVariableNameFromId("GridOrder", true), GridOrders_Generator.GridOrder_Generator.GetTypeDefinition(this)));
            // These flags record whether any FiltersNode supplied attributes or variables. If none
            // did, the columns' own filter definitions are used instead. The two kinds are decided
            // separately.
            bool filtersAttributesEmpty = true;
            bool filtersVariablesEmpty = true;
            // Example: one FiltersNode with attributes but no variables. Attribute definitions
            // then come from that node, while variable definitions come from the columns below.
            List<FiltersNode> allNodesByType = GetAllNodesByType<FiltersNode>();
            if (allNodesByType.Count > 0)
            {
                foreach (FiltersNode filtersNode in allNodesByType)
                {
                    if (!filtersNode.Attributes.Empty)
                    {
                        foreach (string key in filtersNode.Attributes.Keys)
                        {
                            VariableDefinition variableDefinition = filtersNode.Attributes.GetVariableDefinition(key);
                            // Each filter attribute definition gets an empty initial value before
                            // it is added.
                            variableDefinition.InitializeValue = "";
                            varDefinition.Add(variableDefinition);
                        }
                        filtersAttributesEmpty = false;
                    }
                    if (!filtersNode.Variables.Empty)
                    {
                        filtersVariablesEmpty = false;
                        foreach (string key in filtersNode.Variables.Keys)
                            varDefinition.Add(filtersNode.Variables.GetVariableDefinition(key));
                    }
                }
            }
            // Used only when no FiltersNode had attributes. Columns whose FilterVariableName
            // property is writable then supply their filter variables, each with an empty initial
            // value.
            if (filtersAttributesEmpty)
            {
                foreach (GridColumn column in this.Columns)
                {
                    if (column.IsPropertyWritable("FilterVariableName"))
                    {
                        foreach (string key in column.FilterVariables.Keys)
                        {
                            VariableDefinition variableDefinition = column.FilterVariables.GetVariableDefinition(key);
                            variableDefinition.InitializeValue = "";
                            varDefinition.Add(variableDefinition);
                        }
                    }
                }
            }
            // Used only when no FiltersNode had variables. The same writable columns supply their
            // plain variables, unchanged.
            if (filtersVariablesEmpty)
            {
                foreach (GridColumn column in this.Columns)
                {
                    if (column.IsPropertyWritable("FilterVariableName"))
                    {
                        foreach (string key in column.Variables.Keys)
                            varDefinition.Add(column.Variables.GetVariableDefinition(key));
                    }
                }
            }
            foreach (string key in AdditionalVariables.Keys)
                varDefinition.Add(AdditionalVariables.GetVariableDefinition(key));

            // Order definitions are marked ReferToSdt before being appended, and they come last in
            // the list.
            foreach (VariableDefinition varDef in this.OrdersDefinitionList())
            {
                varDef.ReferToSdt = true;
                varDefinition.Add(varDef);
            }
            
            return varDefinition;
        }

        // Appends the OrderedBy variable as VARCHAR with an empty description. Its name has no "&"
        // prefix, while IGrid.OrderByVariableName below adds one.
        public void DefineOrderVariables(List<VariableDefinition> varDefinition)
        {
            varDefinition.Add(new VariableDefinition(base.GetVariableNameFromId("OrderedBy"), eDBType.VARCHAR) { Description = string.Empty });
            
        }

        string IGrid.OrderByVariableName
        {
            get { return "&" + GetVariableNameFromId("OrderedBy"); }
        }

        string IGrid.GetUserControlSelectedOrderByVariableName()
        {
            return GetVariableNameFromId("SelectedOrderBy");
        }


        string IGrid.GetUserControlSelectedColumnOrderVariableName()
        {
            return GetVariableNameFromId("SelectedColumnOrder");
        }

        // This name comes from the root node, not from the grid, so it does not follow the grid's
        // InternalName templates.
        string IGrid.GetGridConfigurationVariableName()
        {
            return RootNode.GetVariableNameFromId("GridConfiguration");
        }

        // Appends definitions only for grid variables that are based on an object or use an
        // existing variable with type info. Other nodes add nothing. Each Variable is created in
        // the owning object's VariablesPart, and only its Name is used in the definition.
        public void DefineGridViewVariables(List<VariableDefinition> variableDefinition)
        {
            VariablesPart variablesPart = ((KBObjectPart)this.FormDesignerPart).KBObject.Parts.Get<VariablesPart>();
            foreach (VariableNode node in GridVariables)
            {
                Variable variable = new Variable(variablesPart);
                variable.Name = node.VariableName;

                // For a BasedOn node, the base is applied to the variable. The definition is then
                // typed by the referenced model object, cast with as to ITypedObject, which gives
                // null if the object is not typed.
                if (node.BasedOn != null)
                {
                    node.SetBasedOnToVariable(variable);
                    VariableDefinition vDefinition = new VariableDefinition(variable.Name, node.BasedOn.GetKBObject(((KBObjectPart)node.FormDesignerPart).Model) as ITypedObject);
                    variableDefinition.Add(vDefinition);
                }
                else if (node.UseExistingVariable)
                {
                    // An existing variable without TypeInfo is skipped, since no type is available
                    // for its definition.
                    if (node.TypeInfo != null)
                    {
                        VariableDefinition vDefinition = new VariableDefinition(variable.Name, node.TypeInfo);
                        variableDefinition.Add(vDefinition);
                    }
                }

                
            }
        }

        // False when there is no OrdersNode; otherwise the OrdersNode's Ascending flag decides.
        public bool HasOrderSelection
        {
            get
            {
                if (this.GetChildByType<OrdersNode>() == null)
                    return false;
                return GetChildByType<OrdersNode>().Ascending;
            }
        }

        // The grid takes no parameters, so each call returns a new empty list.
        public IEnumerable<string> GetParameters()
        {
            return new List<string>();
        }
    }
}
