/*
 * Models a grid element inside a form designer tree and answers the grid interface by looking up
 * its child nodes: columns, filters, advanced filters, orders, actions and business analysis view.
 * The class attributes declare per-grid controls, variables, events and subroutines whose
 * generated names embed the grid's internal name. A lazily built set of export generators is
 * shared state: it decides whether a standard-actions subroutine is produced, supplies that
 * subroutine's code, and decides whether an empty actions container is created. Other members
 * resolve the base transaction and layout procedures against the KB model, and build variable
 * definitions for orders and grid variables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UI;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeProperties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each template's {InternalName} placeholder is filled with the node's internal name, so
    // several grids on one form get distinct names. For example, a grid named Grid1 gets the
    // control OrderByUC_Grid1 and the variable GridOrders_Grid1.
    [NodeDefinition("Grid", false
        , "LanviRa.Resources.Icons, Grid", typeof(Icons), ManagesChildrenSet = true
        , InternalNameVisible = true, InternalNameDescription = "Name"
        , CaptionProperties = "InternalName")]
    [ControlDef("OrderByUC", ControlType_Enum.String, ControlVisibilityType_Enum.Internal, "OrderByUC_{InternalName}")]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.String, ControlVisibilityType_Enum.Internal, "GridTotalsUC_{InternalName}")]
    [ControlDef("SelectColumns", ControlType_Enum.String, ControlVisibilityType_Enum.Internal, "SELDAZOSelectColumns{InternalName}")]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.String, ControlVisibilityType_Enum.Internal, "FreezeColumnTitlesContainer_{InternalName}")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}")]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.String, ControlVisibilityType_Enum.Internal, "ImportFromCsvControl_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.String, ControlVisibilityType_Enum.Internal, "ColumnFilterSections_{InternalName}")]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Internal, "GridTotal_{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.String, ControlVisibilityType_Enum.Internal, "Export_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}")]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Internal, "GridTotals_{InternalName}")]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Internal, "FreezeColumnTitles_{InternalName}")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn_{InternalName}")]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, "ExcelFileName_{InternalName}")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, "ExcelErr_{InternalName}")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns_{InternalName}")]
    [ControlDef("OverflowMenuUC", ControlType_Enum.String, ControlVisibilityType_Enum.Internal, "OverflowMenuUC_{InternalName}")]
    [ControlDef("ExportToCsvControl", ControlType_Enum.String, ControlVisibilityType_Enum.Internal, "ExportToCsv_{InternalName}")]
    [ControlDef("GridFiltersUC", ControlType_Enum.String, ControlVisibilityType_Enum.Internal, "GridFiltersUC_{InternalName}")]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}")]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.StandardIntegrationApi, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "OrderByUC_{InternalName}.OrderByChanged", true)]

    public class GridNode : BaseGridNode, IVariablesGenerator, Common.IGrid, Common.IStandardActionsSecurity, IGenerateObject
    {
        /// <summary>
        /// Only passes the parent node and owning designer part to the base class and adds no state
        /// of its own.
        /// </summary>
        public GridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Returns true when at least one generator is both Enabled and Supported. With one enabled
        /// but unsupported generator and nothing else, the result is false.
        /// </summary>
        public override bool GenerateStandardActionsSubroutine()
        {
            return ExportGenerators.List.FirstOrDefault(x => x.Enabled && x.Supported) != null;
        }

        /// <summary>
        /// Created on first access with this node as its owner and cached in m_ExportGenerators.
        /// Every later call returns the same instance, so its settings persist for the node's
        /// lifetime.
        /// </summary>
        public ExportGenerators ExportGenerators
        {
            get
            {
                if (m_ExportGenerators == null)
                    m_ExportGenerators = new ExportGenerators(this);

                return m_ExportGenerators;
            }
        }

        public override IContentPageProperties GetContentPageProperties()
        {
            return this.GetChildByType<GridColumnsNode>();
        }

        /// <summary>
        /// Returns null when exports are disabled. Otherwise it joins the subroutine code of each
        /// generator whose Supported flag is set, one AppendLine per generator. The result is an
        /// empty string when none is supported.
        /// </summary>
        public override string StandardActionSubroutineCode()
        {
            if (ExportGenerators.Enabled)
            {
                StringBuilder builder = new StringBuilder();
                foreach (CollectionProcessingGenerator generator in ExportGenerators.List)
                {
                    if (!generator.Supported)
                        continue;
                    builder.AppendLine(generator.SubroutineCode());
                }
                return builder.ToString();
            }
            return null;
        }

        /// <summary>
        /// Looks up the first FiltersNode child on each access, so it can be null when the grid has
        /// no filters section.
        /// </summary>
        private FiltersNode FiltersNode
        {
            get
            {
                return this.GetChildByType<FiltersNode>();
            }
        }

        /// <summary>
        /// Yields the VariableNode entries under the filters node. The null-conditional call and
        /// the ?? fallback turn a missing filters node into an empty sequence instead of null.
        /// </summary>
        private IEnumerable<VariableNode> FilterNodes
        {
            get
            {
                return this.FiltersNode?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>();
            }
        }

        /// <summary>
        /// A real ActionsNode child always wins. Without one, an empty ActionsNode is built only
        /// when exports are enabled, so export actions have a container to attach to. It is created
        /// once, attached to this grid and cached in _dummyActionsNode.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            get
            {
                if (this.GetChildByType<ActionsNode>() != null)
                    return this.GetChildByType<ActionsNode>();

                if (!ExportGenerators.Enabled)
                    return null;

                if (_dummyActionsNode == null)
                {
                    _dummyActionsNode = new ActionsNode(this, (FormDesignerPart)this.FormDesignerPart);
                    _dummyActionsNode.AttachTo(this);
                }
                return _dummyActionsNode;
            }
        }

        /// <summary>
        /// Walks up the Parent chain and returns the nearest ancestor that implements IForm.
        /// </summary>
        global::Jalnora.SELDAZO.Common.IForm Jalnora.SELDAZO.Common.IGrid.Form
        {
            get
            {
                BaseDesignerNode current = this.Parent;
                while (current != null)
                {
                    if (current is Jalnora.SELDAZO.Common.IForm)
                        return current as Jalnora.SELDAZO.Common.IForm;
                    else
                        current = current.Parent;
                }
                // This is reached only after the loop has run past the root, so current is null
                // here and the result is null.
                return current as Jalnora.SELDAZO.Common.IForm;
            }
        }

        string Jalnora.SELDAZO.Common.IGrid.ControlName
        {
            get
            {
                return this.ControlName;
            }
        }

        /// <summary>
        /// Returns the same GridColumnsNode child that GetContentPageProperties returns.
        /// </summary>
        Common.IGridElementContent Common.IGrid.Fields
        {
            get
            {
                return this.GetChildByType<GridColumnsNode>();
            }
        }

        /// <summary>
        /// This grid has no separate layout content, so it always reports null.
        /// </summary>
        Common.IGridElementContent Common.IGrid.LayoutContent
        {
            get
            {
                return null;
            }
        }

        Common.IGridElementContent Common.IGrid.BusinessAnalysisView
        {
            get
            {
                return this.GetChildByType<BusinessAnalysisViewNode>();
            }
        }

        bool Common.IGrid.AllowColumnSelection
        {
            get
            {
                return GetAllowRuntimeColumnSelectionValue();
            }
        }

        /// <summary>
        /// False when there is no filters node; otherwise the filters node's own HasGenericFilter
        /// flag decides.
        /// </summary>
        bool Common.IGrid.IncludeGenericFilter
        {
            get
            {
                if (this.FiltersNode == null)
                    return false;
                return this.FiltersNode.HasGenericFilter;
            }
        }

        IEnumerable<Common.IFilterAttribute> Common.IGrid.FilterAttributes
        {
            get { return FilterNodes; }
        }

        /// <summary>
        /// Reads VariableNodes from the AdvancedFilters child of the filters node. If either node
        /// is absent, the result is an empty sequence.
        /// </summary>
        IEnumerable<Common.IFilterAttribute> Common.IGrid.AdvancedFilterAttributes
        {
            get
            {
                return this.FiltersNode?.GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>();
            }
        }

        int Common.IGrid.OptionalAdvancedFilterAttributesCount
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Null when no AdvancedConditions object is set; otherwise its raw Value text.
        /// </summary>
        string Common.IGrid.Conditions
        {
            get
            {
                var ac = this.AdvancedConditions;
                if (ac == null)
                    return null;
                return ac.Value;
            }
        }

        /// <summary>
        /// All checks must hold: a base transaction reference is set and export generation is
        /// enabled.
        /// </summary>
        public bool GenerateStandardActionsSecurity
        {
            get
            {
                return BaseTrn != null && ExportGenerators != null && ExportGenerators.Enabled;
            }
        }

        /// <summary>
        /// Null when there is no filters node or it has no SummaryGenerator. Otherwise the
        /// procedure is fetched from the model by SummaryProcedureKey, and the as-cast gives null
        /// if the found object is not a Procedure.
        /// </summary>
        Procedure Common.IGrid.SummaryGenerator
        {
            get
            {
                if (this.FiltersNode?.SummaryGenerator == null)
                    return null;
                return FormDesignerPart.KBObject.Model.Objects
                    .Get(this.FiltersNode.SummaryProcedureKey) as Procedure;
            }
        }

        /// <summary>
        /// Resolves the actual, per-grid variable name for the generic search field id.
        /// </summary>
        string Common.IGrid.GenericFilterVariableName
        {
            get
            {
                return this.GetVariableActualName("LanviRaGenericSearchField");
            }
        }

        Common.Types.AttributeReferenceList Common.IGrid.GenericFilterConditionAttributes
        {
            get
            {
                return this.GetChildByType<FiltersNode>()?.GenericFilterConditionAttributes;
            }
        }

        /// <summary>
        /// True only if the base transaction reference is set and also resolves to an object in the
        /// current model.
        /// </summary>
        public bool UseBaseTrn
        {
            get
            {
                return BaseTrn != null && BaseTrn.GetKBObject(this.FormDesignerPart.KBObject.Model) != null;
            }
        }

        /// <summary>
        /// Applies the same two checks as UseBaseTrn and then casts the resolved object. The result
        /// is null when the reference is unset, cannot be resolved, or is not a Transaction.
        /// </summary>
        public Transaction GetBaseTrn()
        {
            if (BaseTrn != null && BaseTrn.GetKBObject(this.FormDesignerPart.KBObject.Model) != null)
                return BaseTrn.GetKBObject(this.FormDesignerPart.KBObject.Model) as Transaction;
            return null;
        }

        public DataSelector FormDataSelector
        {
            get { return null; }
        }

        public string[] DataSelectorParameterValues
        {
            get { return null; }
        }

        /// <summary>
        /// Both layout procedures resolve their object reference against the current model and
        /// become null if the reference is unset or not a Procedure.
        /// </summary>
        public Procedure ExportToCsvLayoutProcedure
        {
            get { return ExportToCsvLayoutObject?.GetKBObject(this.FormDesignerPart.KBObject.Model) as Procedure; }
        }

        public Procedure ImportFromCsvLayoutProcedure
        {
            get { return ImportFromCsvLayoutObject?.GetKBObject(this.FormDesignerPart.KBObject.Model) as Procedure; }
        }

        public bool HasOrders
        {
            get { 
                // True only when at least one OrdersNode child exists.
                return GetChildrenByType<OrdersNode>()?.Any() == true; 
            }
        }

        /// <summary>
        /// For every OrdersNode child, yields three helper variables suffixed with its Order value:
        /// numeric (4,0), character (10) and date (8,0). For example, an order with Order 2
        /// produces VarN2, VarC2 and VarD2, in that sequence.
        /// </summary>
        public IEnumerable<VariableDefinition> VariablesForGrid()
        {
            foreach (var order in GetChildrenByType<OrdersNode>())
            {
                string OrderedBy = GetVariableActualName("OrderedBy");
                VariableDefinition vardef = new VariableDefinition("VarN" + order.Order, eDBType.NUMERIC, 4, 0);
                yield return vardef;
                vardef = new VariableDefinition("VarC" + order.Order, eDBType.CHARACTER, 10);
                yield return vardef;
                vardef = new VariableDefinition("VarD" + order.Order, eDBType.DATE, 8, 0);
                yield return vardef;
            }
        }

        /// <summary>
        /// Appends a single integer variable, named from the "OrderedBy" id, with an empty
        /// description.
        /// </summary>
        public void DefineOrderVariables(List<VariableDefinition> varDefinition)
        {
            varDefinition.Add(new VariableDefinition(GetVariableNameFromId("OrderedBy"), eDBType.INT) { Description = string.Empty} );
        }

        /// <summary>
        /// Prefixes the resolved name with "&amp;", the GeneXus form for referencing a variable in
        /// generated code.
        /// </summary>
        public string OrderByVariableName { 
            get { 
                return "&" + this.GetVariableActualName("OrderedBy"); 
            } 
        }

        /// <summary>
        /// For each grid variable, a Variable is built against the KB object's VariablesPart and
        /// given the grid variable's name. When BasedOn is set, that base is applied and its
        /// resolved object supplies the type. Otherwise the definition is added only if the grid
        /// variable reuses an existing variable and has TypeInfo; entries meeting neither condition
        /// add nothing.
        /// </summary>
        public void DefineGridViewVariables(List<VariableDefinition> variableDefinition)
        {
            var variableParts = FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>();
            foreach (var gridVar in GridVariables)
            {
                Variable var = new Variable(variableParts);
                var.Name = gridVar.VariableName;
                if (gridVar.BasedOn != null)
                {
                    gridVar.SetBasedOnToVariable(var);
                    variableDefinition.Add(new VariableDefinition(var.Name, gridVar.BasedOn.GetKBObject(gridVar.FormDesignerPart.Model) as ITypedObject));
                }
                else if (gridVar.UseExistingVariable && gridVar.TypeInfo != null)
                    variableDefinition.Add(new VariableDefinition(var.Name, gridVar.TypeInfo));
            }
        }

        /// <summary>
        /// False when there is no OrdersNode. Otherwise the DBSelect flag of the first OrdersNode
        /// child decides.
        /// </summary>
        public bool HasOrderSelection
        {
            get
            {
                if (this.GetChildByType<OrdersNode>() == null)
                    return false;
                return this.GetChildByType<OrdersNode>().DBSelect;
            }
        }

        /// <summary>
        /// The grid takes no parameters, so this returns a new empty list, and DefineParameters
        /// adds no definitions.
        /// </summary>
        public IEnumerable<string> GetParameters()
        {
            return new List<string>();
        }

        public void DefineParameters(List<VariableDefinition> variableDefinitions, KBModel model)
        {

        }

        /// <summary>
        /// These three helpers delegate to the base naming methods. Events are resolved through the
        /// subroutine naming lookup.
        /// </summary>
        public string GetVariableActualName(string variableId)
        {
            return this.GetVariableName(variableId);
        }
        public string GetControlActualName(string controlId)
        {
            return this.GetControlName(controlId);
        }
        public string GetEventActualName(string eventId)
        {
            return this.GetSubroutineName(eventId);
        }

        /// <summary>
        /// Contributes no extra variables beyond the order and grid-view definitions.
        /// </summary>
        public void DefineAdditionalVariables(List<VariableDefinition> variableDefinitions)
        {
        }

        /// <summary>
        /// Exposes UseBaseTrn through the interface, so both give the same answer.
        /// </summary>
        bool Common.IGrid.ShouldUseBaseTrn()
        {
            return this.UseBaseTrn;
        }
    }
}
