/*
 * Defines the designer node for a grid placed on a web form. The class attributes declare the
 * variables, controls and events that get generated per grid, with names built from templates that
 * contain {InternalName}. At run time the node serves as an IGrid view over its own children:
 * GridColumnsNode supplies fields and content-page settings, FiltersNode supplies filter
 * attributes and the summary procedure, OrdersNode supplies orders, and BusinessAnalysisViewNode
 * supplies an optional analysis layout. Export support decides whether the standard action
 * subroutine is generated and whether a fallback ActionsNode is built. That fallback is kept in
 * _dummyActionsNode. Designer properties are read and written through GetPropertyValue and
 * SetPropertyValue, keyed by the property name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils;
using Enumerable = System.Linq.Enumerable;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template here contains {InternalName}, so each grid on a form is tied to its own
    // generated variables, controls and events.
    [VariableDef("SelectedOrderBy", (VariableVisibilityType_Enum) 2, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", (VariableVisibilityType_Enum) 2, "GridOrder_{InternalName}", true)]
    [VariableDef("GridTotals", (VariableVisibilityType_Enum) 2, "GridTotals_{InternalName}", true)]
    [VariableDef("ErrorMesasge", (VariableVisibilityType_Enum) 2, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridTotal", (VariableVisibilityType_Enum) 2, "GridTotal_{InternalName}", true)]
    [VariableDef("GridOrders", (VariableVisibilityType_Enum) 2, "GridOrders_{InternalName}", true)]
    [ControlDef("OverflowMenuUC", (ControlType_Enum) 1, (ControlVisibilityType_Enum) 2, "OverflowMenuUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", (ControlType_Enum) 1, (ControlVisibilityType_Enum) 2, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("ExportControl", (ControlType_Enum) 1, (ControlVisibilityType_Enum) 2, "Export_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", (ControlType_Enum) 1, (ControlVisibilityType_Enum) 2, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", (ControlType_Enum) 1, (ControlVisibilityType_Enum) 2, "ColumnFilterSections_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]  [VariableDef("GridColumn", (VariableVisibilityType_Enum) 2, "GridColumn_{InternalName}", true)]
    [VariableDef("GridColumns", (VariableVisibilityType_Enum) 2, "GridColumns_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", (VariableVisibilityType_Enum) 2, "FreezeColumnTitles_{InternalName}", true)]
    
    [ControlDef("GridTotalsUC", (ControlType_Enum) 1, (ControlVisibilityType_Enum) 2, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("SelectColumns", (ControlType_Enum) 1, (ControlVisibilityType_Enum) 2, "SELDAZOSelectColumns{InternalName}",
        false)]
    [ControlDef("OrderByUC", (ControlType_Enum) 1, (ControlVisibilityType_Enum) 2, "OrderByUC_{InternalName}", false)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ProtectedInstance,
        "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateInstance,
        "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedInstance,
        "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedInstance,
        "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedInstance,
        "'Export_{InternalName}'", true)]
     [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedInstance,
        "{InternalName}.OnLineActivate", true)]  [VariableDef("ExcelFileName", (VariableVisibilityType_Enum) 2,
        "ExcelFileName_{InternalName}", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ProtectedInstance,
        "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ProtectedInstance,
        "'E_ApplyGridConfiguration({InternalName})'", true)]
    
     [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public,
        "'U_OnLineActivate({InternalName})'", true)]   
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        // Adds no state of its own; the parent node and the form designer part go straight to the
        // base node.
        public GridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }
        
        // The subroutine is generated only when export is enabled and StandardActionSubroutineCode
        // produces code, which in turn needs the form's OverflowActions to be an ExportAction.
        public override bool GenerateStandardActionsSubroutine()
        {
            return ShouldGenerateExport() && StandardActionSubroutineCode() != null;
        }

        // Content-page settings come from the GridColumnsNode child, so a grid without one returns
        // null.
        public override IContentPageProperties GetContentPageProperties()
        {
            return GetChildByType<GridColumnsNode>();
        }

        public override string StandardActionSubroutineCode()
        {
            if (ShouldGenerateExport())
            {
                // The as cast means that an OverflowActions value of any other type, or null,
                // yields null instead of throwing.
                return (Form.WebFormVariables.OverflowActions as ExportAction)?.ImplementSubroutine(this);
            }

            return null;
        }

        // The child is looked up again on every access, so later changes to the children are
        // picked up.
        private FiltersNode FiltersNode => GetChildByType<FiltersNode>();

        // An empty sequence stands in when there is no filters node, so callers can always
        // enumerate without a null check.
        private IEnumerable<VariableNode> FilterNodes =>
            FiltersNode == null ? Enumerable.Empty<VariableNode>() : FiltersNode.GetNodesByType<VariableNode>();

        // The lookup goes in a fixed order: a real ActionsNode child comes first; if there is none
        // and export is on, a fallback node owned by this grid is used; otherwise the result is
        // null.
        public override ActionsNode IWebFormActionsContainer
        {
            get
            {
                var actionsContainer = GetChildByType<ActionsNode>();
                if (actionsContainer != null)
                    return actionsContainer;

                if (ShouldGenerateExport())
                {
                    // The fallback is built once and then reused, so repeated reads return the
                    // same instance with the same owner.
                    if (_dummyActionsNode == null)
                    {
                        _dummyActionsNode = new ActionsNode(this, FormDesignerPart);
                        _dummyActionsNode.SetOwner(this);
                    }
                    return _dummyActionsNode;
                }
                return null;
            }
        }
        
        // Walks up the ancestors to the first one that implements IForm. For a grid inside a table
        // inside a form, this returns the form; it returns null if no ancestor is a form.
        IForm IGrid.Form
        {
            get
            {
                BaseDesignerNode parent = this.Parent;

                while (parent != null && !(parent is IForm))
                {
                    parent = parent.Parent;
                }

                return parent as IForm;
            }
        }

        string IGrid.Name => InternalName;

        IGridElementContent IGrid.Fields => GetChildByType<GridColumnsNode>();

        // This grid type never offers layout content, advanced filters or optional advanced filter
        // counts, so those members return fixed null or zero values.
        IGridElementContent IGrid.LayoutContent => null;

        IGridElementContent IGrid.BusinessAnalysisView => GetChildByType<BusinessAnalysisViewNode>();

        bool IGrid.AllowColumnSelection => GetAllowRuntimeColumnSelectionValue();

        string IGrid.GridInternalName => InternalName;

        // A generic filter is reported only when a FiltersNode child exists and says it has one.
        bool IGrid.IncludeGenericFilter => FiltersNode == null ? false : FiltersNode.HasGenericFilter;

        IEnumerable<IFilterAttribute> IGrid.FilterAttributes => FilterNodes;
        IEnumerable<IFilterAttribute> IGrid.AdvancedFilterAttributes => null;

        int IGrid.OptionalAdvancedFilterAttributesCount => 0;

        // The null-conditional yields null when no advanced conditions are set.
        string IGrid.Conditions => AdvancedConditions?.Text;

        // Security for the standard actions is needed only when a base transaction is referenced
        // and export is enabled.
        public bool GenerateStandardActionsSecurity => BaseTrn != null && ShouldGenerateExport();

        // Resolves the summary generator's ReferenceGUID through the model. The result is null
        // when there is no filters node, no generator, or the object found is not a Procedure.
        Procedure IGrid.SummaryGenerator =>
            FiltersNode?.SummaryGenerator != null
                ? FormDesignerPart?.KBObject.Model.Objects.Get(FiltersNode.SummaryGenerator.ReferenceGUID) as Procedure
                : null;

        string IGrid.GenericFilterVariableName => (string) GetVariableNameFromId("LanviRaGenericSearchField");
        // Unlike a plain BaseTrn null check, this also requires the reference to resolve to an
        // object in the current model.
        public bool UseBaseTrn => BaseTrn != null &&
                                  BaseTrn.GetKBObject(FormDesignerPart.Model) != null;

        // Uses the same two conditions as UseBaseTrn; a reference that resolves to an object other
        // than a Transaction still returns null.
        public Transaction GetBaseTrn()
        {
            if (BaseTrn != null && BaseTrn.GetKBObject(FormDesignerPart.Model) != null)
            {
                return BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
            }

            return null;
        }
        public DataSelector FormDataSelector => null;
       
        public string[] DataSelectorParameterValues => null;

        // Null when no export layout is set or it does not resolve to a Procedure.
        public Procedure ExportLayoutProcedure => ExportLayout?.GetKBObject(FormDesignerPart.Model) as Procedure;

        /// <summary>
        /// Verifies if the grid contains orders
        /// </summary>
        public bool HasOrders => GetChildrenByType<OrdersNode>().Any();

        /// <summary>
        /// Defines the order variables
        /// </summary>
        /// <param name="varDefinition">The variables.</param>
        public void DefineOrderVariables(List<VariableDefinition> varDefinition)
        {
            // Appends a single variable named from the OrderedBy id to the caller's list without
            // clearing it.
            varDefinition.Add(new VariableDefinition(GetVariableNameFromId("OrderedBy"), (eDBType) 4));
        }

        // Gives the same OrderedBy name that DefineOrderVariables registers, in its & prefixed
        // reference form.
        public string OrderByVariableName => "&" + GetVariableNameFromId("OrderedBy");

        // For each grid variable, a temporary Variable in the object's VariablesPart carries the
        // name and type. A BasedOn reference takes precedence over TypeInfo, and a variable that
        // has neither adds no definition.
        public void DefineGridViewVariables(List<VariableDefinition> variableDefinition)
        {
            VariablesPart variablesPart = FormDesignerPart.KBObject.Parts.Get<VariablesPart>();
            
            foreach (VariableNode gridVariable in GridVariables)
            {
                Variable variable = new Variable(variablesPart);
                variable.Name = gridVariable.VariableName;

                if (gridVariable.BasedOn != null)
                {
                    // Copies the based-on type onto the temporary variable before its definition
                    // is added.
                    gridVariable.SetBasedOnToVariable(variable);
                    variableDefinition.Add(new VariableDefinition(variable.Name,
                        gridVariable.BasedOn.GetKBObject(gridVariable.FormDesignerPart.Model) as ITypedObject));
                }
                else if (gridVariable.UseExistingVariable && gridVariable.TypeInfo != null)
                {
                    // This branch applies only to variables marked to reuse an existing one that
                    // also carry type information.
                    variableDefinition.Add(new VariableDefinition(variable.Name, gridVariable.TypeInfo));
                }
            }
        }

        /// <summary>
        /// Verifies if the grid contains active orders
        /// </summary>
        public bool HasOrderSelection
        {
            get
            {
                // Unlike HasOrders, an OrdersNode with no OrderNode entries directly under it
                // makes this false.
                if (GetChildByType<OrdersNode>() == null)
                    return false;

                return GetChildByType<OrdersNode>().Nodes.OfType<OrderNode>().Any();
            }
        }

        // Grids take no parameters, so this list is always empty.
        public IEnumerable<string> GetParameters()
        {
            return new List<string>();
        }

        // Adds nothing; a grid defines no parameters or extra variables through these hooks.
        public void DefineParameters(List<VariableDefinition> variableDefinitions, KBModel model)
        {
            
        }

        public void DefineAdditionalVariables(List<VariableDefinition> variableDefinitions)
        {
        }

        bool IGrid.ShouldUseBaseTrn()
        {
            return UseBaseTrn;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // The grid-specific checks run only after the base validation succeeds.
            bool result = base.InternalValidateData(output);
      
            if (result)
            {
                // Infinite scrolling combined with aggregations adds an error message to the
                // output.
                if (GetPagingMode() == PagingMode.InfiniteScrolling && GridContainsAggregations())
                {
                    output.Add(new OutputError(Messages.GridContainsFooterAndShowAllAllowed, MessageLevel.Error,
                        new IPosition[] {new FormDesignerPosition(this)}));
                }

                if (FreezeColumnTitles == FreezeColumnTitlesEnum.Yes)
                {
                    // Freezing column titles depends on grid settings being generated; when they
                    // are not, this returns false at once and the layout validation below is
                    // skipped.
                    if (!GenerateGridSettings)
                    {
                        output.Add(new OutputError(Messages.FreezeNotSupported, MessageLevel.Error,
                            new IPosition[] {new FormDesignerPosition(this)}));
                        return false;
                    }
                }
            }

            bool valid = result;

            if (valid)
            {
                // The analysis layout object is validated only when a BusinessAnalysisViewNode
                // child exists.
                if (GetChildrenByType<BusinessAnalysisViewNode>().Any())
                {
                    valid = GetLayoutObject().Validate(output);
                }
            }

            return valid;
        }

        public override string InternalCaption
        {
            get
            {
                // Falls back to Title when the name is null or empty, so the designer still shows
                // a caption.
                if (String.IsNullOrEmpty(InternalName))
                {
                    return Title;
                }

                return InternalName;
            }
        }

        // The value is stored under the "Theme" key, and the designer default is the Grid_WorkWith
        // class.
        [Description("Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [Category("Appearance")]
        [DefaultValue("Grid_WorkWith")]
        [BaseClassType(BaseClassTypesEnum.Grid)]
        public override ClassType Theme
        {
            get { return (ClassType) this.GetPropertyValue("Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        // Stored and read under the "CustomRender" key.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public UserControlReference CustomRender
        {
            get { return GetPropertyValue<UserControlReference>("CustomRender"); }
            set { this.SetPropertyValue("CustomRender", value); }
        }

        // Selection is off by default and stored under the "AllowSelection" key.
        [NodePropertyDefinition]
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool AllowSelection
        {
            get { return GetPropertyValue<bool>("AllowSelection"); }
            set { this.SetPropertyValue("AllowSelection", value); }
        }

        // Shown in the designer depending on AllowSelection, and defaults to true.
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("AllowSelection")]
        [Category("Behavior")]
        [NodePropertyDefinition]
        public bool GenerateOnLineActivateEvent
        {
            get { return GetPropertyValue<bool>("GenerateOnLineActivateEvent"); }
            set { this.SetPropertyValue("GenerateOnLineActivateEvent", value); }
        }
    }
}
