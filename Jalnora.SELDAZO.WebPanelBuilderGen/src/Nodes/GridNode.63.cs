/*
 * Represents a grid inside the form designer. It stores its settings in the node's property bag
 * and maps its child nodes (filters, columns, orders, actions and the business analysis view) onto
 * the IGrid contract. The class attributes declare controls, events, subroutines and variables
 * whose names are built from the grid's internal name. Export members work as a chain:
 * ShouldGenerateExport decides whether an actions container is supplied when no ActionsNode child
 * exists, and the standard-actions subroutine code comes from that container's export action. The
 * variable methods append to lists the caller supplies, and the parameter-related methods add
 * nothing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.ComponentModel;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each {InternalName} placeholder is filled with the grid's internal name, so a grid named
	// Orders yields the control Export_Orders and the event 'Export_Orders'.
	[ControlDef("ExportControl", ControlType_Enum.Temporary, ControlVisibilityType_Enum.NotPromptable, "Export_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Temporary, ControlVisibilityType_Enum.NotPromptable, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Temporary, ControlVisibilityType_Enum.NotPromptable, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Temporary, ControlVisibilityType_Enum.NotPromptable, "OrderByUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", transactionScoped: true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", transactionScoped: true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", transactionScoped: true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", transactionScoped: true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ProtectedInheritance, "'U_OnLineActivate({InternalName})'", transactionScoped: true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", transactionScoped: true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", transactionScoped: true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// The KB model that resolves the BaseTrn, ExportLayout and SummaryGenerator references.
		private KBModel model => ((KBObjectPart)base.FormDesignerPart).Model;

		// Looks up the first FiltersNode child on every access and yields null when there is none.
		private FiltersNode FiltersNode => GetChildByType<FiltersNode>();

		private IEnumerable<VariableNode> FilterNodes
		{
			get
			{
				// An empty sequence lets callers such as IGrid.FilterAttributes enumerate without
				// a null check.
				if (FiltersNode == null)
				{
					return Enumerable.Empty<VariableNode>();
				}
				return FiltersNode.GetNodesByType<VariableNode>();
			}
		}

		public override ActionsNode IWebFormActionsContainer
		{
			get
			{
				if (base.GetChildByType<ActionsNode>() != null)
				{
					return base.GetChildByType<ActionsNode>();
				}
				if (ShouldGenerateExport())
				{
					if (_dummyActionsNode == null)
					{
						_dummyActionsNode = new ActionsNode(this, (FormDesignerPart)base.FormDesignerPart);
						_dummyActionsNode.Visit(this);
					}
					return _dummyActionsNode;
				}
				// Null when there is neither an ActionsNode child nor a need for export.
				return null;
			}
		}

		IForm IGrid.Form
		{
			get
			{
				// Walks up the parent chain and returns the nearest ancestor implementing IForm,
				// or null at the root.
				for (BaseDesignerNode baseDesignerNode = base.Parent; baseDesignerNode != null; baseDesignerNode = baseDesignerNode.Parent)
				{
					if (baseDesignerNode is IForm)
					{
						return baseDesignerNode as IForm;
					}
				}
				return null;
			}
		}

		string IGrid.Name => base.GridName;

		IGridElementContent IGrid.Fields => GetChildByType<GridColumnsNode>();

		// This grid reports no layout content, no advanced filter attributes and an optional
		// advanced filter count of zero.
		IGridElementContent IGrid.LayoutContent => null;

		IGridElementContent IGrid.BusinessAnalysisView => GetChildByType<BusinessAnalysisViewNode>();

		bool IGrid.AllowColumnSelection => AllowRuntimeColumnSelection;

		string IGrid.GridInternalName => base.GridName;

		bool IGrid.IncludeGenericFilter
		{
			get
			{
				if (FiltersNode == null)
				{
					return false;
				}
				return FiltersNode.GenericSearch;
			}
		}

		IEnumerable<IFilterAttribute> IGrid.FilterAttributes => FilterNodes;

		IEnumerable<IFilterAttribute> IGrid.AdvancedFilterAttributes => null;

		int IGrid.OptionalAdvancedFilterAttributesCount => 0;

		string IGrid.Conditions
		{
			get
			{
				Code advancedConditions = AdvancedConditions;
				// Null when no advanced conditions are set; otherwise their raw text.
				if (advancedConditions == null)
				{
					return null;
				}
				return advancedConditions.Text;
			}
		}

		public bool GenerateStandardActionsSecurity
		{
			get
			{
				// Security for standard actions requires both a BaseTrn reference and export
				// generation.
				if (BaseTrn != null)
				{
					return ShouldGenerateExport();
				}
				return false;
			}
		}

		Procedure IGrid.SummaryGenerator
		{
			get
			{
				// The null-conditional covers both a missing filters node and an unset generator
				// reference.
				if (FiltersNode?.SummaryGenerator == null)
				{
					return null;
				}
				// The 'as' cast yields null when the referenced object is not a Procedure.
				return model.Objects.Get(FiltersNode.SummaryGenerator) as Procedure;
			}
		}

		string IGrid.GenericFilterVariableName => GetVariableNameFromId("LanviRaGenericSearchField");

		// True only when the reference resolves to an object in the model, not merely when it is
		// set.
		public bool UseBaseTrn => BaseTrn?.Get(model) != null;

		public Transaction GetBaseTrn
		{
			get
			{
				BaseTrn baseTrn = BaseTrn;
				if (baseTrn == null)
				{
					return null;
				}
				// Null when there is no reference or when the resolved object is not a
				// Transaction.
				return baseTrn.Get(model) as Transaction;
			}
		}

		public DataSelector FormDataSelector => null;

		public string[] DataSelectorParameterValues => null;

		// Resolves the ExportLayout reference, yielding null when it is unset or is not a
		// Procedure.
		public Procedure ExportLayoutProcedure => ExportLayout?.GetKBObject(model) as Procedure;

		public bool HasOrders => GetChildrenByType<OrdersNode>() != null;

		// The '&' prefix makes the name usable as a variable reference in generated code, and the
		// name is the same one DefineOrderVariables declares.
		public string OrderByVariableName => "&" + GetVariableNameFromId("OrderedBy");

		public bool HasOrderSelection
		{
			get
			{
				// User sorting counts only when an OrdersNode child exists and has
				// AllowUserSorting set.
				if (GetChildByType<OrdersNode>() == null)
				{
					return false;
				}
				return GetChildByType<OrdersNode>().AllowUserSorting;
			}
		}

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when GridName is null or empty.
				if (string.IsNullOrEmpty(base.GridName))
				{
					return base.InternalCaption;
				}
				return base.GridName;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GenerateStandardActionsSubroutine()
		{
			if (ShouldGenerateExport())
			{
				return IWebFormActionsContainer.ExportAction.GenerateSubroutine;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string StandardActionSubroutineCode()
		{
			if (GenerateStandardActionsSubroutine())
			{
				// Cast with 'as', so this relies on the export action being an ExportAction
				// instance.
				return (IWebFormActionsContainer.ExportAction as ExportAction).ExportSubRoutine();
			}
			return null;
		}

		public void DefineOrderVariables(List<VariableDefinition> varDefinition)
		{
			// Declares the OrderedBy variable as a short numeric that OrderByVariableName refers
			// to.
			varDefinition.Add(new VariableDefinition(GetVariableNameFromId("OrderedBy"), eDBType.SHORT_NUMERIC));
		}

		public void DefineGridViewVariables(List<VariableDefinition> variableDefinition)
		{
			// Each Variable built below only carries the name and based-on type, and the list
			// receives just a name and a type for each one.
			VariablesPart part = base.FormDesignerPart.KBObject.Parts.Get<VariablesPart>();
			foreach (VariableNode gridVariable in GridVariables)
			{
				Variable variable = new Variable(part);
				variable.Name = gridVariable.VariableName;
				// BasedOn wins over TypeInfo; a grid variable with neither BasedOn nor both
				// UseExistingVariable and TypeInfo adds no definition.
				if (gridVariable.BasedOn != null)
				{
					gridVariable.SetBasedOnToVariable(variable);
					// The based-on object is resolved through the grid variable's own model and
					// passed as ITypedObject.
					variableDefinition.Add(new VariableDefinition(variable.Name, gridVariable.BasedOn.GetKBObject(gridVariable.FormDesignerPart.Model) as ITypedObject));
				}
				else if (gridVariable.UseExistingVariable && gridVariable.TypeInfo != null)
				{
					variableDefinition.Add(new VariableDefinition(variable.Name, gridVariable.TypeInfo));
				}
			}
		}

		public IEnumerable<string> GetParameters()
		{
			// Returns a new empty list on each call.
			return new List<string>();
		}

		public void DefineParameters(List<VariableDefinition> variableDefinitions, KBModel model)
		{
		}

		public void DefineAdditionalVariables(List<VariableDefinition> variableDefinitions)
		{
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// The root settings are validated only when a business analysis view child exists;
			// otherwise validation succeeds.
			if (HasChildOfType(typeof(BusinessAnalysisViewNode)))
			{
				return RootNode.Settings.ValidateData(output);
			}
			return true;
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue("Grid_WorkWith")]
		[System.ComponentModel.Description("Class")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[BaseClassType(BaseClassTypesEnum.Grid)]
		public override ClassType Theme
		{
			get
			{
				// Stored under the "Theme" key with Grid_WorkWith as the declared default.
				return (ClassType)GetPropertyValueEx("Theme");
			}
			set
			{
				SetPropertyValueEx("Theme", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public UserControlReference CustomRender
		{
			get
			{
				// Read back as a UserControlReference from the "CustomRender" key.
				return GetPropertyValue<UserControlReference>("CustomRender");
			}
			set
			{
				SetPropertyValueEx("CustomRender", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool AllowSelection
		{
			get
			{
				// Defaults to false, and GenerateOnLineActivateEvent is shown only when this is
				// set.
				return GetPropertyValue<bool>("AllowSelection");
			}
			set
			{
				SetPropertyValueEx("AllowSelection", value);
			}
		}

		[Category("Behavior")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("AllowSelection")]
		public bool GenerateOnLineActivateEvent
		{
			get
			{
				// Defaults to true but is visible only when AllowSelection is set.
				return GetPropertyValue<bool>("GenerateOnLineActivateEvent");
			}
			set
			{
				SetPropertyValueEx("GenerateOnLineActivateEvent", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowRuntimeColumnSelection
		{
			get
			{
				// Exposed to generators as IGrid.AllowColumnSelection.
				return GetPropertyValue<bool>("AllowRuntimeColumnSelection");
			}
			set
			{
				SetPropertyValueEx("AllowRuntimeColumnSelection", value);
			}
		}

		[NodePropertyDefinition]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get
			{
				// Row classes applied conditionally, stored under the "ConditionalRowClasses" key.
				return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses");
			}
			set
			{
				SetPropertyValueEx("ConditionalRowClasses", value);
			}
		}

		[Category("Modes")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[System.ComponentModel.Description("Export (Spreadsheet)")]
		[DescriptionHelper(typeof(LanviRa.Resources.Messages), "ExportCaptionHelper")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool Export
		{
			get
			{
				// Defaults to false; the export name, condition and layout properties are shown
				// only when this is set.
				return GetPropertyValue<bool>("Export");
			}
			set
			{
				SetPropertyValueEx("Export", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("Export")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Modes")]
		public string GeneratedExportObjectName
		{
			get
			{
				// Its default is resolved by the "OnParentChange" resolver.
				return GetPropertyValue<string>("GeneratedExportObjectName");
			}
			set
			{
				SetPropertyValueEx("GeneratedExportObjectName", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("Export")]
		[Category("Modes")]
		[NodePropertyDefinition]
		public string ExportCondition
		{
			get
			{
				// Free-text condition, visible only while Export is set.
				return GetPropertyValue<string>("ExportCondition");
			}
			set
			{
				SetPropertyValueEx("ExportCondition", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Modes")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Procedure))]
		[BaseDesignerNodeVisibleResolver("Export")]
		public KBObjectReference ExportLayout
		{
			get
			{
				// Limited to Procedure objects in the designer and resolved by
				// ExportLayoutProcedure.
				return GetPropertyValue<KBObjectReference>("ExportLayout");
			}
			set
			{
				SetPropertyValueEx("ExportLayout", value);
			}
		}

		// Passes the parent and designer part to the base node and adds no state of its own.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public GridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}
	}
}
