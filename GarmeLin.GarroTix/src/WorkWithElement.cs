/*
 * Represents one work-with grid element of a pattern instance and feeds its settings to shared
 * grid, filter, report, security and pop-over generators through the interfaces it implements.
 * LoadFrom reads scalar properties and child sections from a pattern instance element, and
 * OnLoadedFrom then captures extra state such as the master page and the raw element. SaveTo
 * writes that state back, and Clone copies it. Most generator-facing members read the parent
 * TransactionElement (transaction, security, instance) or delegate to child sections such as
 * Attributes, Filter, Orders and Modes, and any section except Modes may be null. Several helpers
 * are built on first use and kept in fields. Each scalar property carries an "is default" flag
 * that decides whether SaveTo persists it.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.GarroTix.Helpers;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using LanviRa.Utils;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using Messages = LanviRa.Resources.Messages;
using Parameters = GarmeLin.SELDAZO.Common.Helpers.Arg_Par.Parameters;
using StandardActivityType = Jalnora.SELDAZO.Common.StandardActivityType;
using ConditionsHelper = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// The interfaces all use this one object as their context. Many explicit implementations
	/// return this, or map straight onto a child section, so the shared generators see a single
	/// source for the form, grid, filters and security.
	/// </summary>
	public class WorkWithElement : 
		IGetSettingsThemeElement, IGarroTixInstanceElement, IK2BInstanceElement, 
		IGridElement, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, 
		Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IK2BESComponent, IGetParmArgHelper, 
		IGetRelatedTransactionElement, IGridObjectElement, 
		IForm, ISecurity, IReportGenerator, ISetProperties, IGetHelper<BaseAllObject>, 
		IGetParameters, IRulesCode
	{
		/// <summary>
		/// Built on first read of ExportGenerators and kept for the element's lifetime.
		/// SetProperties, GetReportHelper(ReportTypes) and GetExportToExcel all go through this
		/// same instance.
		/// </summary>
		private ExportGenerators m_ExportGenerators;
		/// <summary>
		/// Cache behind GetHelper. DeleteHelper clears it, so the next GetHelper call builds a
		/// fresh WorkWithObject.
		/// </summary>
		private WorkWithObject _workWithHelper;

		/// <summary>
		/// Created on first read of ParametersHelper as a Parameters instance. GetParameters,
		/// DefineParameters and GetGridStateKey cast it back to Parameters, which relies on this.
		/// </summary>
		private BaseParameters _parametersHelper;

		/// <summary>
		/// Created once from the Parameters section as it was at first access. Assigning a new
		/// Parameters section afterwards does not rebuild it.
		/// </summary>
		private BaseArguments _argumentsHelper;

		/// <summary>
		/// Protected cache behind GetExportHelper. A subclass that fills it first decides which
		/// ExportToExcelObject is handed out.
		/// </summary>
		protected ExportToExcelObject _exportHelper;

		/// <summary>
		/// Protected cache behind the parameterless GetReportHelper. This is separate from the
		/// report helpers kept by ExportGenerators.
		/// </summary>
		protected ReportObject _reportHelper;

		/// <summary>
		/// Set only in OnLoadedFrom. ItemProperties reads its Attributes, so the activity-log
		/// members need LoadFrom to have run first.
		/// </summary>
		private Artech.Packages.Patterns.Objects.PatternInstanceElement m_element;

		/// <summary>
		/// Same control name that ItemsRefreshCode writes into generated code when it sets the
		/// panel title caption.
		/// </summary>
		public const string DescriptionTextblockControlName = "PgmDescriptorTextBlock";

		/// <summary>
		/// When non-null, GetLayoutObject returns this object ahead of every element reference and
		/// every settings default.
		/// </summary>
		public LayoutObject PreviewLayoutObject;

		/// <summary>
		/// Taken from the loaded element's Name. InternalPatternInstancePartPath uses it.
		/// Initialize sets "&lt;Unknown&gt;".
		/// </summary>
		protected string m_ElementName;
		private string m_Name;
		/// <summary>
		/// Each m_IsXDefault flag starts true in Initialize and is cleared by the matching property
		/// setter. SaveAttribute writes the value only when its flag is false.
		/// </summary>
		private bool m_IsNameDefault;
		private string m_Description;
		private bool m_IsDescriptionDefault;
		private string m_Caption;
		private bool m_IsCaptionDefault;
		private string m_EditMode;
		private bool m_IsEditModeDefault;
		/// <summary>
		/// The web panel is resolved lazily from the reference below. The reference is what gets
		/// persisted, and the flag records whether the user set it.
		/// </summary>
		private WebPanel m_LayoutObject;
		private KBObjectReference m_LayoutObjectReference;
		private bool m_IsLayoutObjectDefault;
		private WebPanel m_MasterDetailLayoutObject;
		private KBObjectReference m_MasterDetailLayoutObjectReference;
		private bool m_IsMasterDetailLayoutObjectDefault;
		private WebPanel m_ResponsiveLayoutObject;
		private KBObjectReference m_ResponsiveLayoutObjectReference;
		private bool m_IsResponsiveLayoutObjectDefault;
		private WebPanel m_MasterDetailResponsiveLayoutObject;
		private KBObjectReference m_MasterDetailResponsiveLayoutObjectReference;
		private bool m_IsMasterDetailResponsiveLayoutObjectDefault;
		/// <summary>
		/// Raw setting whose initial value is "&lt;default&gt;" (AutomaticRefreshValue).
		/// ValueAutomaticRefresh combines it with the grid setting to get the effective bool.
		/// </summary>
		private string m_AutomaticRefresh;
		private bool m_IsAutomaticRefreshDefault;
		/// <summary>
		/// Free-text conditions. AllContextConditions splits them with
		/// ConditionsHelper.GetConditionList.
		/// </summary>
		private string m_Conditions;
		private bool m_IsConditionsDefault;
		private bool m_GenerateGridSettings;
		private bool m_IsGenerateGridSettingsDefault;
		private bool m_PageCount;
		private bool m_IsPageCountDefault;
		private bool m_PersistSelectedRows;
		private bool m_IsPersistSelectedRowsDefault;
		private bool m_HidePagingBarIfOnePage;
		private bool m_IsHidePagingBarIfOnePageDefault;
		private bool m_UseBaseTrn;
		private bool m_IsUseBaseTrnDefault;
		/// <summary>
		/// Starts true in Initialize. It gates the universal default data selector in
		/// GetDataSelectorForGridWebForm and GetDataSelectorParameters.
		/// </summary>
		private bool m_UseDefaultDataselectorIfAvailable;
		private bool m_IsUseDefaultDataselectorIfAvailableDefault;
		private bool m_IncludeInMenu;
		private bool m_IsIncludeInMenuDefault;
		/// <summary>
		/// String, not bool, so it can hold "&lt;default&gt;" (IsMainValue). SetProperties resolves
		/// it against the template's WorkWithIsMain setting.
		/// </summary>
		private string m_IsMain;
		private bool m_IsIsMainDefault;
		/// <summary>
		/// Plain string copied through load, save and clone. Nothing else in this class reads it.
		/// </summary>
		private string m_ConvertedFrom90InstanceName;
		private bool m_IsConvertedFrom90InstanceNameDefault;
		private string m_NoResultsLabel;
		private bool m_IsNoResultsLabelDefault;
		private bool m_AllowGridViewPersistence;
		private bool m_IsAllowGridViewPersistenceDefault;
		/// <summary>
		/// The only child section Initialize creates. Every other section starts null and appears
		/// only when LoadFrom finds a matching child or a setter assigns one.
		/// </summary>
		private ModesElement m_Modes;
		private ParametersElement m_Parameters;
		private FixedDataElement m_FixedData;
		private AttributesElement m_Attributes;
		private CalendarViewElement m_CalendarView;
		private LayoutContentElement m_LayoutContent;
		private BusinessAnalysisViewElement m_BusinessAnalysisView;
		private FilterElement m_Filter;
		private OrdersElement m_Orders;
		private ActionsElement m_Actions;
		private VariablesDefinitionElement m_Variables;
		private RulesElement m_Rules;
		private EventsElement m_Events;
		private FormSectionElement m_FormSection;
		private DataSelectorElement m_DataSelector;
		private GeneXus90ErrorToFixInConversionElement m_GeneXus90ErrorToFixInConversion;
		private GeneXus90WaringInConversionElement m_GeneXus90WaringInConversion;
		/// <summary>
		/// Owning transaction element. Instance, the security names and RelatedTransaction are all
		/// read through it, so most members fail before it is set.
		/// </summary>
		private TransactionElement m_Parent;
		/// <summary>
		/// Copied from the pattern element in LoadFrom and again at the end of SaveTo.
		/// Layout-not-found exception messages use it.
		/// </summary>
		private string m_InternalPath;

		/// <summary>
		/// Alias kept for callers that use the Element-suffixed name. It returns the same section
		/// as BusinessAnalysisView.
		/// </summary>
		public BusinessAnalysisViewElement BusinessAnalysisViewElement
		{
			get
			{
				return BusinessAnalysisView;
			}
		}

		public LayoutContentElement LayoutContentElement
		{
			get
			{
				return LayoutContent;
			}
		}

		public CalendarViewElement CalendarViewElement
		{
			get
			{
				return CalendarView;
			}
		}

		/// <summary>
		/// The form's object is the related transaction rather than the generated panel.
		/// </summary>
		// IForm hands out the layout web panel as 001's LayoutObject.
		Jalnora.SELDAZO.Common.LayoutObject IForm.LayoutObject => LayoutObject == null ? null : new Jalnora.SELDAZO.Common.LayoutObject(LayoutObject);

		Artech.Architecture.Common.Objects.KBObject IForm.KBObject
		{
			get
			{
				return RelatedTransaction;
			}
		}

		/// <summary>
		/// Exposes the resolved boolean from ValueAutomaticRefresh, not the raw AutomaticRefresh
		/// string.
		/// </summary>
		bool IForm.AutomaticRefresh
		{
			get
			{
				return ValueAutomaticRefresh;
			}
		}

		Artech.Architecture.Common.Objects.KBModel IForm.Model
		{
			get
			{
				// Null-conditional, so a parent without a transaction gives a null model instead
				// of failing here.
				return RelatedTransaction?.Model;
			}
		}

		string IForm.GetWebPanelQualifiedName()
		{
			return QualifiedName;
		}

		IForm IGrid.Form
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Each read builds a new CommonGridGenerationHelper, so the grid and container names
		/// always reflect the current sections.
		/// </summary>
		string IGrid.ControlName
		{
			get
			{
				return GetGridGenerationHelper().GetGridName();
			}
		}

		string IGrid.GridContainerControlName
		{
			get
			{
				return GetGridGenerationHelper().GetContainerTableName();
			}
		}

		/// <summary>
		/// A for-each collection, not a data provider. This is why DataProviderObject,
		/// DataProviderItemVariableName and the other data-provider members further down return
		/// null or empty values.
		/// </summary>
		public bool ForEachCollection
		{
			get
			{
				return true;
			}
		}

		public bool DataProviderCollection
		{
			get
			{
				return false;
			}
		}

		IStandardGridContent IGrid.StandardGridContent
		{
			get
			{
				return Attributes;
			}
		}

		IGridElementContent IGrid.LayoutContent
		{
			get
			{
				return LayoutContentElement;
			}
		}

		IGridElementContent IGrid.BusinessAnalysisView
		{
			get
			{
				return BusinessAnalysisViewElement;
			}
		}

		IFiltersComponent IFilterContext.Filters
		{
			get
			{
				return Filter;
			}
		}

		bool IGrid.AllowColumnSelection
		{
			get
			{
				// Delegates to Attributes with no null check, unlike
				// GridContainsRowDetailWebComponent below.
				return Attributes.GetEffectiveAllowRunTimeColumnSelection();
			}
		}

		/// <summary>
		/// With no attributes section, no row detail web component can exist, so the answer is
		/// false without calling the helper.
		/// </summary>
		bool IGrid.GridContainsRowDetailWebComponent()
		{
			AttributesElement attributes = Attributes;
			if (attributes == null)
			{
				return false;
			}
			return Jalnora.SELDAZO.Common.Helpers.RowDetailWebComponentHelper.ShouldGenerateRowDetailComponent(attributes);
		}

		public RuntimeColumnReorderValue GetAllowRuntimeColumnOrderCustomizationEffectiveValue()
		{
			// Column reordering falls back to Disabled when there is no attributes section.
			return Attributes?.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() ?? RuntimeColumnReorderValue.Disabled;
		}

		/// <summary>
		/// Builds a new collection on every read, in a fixed order: parameter conditions from
		/// ParametersHelper first, then the filter's conditions if a filter exists, then the parsed
		/// Conditions text.
		/// </summary>
		public IEnumerable<string> AllContextConditions
		{
			get
			{
				BaseCollection<string> baseCollection = new BaseCollection<string>();
				ParametersHelper.defineParametersConditionForWhere(baseCollection);
				if (Filter != null)
				{
					baseCollection.AddRange(Filter.GetFilterConditions());
				}
				baseCollection.AddRange(ConditionsHelper.GetConditionList(Conditions));
				return baseCollection;
			}
		}

		/// <summary>
		/// The three name lookups below return their ids unchanged. Variables, controls and events
		/// keep the names the generators ask for.
		/// </summary>
		string IGrid.GetVariableActualName(string variableId)
		{
			return variableId;
		}

		string IGrid.GetControlActualName(string controlId)
		{
			return controlId;
		}

		string IGrid.GetEventActualName(string eventId)
		{
			return eventId;
		}

		bool IGrid.IsGeneratingResponsive()
		{
			// Reads the instance's responsive flag live, so the answer follows the current
			// generation pass.
			return Instance.IsGeneratingResponsive;
		}

		Jalnora.SELDAZO.Common.Helpers.IRowDetailWebComponentContainer IGrid.RowDetailWebComponentContainer
		{
			get
			{
				return GetAttributes();
			}
		}

		/// <summary>
		/// Modes cannot be null: Initialize creates it and its setter rejects null. So this read
		/// needs no guard.
		/// </summary>
		ImportErrorManagementPolicyOptions IGrid.ImportErrorManagementPolicy
		{
			get
			{
				return Modes.ImportErrorManagementPolicy;
			}
		}

		/// <summary>
		/// Returns a new object on each read. The three generated names come from the import
		/// property defaults for this element's Name, with an empty string as the last argument.
		/// </summary>
		public ImportFromCsvInfo ImportFromCsvInfo
		{
			get
			{
				return new ImportFromCsvInfo
				{
					GeneratedObjectName = Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvGeneratedObjectNameProperty.GetDefaultValue(Instance.Model, Name, string.Empty),
					GeneratedPreviewObjectName = Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvPreviewGeneratedObjectNameProperty.GetDefaultValue(Instance.Model, Name, string.Empty),
					GeneratedPreviewPanelObjectName = Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvPreviewPanelGeneratedObjectNameProperty.GetDefaultValue(Instance.Model, Name, string.Empty)
				};
			}
		}

		public ExportGenerators ExportGenerators
		{
			get
			{
				if (m_ExportGenerators == null)
				{
					// This object is passed for both constructor arguments, because this class
					// implements the interfaces the generators need.
					m_ExportGenerators = new ExportGenerators(this, this);
				}
				return m_ExportGenerators;
			}
		}

		/// <summary>
		/// Picks the report helper for a given export type from ExportGenerators. The parameterless
		/// GetReportHelper further down returns the separate ReportObject cache instead.
		/// </summary>
		public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
			=> ExportGenerators.Get(exportAction).BaseReportHelper;

		public Procedure ExportLayoutProcedure
		{
			get
			{
				// Returns the export layout procedure configured in Modes.
				return Modes.ExportLayout;
			}
		}

		public DataSelector FormDataSelector
		{
			get
			{
				// These two members go straight to Attributes and assume the section exists.
				return Attributes.FormDataSelector;
			}
		}

		public string[] DataSelectorParameterValues
		{
			get
			{
				return Attributes.DataSelectorParameterValues;
			}
		}

		/// <summary>
		/// The next three methods are interface-facing wrappers over UseBaseTrn,
		/// GenerateGridSettings and the parent's transaction.
		/// </summary>
		public bool ShouldUseBaseTrn()
		{
			return UseBaseTrn;
		}

		public bool GetGenerateGridSettings()
		{
			return GenerateGridSettings;
		}

		public Transaction GetBaseTrn()
		{
			return RelatedTransaction;
		}

		public bool HasOrders
		{
			get
			{
				return Orders != null;
			}
		}

		/// <summary>
		/// With no orders section the builder is left untouched, so callers must not expect an
		/// order clause to be appended.
		/// </summary>
		public void GenerateOrderExpressionForForEach(StringBuilder sb)
		{
			Orders?.GenerateOrderExpressionForForEach(sb);
		}

		/// <summary>
		/// Yields parameter variables, then filter variables for reports, then order variables.
		/// Order variables are added only when there is an orders section.
		/// </summary>
		public IEnumerable<VariableDefinition> VariablesForGrid()
		{
			// The method is an iterator, so nothing runs until enumeration. GetModel and the
			// Filter and Orders reads happen at that time, not at the call.
			foreach (VariableDefinition item in ParameterVariables(GetModel()))
			{
				yield return item;
			}
			// Filter is passed even when null, so the helper decides what a missing filter
			// contributes.
			foreach (VariableDefinition item in FilterHelper.DefineFiltersForReports(Filter, GetModel()))
			{
				yield return item;
			}
			if (Orders != null)
			{
				// Both flags are false here, matching the DefineVariables call in
				// DefineOrderVariables.
				foreach (VariableDefinition item in Orders.Variables(false, false))
				{
					yield return item;
				}
			}
		}

		/// <summary>
		/// Order variables are gathered into a name-to-definition dictionary and converted in one
		/// step. A missing orders section adds nothing to the list.
		/// </summary>
		public void DefineOrderVariables(List<VariableDefinition> varDefinition)
		{
			if (Orders != null)
			{
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				Orders.DefineVariables(dictionary, false, false);
				varDefinition.AddRange(VariableDefinitionHelper.ConvertDefinitionDictionaryToVariableDefinition(dictionary));
			}
		}

		/// <summary>
		/// Unlike DefineOrderVariables, this has no null check, so it needs an attributes section.
		/// </summary>
		public void DefineGridViewVariables(List<VariableDefinition> variableDefinition)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			Attributes.DefineVariablesInGridView(dictionary, false, false);
			variableDefinition.AddRange(VariableDefinitionHelper.ConvertDefinitionDictionaryToVariableDefinition(dictionary));
		}

		/// <summary>
		/// Includes the leading ampersand. The user-control, column-order and configuration names
		/// below are returned without one.
		/// </summary>
		string IGrid.OrderByVariableName => "&OrderedBy";

		string IGrid.GetUserControlSelectedOrderByVariableName()
			=> "UC_OrderedBy";

		string IGrid.GetUserControlSelectedColumnOrderVariableName()
			=> "SelectedColumnOrder";

		string IGrid.GetGridConfigurationVariableName()
			=> "GridConfiguration";

		/// <summary>
		/// Order selection is offered only when an orders section exists and reports that a choice
		/// is needed.
		/// </summary>
		public bool HasOrderSelection
		{
			get
			{
				return Orders != null && Orders.NeedsChoice;
			}
		}

		/// <summary>
		/// The cast holds because ParametersHelper creates a Parameters instance.
		/// </summary>
		public IEnumerable<string> GetParameters()
		{
			return ((Parameters)ParametersHelper).GetObjectParameters();
		}

		public void DefineParameters(List<VariableDefinition> variableDefinitions, KBModel model)
		{
			((Parameters)ParametersHelper).DefineVariables(variableDefinitions, model);
		}

		/// <summary>
		/// The whole list is filled by DefineParameters on the first MoveNext, then yielded one
		/// item at a time.
		/// </summary>
		public IEnumerable<VariableDefinition> ParameterVariables(KBModel model)
		{
			List<VariableDefinition> variableDefinitions = new List<VariableDefinition>();
			DefineParameters(variableDefinitions, model);
			foreach (VariableDefinition item in variableDefinitions)
			{
				yield return item;
			}
		}

		string ISecurity.EntityName
		{
			get
			{
				return EntitySecurityName;
			}
		}

		string ISecurity.TransactionName
		{
			get
			{
				return RelatedTransaction.Name;
			}
		}

		/// <summary>
		/// Reports no single standard activity. The list activity is given separately by
		/// UserActivity.
		/// </summary>
		StandardActivityType ISecurity.StandardActivityType
		{
			get
			{
				return StandardActivityType.Undefined;
			}
		}

		/// <summary>
		/// Delegates to the parent's list activity, which is the one that applies to this grid
		/// panel.
		/// </summary>
		string ISecurity.UserActivity
		{
			get
			{
				return UserActivityList;
			}
		}

		string ISecurity.ObjectName
		{
			get
			{
				return Name;
			}
		}

		/// <summary>
		/// A report is generated only when Modes enables the "Report" standard action.
		/// </summary>
		bool IReportGenerator.GeneratesReport
		{
			get
			{
				return Modes.GenerateStandardAction("Report");
			}
		}

		/// <summary>
		/// Qualifies the generated report name with the module of the instance's parent object, the
		/// same way GeneratedQualifiedReportName does.
		/// </summary>
		string IReportGenerator.QualifiedReportName
		{
			get
			{
				return ModuleHelper.GetQualifiedName(Instance.ParentObject, GeneratedReportObjectName);
			}
		}

		/// <summary>
		/// Arguments come from the ReportObject cache (GetReportHelper()), not from
		/// ExportGenerators.
		/// </summary>
		string IReportGenerator.GetReportArguments(bool onlyVariables)
		{
			return GetReportHelper().ArgumentsHelper.GenerateArguments(onlyVariables);
		}

		IReportGenerator IGridObjectElement.ReportGenerator
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// The generated-name members pair a bare name from the instance settings with a
		/// module-qualified form built by ModuleHelper.
		/// </summary>
		public string QualifiedName => ModuleHelper.GetQualifiedName(Instance.ParentObject, Name);

		public string GeneratedExportObjectName => Instance.Settings.Objects.GetGeneratedExportObjectName(Name);

		public string GeneratedQualifiedExportName => ModuleHelper.GetQualifiedName(Instance.ParentObject, GeneratedExportObjectName);

		/// <summary>
		/// Replaces the "&lt;ObjectName&gt;" keyword in the configured CSV format with Name. For
		/// example, a format of "&lt;ObjectName&gt;Csv" with Name "WWCustomer" gives
		/// "WWCustomerCsv".
		/// </summary>
		public string GeneratedExportToCsvObjectName => LanviRa.Utils.Helpers.Strings.ReplaceKeyword(Instance.Settings.StandardActions.ExportToCsv.GeneratedObjectNameFormat, "<ObjectName>", Name);

		public string GeneratedQualifiedExportToCsvName => ModuleHelper.GetQualifiedName(Instance.ParentObject, GeneratedExportToCsvObjectName);

		public string GeneratedReportObjectName => Instance.Settings.Objects.GetGeneratedReportObjectName(Name);

		public string GeneratedQualifiedReportName => ModuleHelper.GetQualifiedName(Instance.ParentObject, GeneratedReportObjectName);

		/// <summary>
		/// The business-analysis view is refreshed first, using Attributes as its primary content
		/// or LayoutContent when there are no attributes. The layout-content refresh is added only
		/// when both layout content and attributes exist. The calendar view refresh is added
		/// whenever a calendar view exists.
		/// </summary>
		public void GridRefreshCode(StringBuilder sb)
		{
			if (BusinessAnalysisViewElement != null)
			{
				Jalnora.SELDAZO.Common.BusinessAnalysisView.GridRefreshCode(BusinessAnalysisViewElement, Attributes ?? ((IGridElementContent)LayoutContentElement), "SelectedContentView", BusinessAnalysisViewElement.GetCode(), this, sb);
			}
			if (LayoutContentElement != null && Attributes != null)
			{
				LayoutContentElement.AppendGridRefreshCode(sb);
			}
			CalendarViewElement?.AppendGridRefreshCode(sb);
		}

		/// <summary>
		/// Refresh order matters: the pop-over grid refresh code is appended first, then its
		/// security initialization.
		/// </summary>
		public void PopOverGridRefreshCode(StringBuilder sb)
		{
			Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverHelper.AppendPopOverGridRefresh(sb, this);
			GarmeLin.SELDAZO.Common.CommonElements.CommonPopOver.AppendPopOverSecurityInitialization(sb, this);
		}

		public void PopOverGridLoadCode(StringBuilder sb)
		{
			Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverHelper.AppendPopOverPlainCode(sb, this, true);
		}

		/// <summary>
		/// Builds a condition that is true while the attributes view is selected, or the layout
		/// content view if there are no attributes. For a view code of "Grid" it returns
		/// &amp;SelectedContentView = !"Grid". It returns null when neither section exists.
		/// </summary>
		public string GetCurrentGridViewHasPagingCondition()
		{
			if (Attributes != null)
			{
				return "&SelectedContentView = !\"" + Attributes.GetCode() + "\"";
			}
			if (LayoutContentElement != null)
			{
				return "&SelectedContentView = !\"" + LayoutContentElement.GetCode() + "\"";
			}
			return null;
		}

		/// <summary>
		/// Scans the parent's items from this element onward and returns the first
		/// EntityManagerElement after it. If none follows, the flag stays set and the outer loop
		/// restarts the scan from the top, so the first entity manager in the list is returned.
		/// With no entity managers at all it returns null.
		/// </summary>
		public EntityManagerElement EntityManagerElement
		{
			get
			{
				bool flag = false;
				if (Parent.EntityManagers.Count > 0)
				{
					while (true)
					{
						foreach (IGarroTixInstanceElement item in Parent.Items)
						{
							if (item == this)
							{
								flag = true;
							}
							if (flag && item is EntityManagerElement)
							{
								return item as EntityManagerElement;
							}
						}
						flag = true;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Name after Remove90WebPanelPrefix, with "SDT" appended.
		/// </summary>
		public string GeneratedGridSdtName => GeneXus90ConversionHelper.Remove90WebPanelPrefix(Name) + "SDT";

		public CommonAttributes GetAttributes()
		{
			return Attributes;
		}

		public CommonLayoutContent GetLayoutContent()
		{
			return LayoutContentElement;
		}

		public CommonFilter GetFilters()
		{
			return Filter;
		}

		public CommonOrders GetOrders()
		{
			return Orders;
		}

		/// <summary>
		/// Creates and stores an empty actions section on first request, with this element as its
		/// parent. After that Actions is non-null, and SaveTo writes an "actions" child.
		/// </summary>
		public CommonActions GetActions()
		{
			if (Actions == null)
			{
				Actions = new ActionsElement
				{
					Parent = this
				};
			}
			return Actions;
		}

		/// <summary>
		/// The getters from here to GetAllowGridViewPersistence expose stored settings or instance
		/// lookups to the shared grid code.
		/// </summary>
		public UniqueType GetUnique()
		{
			return Unique;
		}

		public bool GetDisplayPageCount()
		{
			return PageCount;
		}

		public bool HasAutomaticRefresh()
		{
			return ValueAutomaticRefresh;
		}

		public KBModel GetModel()
		{
			return Instance.Model;
		}

		public GarmeLin.SELDAZO.Common.IK2BInstance GetInstance()
		{
			return Instance;
		}

		/// <summary>
		/// Returns null when the instance does not implement IGetGridSettings. Otherwise it asks
		/// the instance for grid settings in the context of this element.
		/// </summary>
		public GarmeLin.SELDAZO.Common.SettingInterfaces.IGridSettings GetIGridSettings()
		{
			GarmeLin.SELDAZO.Common.SettingInterfaces.IGridSettings result = default(GarmeLin.SELDAZO.Common.SettingInterfaces.IGridSettings);
			if (this != null && ((IK2BInstanceElement)this).Instance is GarmeLin.SELDAZO.Common.IGetGridSettings)
			{
				return (((IK2BInstanceElement)this).Instance as GarmeLin.SELDAZO.Common.IGetGridSettings).GetGridSettings<GarmeLin.SELDAZO.Common.SettingInterfaces.IGridSettings>(this);
			}
			return result;
		}

		public bool GetHidePagingBarIfOnePage()
		{
			return HidePagingBarIfOnePage;
		}

		public GarmeLin.SELDAZO.Common.SettingInterfaces.IGridObjectTheme GetIGridObjectTheme()
		{
			return (((IK2BInstanceElement)this).Instance as GarmeLin.SELDAZO.Common.IGetObjectTheme).GetObjectTheme<GarmeLin.SELDAZO.Common.SettingInterfaces.IGridObjectTheme>(this);
		}

		public GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsContext GetISettingsContext()
		{
			// Looks up the settings for the model on every call; nothing is cached here.
			return GarroTixSettings.Get(Instance.Model).Context;
		}

		public GarmeLin.SELDAZO.Common.SettingInterfaces.IPaginationLabelsSettings GetPaginationLabelsSettings()
		{
			return GarroTixSettings.Get(Instance.Model).Labels;
		}

		public bool GetPersistSelectedRows()
		{
			return PersistSelectedRows;
		}

		/// <summary>
		/// A new helper on every call, so no generation state carries over between callers.
		/// </summary>
		public CommonGridGenerationHelper GetGridGenerationHelper()
		{
			return new CommonGridGenerationHelper(this);
		}

		/// <summary>
		/// The grid state key comes from the Parameters helper, so grids opened with different
		/// parameters can keep separate state.
		/// </summary>
		public string GetGridStateKey()
		{
			return (ParametersHelper as Parameters).GridStateKey();
		}

		public string GetNoResultsLabel()
		{
			return NoResultsLabel;
		}

		public bool GetAllowGridViewPersistence()
		{
			return AllowGridViewPersistence;
		}

		/// <summary>
		/// Fixed control and variable names for the grid's pop-over. The shared PopOverHelper code
		/// uses them through IPopOverGenerator.
		/// </summary>
		public string PopOverUCName => "PopOver_Grid_UC";

		public string PopOverWebComponentName => "PopOver_Grid_WC";

		public string PopOverSectionName => "PopOver_Grid_Section";

		public string PopOverControlsSDT => "PopOver_Grid_Controls";

		public string PopOverControlsSDTITem => "PopOver_Grid_ControlsItem";

		public string PopOverSelectedUrl => "PopOver_Grid_SelectedURL";

		public bool HasParent => true;

		/// <summary>
		/// Returns the field directly, so a missing orders section gives null.
		/// </summary>
		IGridOrders IGrid.OrdersComponent => this.m_Orders;
		
		/// <summary>
		/// Callers receive null here, not an empty sequence.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator> GetPopOverGenerators()
		{
			return null;
		}

		/// <summary>
		/// When there is no attributes section but layout content exists, the layout content's
		/// pop-over nodes are yielded. Otherwise each attribute's pop-over is yielded. Variable
		/// pop-overs follow, but only when an attributes section exists, so the layout-content
		/// branch yields no variable pop-overs.
		/// </summary>
		public IEnumerable<IPopOverNode> GetPopOverDirectElements()
		{ 
			if (Attributes == null && LayoutContentElement != null)
			{
				foreach (Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverNode item in LayoutContentElement.GetPopOverDirectElements())
				{
					yield return item;
				}
			}
			else if (this?.Attributes?.Attributes != null)
			{
				foreach (AttributeElement attribute in Attributes.Attributes)
				{
					if (attribute.GetPopOver() != null)
					{
						yield return attribute.GetPopOver();
					}
				}
			}
			if (this?.Attributes?.Variables != null)
			{
				foreach (VariableElement variable in Attributes.Variables)
				{
					if (variable.GetPopOver() != null)
					{
						yield return variable.GetPopOver();
					}
				}
			}
		}

		/// <summary>
		/// An explicit dataSelector section wins. Without one, the universal default data selector
		/// from the general settings is used, but only if it resolves to a DataSelector and
		/// UseDefaultDataselectorIfAvailable is true. Otherwise the result is null.
		/// </summary>
		public DataSelector GetDataSelectorForGridWebForm()
		{
			if (DataSelector == null)
			{
				KBModel model = Instance.Model;
				DataSelector dataSelector = (SELDAZOGeneralSettings.Get(model).GetPropertyValue<KBObjectReference>("UniversalDefaultDataSelector")?.GetKBObject(model) as DataSelector);
				if (dataSelector != null && UseDefaultDataselectorIfAvailable)
				{
					return dataSelector;
				}
				return null;
			}
			return DataSelector.DataSelectorObject;
		}

		/// <summary>
		/// This mirrors GetDataSelectorForGridWebForm. With an explicit selector, the argument
		/// values are returned in order. For the universal default, one argument is built from the
		/// first context variable: a variable named CompanyId gives {"&amp;CompanyId"}. In every
		/// other case, including an explicit selector without arguments, an empty array is
		/// returned.
		/// </summary>
		public string[] GetDataSelectorParameters()
		{
			if (DataSelector == null)
			{
				KBModel model = Instance.Model;
				KBObject kBObject = SELDAZOGeneralSettings.Get(model).GetPropertyValue<KBObjectReference>("UniversalDefaultDataSelector")?.GetKBObject(model);
				if (kBObject != null && kBObject is DataSelector && UseDefaultDataselectorIfAvailable)
				{
					SettingsContextVariableElement firstContextVariable = Instance.Settings.Context.GetFirstContextVariable();
					if (firstContextVariable != null)
					{
						return new string[1]
						{
							"&" + firstContextVariable.Name
						};
					}
				}
			}
			else if (DataSelector.Arguments != null)
			{
				return (from a in DataSelector.Arguments.Arguments
					select a.Value).ToArray();
			}
			return new string[0];
		}

		/// <summary>
		/// Compares against the same literal as EditModeValue.Inline. Any other edit mode keeps the
		/// base table.
		/// </summary>
		public bool ShouldGenerateGridWithoutBaseTable()
		{
			return EditMode == "Inline";
		}

		public string GetConditions()
		{
			return Conditions;
		}

		public string GetGridMetadataVariableName()
		{
			return "GridMetadata";
		}

		public string GetGridMetadataColumnVariableName()
		{
			return "GridMetadataColumn";
		}

		public string GetMultiRowItemSelectedVariableName()
		{
			return "Selected";
		}

		public string GetGridMetadataActionGroupVariableName()
		{
			return "GridMetadataActionGroup";
		}

		public string GetMetadataColumnGroupVariableName()
		{
			return "GridMetadataColumnGroup";
		}

		/// <summary>
		/// The data-provider members return neutral values because ForEachCollection is true for
		/// this element.
		/// </summary>
		public DataProvider DataProviderObject => null;

		public string DataProviderItemVariableName => string.Empty;

		public IEnumerable<VariableDefinition> GetDataProviderParameterVariables()
			=> Enumerable.Empty<VariableDefinition>();

		public VariableDefinition GetDataProviderItemVariableDefinition()
			=> null;

		public void InitializeDataProviderParameters(StringBuilder sb)
		{
		}

		/// <summary>
		/// Row selection follows the grid helper's multirow decision.
		/// </summary>
		public bool ShouldIncludeRowSelection()
			=> GetGridGenerationHelper().ShouldGenerateMultirow();

		public string GetGridExtensionsUCControlName()
		{
			return "ExtendedGridUC";
		}

		bool IGrid.GridContainsColumnFilters()
		{
			return Attributes?.GridContainsColumnFilters() ?? false;
		}

		/// <summary>
		/// True only when some action group declares the "InGrid" layout. A missing actions section
		/// means false.
		/// </summary>
		bool IGrid.ContainsActionGroups()
		{
			ActionsElement actions = Actions;
			if (actions == null)
			{
				return false;
			}
			return actions.GetActionGroups().Any((CommonActionGroup ag) => ag.GetLayout() == "InGrid");
		}

		bool IGrid.GridContainsAggregations()
		{
			return GetGridGenerationHelper().GridContainsAggregations(false);
		}

		bool IGrid.ContainsOverflowActionMenu()
		{
			return Actions?.HasOverflowGridActions() ?? false;
		}

		IGridElementContent IGrid.CalendarView
		{
			get
			{
				return CalendarView;
			}
		}

		/// <summary>
		/// The shared helper decides whether any grid view has no paging.
		/// </summary>
		bool IGridObjectElement.GetHasNoPagingGridView()
		{
			return IGridElementHelper.GetHasNoPagingGridView(this);
		}

		string ICollectionView.GetContentsContainerControlName()
		{
			return "GridSecondaryViewsContainer";
		}

		/// <summary>
		/// The saved-filter-state flag comes from the grid settings that GetIGridSettings resolves.
		/// </summary>
		bool IFilterContext.HasSaveFilterState()
		{
			return GetIGridSettings().SaveGridState;
		}

		/// <summary>
		/// Applies this element's settings to a generated object. ExportGenerators gets the first
		/// chance. If it does not handle the object, a branch is chosen by pattern object type. The
		/// integrated-security permission prefix is handled afterwards in every case.
		/// </summary>
		public void SetProperties(Artech.Architecture.Common.Objects.KBObject kbObject, PatternObject patternObject, SELDAZOGeneralSettings generalSettings)
		{
			if (kbObject == null)
			{
				throw new PatternApplicationException(string.Format("{0} Is Null", "kBObject"));
			}
			GarroTixSettings settings = Instance.Settings;
			// When ExportGenerators has set the object's properties (returns true), all per-type
			// branches below are skipped, but the permission prefix step still runs.
			if (!ExportGenerators.SetProperties(kbObject))
			{
				// The report object takes IsMain from the report action settings and always uses
				// the HTTP call protocol.
				if (patternObject == GarroTixObject.ReportWorkWith)
				{
					kbObject.SetPropertyValue("IsMain", settings.StandardActions.Report.MainProgram);
					kbObject.SetPropertyValue("CALL_PROTOCOL", "HTTP");
				}
				else if (patternObject == GarroTixObject.ImportFromCsvPreview)
				{
					// The CSV import preview object only has CommitOnExit turned off.
					kbObject.SetPropertyValue("CommitOnExit", "No");
				}
				else if (patternObject != GarroTixObject.GridSDT)
				{
					// Every other object type except the grid SDT must be a web panel, or
					// generation stops with an exception naming the object.
					if (!(kbObject is WebPanel))
					{
						throw new PatternApplicationException(string.Format("{0} is not a {1}", kbObject.Name, "WebPanel"));
					}
					WebPanel webPanel = kbObject as WebPanel;
					webPanel.Description = Description;
					// The stored IsMain ("<default>", "True" or "False") is resolved against the
					// template's WorkWithIsMain setting. Only the resolved text "True" makes the
					// panel main.
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(IsMain, settings.Template.WorkWithIsMain) == "True")
					{
						webPanel.SetPropertyValue("IsMain", true);
					}
					else
					{
						webPanel.SetPropertyValue("IsMain", false);
					}
					// The master page is applied before the other panel properties. See
					// SetMasterPageInWorkWith.
					SetMasterPageInWorkWith(webPanel);
					// WebUX is written only when it differs from the general settings value, so an
					// unchanged property is not set again.
					if (generalSettings.GetSmoothUXValue() != webPanel.GetPropertyValue<string>("WebUX"))
					{
						webPanel.SetPropertyValue("WebUX", generalSettings.GetSmoothUXValue());
					}
					// Automatic refresh uses the resolved value: on maps to VARS_CHANGE, off maps
					// to NO.
					if (ValueAutomaticRefresh)
					{
						webPanel.SetPropertyValue("AUTO_REFRESH", "VARS_CHANGE");
					}
					else
					{
						webPanel.SetPropertyValue("AUTO_REFRESH", "NO");
					}
					// Non-standard functions are switched off only when the template asks for it.
					// Otherwise the property is left as it is.
					if (settings.Template.SetAllowNonStandardFunctions)
					{
						webPanel.SetPropertyValue("STD_FUNC_OBJECT", "No");
					}
					// The theme is set only when the general settings ask for object themes and
					// ActualThemeReference resolves. In every other case the property is reset to
					// its default.
					if (generalSettings.GetPropertyValue<bool>("SetObjectTheme"))
					{
						if (ActualThemeReference != null)
						{
							webPanel.SetPropertyValue("Theme", ActualThemeReference);
						}
						else
						{
							webPanel.GetPropertyDefinition("Theme").ResetValue(kbObject);
						}
					}
					else
					{
						webPanel.GetPropertyDefinition("Theme").ResetValue(kbObject);
					}
				}
			}
			// Without SetPermissionPrefixInAllObjects the prefix step is skipped for every object
			// type.
			if (!generalSettings.GetPropertyValue<bool>("SetPermissionPrefixInAllObjects"))
			{
				return;
			}
			// Either the entity security name is used, and only if ValidatePermissionPrefix
			// accepts it, or the prefix is copied from the related transaction.
			if (generalSettings.GetPropertyValue<bool>("EntitySecurityNameAsPermissionPrefix"))
			{
				string text = RelatedTransactionElement.EntitySecurityName;
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.ValidatePermissionPrefix(text))
				{
					kbObject.SetPropertyValue("IntegratedSecurityPermissionPrefix", text);
				}
			}
			else
			{
				kbObject.SetPropertyValue("IntegratedSecurityPermissionPrefix", RelatedTransaction.GetPropertyValue<string>("IntegratedSecurityPermissionPrefix"));
			}
		}

		/// <summary>
		/// The property is reset first, so the value read back is the panel's default master page.
		/// The element's MasterPage is written only when it differs from that default by ObjKey.
		/// With no element master page, the current layout object's master page is used, and
		/// GetLayoutObject can throw when no layout is found.
		/// </summary>
		private void SetMasterPageInWorkWith(Artech.Genexus.Common.Objects.WebPanel ww)
		{
			ww.ResetProperty("MasterPage");
			WebPanelReference a = ww.GetPropertyValue<WebPanelReference>("MasterPage");
			if (a != null && MasterPage != null)
			{
				if (a.ObjKey != MasterPage.ObjKey)
				{
					ww.SetPropertyValue("MasterPage", MasterPage);
				}
			}
			else if (MasterPage != null)
			{
				ww.SetPropertyValue("MasterPage", MasterPage);
			}
			else
			{
				ww.SetPropertyValue("MasterPage", GetLayoutObject().MasterPageReference);
			}
		}

		/// <summary>
		/// The instance theme takes precedence. Otherwise the general settings supply the
		/// responsive or the devices theme, depending on whether the instance generates responsive.
		/// The result is null when that setting is empty.
		/// </summary>
		public ThemeWebReference ActualThemeReference
		{
			get
			{
				if (Instance.Theme != null)
				{
					return new ThemeWebReference(Instance.Theme);
				}
				string name = (Instance.ShouldGenerateResponsive() ? LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.Instance.Name : PropertiesDefinition.DevicesThemeProperty.Instance.Name);
				KBObjectReference propertyValue = SELDAZOGeneralSettings.Get(Instance.Model).GetPropertyValue<KBObjectReference>(name);
				if (propertyValue != null)
				{
					return new ThemeWebReference(propertyValue.EntityKey);
				}
				return null;
			}
		}

		/// <summary>
		/// Dropping the cached helper makes the next GetHelper build a new WorkWithObject.
		/// </summary>
		public void DeleteHelper()
		{
			_workWithHelper = null;
			GC.Collect();
		}

		/// <summary>
		/// Built on first use with the instance model and this element, then reused until
		/// DeleteHelper clears it.
		/// </summary>
		public BaseAllObject GetHelper()
		{
			if (_workWithHelper == null)
			{
				_workWithHelper = new WorkWithObject(Instance.Model, this);
			}
			return _workWithHelper;
		}

		public ExportToExcelObject GetExportHelper()
		{
			if (_exportHelper == null)
			{
				_exportHelper = new ExportToExcelObject(this);
			}
			return _exportHelper;
		}

		/// <summary>
		/// The as-cast gives null when the Export generator is not an ExportToExcel.
		/// </summary>
		public ExportToExcel GetExportToExcel()
		{
			return ExportGenerators.Get(ReportTypes.Export) as ExportToExcel;
		}

		/// <summary>
		/// Separate from GetReportHelper(ReportTypes). IReportGenerator.GetReportArguments uses
		/// this cache.
		/// </summary>
		public ReportObject GetReportHelper()
		{
			if (_reportHelper == null)
			{
				_reportHelper = new ReportObject(this);
			}
			return _reportHelper;
		}

		/// <summary>
		/// Both transaction members go through Parent, so they need a parent element with a
		/// transaction.
		/// </summary>
		public Transaction RelatedTransaction => Parent.Transaction;

		public string RelatedTransactionName => Parent.Transaction.Name;

		/// <summary>
		/// Each read builds a new ReferencedTransaction. That includes the entity manager scan and
		/// the after-insert, after-update and after-delete settings from Modes.
		/// </summary>
		public IReferencedTransaction RelatedTransactionElement => new ReferencedTransaction(Parent, EntityManagerElement, Modes.AfterInsert, Modes.AfterUpdate, Modes.AfterDelete);

		/// <summary>
		/// The security members from here to UserActivityList all come from the parent transaction
		/// element.
		/// </summary>
		public bool HasSecurity => Parent.HasSecurity;

		public string EntitySecurityName => Parent.EntitySecurityName;

		public string UserActivityInsert => Parent.UserActivityInsert;

		public string UserActivityUpdate => Parent.UserActivityUpdate;

		public string UserActivityDelete => Parent.UserActivityDelete;

		public string UserActivityDisplay => Parent.UserActivityDisplay;

		public string UserActivityList => Parent.UserActivityList;

		/// <summary>
		/// Non-standard action security is needed only when an actions section exists and reports
		/// it.
		/// </summary>
		public bool GenerateAnyNoStandardActionsSecurity => Actions?.GenerateAnyActionSecurity ?? false;

		public bool GenerateStandardActionsSecurity => SecurityTrnProperty.Instance.GetValue(Parent.Transaction);

		/// <summary>
		/// Appends this element's name and index under the parent to the parent's path. A parent
		/// path P, element name WorkWith and index 2 give "P/WorkWith[2]".
		/// </summary>
		public string InternalPatternInstancePartPath => $"{Parent.InternalPatternInstancePartPath}/{ElementName}[{Parent.GetChildIndex(this)}]";

		public BaseParameters ParametersHelper
		{
			get
			{
				if (_parametersHelper == null)
				{
					_parametersHelper = new Parameters(this);
				}
				return _parametersHelper;
			}
		}

		public BaseArguments ArgumentsHelper
		{
			get
			{
				if (_argumentsHelper == null)
				{
					_argumentsHelper = new WorkWithArguments(Parameters);
				}
				return _argumentsHelper;
			}
		}

		public FixedDataElement RelatedFixedData => FixedData;

		/// <summary>
		/// Exposes the Parameters section as CommonParameters for the shared generator code.
		/// </summary>
		public CommonParameters IParameters => Parameters;

		/// <summary>
		/// Combines the raw AutomaticRefresh string with the work-with grid's AutomaticRefresh
		/// setting through ValidValue.
		/// </summary>
		public bool ValueAutomaticRefresh => Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(AutomaticRefresh, Instance.Settings.Grid.WorkWithGrid.AutomaticRefresh);

		/// <summary>
		/// Each attribute item is converted with an as-cast, so an item that is not an IBaseItem
		/// becomes a null entry.
		/// </summary>
		public IBaseCollection<IBaseItem> IItems
		{
			get
			{
				return Attributes.Items.ConvertAll((IGarroTixInstanceElement esInstanceElement) => esInstanceElement as IBaseItem);
			}
		}

		/// <summary>
		/// The "more information" action exists only in master-detail mode, with an entity manager
		/// present and Modes including the action.
		/// </summary>
		public bool HasMasterDetailMoreInformationAction
		{
			get
			{
				return EditMode == "Master Detail" && EntityManagerElement != null && Modes.IncludeMoreInformationAction;
			}
		}

		/// <summary>
		/// Emits the parm rule first, built from the parameters with the "in: " prefix; a generated
		/// text T becomes the line "parm(T);". The rules, filter, fixed data, form section and
		/// attributes then append their rules in that order, each skipped when absent.
		/// </summary>
		public string RulesCode()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string text = ParametersHelper.GenerateParameters(true, "in: ");
			// No parameters means no parm rule at all, not an empty parm().
			if (text != string.Empty)
			{
				stringBuilder.AppendLine($"parm({text});");
			}
			Rules?.RulesCode(stringBuilder);
			Filter?.RulesCode(stringBuilder);
			FixedData?.Attributes.RulesCode(stringBuilder);
			FormSection?.RulesCode(stringBuilder);
			Attributes?.RulesCode(stringBuilder);
			return stringBuilder.ToString();
		}
		
		/// <summary>
		/// Read from the element's MasterPageObject property in OnLoadedFrom. ItemsStartCode,
		/// DefineVariables and SetMasterPageInWorkWith use it.
		/// </summary>
		private WebPanelReference MasterPage { get; set; }

		/// <summary>
		/// Set in OnLoadedFrom from the Unique property, and read through GetUnique.
		/// </summary>
		public UniqueType Unique { get; set; }

		public IPropertyBag ItemProperties => this.m_element.Attributes;

		/// <summary>
		/// Both record-count values are filled only by OnLoadedFrom and are not copied by Clone.
		/// </summary>
		public bool GenerateRecordCountTextblock { get; private set; }

		public string RecordCountCaption { get; private set; }

		/// <summary>
		/// The activity-log values are recomputed from ItemProperties on each read.
		/// </summary>
		public ActivityLogValue ActivityLogValue => ActivityLogProperties.ActivityLogValue(ItemProperties);

		public ActivityLogDefaultItems ActivityLogDefaultItems => ActivityLogProperties.ActivityLogDefaultItems(ItemProperties);

		public ActivityLogItemsCollection ActivityLogItemsCollection => ActivityLogProperties.ActivityLogItemsCollection(ItemProperties);

		public string ActivityLogClass => PatternObjectActivityLogClassProperty.Instance.GetValue(ItemProperties);

		/// <summary>
		/// Uses the same condition as DefineVariables, so the variables referenced by the options
		/// code are declared exactly when the code is emitted.
		/// </summary>
		public void ItemsStartCode(StringBuilder sb)
		{
			if (DesignSystemManagement.RequiresSetOptionsCode(Instance.Model, this.ActualThemeReference, this.MasterPage))
			{
				DesignSystemManagement.SetOptionsCode(sb, Instance.Model);
			}
		}

		public void DefineVariables(IDictionary<string, string> varDefinitions)
		{
			if (DesignSystemManagement.RequiresSetOptionsCode(Instance.Model, this.ActualThemeReference, this.MasterPage))
			{
				Helper.AddVariables(varDefinitions, DesignSystemManagement.DefineOptionsCodeVariables());
			}
		}

		/// <summary>
		/// Refreshes the fixed data first. When the layout does not already show the first
		/// fixed-data row, it builds a panel title from that row's values. The variables and the
		/// form section refresh afterwards.
		/// </summary>
		public void ItemsRefreshCode(StringBuilder sb)
		{
			if (FixedData != null)
			{
				FixedData.Attributes.ItemsRefreshCode(sb);
				if (!GetLayoutObject().HasFirstRowFixedData)
				{
					IBaseCollection<IK2BInstanceElement> firstRow = FixedData.GetFirstRow();
					if (!firstRow.IsEmpty())
					{
						GarroTixSettings settings = Instance.Settings;
						// Empty and null expressions are dropped, and the list is built once so it
						// can be counted and skipped.
						IEnumerable<string> enumerable = (from s in from e in firstRow
							select GetFixedDataValueExpression(e)
							where !string.IsNullOrEmpty(s)
							select s).ToList();
						string str = enumerable.FirstOrDefault() ?? "";
						// Values are folded left through the FixedDataListItem label. Expressions
						// A, B and C give format(L, format(L, A, B), C), where L is that label.
						foreach (string item in enumerable.Skip(1))
						{
							str = "format(\"" + settings.Labels.FixedDataListItem + "\", " + str + ", " + item + ")";
						}
						// The title caption is written only when at least one value exists and the
						// general settings ask for panel titles.
						if (enumerable.Any() && SELDAZOGeneralSettings.Get(Instance.Model).GeneratePanelTitles)
						{
							sb.AppendLine("PgmDescriptorTextBlock.Caption = format(\"" + settings.Labels.TitleWithFixedData + "\", \"" + Description + "\", " + str + ")");
						}
					}
				}
			}
			Variables?.ItemsRefreshCode(sb);
			FormSection?.ItemsRefreshCode(sb);
		}

		/// <summary>
		/// A form-section variable contributes its name as it is. An attribute CustomerName gives
		/// "&amp;CustomerName_FixedDataWW". Any other element type gives null and is filtered out
		/// by the caller.
		/// </summary>
		private string GetFixedDataValueExpression(IK2BInstanceElement element)
		{
			if (element is VariableInFormSectionElement)
			{
				return (element as VariableInFormSectionElement).VariableName;
			}
			if (element is AttributeElement)
			{
				return "&" + (element as AttributeElement).GetBaseItemName() + "_FixedDataWW";
			}
			return null;
		}

		/// <summary>
		/// Load order is fixed data, variables, form section, then attributes. Refresh code does
		/// not include the attributes.
		/// </summary>
		public void ItemsLoadCode(StringBuilder sb)
		{
			FixedData?.Attributes.ItemsLoadCode(sb);
			Variables?.ItemsLoadCode(sb);
			FormSection?.ItemsLoadCode(sb);
			Attributes?.ItemsLoadCode(sb);
		}

		/// <summary>
		/// Server-side header sorting needs the general setting, an attributes section, and orders
		/// that need a choice. At least one order option's attribute must also appear in the grid,
		/// matched by attribute key.
		/// </summary>
		public bool ShouldGenerateOrderByUserControl()
		{
			if (!SELDAZOGeneralSettings.Get(Instance.Model).GetPropertyValue<bool>("GenerateColumnHeaderSortingInServer"))
			{
				return false;
			}
			if (Attributes != null && Orders != null && Orders.NeedsChoice)
			{
				return Orders.GecyviLorptions().Any((OrderOption o) => o.Attribute != null && Attributes.Attributes.Any((AttributeElement att) => att.Attribute.Key == o.Attribute.Key));
			}
			return false;
		}

		/// <summary>
		/// The preview layout wins. Otherwise the element's own reference is chosen by responsive
		/// mode and master-detail mode, which gives four cases. If that reference is empty, the
		/// matching layout from the instance settings is used instead.
		/// </summary>
		public LayoutObject GetLayoutObject()
		{
			if (PreviewLayoutObject != null)
			{
				return PreviewLayoutObject;
			}

            EntityKey key;
			if (Instance.IsGeneratingResponsive)
			{
				if (EditMode == "Master Detail")
				{
					key = m_MasterDetailResponsiveLayoutObjectReference?.EntityKey;
				}
				else
				{
					key = m_ResponsiveLayoutObjectReference?.EntityKey;
				}
			}
			else if (EditMode == "Master Detail")
			{
				key = m_MasterDetailLayoutObjectReference?.EntityKey;
			}
			else
			{
				key = m_LayoutObjectReference?.EntityKey;
			}
			if (key == null)
			{
				// The settings cache is cleared before the fallback read, so layout defaults are
				// read fresh.
				GarroTixSettings.ResetCache(Instance.Model);
				GarroTixSettings garroTixSettings = GarroTixSettings.Get(Instance.Model);
				if (Instance.IsGeneratingResponsive)
				{
					if (EditMode == "Master Detail")
					{
						key = garroTixSettings.Layout.ResponsiveWorkWithTwoPaneLayout?.Key;
					}
					else
					{
						key = garroTixSettings.Layout.ResponsiveWorkWithLayout?.Key;
					}
				}
				else if (EditMode == "Master Detail")
				{
					key = garroTixSettings.Layout.WorkWithTwoPaneLayout?.Key;
				}
				else
				{
					key = garroTixSettings.Layout.WorkWithLayout?.Key;
				}
			}
			// A key found at either level is resolved through LayoutObjectCache for the model.
			if (key != null)
			{
				return LayoutObjectCache.GetLayoutObject(key, Instance.Model);
			}
			// With no layout at all, the exception names the element's internal path. The
			// responsive message also includes the design system family.
			if (Instance.IsGeneratingResponsive)
			{
				LanviRa.Utils.PropertiesDefinition.DesignSystemFamily value = LanviRa.Utils.PropertiesDefinition.DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(Instance.Model));
				throw new PatternApplicationException(string.Format(Messages.ResponsiveLayoutNotFoundForElementExceptionMessage, InternalPath, value));
			}
			throw new PatternApplicationException(string.Format(Messages.NonResponsiveLayoutNotFoundForElementExceptionMessage, InternalPath));
		}

		/// <summary>
		/// Both refresh hooks emit the same force-refresh code, so a filter value change refreshes
		/// the grid just like an explicit refresh.
		/// </summary>
		void IFilterContext.AppendForceRefresh(StringBuilder sb)
		{
			GetGridGenerationHelper().AppendForceRefresh(sb);
		}

		void IFilterContext.AppendForceRefreshAfterFilterValueChange(StringBuilder sb)
		{
			GetGridGenerationHelper().AppendForceRefresh(sb);
		}

		bool IFilterContext.ShouldGeneratePreviousValueFilters()
		{
			return GetGridGenerationHelper().ShouldGeneratePreviuosValueFilters();
		}

		/// <summary>
		/// Automatic refresh emulation is never requested here, and condition properties are always
		/// shown.
		/// </summary>
		bool IFilterContext.NeedsAutomaticRefreshEmulation()
		{
			return false;
		}

		bool IFilterContext.ShowConditionProperties()
		{
			return true;
		}

		/// <summary>
		/// Callers must not ask for default condition attributes; this throws.
		/// </summary>
		AttributeReferenceList IFilterContext.GetConditionAttributesDefaultList()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Both names are derived from the grid control name through extension methods.
		/// </summary>
		string ICollectionView.GetViewSwitchToolbarControlName()
		{
			return ((IGrid)this).ControlName.GetViewSwitchToolbarControlName();
		}

		IEnumerable<IGridElementContent> ICollectionView.GetAvailableContentViewOptions()
		{
			return Jalnora.SELDAZO.Common.IGridExtensions.GetAvailableContentViewOptions(this);
		}

		string ICollectionView.ViewSelectorVariableName()
		{
			return ((IGrid)this).ControlName.ViewSelectorVariableName();
		}

		bool IGrid.GridContainsPillsInColumns()
		{
			return GetGridGenerationHelper().GridContainsPillsInColumns();
		}

		/// <summary>
		/// A new element starts with the Initialize defaults: Standard edit mode, empty texts, an
		/// empty Modes section and no other sections.
		/// </summary>
		public WorkWithElement()
		{
			Initialize();
		}

		/// <summary>
		/// Resets every persisted field and its default flag, creates a fresh Modes, and clears all
		/// other sections. Parent, InternalPath, MasterPage and the cached helpers are not touched,
		/// so a reload through LoadFrom keeps them.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Name = "";
			m_IsNameDefault = true;
			m_Description = "";
			m_IsDescriptionDefault = true;
			m_Caption = "";
			m_IsCaptionDefault = true;
			m_EditMode = "Standard";
			m_IsEditModeDefault = true;
			m_LayoutObject = null;
			m_LayoutObjectReference = null;
			m_IsLayoutObjectDefault = true;
			m_MasterDetailLayoutObject = null;
			m_MasterDetailLayoutObjectReference = null;
			m_IsMasterDetailLayoutObjectDefault = true;
			m_ResponsiveLayoutObject = null;
			m_ResponsiveLayoutObjectReference = null;
			m_IsResponsiveLayoutObjectDefault = true;
			m_MasterDetailResponsiveLayoutObject = null;
			m_MasterDetailResponsiveLayoutObjectReference = null;
			m_IsMasterDetailResponsiveLayoutObjectDefault = true;
			m_AutomaticRefresh = "<default>";
			m_IsAutomaticRefreshDefault = true;
			m_Conditions = "";
			m_IsConditionsDefault = true;
			m_GenerateGridSettings = false;
			m_IsGenerateGridSettingsDefault = true;
			m_PageCount = false;
			m_IsPageCountDefault = true;
			m_PersistSelectedRows = false;
			m_IsPersistSelectedRowsDefault = true;
			m_HidePagingBarIfOnePage = false;
			m_IsHidePagingBarIfOnePageDefault = true;
			m_UseBaseTrn = false;
			m_IsUseBaseTrnDefault = true;
			m_UseDefaultDataselectorIfAvailable = true;
			m_IsUseDefaultDataselectorIfAvailableDefault = true;
			m_IncludeInMenu = false;
			m_IsIncludeInMenuDefault = true;
			m_IsMain = "<default>";
			m_IsIsMainDefault = true;
			m_ConvertedFrom90InstanceName = "";
			m_IsConvertedFrom90InstanceNameDefault = true;
			m_NoResultsLabel = "";
			m_IsNoResultsLabelDefault = true;
			m_AllowGridViewPersistence = false;
			m_IsAllowGridViewPersistenceDefault = true;
			m_Modes = new ModesElement();
			m_Modes.Parent = this;
			m_Parameters = null;
			m_FixedData = null;
			m_Attributes = null;
			m_CalendarView = null;
			m_LayoutContent = null;
			m_BusinessAnalysisView = null;
			m_Filter = null;
			m_Orders = null;
			m_Actions = null;
			m_Variables = null;
			m_Rules = null;
			m_Events = null;
			m_FormSection = null;
			m_DataSelector = null;
			m_GeneXus90ErrorToFixInConversion = null;
			m_GeneXus90WaringInConversion = null;
		}

		/// <summary>
		/// The instance is reached through the parent. The explicit IK2BInstanceElement version
		/// uses a null-conditional read and gives null when there is no parent.
		/// </summary>
		public GarroTixInstance Instance => ((IGarroTixInstanceElement)Parent).Instance;

		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;

		/// <summary>
		/// A direct cast, so a TData that the instance is not throws instead of returning null.
		/// </summary>
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		public TransactionElement Parent
		{
			get
			{
				return m_Parent;
			}
			// Only this assembly assigns the parent. Section setters in this class follow the same
			// pattern to attach themselves as parent.
			internal set
			{
				m_Parent = value;
			}
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent => Parent;

		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		internal string ElementName => m_ElementName;

		/// <summary>
		/// Every scalar setter below also clears its default flag. Assigning a value equal to the
		/// default still marks it as user-set, so SaveTo will write it.
		/// </summary>
		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
			}
		}

		public string Description
		{
			get
			{
				return m_Description;
			}
			set
			{
				m_Description = value;
				m_IsDescriptionDefault = false;
			}
		}

		public string Caption
		{
			get
			{
				return m_Caption;
			}
			set
			{
				m_Caption = value;
				m_IsCaptionDefault = false;
			}
		}

		public string EditMode
		{
			get
			{
				return m_EditMode;
			}
			set
			{
				m_EditMode = value;
				m_IsEditModeDefault = false;
			}
		}

		/// <summary>
		/// The web panel is resolved from the stored reference on first read, through the instance
		/// model, and cached. The setter keeps the reference in step, and assigning null clears
		/// both.
		/// </summary>
		public WebPanel LayoutObject
		{
			get
			{
				if (m_LayoutObject == null && m_LayoutObjectReference != null)
				{
					m_LayoutObject = (WebPanel)m_LayoutObjectReference.GetKBObject(Instance.Model);
				}
				return m_LayoutObject;
			}
			set
			{
				m_LayoutObject = value;
				m_LayoutObjectReference = value != null ? new KBObjectReference(value) : null;
				m_IsLayoutObjectDefault = false;
			}
		}

		/// <summary>
		/// The four name properties give null when the matching layout object cannot be resolved.
		/// </summary>
		public string LayoutObjectName => LayoutObject != null ? LayoutObject.Name : null;

		public WebPanel MasterDetailLayoutObject
		{
			get
			{
				if (m_MasterDetailLayoutObject == null && m_MasterDetailLayoutObjectReference != null)
				{
					m_MasterDetailLayoutObject = (WebPanel)m_MasterDetailLayoutObjectReference.GetKBObject(Instance.Model);
				}
				return m_MasterDetailLayoutObject;
			}
			set
			{
				m_MasterDetailLayoutObject = value;
				m_MasterDetailLayoutObjectReference = value != null ? new KBObjectReference(value) : null;
				m_IsMasterDetailLayoutObjectDefault = false;
			}
		}

		public string MasterDetailLayoutObjectName => MasterDetailLayoutObject != null ? MasterDetailLayoutObject.Name : null;

		public WebPanel ResponsiveLayoutObject
		{
			get
			{
				if (m_ResponsiveLayoutObject == null && m_ResponsiveLayoutObjectReference != null)
				{
					m_ResponsiveLayoutObject = (WebPanel)m_ResponsiveLayoutObjectReference.GetKBObject(Instance.Model);
				}
				return m_ResponsiveLayoutObject;
			}
			set
			{
				m_ResponsiveLayoutObject = value;
				m_ResponsiveLayoutObjectReference = value != null ? new KBObjectReference(value) : null;
				m_IsResponsiveLayoutObjectDefault = false;
			}
		}

		public string ResponsiveLayoutObjectName => ResponsiveLayoutObject != null ? ResponsiveLayoutObject.Name : null;

		public WebPanel MasterDetailResponsiveLayoutObject
		{
			get
			{
				if (m_MasterDetailResponsiveLayoutObject == null && m_MasterDetailResponsiveLayoutObjectReference != null)
				{
					m_MasterDetailResponsiveLayoutObject = (WebPanel)m_MasterDetailResponsiveLayoutObjectReference.GetKBObject(Instance.Model);
				}
				return m_MasterDetailResponsiveLayoutObject;
			}
			set
			{
				m_MasterDetailResponsiveLayoutObject = value;
				m_MasterDetailResponsiveLayoutObjectReference = value != null ? new KBObjectReference(value) : null;
				m_IsMasterDetailResponsiveLayoutObjectDefault = false;
			}
		}

		public string MasterDetailResponsiveLayoutObjectName => MasterDetailResponsiveLayoutObject != null ? MasterDetailResponsiveLayoutObject.Name : null;

		public string AutomaticRefresh
		{
			get
			{
				return m_AutomaticRefresh;
			}
			set
			{
				m_AutomaticRefresh = value;
				m_IsAutomaticRefreshDefault = false;
			}
		}

		public string Conditions
		{
			get
			{
				return m_Conditions;
			}
			set
			{
				m_Conditions = value;
				m_IsConditionsDefault = false;
			}
		}

		public bool GenerateGridSettings
		{
			get
			{
				return m_GenerateGridSettings;
			}
			set
			{
				m_GenerateGridSettings = value;
				m_IsGenerateGridSettingsDefault = false;
			}
		}

		public bool PageCount
		{
			get
			{
				return m_PageCount;
			}
			set
			{
				m_PageCount = value;
				m_IsPageCountDefault = false;
			}
		}

		public bool PersistSelectedRows
		{
			get
			{
				return m_PersistSelectedRows;
			}
			set
			{
				m_PersistSelectedRows = value;
				m_IsPersistSelectedRowsDefault = false;
			}
		}

		public bool HidePagingBarIfOnePage
		{
			get
			{
				return m_HidePagingBarIfOnePage;
			}
			set
			{
				m_HidePagingBarIfOnePage = value;
				m_IsHidePagingBarIfOnePageDefault = false;
			}
		}

		public bool UseBaseTrn
		{
			get
			{
				return m_UseBaseTrn;
			}
			set
			{
				m_UseBaseTrn = value;
				m_IsUseBaseTrnDefault = false;
			}
		}

		public bool UseDefaultDataselectorIfAvailable
		{
			get
			{
				return m_UseDefaultDataselectorIfAvailable;
			}
			set
			{
				m_UseDefaultDataselectorIfAvailable = value;
				m_IsUseDefaultDataselectorIfAvailableDefault = false;
			}
		}

		public bool IncludeInMenu
		{
			get
			{
				return m_IncludeInMenu;
			}
			set
			{
				m_IncludeInMenu = value;
				m_IsIncludeInMenuDefault = false;
			}
		}

		public string IsMain
		{
			get
			{
				return m_IsMain;
			}
			set
			{
				m_IsMain = value;
				m_IsIsMainDefault = false;
			}
		}

		public string ConvertedFrom90InstanceName
		{
			get
			{
				return m_ConvertedFrom90InstanceName;
			}
			set
			{
				m_ConvertedFrom90InstanceName = value;
				m_IsConvertedFrom90InstanceNameDefault = false;
			}
		}

		public string NoResultsLabel
		{
			get
			{
				return m_NoResultsLabel;
			}
			set
			{
				m_NoResultsLabel = value;
				m_IsNoResultsLabelDefault = false;
			}
		}

		public bool AllowGridViewPersistence
		{
			get
			{
				return m_AllowGridViewPersistence;
			}
			set
			{
				m_AllowGridViewPersistence = value;
				m_IsAllowGridViewPersistenceDefault = false;
			}
		}

		/// <summary>
		/// Rejects null so that Modes is always available to the many members that read it without
		/// checks. The new section is attached to this element.
		/// </summary>
		public ModesElement Modes
		{
			get
			{
				return m_Modes;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Modes = value;
				m_Modes.Parent = this;
			}
		}

		public ParametersElement Parameters
		{
			get
			{
				return m_Parameters;
			}
			// Section setters attach a non-null section to this element. Assigning null removes
			// the section, and SaveTo then omits its child.
			set
			{
				m_Parameters = value;
				if (m_Parameters != null)
				{
					m_Parameters.Parent = this;
				}
			}
		}

		public FixedDataElement FixedData
		{
			get
			{
				return m_FixedData;
			}
			set
			{
				m_FixedData = value;
				if (m_FixedData != null)
				{
					m_FixedData.Parent = this;
				}
			}
		}

		public AttributesElement Attributes
		{
			get
			{
				return m_Attributes;
			}
			set
			{
				m_Attributes = value;
				if (m_Attributes != null)
				{
					m_Attributes.Parent = this;
				}
			}
		}

		public CalendarViewElement CalendarView
		{
			get
			{
				return m_CalendarView;
			}
			set
			{
				m_CalendarView = value;
				if (m_CalendarView != null)
				{
					m_CalendarView.Parent = this;
				}
			}
		}

		public LayoutContentElement LayoutContent
		{
			get
			{
				return m_LayoutContent;
			}
			set
			{
				m_LayoutContent = value;
				if (m_LayoutContent != null)
				{
					m_LayoutContent.Parent = this;
				}
			}
		}

		public BusinessAnalysisViewElement BusinessAnalysisView
		{
			get
			{
				return m_BusinessAnalysisView;
			}
			set
			{
				m_BusinessAnalysisView = value;
				if (m_BusinessAnalysisView != null)
				{
					m_BusinessAnalysisView.Parent = this;
				}
			}
		}

		public FilterElement Filter
		{
			get
			{
				return m_Filter;
			}
			set
			{
				m_Filter = value;
				if (m_Filter != null)
				{
					m_Filter.Parent = this;
				}
			}
		}

		public OrdersElement Orders
		{
			get
			{
				return m_Orders;
			}
			set
			{
				m_Orders = value;
				if (m_Orders != null)
				{
					m_Orders.Parent = this;
				}
			}
		}

		public ActionsElement Actions
		{
			get
			{
				return m_Actions;
			}
			set
			{
				m_Actions = value;
				if (m_Actions != null)
				{
					m_Actions.Parent = this;
				}
			}
		}

		public VariablesDefinitionElement Variables
		{
			get
			{
				return m_Variables;
			}
			set
			{
				m_Variables = value;
				if (m_Variables != null)
				{
					m_Variables.Parent = this;
				}
			}
		}

		public RulesElement Rules
		{
			get
			{
				return m_Rules;
			}
			set
			{
				m_Rules = value;
				if (m_Rules != null)
				{
					m_Rules.Parent = this;
				}
			}
		}

		public EventsElement Events
		{
			get
			{
				return m_Events;
			}
			set
			{
				m_Events = value;
				if (m_Events != null)
				{
					m_Events.Parent = this;
				}
			}
		}

		public FormSectionElement FormSection
		{
			get
			{
				return m_FormSection;
			}
			set
			{
				m_FormSection = value;
				if (m_FormSection != null)
				{
					m_FormSection.Parent = this;
				}
			}
		}

		public DataSelectorElement DataSelector
		{
			get
			{
				return m_DataSelector;
			}
			set
			{
				m_DataSelector = value;
				if (m_DataSelector != null)
				{
					m_DataSelector.Parent = this;
				}
			}
		}

		public GeneXus90ErrorToFixInConversionElement GeneXus90ErrorToFixInConversion
		{
			get
			{
				return m_GeneXus90ErrorToFixInConversion;
			}
			set
			{
				m_GeneXus90ErrorToFixInConversion = value;
				if (m_GeneXus90ErrorToFixInConversion != null)
				{
					m_GeneXus90ErrorToFixInConversion.Parent = this;
				}
			}
		}

		public GeneXus90WaringInConversionElement GeneXus90WaringInConversion
		{
			get
			{
				return m_GeneXus90WaringInConversion;
			}
			set
			{
				m_GeneXus90WaringInConversion = value;
				if (m_GeneXus90WaringInConversion != null)
				{
					m_GeneXus90WaringInConversion.Parent = this;
				}
			}
		}

		public string InternalPath
		{
			get
			{
				return m_InternalPath;
			}
			internal set
			{
				m_InternalPath = value;
			}
		}

		/// <summary>
		/// Loads the element by first resetting everything with Initialize, then reading each
		/// scalar value and its default flag from the element's attributes. Each known child
		/// section is loaded, and OnLoadedFrom captures the extra state last.
		/// </summary>
		internal void LoadFrom(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			// Only elements typed "WorkWith" are accepted.
			if (element.Type != "WorkWith")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "WorkWith"));
			}
			Initialize();
			m_ElementName = element.Name;
			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			m_Description = element.Attributes.GetPropertyValue<string>("description");
			m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");
			m_Caption = element.Attributes.GetPropertyValue<string>("caption");
			m_IsCaptionDefault = element.Attributes.IsPropertyDefault("caption");
			m_EditMode = element.Attributes.GetPropertyValue<string>("EditMode");
			m_IsEditModeDefault = element.Attributes.IsPropertyDefault("EditMode");
			// The layout references are read from keys ending in "Reference", but their default
			// flags from the key without that suffix.
			m_LayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
			m_IsLayoutObjectDefault = element.Attributes.IsPropertyDefault("LayoutObject");
			m_MasterDetailLayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("MasterDetailLayoutObjectReference");
			m_IsMasterDetailLayoutObjectDefault = element.Attributes.IsPropertyDefault("MasterDetailLayoutObject");
			m_ResponsiveLayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference");
			m_IsResponsiveLayoutObjectDefault = element.Attributes.IsPropertyDefault("ResponsiveLayoutObject");
			m_MasterDetailResponsiveLayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("MasterDetailResponsiveLayoutObjectReference");
			m_IsMasterDetailResponsiveLayoutObjectDefault = element.Attributes.IsPropertyDefault("MasterDetailResponsiveLayoutObject");
			m_AutomaticRefresh = element.Attributes.GetPropertyValue<string>("automaticRefresh");
			m_IsAutomaticRefreshDefault = element.Attributes.IsPropertyDefault("automaticRefresh");
			m_Conditions = element.Attributes.GetPropertyValue<string>("conditions");
			m_IsConditionsDefault = element.Attributes.IsPropertyDefault("conditions");
			m_GenerateGridSettings = element.Attributes.GetPropertyValue<bool>("generateGridSettings");
			m_IsGenerateGridSettingsDefault = element.Attributes.IsPropertyDefault("generateGridSettings");
			m_PageCount = element.Attributes.GetPropertyValue<bool>("pageCount");
			m_IsPageCountDefault = element.Attributes.IsPropertyDefault("pageCount");
			m_PersistSelectedRows = element.Attributes.GetPropertyValue<bool>("persistSelectedRows");
			m_IsPersistSelectedRowsDefault = element.Attributes.IsPropertyDefault("persistSelectedRows");
			m_HidePagingBarIfOnePage = element.Attributes.GetPropertyValue<bool>("hidePagingBarIfOnePage");
			m_IsHidePagingBarIfOnePageDefault = element.Attributes.IsPropertyDefault("hidePagingBarIfOnePage");
			m_UseBaseTrn = element.Attributes.GetPropertyValue<bool>("useBaseTrn");
			m_IsUseBaseTrnDefault = element.Attributes.IsPropertyDefault("useBaseTrn");
			m_UseDefaultDataselectorIfAvailable = element.Attributes.GetPropertyValue<bool>("UseDefaultDataselectorIfAvailable");
			m_IsUseDefaultDataselectorIfAvailableDefault = element.Attributes.IsPropertyDefault("UseDefaultDataselectorIfAvailable");
			m_IncludeInMenu = element.Attributes.GetPropertyValue<bool>("includeInMenu");
			m_IsIncludeInMenuDefault = element.Attributes.IsPropertyDefault("includeInMenu");
			m_IsMain = element.Attributes.GetPropertyValue<string>("isMain");
			m_IsIsMainDefault = element.Attributes.IsPropertyDefault("isMain");
			m_ConvertedFrom90InstanceName = element.Attributes.GetPropertyValue<string>("ConvertedFrom90InstanceName");
			m_IsConvertedFrom90InstanceNameDefault = element.Attributes.IsPropertyDefault("ConvertedFrom90InstanceName");
			m_NoResultsLabel = element.Attributes.GetPropertyValue<string>("noResultsLabel");
			m_IsNoResultsLabelDefault = element.Attributes.IsPropertyDefault("noResultsLabel");
			m_AllowGridViewPersistence = element.Attributes.GetPropertyValue<bool>("allowGridViewPersistence");
			m_IsAllowGridViewPersistenceDefault = element.Attributes.IsPropertyDefault("allowGridViewPersistence");
			// Children are matched by name. Unknown names are ignored, and a repeated name leaves
			// the last one loaded.
			foreach (Artech.Packages.Patterns.Objects.PatternInstanceElement child in element.Children)
			{
				switch (child.Name)
				{
					case "modes":
						ModesElement modes = new ModesElement();
						modes.LoadFrom(child);
						Modes = modes;
						break;
					case "parameters":
						ParametersElement parameters = new ParametersElement();
						parameters.LoadFrom(child);
						Parameters = parameters;
						break;
					case "fixedData":
						FixedDataElement fixedData = new FixedDataElement();
						fixedData.LoadFrom(child);
						FixedData = fixedData;
						break;
					case "attributes":
						AttributesElement attributes = new AttributesElement();
						attributes.LoadFrom(child);
						Attributes = attributes;
						break;
					case "calendarView":
						CalendarViewElement calendarView = new CalendarViewElement();
						calendarView.LoadFrom(child);
						CalendarView = calendarView;
						break;
					case "layoutContent":
						LayoutContentElement layoutContent = new LayoutContentElement();
						layoutContent.LoadFrom(child);
						LayoutContent = layoutContent;
						break;
					case "businessAnalysisView":
						BusinessAnalysisViewElement businessAnalysisView = new BusinessAnalysisViewElement();
						businessAnalysisView.LoadFrom(child);
						BusinessAnalysisView = businessAnalysisView;
						break;
					case "filter":
						FilterElement filter = new FilterElement();
						filter.LoadFrom(child);
						Filter = filter;
						break;
					case "orders":
						OrdersElement orders = new OrdersElement();
						orders.LoadFrom(child);
						Orders = orders;
						break;
					case "actions":
						ActionsElement actions = new ActionsElement();
						actions.LoadFrom(child);
						Actions = actions;
						break;
					case "variables":
						VariablesDefinitionElement variables = new VariablesDefinitionElement();
						variables.LoadFrom(child);
						Variables = variables;
						break;
					case "rules":
						RulesElement rules = new RulesElement();
						rules.LoadFrom(child);
						Rules = rules;
						break;
					case "events":
						EventsElement events = new EventsElement();
						events.LoadFrom(child);
						Events = events;
						break;
					case "formSection":
						FormSectionElement formSection = new FormSectionElement();
						formSection.LoadFrom(child);
						FormSection = formSection;
						break;
					case "dataSelector":
						DataSelectorElement dataSelector = new DataSelectorElement();
						dataSelector.LoadFrom(child);
						DataSelector = dataSelector;
						break;
					case "GeneXus90ErrorToFixInConversion":
						GeneXus90ErrorToFixInConversionElement errorToFix = new GeneXus90ErrorToFixInConversionElement();
						errorToFix.LoadFrom(child);
						GeneXus90ErrorToFixInConversion = errorToFix;
						break;
					case "GeneXus90WaringInConversion":
						GeneXus90WaringInConversionElement warning = new GeneXus90WaringInConversionElement();
						warning.LoadFrom(child);
						GeneXus90WaringInConversion = warning;
						break;
				}
			}
			OnLoadedFrom(element);
		}

		/// <summary>
		/// Runs after the sections are set, so properties read here from the raw element are
		/// available to generation alongside the sections.
		/// </summary>
		private void OnLoadedFrom(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			Unique = GarmeLin.SELDAZO.Common.ExtendProperties.UniqueProperty.Instance.GetValue(element.Attributes);
			MasterPage = element.Attributes.GetPropertyValue<WebPanelReference>("MasterPageObject");
			m_element = element;
			GenerateRecordCountTextblock = GarmeLin.SELDAZO.Common.PropertyDefinitions.GenerateRecordCountTextblockProperty.Instance.GetValue(element.Attributes);
			RecordCountCaption = GarmeLin.SELDAZO.Common.PropertyDefinitions.RecordCountCaptionProperty.Instance.GetValue(element.Attributes);
		}

		/// <summary>
		/// Writes the element back after clearing it. The attribute writes happen while the
		/// serializing flag is set, and the flag is silently reset at the end.
		/// </summary>
		internal void SaveTo(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "WorkWith")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "WorkWith"));
			}
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "name", m_Name, m_IsNameDefault);
			SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
			SaveAttribute(element, "caption", m_Caption, m_IsCaptionDefault);
			SaveAttribute(element, "EditMode", m_EditMode, m_IsEditModeDefault);
			SaveAttribute(element, "LayoutObjectReference", m_LayoutObjectReference, m_IsLayoutObjectDefault);
			SaveAttribute(element, "MasterDetailLayoutObjectReference", m_MasterDetailLayoutObjectReference, m_IsMasterDetailLayoutObjectDefault);
			SaveAttribute(element, "ResponsiveLayoutObjectReference", m_ResponsiveLayoutObjectReference, m_IsResponsiveLayoutObjectDefault);
			SaveAttribute(element, "MasterDetailResponsiveLayoutObjectReference", m_MasterDetailResponsiveLayoutObjectReference, m_IsMasterDetailResponsiveLayoutObjectDefault);
			SaveAttribute(element, "automaticRefresh", m_AutomaticRefresh, m_IsAutomaticRefreshDefault);
			SaveAttribute(element, "conditions", m_Conditions, m_IsConditionsDefault);
			SaveAttribute(element, "generateGridSettings", m_GenerateGridSettings, m_IsGenerateGridSettingsDefault);
			SaveAttribute(element, "pageCount", m_PageCount, m_IsPageCountDefault);
			SaveAttribute(element, "persistSelectedRows", m_PersistSelectedRows, m_IsPersistSelectedRowsDefault);
			SaveAttribute(element, "hidePagingBarIfOnePage", m_HidePagingBarIfOnePage, m_IsHidePagingBarIfOnePageDefault);
			SaveAttribute(element, "useBaseTrn", m_UseBaseTrn, m_IsUseBaseTrnDefault);
			SaveAttribute(element, "UseDefaultDataselectorIfAvailable", m_UseDefaultDataselectorIfAvailable, m_IsUseDefaultDataselectorIfAvailableDefault);
			SaveAttribute(element, "includeInMenu", m_IncludeInMenu, m_IsIncludeInMenuDefault);
			SaveAttribute(element, "isMain", m_IsMain, m_IsIsMainDefault);
			SaveAttribute(element, "ConvertedFrom90InstanceName", m_ConvertedFrom90InstanceName, m_IsConvertedFrom90InstanceNameDefault);
			SaveAttribute(element, "noResultsLabel", m_NoResultsLabel, m_IsNoResultsLabelDefault);
			SaveAttribute(element, "allowGridViewPersistence", m_AllowGridViewPersistence, m_IsAllowGridViewPersistenceDefault);
			if (m_Modes != null)
			{
				// Modes writes into the child found by name through the indexer. Every other
				// section adds a new child element.
				m_Modes.SaveTo(element.Children["modes"]);
			}
			if (m_Parameters != null)
			{
				m_Parameters.SaveTo(element.Children.AddNewElement("parameters"));
			}
			if (m_FixedData != null)
			{
				m_FixedData.SaveTo(element.Children.AddNewElement("fixedData"));
			}
			if (m_Attributes != null)
			{
				m_Attributes.SaveTo(element.Children.AddNewElement("attributes"));
			}
			if (m_CalendarView != null)
			{
				m_CalendarView.SaveTo(element.Children.AddNewElement("calendarView"));
			}
			if (m_LayoutContent != null)
			{
				m_LayoutContent.SaveTo(element.Children.AddNewElement("layoutContent"));
			}
			if (m_BusinessAnalysisView != null)
			{
				m_BusinessAnalysisView.SaveTo(element.Children.AddNewElement("businessAnalysisView"));
			}
			if (m_Filter != null)
			{
				m_Filter.SaveTo(element.Children.AddNewElement("filter"));
			}
			if (m_Orders != null)
			{
				m_Orders.SaveTo(element.Children.AddNewElement("orders"));
			}
			if (m_Actions != null)
			{
				m_Actions.SaveTo(element.Children.AddNewElement("actions"));
			}
			if (m_Variables != null)
			{
				m_Variables.SaveTo(element.Children.AddNewElement("variables"));
			}
			if (m_Rules != null)
			{
				m_Rules.SaveTo(element.Children.AddNewElement("rules"));
			}
			if (m_Events != null)
			{
				m_Events.SaveTo(element.Children.AddNewElement("events"));
			}
			if (m_FormSection != null)
			{
				m_FormSection.SaveTo(element.Children.AddNewElement("formSection"));
			}
			if (m_DataSelector != null)
			{
				m_DataSelector.SaveTo(element.Children.AddNewElement("dataSelector"));
			}
			if (m_GeneXus90ErrorToFixInConversion != null)
			{
				m_GeneXus90ErrorToFixInConversion.SaveTo(element.Children.AddNewElement("GeneXus90ErrorToFixInConversion"));
			}
			if (m_GeneXus90WaringInConversion != null)
			{
				m_GeneXus90WaringInConversion.SaveTo(element.Children.AddNewElement("GeneXus90WaringInConversion"));
			}
			// The internal path is refreshed from the written element, so later exception messages
			// point to the saved location.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Default or null values are skipped, so the element keeps its own default for that
		/// attribute.
		/// </summary>
		private void SaveAttribute(Artech.Packages.Patterns.Objects.PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Values are copied through the public setters, which clears every default flag on the
		/// clone, so the clone saves all values. Layout objects are copied as resolved web panels,
		/// which needs this element's Instance. Sections are cloned and reattached by their
		/// setters. Parent, InternalPath, MasterPage, Unique, the raw element and the record-count
		/// values are not copied.
		/// </summary>
		public WorkWithElement Clone()
		{
			WorkWithElement clone = new WorkWithElement();
			clone.Name = Name;
			clone.Description = Description;
			clone.Caption = Caption;
			clone.EditMode = EditMode;
			clone.LayoutObject = LayoutObject;
			clone.MasterDetailLayoutObject = MasterDetailLayoutObject;
			clone.ResponsiveLayoutObject = ResponsiveLayoutObject;
			clone.MasterDetailResponsiveLayoutObject = MasterDetailResponsiveLayoutObject;
			clone.AutomaticRefresh = AutomaticRefresh;
			clone.Conditions = Conditions;
			clone.GenerateGridSettings = GenerateGridSettings;
			clone.PageCount = PageCount;
			clone.PersistSelectedRows = PersistSelectedRows;
			clone.HidePagingBarIfOnePage = HidePagingBarIfOnePage;
			clone.UseBaseTrn = UseBaseTrn;
			clone.UseDefaultDataselectorIfAvailable = UseDefaultDataselectorIfAvailable;
			clone.IncludeInMenu = IncludeInMenu;
			clone.IsMain = IsMain;
			clone.ConvertedFrom90InstanceName = ConvertedFrom90InstanceName;
			clone.NoResultsLabel = NoResultsLabel;
			clone.AllowGridViewPersistence = AllowGridViewPersistence;
			clone.Modes = Modes.Clone();
			if (Parameters != null)
			{
				clone.Parameters = Parameters.Clone();
			}
			if (FixedData != null)
			{
				clone.FixedData = FixedData.Clone();
			}
			if (Attributes != null)
			{
				clone.Attributes = Attributes.Clone();
			}
			if (CalendarView != null)
			{
				clone.CalendarView = CalendarView.Clone();
			}
			if (LayoutContent != null)
			{
				clone.LayoutContent = LayoutContent.Clone();
			}
			if (BusinessAnalysisView != null)
			{
				clone.BusinessAnalysisView = BusinessAnalysisView.Clone();
			}
			if (Filter != null)
			{
				clone.Filter = Filter.Clone();
			}
			if (Orders != null)
			{
				clone.Orders = Orders.Clone();
			}
			if (Actions != null)
			{
				clone.Actions = Actions.Clone();
			}
			if (Variables != null)
			{
				clone.Variables = Variables.Clone();
			}
			if (Rules != null)
			{
				clone.Rules = Rules.Clone();
			}
			if (Events != null)
			{
				clone.Events = Events.Clone();
			}
			if (FormSection != null)
			{
				clone.FormSection = FormSection.Clone();
			}
			if (DataSelector != null)
			{
				clone.DataSelector = DataSelector.Clone();
			}
			if (GeneXus90ErrorToFixInConversion != null)
			{
				clone.GeneXus90ErrorToFixInConversion = GeneXus90ErrorToFixInConversion.Clone();
			}
			if (GeneXus90WaringInConversion != null)
			{
				clone.GeneXus90WaringInConversion = GeneXus90WaringInConversion.Clone();
			}
			return clone;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Consumes the first path segment, removing it from the caller's list, and passes the rest
		/// to the named child. An empty path means this element. An absent section gives null. An
		/// unknown name throws. The parsed index does not affect which child is chosen here.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			string childName;
			int childIndex;
			GarroTixInstance.ParseChildPath(path[0], out childName, out childIndex);
			path.RemoveAt(0);
			switch (childName)
			{
				case "modes":
					return Modes?.GetElement(path);
				case "parameters":
					return Parameters?.GetElement(path);
				case "fixedData":
					return FixedData?.GetElement(path);
				case "attributes":
					return Attributes?.GetElement(path);
				case "calendarView":
					return CalendarView?.GetElement(path);
				case "layoutContent":
					return LayoutContent?.GetElement(path);
				case "businessAnalysisView":
					return BusinessAnalysisView?.GetElement(path);
				case "filter":
					return Filter?.GetElement(path);
				case "orders":
					return Orders?.GetElement(path);
				case "actions":
					return Actions?.GetElement(path);
				case "variables":
					return Variables?.GetElement(path);
				case "rules":
					return Rules?.GetElement(path);
				case "events":
					return Events?.GetElement(path);
				case "formSection":
					return FormSection?.GetElement(path);
				case "dataSelector":
					return DataSelector?.GetElement(path);
				case "GeneXus90ErrorToFixInConversion":
					return GeneXus90ErrorToFixInConversion?.GetElement(path);
				case "GeneXus90WaringInConversion":
					return GeneXus90WaringInConversion?.GetElement(path);
				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
			}
		}

		/// <summary>
		/// Formats with the current culture and shows the Description, not the Name.
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "WorkWith ({0})", Description);
		}

		/// <summary>
		/// These three constant sets match the literals that LoadFrom defaults and the comparisons
		/// in this class use, such as "Master Detail", "Inline" and "&lt;default&gt;".
		/// </summary>
		public static class AutomaticRefreshValue
		{
			public const string Default = "<default>";
			public const string True = "True";
			public const string False = "False";
		}

		public static class EditModeValue
		{
			public const string Standard = "Standard";
			public const string PopUp = "PopUp";
			public const string MasterDetail = "Master Detail";
			public const string Inline = "Inline";
		}

		public static class IsMainValue
		{
			public const string Default = "<default>";
			public const string True = "True";
			public const string False = "False";
		}
	}
}
