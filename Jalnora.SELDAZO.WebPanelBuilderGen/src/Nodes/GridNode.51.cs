/*
 * Describes a grid element for a web-panel designer and exposes it to generators through IGrid,
 * IVariablesGenerator and IGenerateObject. Attributes on the class declare per-grid variables,
 * user controls and event methods whose names embed the {InternalName} placeholder. Most getters
 * find child nodes on demand (filters, actions, columns, orders, analysis view) rather than
 * caching them; the one exception is a placeholder actions node that is created once and reused.
 * Stored settings such as Theme, Export and ExportLayout are read and written through the base
 * property bag by string key, and the export-related getters combine those settings with
 * ShouldGenerateExport and GetExportTemplate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ObjectReferences;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Targets;
using Jalnora.SELDAZO.Common.Targets.ConversionTemplates;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Ancestors;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every VariableDef, ControlDef and MethodDef name template below contains {InternalName},
    // which ties each generated variable, control or event name to this grid's name. The boolean
    // last argument on some ControlDef entries sets those controls apart from the rest.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName")]

    [VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}")]

    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}")]

    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}", false)]

    [VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn_{InternalName}")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns_{InternalName}")]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Public, "GridTotal_{InternalName}")]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Public, "GridTotals_{InternalName}")]

    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Export_{InternalName}")]

    [MethodDefAttribute("OrderByUCClick", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.External, "OrderByUC_{InternalName}.OrderByChanged")]
    [MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.External, "{InternalName}.OnLineActivate")]

    [MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.InitSubroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'")]
    [MethodDefAttribute("SwitchToGridView", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'")]
    [MethodDefAttribute("ExportEvent", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.External, "'Export_{InternalName}'")]

    [MethodDefAttribute("SelectColumns", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.External, "'E_SelectColumns({InternalName})'")]
    [MethodDefAttribute("HideShowColumns", MethodType_Enum.InitSubroutine, MethodVisibilityType_Enum.External, "'E_HideShowColumns({InternalName})'")]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Passes parent and designer part straight to BaseGridNode and adds no state of its own.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        // True only when both checks hold: export is to be generated and the export template is an
        // ExportAction. Any other template type, or no template, yields false even when export is
        // on.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GenerateStandardActionsSubroutine()
        {
            return this.ShouldGenerateExport() && this.GetExportTemplate() is ExportAction;
        }

        // Does not consult ShouldGenerateExport, so it can return the template's Data even when
        // export generation is off. Callers pair it with GenerateStandardActionsSubroutine. Any
        // template that is not an ExportAction gives null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string StandardActionSubroutineCode()
        {
            return this.GetExportTemplate() is ExportAction ? (this.GetExportTemplate() as ExportAction).Data : null;
        }

        // Looked up again on every access, so it always reflects the current children. It is null
        // when the grid has no FiltersNode child, and every caller checks for that.
        private FiltersNode FiltersNode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetChildByType<FiltersNode>();
            }
        }

        // Returns an empty sequence rather than null when there is no filters node, so
        // IGrid.FilterAttributes can be enumerated without a null check.
        private IEnumerable<VariableNode> FilterNodes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this.FiltersNode == null)
                {
                    return Enumerable.Empty<VariableNode>();
                }
                else
                {
                    return this.FiltersNode.GetNodesByType<VariableNode>();
                }
            }
        }


        // Resolution order: a real ActionsNode child wins. Without one, a placeholder node is
        // returned only when export is generated, so export actions still have a container.
        // Otherwise the result is null.
        public override ActionsNode IWebFormActionsContainer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this.GetChildByType<ActionsNode>() != null)
                {
                    return this.GetChildByType<ActionsNode>();
                }
                else if (ShouldGenerateExport())
                {
                    // The placeholder is built on first need and kept. Later calls return the same
                    // instance instead of creating a new node each time.
                    _dummyActionsNode = (_dummyActionsNode == null) ?  new ActionsNode(this, (FormDesignerPart)FormDesignerPart) : _dummyActionsNode;
                    return _dummyActionsNode;
                }
                return null;
            }
        }

        #region IGrid Members

        // Walks up the Parent chain, starting with this node itself, and returns the first node
        // that implements IForm. For example, in a chain grid → section → form, the form is
        // returned. If the root is reached with no match, the result is null.
        IForm IGrid.Form
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseDesignerNode baseNode = this;
                while (baseNode != null)
                {
                    if (baseNode is IForm)
                        return baseNode as IForm;
                    baseNode = baseNode.Parent;
                }

                return null;
            }
        }

        string IGrid.Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.InternalName;
            }
        }

        // The grid's columns come from its GridColumnsNode child, which may be null when no such
        // child exists.
        IGridElementContent IGrid.Fields
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetChildByType<GridColumnsNode>();
            }
        }

        // Has no layout content of its own, so it always reports null here.
        IGridElementContent IGrid.LayoutContent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        IGridElementContent IGrid.BusinessAnalysisView
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetChildByType<BusinessAnalysisViewNode>();
            }
        }

        bool IGrid.AllowColumnSelection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.AllowRuntimeColumnSelection;
            }
        }

        string IGrid.GridInternalName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.InternalName;
            }
        }

        // False when there is no filters node; otherwise the filters node's own setting decides.
        bool IGrid.IncludeGenericFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this.FiltersNode == null)
                {
                    return false;
                }
                return this.FiltersNode.IncludeGenericFilter;
            }
        }

        IEnumerable<IFilterAttribute> IGrid.FilterAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.FilterNodes;
            }
        }

        // Advanced filter attributes are always null here, and their optional count below is
        // always 0.
        IEnumerable<IFilterAttribute> IGrid.AdvancedFilterAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        int IGrid.OptionalAdvancedFilterAttributesCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return 0;
            }
        }

        // Converts the AdvancedConditions code to text, passing a missing condition through as
        // null rather than an empty string.
        string IGrid.Conditions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Code code = this.AdvancedConditions;
                if (code == null)
                {
                    return null;
                }
                return code.ToString();
            }
        }

        // Security for standard actions is generated only when a base transaction is set and
        // export is generated. Either condition failing gives false.
        public bool GenerateStandardActionsSecurity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (this.BaseTrn != null) && this.ShouldGenerateExport();
            }
        }

        // Null when there is no filters node or no summary generator reference. Otherwise the
        // generator's Guid is resolved through the knowledge base, and the result is also null if
        // the resolved object is not a Procedure.
        Procedure IGrid.SummaryGenerator
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (this.FiltersNode?.SummaryGenerator != null) ? this.KnowledgeBase.ResolveReference(new KBObjectReference(this.FiltersNode.SummaryGenerator.Guid))
                    as Jalnora.Genexus.Common.Objects.Procedure : null;
            }
        }

        string IGrid.GenericFilterVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The name is derived from the fixed id "LanviRaGenericSearchField" through
                // GetVariableNameFromId, the same lookup used for the order variable below.
                return GetVariableNameFromId("LanviRaGenericSearchField");
            }
        }

        // A reference that is set but no longer resolves in the model counts as not using a base
        // transaction.
        public bool UseBaseTrn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (this.BaseTrn != null && this.BaseTrn.GetKBObject(this.FormDesignerPart.Model) != null);
            }
        }

        // Applies the same two checks as UseBaseTrn before casting. The cast yields null if the
        // resolved object is not a Transaction.
        public Transaction GetBaseTrn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The reference is resolved twice, once to test it and once to return it.
                if (this.BaseTrn != null && this.BaseTrn.GetKBObject(this.FormDesignerPart.Model) != null)
                {
                    return this.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
                }
                return null;
            }
        }

        // This grid has no data selector, so both the selector and its parameter values are always
        // null.
        public DataSelector FormDataSelector
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        public string[] DataSelectorParameterValues
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        // Resolves against the knowledge base of the designer part's object, while BaseTrn is
        // resolved against FormDesignerPart.Model. The result is null when no layout is set or the
        // object is not a Procedure.
        public Jalnora.Genexus.Common.Objects.Procedure ExportLayoutProcedure
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (this.ExportLayout == null ? null : 
                    this.ExportLayout.GetKBObject(this.FormDesignerPart.KBObject.KB)) as Procedure;
            }
        }
        #endregion

        #region Conditional
        public bool HasOrders
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetChildrenByType<OrdersNode>() != null;
            }
        }

        // Adds one numeric variable whose name comes from the id "OrderedBy". OrderByVariableName
        // below refers to this same variable, so the two must use the same id.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineOrderVariables(List<VariableDefinition> varDefinition)
        {
            varDefinition.Add(new VariableDefinition(this.GetVariableNameFromId("OrderedBy"), eDBType.NUMERIC));
        }

        // Prefixes "&" to the name from the "OrderedBy" id. For example, if the id resolves to
        // OrderedBy_G1, the result is &OrderedBy_G1.
        public string OrderByVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "&" + this.GetVariableNameFromId("OrderedBy"); }
        }

        #endregion


        // For each node in GridVariables, a Variable is built on the object's VariablesPart to
        // carry the name and based-on type. A definition is added only in two cases, and nodes
        // matching neither are skipped.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineGridViewVariables(List<VariableDefinition> variableDefinition)
        {
            VariablesPart variables = this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>();
            foreach (VariableNode varNode in this.GridVariables)
            {
                Variable variable = new Variable(variables);
                variable.Name = varNode.VariableName;
                // A based-on reference takes priority and is copied onto the variable. The
                // definition's type is the referenced object resolved in the node's own model.
                if (varNode.BasedOn != null)
                {
                    varNode.SetBasedOnToVariable(variable);
                    variableDefinition.Add(new VariableDefinition(variable.Name, varNode.BasedOn.GetKBObject(varNode.FormDesignerPart.Model) as ITypedObject));
                }
                else if (varNode.UseExistingVariable && varNode.TypeInfo != null)
                {
                    variableDefinition.Add(new VariableDefinition(variable.Name, varNode.TypeInfo));
                }
            }

        }

        #region Conditional
        // Requires both an OrdersNode child and its AllowUserSelection flag. A grid with orders
        // that users cannot pick returns false.
        public bool HasOrderSelection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (this.GetChildByType<OrdersNode>() != null &&
                    this.GetChildByType<OrdersNode>().AllowUserSelection);
            }
        }
        #endregion


        #region IVariablesGenerator Members
        // The grid takes no parameters, so it returns a fresh empty list. DefineParameters and
        // DefineAdditionalVariables add nothing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<string> GetParameters()
        {
            return new List<string>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineParameters(List<VariableDefinition> variableDefinitions, KBModel model)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineAdditionalVariables(List<VariableDefinition> variableDefinitions)
        {

        }

        // A grid without a BusinessAnalysisViewNode child always passes. When one exists, the
        // outcome comes from validating the layout object as a downloadable object, with messages
        // written to output.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            return !this.HasChild(typeof(BusinessAnalysisViewNode)) || ValidationUtils.ValidateDownloadableObject(this.GetLayoutObject(), output);
        }

        // Falls back to the text from GetMessage1 when the name is null or empty, so the designer
        // caption is never blank.
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                {
                    return this.GetMessage1();
                }
                else
                {
                    return this.InternalName;
                }
            }
        }

        // Stored in the property bag under the key "Theme" and cast to ClassType. The declared
        // default is "Grid_WorkWith", and the visibility resolver is keyed on "Scroll".
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("Grid_WorkWith")]
        [BaseClassType(BaseClassTypesEnum.WorkWith)]
        [Description("Class")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        public override ClassType Theme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ClassType)base.GetPropertyValue("Theme"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetPropertyValue("Theme", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public UserControlReference CustomRender
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<UserControlReference>("CustomRender"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetPropertyValue("CustomRender", value); }
        }

        // Each property below reads and writes the base property bag under a key equal to its own
        // name, so renaming a key separates the property from values that were already saved.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool AllowSelection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<bool>("AllowSelection"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetPropertyValue("AllowSelection", value); }
        }

        // Defaults to true, and its visibility resolver is keyed on AllowSelection.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Behavior")]
        [BaseDesignerNodeVisibleResolver("AllowSelection")]
        public bool GenerateOnLineActivateEvent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<bool>("GenerateOnLineActivateEvent"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetPropertyValue("GenerateOnLineActivateEvent", value); }
        }

        // Its value backs IGrid.AllowColumnSelection.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowRuntimeColumnSelection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        [NodePropertyDefinition]
        public Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses ConditionalRowClasses
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses>("ConditionalRowClasses"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetPropertyValue("ConditionalRowClasses", value); }
        }

        // Defaults to false. GeneratedExportObjectName, ExportLayout and ExportCondition below all
        // use "Export" as their visibility resolver key.
        [NodePropertyDefinition]
        [Category("Modes")]
        [DescriptionHelper(typeof(LanviRa.Resources.Messages), "ExportCaptionHelper")]
        [DefaultValue(false)]
        [Description("Export (Spreadsheet)")]
        [BaseDesignerNodeVisibleResolver("")]
        public bool Export
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<bool>("Export"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetPropertyValue("Export", value); }
        }

        // The default value resolver is keyed on "OnParentChange", the same as ExportLayout.
        [NodePropertyDefinition]
        [Category("Modes")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Export")]
        public string GeneratedExportObjectName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("GeneratedExportObjectName"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("GeneratedExportObjectName", value); }
        }

        // Only Procedure objects are accepted as references. ExportLayoutProcedure resolves this
        // reference and casts the result.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Export")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Modes")]
        [Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Procedure))]
        public Jalnora.Architecture.Common.Objects.KBObjectReference ExportLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("ExportLayout"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetPropertyValue("ExportLayout", value); }
        }


        // The setter only stores the text. It is not parsed or checked here.
        [NodePropertyDefinition]
        [Category("Modes")]
        [BaseDesignerNodeVisibleResolver("Export")]
        public string ExportCondition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<String>("ExportCondition"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("ExportCondition", value);
            }
        }
        #endregion
    }
}
