/*
 * Defines the designer node for a grid. Attributes declare the runtime variables, controls, events
 * and subroutines it owns, each named from the node's InternalName. The IGrid members are answered
 * mostly from child nodes: GridColumnsNode, FiltersNode, BusinessAnalysisViewNode and OrdersNode.
 * Export is gated by ShouldGenerateExport together with the root node's ExportAction, and it
 * decides whether a standard-actions subroutine, security and a fallback actions container are
 * produced. Editable settings are stored through GetPropertyValue/SetPropertyValue under string
 * keys that match each property's name. Validation extends the base checks with a warning about
 * infinite scrolling and delegation to a layout object.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Common.Diagnostics;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Interop definition
    // Every variable, control and method name template below embeds {InternalName}, so the
    // generated names of one grid stay apart from those of another grid with a different internal
    // name.
    [NodeDefinition("Grid", false,
    "LanviRa.Resources.Icons, Grid",
    typeof(Icons),
    InternalNameVisible = true,
    InternalNameDescription = "Name",
    CaptionProperties = "InternalName",
    ManagesChildrenSet = true)]
    /////////////////////Runtime Variables/////////////////////////////
    [VariableDef("GridTotal", VariableVisibilityType.Private, "GridTotal_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType.Private, "GridTotals_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType.Private, "GridColumns_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType.Private, "ExcelFileName_{InternalName}", true)]
    //////////////////////////////////////////////////////////////////
    [ControlDef("OrderByUC", ControlType.Control, ControlVisibilityType.Private, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType.Control, ControlVisibilityType.Private, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType.Control, ControlVisibilityType.Private, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType.Control, ControlVisibilityType.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType.Control, ControlVisibilityType.Private, "Export_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType.Control, ControlVisibilityType.Private, "SELDAZOSelectColumns{InternalName}", false)]
    /////////////////////Referenced Events/////////////////////////////
    [MethodDef("OnLineActivateSubroutine", MethodType.Subroutine, MethodVisibilityType.Protected, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType.Event, MethodVisibilityType.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OrderByUCClick", MethodType.Event, MethodVisibilityType.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]

    ////////////////////////Generated//////////////////////////////////
    [MethodDef("SelectColumns", MethodType.Event, MethodVisibilityType.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType.Event, MethodVisibilityType.Private, "'Export_{InternalName}'", true)]
    [MethodDef("HideShowColumns", MethodType.Subroutine, MethodVisibilityType.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SwitchToGridView", MethodType.Event, MethodVisibilityType.Global, "'ToggleContentView_{InternalName}'", true)]
    /////////////////////////////////////////////////////////////////////
    #endregion
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        public GridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        { }

        /// <summary>
        /// Both conditions must hold: export has to be generated for this grid and the root node's
        /// ExportAction has to be enabled. StandardActionSubroutineCode depends on this result.
        /// </summary>
        public override bool GenerateStandardActionsSubroutine()
        {
            return this.ShouldGenerateExport() && this.GetRootNode().ExportAction.Enabled;
        }

        public override IContentPageProperties GetContentPageProperties()
        {
            return this.GetChildByType<GridColumnsNode>();
        }

        /// <summary>
        /// Returns null whenever the gate above is false. Otherwise the root's ExportAction must
        /// actually be an ExportAction instance, because the as-cast result is dereferenced
        /// directly.
        /// </summary>
        public override string StandardActionSubroutineCode()
        {
            if (this.GenerateStandardActionsSubroutine())
            {
                return (this.GetRootNode().ExportAction as ExportAction).GetSubroutineCode();
            }
            return null;
        }

       

        /// <summary>
        /// Re-queried on every access rather than cached; it is null when the grid has no
        /// FiltersNode child, and callers below guard against that.
        /// </summary>
        private FiltersNode FiltersNode
        {
            get
            {
                return this.GetChildByType<FiltersNode>();
            }
        }

        /// <summary>
        /// Yields an empty sequence instead of null when there is no FiltersNode, so
        /// IGrid.FilterAttributes can be enumerated without a null check.
        /// </summary>
        private IEnumerable<VariableNode> FilterNodes
        {
            get
            {
                if (this.FiltersNode == null)
                    return Enumerable.Empty<VariableNode>();
                return this.FiltersNode.GetNodesByType<VariableNode>();
            }
        }

        /// <summary>
        /// Resolution order: a real ActionsNode child always wins. Without one, null is returned
        /// unless export is generated; note that this checks ShouldGenerateExport only, not
        /// ExportAction.Enabled. In the export case a fallback ActionsNode is built once, filled
        /// with default actions for this grid, and reused from _dummyActionsNode on later calls.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            get
            {
                if (this.GetChildByType<ActionsNode>() != null)
                    return this.GetChildByType<ActionsNode>();
                if (!this.ShouldGenerateExport())
                    return null;
                if (this._dummyActionsNode == null)
                {
                    this._dummyActionsNode = new ActionsNode(this, this.FormDesignerPart);
                    this._dummyActionsNode.InitializeDefaultActions(this);
                }
                return this._dummyActionsNode;
            }
        }

        #region IGrid
        IForm IGrid.Form
        {
            get
            {
                BaseDesignerNode p = null;
                // Starts at this node itself and climbs Parent links, stopping at the first node
                // that implements IForm. The result is null if no ancestor does.
                for (p = this; p != null && (p is IForm) == false; p = p.Parent) { }
                return p as IForm;
            }
        }

        string IGrid.Name
        {
            get
            {
                return this.InternalName;
            }
        }

        IGridElementContent IGrid.Fields
        {
            get
            {
                return this.GetChildByType<GridColumnsNode>();
            }
        }

        /// <summary>
        /// This grid supplies no separate layout content. AdvancedFilterAttributes likewise returns
        /// null and its optional count is 0.
        /// </summary>
        IGridElementContent IGrid.LayoutContent
        {
            get
            {
                return null;
            }
        }

        IGridElementContent IGrid.BusinessAnalysisView
        {
            get
            {
                return this.GetChildByType<BusinessAnalysisViewNode>();
            }
        }

        bool IGrid.AllowColumnSelection
        {
            get
            {
                return this.GetAllowRuntimeColumnSelectionValue();
            }
        }

        string IGrid.GridInternalName
        {
            get
            {
                return this.InternalName;
            }
        }

        bool IGrid.IncludeGenericFilter
        {
            get
            {
                // True only when a FiltersNode exists and it reports a generic filter.
                return this.FiltersNode != null && this.FiltersNode.HasGenericFilter;
            }
        }

        IEnumerable<IFilterAttribute> IGrid.FilterAttributes
        {
            get
            {
                return this.FilterNodes;
            }
        }

        IEnumerable<IFilterAttribute> IGrid.AdvancedFilterAttributes
        {
            get
            {
                return null;
            }
        }

        int IGrid.OptionalAdvancedFilterAttributesCount
        {
            get { return 0; }
        }

        /// <summary>
        /// Exposes the program text of AdvancedConditions, or null when no condition code is set.
        /// </summary>
        string IGrid.Conditions
        {
            get 
            {
                Code conditions = this.AdvancedConditions;
                return conditions == null ? null : conditions.Program;
            }
        }

        /// <summary>
        /// Requires only that a BaseTrn reference is set and export is generated. Unlike
        /// UseBaseTrn, it does not check that the reference resolves in the model.
        /// </summary>
        public bool GenerateStandardActionsSecurity
        {
            get {
                return BaseTrn != null && this.ShouldGenerateExport();
            }
        }

        /// <summary>
        /// The filters' SummaryGenerator supplies a ResultingKey, which is loaded from this node's
        /// Model. The result is null when there is no generator or the loaded object is not a
        /// Procedure.
        /// </summary>
        Procedure IGrid.SummaryGenerator
        {
            get 
            {
                if (this.FiltersNode?.SummaryGenerator == null)
                    return null;

                return KBObject.Get(this.Model, this.FiltersNode.SummaryGenerator.ResultingKey) as Procedure;
            }
        }

        /// <summary>
        /// Maps the fixed id "LanviRaGenericSearchField" through the same id-to-name lookup used
        /// for the other grid variables.
        /// </summary>
        string IGrid.GenericFilterVariableName
        {
            get 
            {
                return this.GetVariableNameFromId("LanviRaGenericSearchField");
            }
        }

        #region IGrid
        /// <summary>
        /// True only when BaseTrn is set and it resolves to an object in the form's model;
        /// ShouldUseBaseTrn returns this same value.
        /// </summary>
        public bool UseBaseTrn
        {
            get
            {
                return (BaseTrn != null &&
                       ((BaseTrn.GetKBObject(this.FormDesignerPart.Model)) != null));
            }
        }

        /// <summary>
        /// Resolves the reference up to twice and returns null when it is unset, does not resolve,
        /// or does not resolve to a Transaction.
        /// </summary>
        public Transaction GetBaseTrn()
        {
            if (BaseTrn != null && ((BaseTrn.GetKBObject(this.FormDesignerPart.Model)) != null))
                return BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
            return null;
        }

        public Jalnora.Genexus.Common.Objects.DataSelector FormDataSelector
        {
            get
            {
                return null;
            }
        }

        public string[] DataSelectorParameterValues
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Null-conditional: yields null when ExportLayout is unset or does not resolve to a
        /// Procedure.
        /// </summary>
        public Jalnora.Genexus.Common.Objects.Procedure ExportLayoutProcedure
        {
            get
            {
                return this.ExportLayout?.GetKBObject(this.FormDesignerPart.Model) as Procedure;
            }
        }

        /// <summary>
        /// Tests the collection returned by GetChildrenByType for null, not whether any OrdersNode
        /// is present.
        /// </summary>
        public bool HasOrders
        {
            get
            {
                return GetChildrenByType<OrdersNode>() != null;
            }
        }

        /// <summary>
        /// Declares one CHARACTER variable for the current ordering. OrderByVariableName refers to
        /// the same name, so the two must keep using the same "OrderedBy" id.
        /// </summary>
        public void DefineOrderVariables(List<VariableDefinition> varDefinition)
        {
            varDefinition.Add(new VariableDefinition(base.GetVariableNameFromId("OrderedBy"), Jalnora.Genexus.Common.eDBType.CHARACTER));
        }

        /// <summary>
        /// Prefixes the resolved name with "&amp;"; for example, if the id resolves to X, this
        /// returns "&amp;X".
        /// </summary>
        public string OrderByVariableName
        {
            get { return "&" + this.GetVariableNameFromId("OrderedBy"); }
        }

        /// <summary>
        /// For each grid variable a Variable is created against the KB object's VariablesPart to
        /// carry the name and based-on settings. BasedOn takes precedence, and its typed KB object
        /// supplies the type. Otherwise, an existing variable with TypeInfo uses that type. A node
        /// meeting neither condition adds no definition.
        /// </summary>
        public void DefineGridViewVariables(List<VariableDefinition> variableDefinition)
        {
            Jalnora.Genexus.Common.Parts.VariablesPart variablesPart = this.FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>();
            foreach (VariableNode varNode in this.GridVariables)
            {
                Jalnora.Genexus.Common.Variable pVariable = new Jalnora.Genexus.Common.Variable(variablesPart);
                pVariable.Name = varNode.VariableName;
                if (varNode.BasedOn != null)
                {
                    varNode.SetBasedOnToVariable(pVariable);
                    variableDefinition.Add(new VariableDefinition(pVariable.Name, varNode.BasedOn.GetKBObject(varNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject));
                }
                else if (varNode.UseExistingVariable && null != varNode.TypeInfo)
                {
                    variableDefinition.Add(new VariableDefinition(pVariable.Name, varNode.TypeInfo));
                }
            }
        }

        /// <summary>
        /// False when there is no OrdersNode child; otherwise it defers to that node's
        /// AllowOrderSelection.
        /// </summary>
        public bool HasOrderSelection
        {
            get
            {
                if (this.GetChildByType<OrdersNode>() == null)
                    return false;
                return this.GetChildByType<OrdersNode>().AllowOrderSelection;
            }
        }

        /// <summary>
        /// The grid contributes no parameters, and DefineParameters and DefineAdditionalVariables
        /// below add no definitions.
        /// </summary>
        public IEnumerable<string> GetParameters()
        {
            return new List<string>();
        }

        public void DefineParameters(List<VariableDefinition> variableDefinitions, Jalnora.Architecture.Common.Objects.KBModel model)
        {

        }

        public void DefineAdditionalVariables(List<VariableDefinition> variableDefinitions)
        {

        }

        bool IGrid.ShouldUseBaseTrn()
        {
            return UseBaseTrn;
        }

        /// <summary>
        /// The infinite-scrolling warning is added only when base validation passed, paging is
        /// InfiniteScrolling and the grid has aggregations. Being warning level, it does not change
        /// the result. After that, a base failure returns false. A grid nested under a
        /// BusinessAnalysisViewNode returns its layout object's validation result; any other grid
        /// is valid.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool result = base.InternalValidateData(output);

            if (result && this.GetPagingMode() == PagingMode.InfiniteScrolling && GridContainsAggregations())
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.ErrorInfiniteScrollingWithAggregations, Jalnora.Common.Diagnostics.MessageLevel.Warning,
                    new FormDesignerPosition(this)));
            }

            if (!result)
                return false;

            if (this.IsChildOf(typeof(BusinessAnalysisViewNode)))
                return this.GetLayoutObject().ValidateData(output);
            else
                return true;
        }

        #endregion
        #endregion

        #region ICaption override

        /// <summary>
        /// Falls back to BAVCaption when InternalName is null or empty, so an unnamed grid still
        /// shows a caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if(string.IsNullOrEmpty(this.InternalName))
                    return this.BAVCaption;
                return this.InternalName;
            }
        }

        #endregion

    #region Properties

    #region Export

    /// <summary>
    /// Stored under the key "Theme" with default "Grid_WorkWith". Its visibility in the designer is
    /// decided by the "Scroll" resolver, and its class list is limited to the spreadsheet-theme
    /// base class.
    /// </summary>
    [NodePropertyDefinition]                              
    [BaseClassType(BaseClassTypesEnum.GridSpreadSheetTheme)]
    [BaseDesignerNodeVisibleResolver("Scroll")]
    [Category("Appearance")]
    [DefaultValue("Grid_WorkWith")]
    [Description("Class")]                              
    public override ClassType Theme
    {
        get { return this.GetPropertyValue<ClassType>("Theme"); }
        set { this.SetPropertyValue("Theme", value); }
    }

    /// <summary>
    /// Stored under "CustomRender"; the empty resolver name leaves visibility to the resolver's
    /// default handling.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("")]
    public UserControlReference CustomRender
    {
        get { return this.GetPropertyValue<UserControlReference>("CustomRender"); }
        set { this.SetPropertyValue("CustomRender", value); }
    }

    /// <summary>
    /// Defaults to false and controls the visibility of GenerateOnLineActivateEvent below.
    /// </summary>
    [NodePropertyDefinition]
    [DefaultValue(false)]
    [Category("Behavior")]
    public bool AllowSelection
    {
        get { return this.GetPropertyValue<bool>("AllowSelection"); }
        set { this.SetPropertyValue("AllowSelection", value); }
    }

    /// <summary>
    /// Shown only according to AllowSelection and defaults to true.
    /// </summary>
    [NodePropertyDefinition]
    [DefaultValue(true)]
    [Category("Behavior")]
    [BaseDesignerNodeVisibleResolver("AllowSelection")]
    public bool GenerateOnLineActivateEvent
    {
        get { return this.GetPropertyValue<bool>("GenerateOnLineActivateEvent"); }
        set { this.SetPropertyValue("GenerateOnLineActivateEvent", value); }
    }


    /// <summary>
    /// Defaults to false. Its name is the visibility resolver for GeneratedExportObjectName,
    /// ExportLayout and ExportCondition, so those settings follow this flag in the designer.
    /// </summary>
    [NodePropertyDefinition()]
    [Category("Modes")]
    [Description("Export (Spreadsheet)")]
    [DefaultValue(false)]
    [DescriptionHelper(typeof(Messages), "ExportCaptionHelper")]
    [BaseDesignerNodeVisibleResolver("")]
    public bool Export
    {
        get { return this.GetPropertyValue<bool>("Export"); }
        set { this.SetPropertyValue("Export", value); }
    }





    /// <summary>
    /// Its default is computed by the "OnParentChange" resolver, which ExportLayout also uses.
    /// </summary>
    [NodePropertyDefinition()]
    [Category("Modes")]
    [BaseDesignerNodeVisibleResolver("Export")]
    [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
    public string GeneratedExportObjectName
    {
        get
        {
            return this.GetPropertyValue<string>("GeneratedExportObjectName");
        }
        set
        {
            this.SetPropertyValue("GeneratedExportObjectName", value);
        }
    }


    /// <summary>
    /// Restricted to Procedure references; ExportLayoutProcedure resolves it against the form's
    /// model.
    /// </summary>
    [NodePropertyDefinition()]
    [Category("Modes")]
    [BaseDesignerNodeVisibleResolver("Export")]
    [KBObjectReferenceSettings(typeof(Procedure))]
    [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
    public KBObjectReference ExportLayout
    {
        get
        {
            return this.GetPropertyValue<KBObjectReference>("ExportLayout");
        }
        set
        {
            this.SetPropertyValue("ExportLayout", value);
        }
    }

    /// <summary>
    /// Stored as plain text under "ExportCondition" and shown according to the Export flag.
    /// </summary>
    [NodePropertyDefinition()]
    [Category("Modes")]
    [BaseDesignerNodeVisibleResolver("Export")]
    public string ExportCondition
    {
        get
        {
            return this.GetPropertyValue<string>("ExportCondition");
        }
        set
        {
            this.SetPropertyValue("ExportCondition", value);
        }
    }
    #endregion

    #region Runtime Properties

    /// <summary>
    /// False when the grid has no GridColumnsNode child. Otherwise it returns that child's
    /// AllowRuntimeColumnSelection, which IGrid.AllowColumnSelection exposes.
    /// </summary>
    public bool GetAllowRuntimeColumnSelectionValue()
    {
        if (this.GetChildByType<GridColumnsNode>() == null)
            return false;
        return this.GetChildByType<GridColumnsNode>().AllowRuntimeColumnSelection;
    }


    #endregion
    #endregion
    }
}
