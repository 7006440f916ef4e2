/*
 * Holds the settings of one sub work-with node of a pattern instance and serves them to the code
 * generators. LoadFrom resets every field with Initialize, then reads each attribute with its
 * is-default flag and builds each known child containment by name. SaveTo writes back only the
 * values whose flag is false, and Clone copies them through the public setters. During generation
 * the class answers grid, filter, form, security, report and pop-over queries, mostly by
 * delegating to its containments, to lazily built helpers and to settings read from the instance
 * model. Referenced KB objects are kept as references and resolved through Instance.Model on first
 * read, so Parent must be set before those reads.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;

using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects;

using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.SELDAZO.Common.Item;

using LanviRa.Utils;

using GarmeLin.GarroTix.Helpers;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters;
using Artech.Packages.Patterns.WorkWithDevices;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Report;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Parameters = GarmeLin.SELDAZO.Common.Helpers.Arg_Par.Parameters;
using StandardActivityType = Jalnora.SELDAZO.Common.StandardActivityType;
using ConditionsHelper = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper;
using ExtendProperties = GarmeLin.SELDAZO.Common.ExtendProperties;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Represents a "sub work with element" in a Work With pattern instance.
	/// Typically, the pattern instance is composed of "<see cref="T:GarmeLin.GarroTix.SubWorkWithElement" />" nodes that represent
	/// the possibility to work with the instances of entities in the same way the "<see cref="P:GarmeLin.GarroTix.InstanceElement.EntityManagerElement" />"
	/// works, but in the context of another entity or element.
	/// </summary>
	/// <example>
	/// If <see cref="P:GarmeLin.GarroTix.InstanceElement.EntityManagerElement" /> is used to work with "Employee" records, then a <see cref="T:GarmeLin.GarroTix.SubWorkWithElement" />
	/// could be used to represent the list of "Language" records in the context of an "Employee".  This pattern instance node can contain its own <see cref="T:GarmeLin.GarroTix.ModesElement"/>,
	/// <see cref="T:GarmeLin.GarroTix.ParametersElement"/>, <see cref="T:GarmeLin.GarroTix.AttributesElement"/>, <see cref="T:GarmeLin.GarroTix.FilterElement"/>,
	/// <see cref="T:GarmeLin.GarroTix.OrdersElement"/>, <see cref="T:GarmeLin.GarroTix.ActionsElement"/>, and <see cref="T:GarmeLin.GarroTix.VariablesDefinitionElement"/>.
	/// </example>
	public class SubWorkWithElement :
		AbstractComponentElement ,
		IGetSettingsThemeElement ,
		IGarroTixInstanceElement ,
		IK2BInstanceElement ,
		IGridElement ,
		IGrid,
		IStandardActionsSecurity,
		IFilterContext,
		ICollectionView ,
		IPopOverGenerator ,
		IK2BESComponent,
		IGetParmArgHelper,
		IGetRelatedTransactionElement,
		IGridObjectElement,
		IReportGenerator,
		ISetProperties,
		IGetHelper<BaseAllObject>,
		IGetParameters,
		IRulesCode,
		ISecurity,
		IForm 
	{
		#region "Helpers and Element"

		/// <summary>
		/// Built on first read of the ExportGenerators property, which passes this element for both
		/// constructor arguments; GetExportToExcel, GetReportHelper(ReportTypes) and SetProperties
		/// all go through that property, so they share one instance.
		/// </summary>
		ExportGenerators m_ExportGenerators = null;

		#region GetHelper<TData>

		#region tabHelper

		/// <summary>
		/// Cache for GetHelper. DeleteHelper clears it, and the next GetHelper call then builds a
		/// fresh SubWorkWithObject from the element's current state.
		/// </summary>
		SubWorkWithObject _tabHelper;
		#endregion tab Helper

		 /// <summary>
		 /// Filled on the first read of ParametersHelper, which also creates an empty
		 /// ParametersElement when none is set. After that the helper is reused for the element's
		 /// lifetime, even if Parameters is later replaced.
		 /// </summary>
		 BaseParameters _parametersHelper = null;
		 /// <summary>
		 /// Filled on the first read of ArgumentsHelper and reused afterwards. It is separate from
		 /// the arguments helper inside the report helper, which
		 /// IReportGenerator.GetReportArguments uses.
		 /// </summary>
		 BaseArguments _argumentsHelper = null;
		 /// <summary>
		 /// Filled by the parameterless GetReportHelper on first call. Report arguments are
		 /// generated through this object's own ArgumentsHelper.
		 /// </summary>
		 ReportObject _reportHelper = null;

		/// <summary>
		/// The pattern element this node was last loaded from, stored by OnLoadedFrom.
		/// ItemProperties returns its attribute bag, so the activity log properties can only be
		/// read after LoadFrom has run.
		/// </summary>
		PatternInstanceElement m_element;
		#endregion

		/// <summary>
         /// Gets ExportToExcel class, wich groups all the infromation to apply export action.
         /// </summary>
         /// <returns></returns>
		public Jalnora.SELDAZO.Common.Report.ExportToExcel GetExportToExcel()
		{
			// The as cast yields null, rather than throwing, when the generator registered for
			// ReportTypes.Export is not an ExportToExcel.
			return this.ExportGenerators.Get(ReportTypes.Export) as Jalnora.SELDAZO.Common.Report.ExportToExcel;
		}

		/// <summary>
		/// Gets a <see cref="ReportObject"/>
		/// </summary>
		/// <returns>More about <see cref="ReportObject"/></returns>
		public ReportObject GetReportHelper()
		{
			// Creates the report helper once. Later calls return the same object, so any state it
			// builds up is shared by every caller.
			if (_reportHelper == null)
				_reportHelper = new ReportObject(this);
			return _reportHelper;
		}

		/// <summary>
		/// Drops the cached SubWorkWithObject so that GetHelper rebuilds it, then forces a full
		/// garbage collection.
		/// </summary>
		public void DeleteHelper()
		{
			_tabHelper = null;
			GC.Collect();
		}

		//this property was defined because IK2BESComponent
		public GarmeLin.GarroTix.TransactionElement ParentParentTransactionElement
		{
			// Follows EntityManagerElement, which comes from the base class, to its parent
			// transaction element.
			get { return EntityManagerElement.Parent; }
		}
		/// <summary>
		/// Each read builds a new ReferencedTransaction from the related transaction, the instance
		/// settings and the three after-insert, after-update and after-delete mode values. It
		/// returns null when no related transaction is set or resolvable, so callers have to check
		/// for null.
		/// </summary>
		public IReferencedTransaction RelatedTransactionElement
		{
			get
			{
				Transaction relatedTransaction = RelatedTransaction;
				if (relatedTransaction == null)
					return null;
				return new ReferencedTransaction(
					relatedTransaction, Instance.Settings, Modes.AfterInsert, Modes.AfterUpdate, Modes.AfterDelete);
			}
		}

		/// <summary>
		/// Gets the internal path of this element inside the pattern instance part.
		/// </summary>
		public string InternalPatternInstancePartPath
		{
			get
			{
				// Appends this element's name and its position among the parent's children to the
				// parent's path. For example, a parent path P, an ElementName of subWorkWith and a
				// child index of 2 give P/subWorkWith[2].
				return string.Format("{0}/{1}[{2}]", Parent.InternalPatternInstancePartPath, ElementName, Parent.GetChildIndex(this));
			}
		}

		/// <summary>
		/// Gets whether the master detail mode includes the "more information" action.
		/// </summary>
		public bool HasMasterDetailMoreInformationAction
		{
			get
			{
				// The && evaluation reads RelatedTransactionElement only in Master Detail mode. In
				// that mode a related transaction must therefore be set, because the wrapper is
				// dereferenced without a null check.
				return EditMode == EditModeValue.MasterDetail && RelatedTransactionElement.HasEntityManagerToCall && Modes.IncludeMoreInformationAction;
			}
		}
		#endregion "Helpers and Element"

		#region Fields

		/// <summary>
		/// Stays &lt;Unknown&gt; until LoadFrom copies the source element's name.
		/// InternalPatternInstancePartPath uses it as the path segment.
		/// </summary>
		protected string m_ElementName = "<Unknown>";

		#region Name

		/// <summary>
		/// Each property pairs a value field with an is-default flag. The public setters clear the
		/// flag, LoadFrom copies it from the element, and SaveAttribute writes the value only when
		/// the flag is false.
		/// </summary>
		private string m_Name = "";
		private bool m_IsNameDefault = true;
		#endregion Name

		#region Code

		private string m_Code = "";
		private bool m_IsCodeDefault = true;
		#endregion Code

		#region Description

		private string m_Description = "";
		private bool m_IsDescriptionDefault = true;
		#endregion Description

		#region TitleAtt

		/// <summary>
		/// Reference-typed properties keep both the resolved KB object and its KBObjectReference.
		/// LoadFrom fills only the reference, and the getter resolves and caches the object on its
		/// first read.
		/// </summary>
		private Artech.Genexus.Common.Objects.Attribute m_TitleAtt = null;
		private KBObjectReference m_TitleAttReference = null;
		private bool m_IsTitleAttDefault = true;
		#endregion TitleAtt

		#region TitleValue

		private string m_TitleValue = "";
		private bool m_IsTitleValueDefault = true;
		#endregion TitleValue

		#region Icon

		private Image m_Icon = null;
		private KBObjectReference m_IconReference = null;
		private bool m_IsIconDefault = true;
		#endregion Icon

		#region ComponenPosition

		/// <summary>
		/// Filled from the element's attributes in OnLoadedFrom and returned by
		/// GetComponentPosition. Initialize, SaveTo and Clone leave it untouched.
		/// </summary>
		public ComponentPosition ComponentPosition;

		#endregion ComponenPosition 

		#region PreviewLayoutObject

		/// <summary>
		/// When set, GetLayoutObject returns it at once and skips the element, settings and cache
		/// lookups.
		/// </summary>
		public LayoutObject PreviewLayoutObject;

		#endregion PreviewLayoutObject

		#region RelatedTransaction

		private Artech.Genexus.Common.Objects.Transaction m_RelatedTransaction = null;
		private KBObjectReference m_RelatedTransactionReference = null;
		private bool m_IsRelatedTransactionDefault = true;
		#endregion RelatedTransaction

		#region EditMode

		/// <summary>
		/// Matches EditModeValue.Standard. Inline and Master Detail change the grid generation and
		/// the layout choice.
		/// </summary>
		private string m_EditMode = "Standard";
		private bool m_IsEditModeDefault = true;
		#endregion EditMode

		#region LayoutObject

		private Artech.Genexus.Common.Objects.WebPanel m_LayoutObject = null;
		private KBObjectReference m_LayoutObjectReference = null;
		private bool m_IsLayoutObjectDefault = true;
		#endregion LayoutObject

		#region MasterDetailLayoutObject

		private Artech.Genexus.Common.Objects.WebPanel m_MasterDetailLayoutObject = null;
		private KBObjectReference m_MasterDetailLayoutObjectReference = null;
		private bool m_IsMasterDetailLayoutObjectDefault = true;
		#endregion MasterDetailLayoutObject

		#region ResponsiveLayoutObject

		private Artech.Genexus.Common.Objects.WebPanel m_ResponsiveLayoutObject = null;
		private KBObjectReference m_ResponsiveLayoutObjectReference = null;
		private bool m_IsResponsiveLayoutObjectDefault = true;
		#endregion ResponsiveLayoutObject

		#region MasterDetailResponsiveLayoutObject

		private Artech.Genexus.Common.Objects.WebPanel m_MasterDetailResponsiveLayoutObject = null;
		private KBObjectReference m_MasterDetailResponsiveLayoutObjectReference = null;
		private bool m_IsMasterDetailResponsiveLayoutObjectDefault = true;
		#endregion MasterDetailResponsiveLayoutObject

		#region Condition

		private string m_Condition = "";
		private bool m_IsConditionDefault = true;
		#endregion Condition

		#region CheckConditionInForEach

		private bool m_CheckConditionInForEach = true;
		private bool m_IsCheckConditionInForEachDefault = true;
		#endregion CheckConditionInForEach

		#region AutomaticRefresh

		/// <summary>
		/// Matches AutomaticRefreshValue.Default. The effective boolean comes from
		/// ValueAutomaticRefresh, which also takes the instance grid settings into account.
		/// </summary>
		private string m_AutomaticRefresh = "<default>";
		private bool m_IsAutomaticRefreshDefault = true;
		#endregion AutomaticRefresh

		#region Conditions

		/// <summary>
		/// Free condition text. AllContextConditions splits it with
		/// ConditionsHelper.GetConditionList and adds the pieces after the parameter and filter
		/// conditions.
		/// </summary>
		private string m_Conditions = "";
		private bool m_IsConditionsDefault = true;
		#endregion Conditions

		#region GenerateGridSettings

		private bool m_GenerateGridSettings = false;
		private bool m_IsGenerateGridSettingsDefault = true;
		#endregion GenerateGridSettings

		#region pageCount

		private bool m_PageCount = false;
		private bool m_IsPageCountDefault = true;
		#endregion pageCount

		#region PersistSelectedRows
		private bool m_PersistSelectedRows = false;
		private bool m_IsPersistSelectedRowsDefault = true;
		#endregion PersistSelectedRows

		#region HidePaginBarIfOnePage

		private bool m_HidePagingBarIfOnePage = false;
		private bool m_IsHidePagingBarIfOnePageDefault = true;
		#endregion HidePagingBarIfOnePage

		#region useBaseTrn

		private bool m_UseBaseTrn = false;
		private bool m_IsUseBaseTrnDefault = true;
		#endregion useBaseTrn

		#region DataSelector

		/// <summary>
		/// Defaults to true. GetDataSelectorForGridWebForm and GetDataSelectorParameters use the
		/// model-wide default data selector only while this flag is on and no DataSelector
		/// containment exists.
		/// </summary>
		private bool m_UseDefaultDataselectorIfAvailable = true;
		private bool m_IsUseDefaultDataselectorIfAvailableDefault = true;
		#endregion DataSelector

		#region Collapsible

		private bool m_Collapsible = false;
		private bool m_IsCollapsibleDefault = true;
		#endregion Collapsible

		#region StartCollapsed

		private bool m_StartCollapsed = false;
		private bool m_IsStartCollapsedDefault = true;
		#endregion StartCollapsed

		#region NoResultsLabel

		private string m_NoResultsLabel = "";
		private bool m_IsNoResultsLabelDefault = true;
		#endregion NoResultsLabel

		#region AllowGridViewPersistence

		private bool m_AllowGridViewPersistence = false;
		private bool m_IsAllowGridViewPersistenceDefault = true;
		#endregion AllowGridViewPersistence

		#region Modes

		/// <summary>
		/// Modes is the one containment that always exists: the field initializer and Initialize
		/// both create it, and the Modes setter rejects null. Code such as
		/// RelatedTransactionElement therefore reads Modes without a null check.
		/// </summary>
		private ModesElement m_Modes = new ModesElement();
		#endregion Modes

		#region Parameters

		/// <summary>
		/// This and the containments below stay null until LoadFrom finds a matching child or a
		/// setter assigns one. Most consumers test for null, but several members (FormDataSelector,
		/// IItems, HasOrderSelection, VariablesForGrid) dereference them directly.
		/// </summary>
		private ParametersElement m_Parameters = null;
		#endregion Parameters

		#region Attributes

		private AttributesElement m_Attributes = null;
		#endregion Attributes

		#region CalendarView

		private CalendarViewElement m_CalendarView = null;
		#endregion CalendarView

		#region LayoutContent

		private LayoutContentElement m_LayoutContent = null;
		#endregion LayoutContent

		#region BusinessAnalysisView

		private BusinessAnalysisViewElement m_BusinessAnalysisView = null;
		#endregion BusinessAnalysisView

		#region Filter

		private FilterElement m_Filter = null;
		#endregion Filter

		#region Orders

		private OrdersElement m_Orders = null;
		#endregion Orders

		#region Actions

		private ActionsElement m_Actions = null;
		#endregion Actions

		#region Variables

		private VariablesDefinitionElement m_Variables = null;
		#endregion Variables

		#region FormSection

		private FormSectionElement m_FormSection = null;
		#endregion FormSection

		#region Rules

		private RulesElement m_Rules = null;
		#endregion Rules

		#region Events

		private EventsElement m_Events = null;
		#endregion Events

		#region DataSelector

		private DataSelectorElement m_DataSelector = null;
		#endregion DataSelector

		#region GeneXus90ErrorToFixInConversion

		private GeneXus90ErrorToFixInConversionElement m_GeneXus90ErrorToFixInConversion;
		#endregion GeneXus90ErrorToFixInConversion

		#region GeneXus90WaringInConversion

		private GeneXus90WaringInConversionElement m_GeneXus90WaringInConversion;
		#endregion GeneXus90WaringInConversion

		/// <summary>
		/// Set through the internal Parent setter. Instance, and with it every lazy KB object
		/// resolution and settings lookup, goes through this field.
		/// </summary>
		ComponentsElement m_Parent = null;
		/// <summary>
		/// Set from the source or target element's path by LoadFrom and SaveTo. GetLayoutObject
		/// puts it into its not-found exception messages.
		/// </summary>
		string m_InternalPath;

#region recordCountTextblock

		/// <summary>
		/// Unique, GenerateRecordCountTextblock and RecordCountCaption are filled only by
		/// OnLoadedFrom, from properties of the loaded element. Clone does not copy them, and
		/// Initialize does not reset them.
		/// </summary>
		public Artech.Genexus.Common.CustomTypes.UniqueType Unique { get; set; }
		public bool GenerateRecordCountTextblock { get; private set; }
		public string RecordCountCaption { get; private set; }
#endregion
		
#region ActivityLog

		public ActivityLogValue ActivityLogValue
		{
			get
			{
				// The activity log values are recomputed on every read from ItemProperties, which
				// is the loaded element's attribute bag. Changes made to that bag show up without
				// reloading this element.
				return ActivityLogProperties.ActivityLogValue(ItemProperties);
			}
		}
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get
			{
				return ActivityLogProperties.ActivityLogDefaultItems(ItemProperties);
			}
		}
		public ActivityLogItemsCollection ActivityLogItemsCollection
		{
			get
			{
				return ActivityLogProperties.ActivityLogItemsCollection(ItemProperties);
			}
		}
		public string ActivityLogClass
		{
			get
			{
				return ActivityLogProperties.ActivityLogClass(ItemProperties);
			}
		}
#endregion

	/// <summary>
	/// Interface-facing alias that returns the BusinessAnalysisView containment; it is null when no
	/// such child was loaded.
	/// </summary>
	public BusinessAnalysisViewElement BusinessAnalysisViewElement
		{
		    get
		    {
		        return this.BusinessAnalysisView;
		    }
		}


		public LayoutContentElement LayoutContentElement
		{
		    get
		    {
		        return this.LayoutContent;
		    }
		}
		public CalendarViewElement CalendarViewElement
		{
		    get
		    {
		        return this.CalendarView;
		    }
		}
#endregion

#region Methods

		/// <summary>
		/// Gets the generated grid name in the form "OwnerTransaction_gridName"
		/// </summary>
		public string QualifiedName
		{
			get
			{
				// Combines the instance's parent object with this element's Name through
				// ModuleHelper. The export, CSV and report names below are built the same way,
				// each from its own generated object name.
				return ModuleHelper.GetQualifiedName(Instance.ParentObject, this.Name);
			}
		}

		/// <summary>
		/// Gets the qualified name for the generated csv export.
		/// </summary>
		public string GeneratedQualifiedExportName
		{
			get
			{
				return ModuleHelper.GetQualifiedName(Instance.ParentObject, this.GeneratedExportObjectName);
			}
		}
		public string GeneratedQualifiedExportToCsvName
		{
			get
			{
				return ModuleHelper.GetQualifiedName(Instance.ParentObject, this.GeneratedExportToCsvObjectName);
			}
		}
		public string GeneratedQualifiedReportName
		{
			get
			{
				return ModuleHelper.GetQualifiedName(Instance.ParentObject, this.GeneratedReportObjectName);
			}
		}
		/// <summary>
		/// Generate the code that goes in the Grid.Refresh event
		/// </summary>
		/// <param name="sb"/>
		public void GridRefreshCode(StringBuilder sb)
		{
			// Appends the refresh code in a fixed order: business analysis view, then layout
			// content, then calendar view. The layout content code is written only when Attributes
			// is also present. With none of these set, sb is left unchanged.
			if(this.BusinessAnalysisViewElement != null)
			{
				Jalnora.SELDAZO.Common.BusinessAnalysisView.GridRefreshCode(this.BusinessAnalysisViewElement, Attributes, "SelectedContentView", this.BusinessAnalysisViewElement.GetCode() , this, sb);
			}
			if(this.LayoutContentElement != null && Attributes != null)
			{
				this.LayoutContentElement.AppendGridRefreshCode(sb);
			}
			if(CalendarViewElement != null)
			{
				CalendarViewElement.AppendGridRefreshCode(sb);
			}
		}

		/// <summary>
		/// Generate the code that goes in the PopOver.PopOver_Grid_Section.Refresh event
		/// </summary> 
		public void PopOverGridRefreshCode(StringBuilder sb)
		{
			// The pop-over grid refresh code is appended before the pop-over security
			// initialization, so the emitted event keeps that order.
			PopOverHelper.AppendPopOverGridRefresh(sb, this);		   
			CommonPopOver.AppendPopOverSecurityInitialization(sb, this);
		}

		/// <summary>
		/// Generate the code that goes in the PopOver.PopOver_Grid_Section.load event
		/// </summary> 
		public void PopOverGridLoadCode(StringBuilder sb)
		{
			PopOverHelper.AppendPopOverPlainCode(sb, this, true);
		}

		/// <summary>
		/// Gets view condition for current view in paging.
		/// </summary>
		/// <returns></returns>
		public string GetCurrentGridViewHasPagingCondition()
		{	
			// The attributes grid view takes priority over the layout content view; only its code
			// goes into the condition. For example, an Attributes code of Grid gives
			// &SelectedContentView = !"Grid". When neither view exists the method returns null.
			if(Attributes != null)
				return "&SelectedContentView = !\"" + Attributes.GetCode() + "\"" ;
			else if(LayoutContentElement != null)
				return "&SelectedContentView = !\"" + this.LayoutContentElement.GetCode() + "\"";
			else
				return null;
		}

		/// <summary>
		/// Gets the generated Export object name
		/// </summary>
		public string GeneratedExportObjectName
		{
			get
			{
				// Naming is delegated to the instance's object settings, so changing the settings
				// format renames the generated export object for every element.
				return Instance.Settings.Objects.GetGeneratedExportObjectName(this.Name);
			}
		}

		/// <summary>
		/// Gets the generated Report object name
		/// </summary>
		public string GeneratedReportObjectName
		{
			get
			{
				return Instance.Settings.Objects.GetGeneratedReportObjectName(this.Name);
			}
		}

		/// <summary>
		/// Gets the generated name for the "exportToCSV" procedure
		/// </summary>
		public string GeneratedExportToCsvObjectName
		{
			get
			{
				// Replaces the <ObjectName> keyword in the configured format with this element's
				// Name. For example, a format of <ObjectName>Csv and a Name of Languages give
				// LanguagesCsv.
				return Instance.Settings.StandardActions.ExportToCsv.GeneratedObjectNameFormat.ReplaceKeyword("<ObjectName>", Name);
			}
		}
		
		/// <summary>
		/// Gets the generated SDT name for the grid
		/// </summary>
		public string GeneratedGridSdtName
		{
			get
			{
				// Passes Name through Remove90WebPanelPrefix and then appends SDT. A name of
				// Languages that the helper leaves unchanged gives LanguagesSDT.
				return String.Format("{0}SDT", GeneXus90ConversionHelper.Remove90WebPanelPrefix(this.Name));
			}
		}


		/// <summary>
		/// These accessors hand out the containments as they are, so each can return null when that
		/// child was never loaded or set. GetActions is the exception.
		/// </summary>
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

		public CommonActions GetActions()
		{
			// Creates and stores an empty ActionsElement when none exists. Actions is then
			// non-null for every later reader, and SaveTo will write an actions child for it.
			if (Actions == null)
				Actions = new ActionsElement() { Parent = this };

			return Actions;
		}

		public bool GetDisplayPageCount()
		{
			return this.PageCount;
		}

		public UniqueType GetUnique()
		{
			return this.Unique;
		}

		public bool HasAutomaticRefresh()
		{
			return ValueAutomaticRefresh;
		}

		public KBModel GetModel()
		{
			return this.Instance.Model;
		}

		public IK2BInstance GetInstance()
		{
			return this.Instance;
		}

		public IGridSettings GetIGridSettings()
		{	
			// Returns null when the instance does not implement IGetGridSettings. Otherwise it
			// asks the instance for the grid settings that apply to this element.
			return (this != null && ((IK2BInstanceElement)this).Instance is IGetGridSettings) ? (((IK2BInstanceElement)this).Instance as IGetGridSettings).GetGridSettings<IGridSettings>(this) : null;
		}

		public bool GetHidePagingBarIfOnePage()
		{
			return HidePagingBarIfOnePage;
		}

		public IGridObjectTheme GetIGridObjectTheme()
		{
			// The instance must implement IGetObjectTheme. If it does not, the as cast yields null
			// and the call on it throws.
			return (((IK2BInstanceElement)this).Instance as IGetObjectTheme).GetObjectTheme<IGridObjectTheme>(this);
		}

		public ISettingsContext GetISettingsContext()
		{
			// Settings are fetched per model through GarroTixSettings.Get, so elements in the same
			// model read the same context and label settings.
			return GarroTixSettings.Get(this.Instance.Model).Context;
		}

		public IPaginationLabelsSettings GetPaginationLabelsSettings()
		{
			return GarroTixSettings.Get(this.Instance.Model).Labels;
		}

		public bool GetPersistSelectedRows()
		{
			return PersistSelectedRows;
		}

		public CommonGridGenerationHelper GetGridGenerationHelper()
		{
			// Builds a new CommonGridGenerationHelper on each call. The many members that call it
			// (grid name, container name, multirow and aggregation checks) each work on a fresh
			// helper.
			return new CommonGridGenerationHelper(this);
		}

		public string GetGridStateKey()
		{
			// Relies on ParametersHelper being a Parameters. If it is not, the as cast yields null
			// and the call throws.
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
		/// The pop-over control, section and SDT names are constants, so every sub work-with
		/// element generates the same names.
		/// </summary>
		public string PopOverUCName
		{
			get { return "PopOver_Grid_UC"; }
		}

		public string PopOverWebComponentName
		{
			get { return "PopOver_Grid_WC"; }
		}

		public string PopOverSectionName
		{
			get { return "PopOver_Grid_Section"; }
		}

		public string PopOverControlsSDT
		{
			get { return "PopOver_Grid_Controls"; }
		}

		public string PopOverControlsSDTITem
		{
			get { return "PopOver_Grid_ControlsItem"; }
		}

		public string PopOverSelectedUrl
		{
			get
			{
				return "PopOver_Grid_SelectedURL";
			}
		}

		/// <summary>
		/// Always true: a sub work-with element sits under a components element.
		/// </summary>
		public bool HasParent
		{
			get { return true; }
		}

		/// <summary>
		/// Returns null rather than an empty sequence, so callers must check for null before
		/// enumerating.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator> GetPopOverGenerators()
		{
			return null;
		}

		public IEnumerable<Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverNode> GetPopOverDirectElements()
		{
			// This is an iterator, so nothing is evaluated until the result is enumerated. Layout
			// content pop-overs are used only when Attributes is null. Otherwise each grid
			// attribute with a pop-over is yielded; GetPopOver is called twice for each attribute.
			if (Attributes == null && this.LayoutContentElement != null)
			{
				foreach (var e in this.LayoutContentElement.GetPopOverDirectElements())
				{
					yield return e;
				}
			}
			else if (this?.Attributes?.Attributes != null)
			{
				foreach (var attribute in Attributes.Attributes)
				{
					if (attribute.GetPopOver() != null)
					{
						yield return attribute.GetPopOver();
					}
				}
			}

			// Variable pop-overs are yielded after either branch. When Attributes is null, the
			// null-conditional chain skips this block, so only layout content elements come out.
			if (this?.Attributes?.Variables != null)
			{
				foreach (var variable in Attributes.Variables)
				{
					if (variable.GetPopOver() != null)
					{
						yield return variable.GetPopOver();
					}
				}
			}
		}

		#region IReportGenerator members

		bool IReportGenerator.GeneratesReport
		{
			// The report is generated only when the modes enable the Report standard action.
			get { return Modes.GenerateStandardAction("Report"); }
		}

		string IReportGenerator.QualifiedReportName
		{
			get { return ModuleHelper.GetQualifiedName(Instance.ParentObject, this.GeneratedReportObjectName); }
		}

		string IReportGenerator.GetReportArguments(bool onlyVariables)
		{
			// Uses the arguments helper owned by the report helper, not this element's
			// ArgumentsHelper; onlyVariables is passed through unchanged.
			return this.GetReportHelper().ArgumentsHelper.GenerateArguments(onlyVariables);
		}

		#region IGridObjectElement members

		IReportGenerator IGridObjectElement.ReportGenerator
		{
			// The element is its own report generator.
			get { return this; }
		}
		#endregion
		#endregion
		#region IGrid Members

		public DataSelector GetDataSelectorForGridWebForm()
		{
			// A DataSelector containment on this element takes priority. Without one, the model's
			// UniversalDefaultDataSelector setting is used if it resolves to a DataSelector and
			// UseDefaultDataselectorIfAvailable is on; otherwise the method returns null. The ?.
			// guards against the setting holding no reference.
			if (DataSelector == null)
			{
				var model = Instance.Model;
				//search inmediate upper level
				DataSelector genexusDataSelector = SELDAZOGeneralSettings.Get(model).GetPropertyValue<KBObjectReference>("UniversalDefaultDataSelector")?.GetKBObject(model) as DataSelector;
				if (genexusDataSelector != null && UseDefaultDataselectorIfAvailable)
				{
					return genexusDataSelector;
				}
				return null;				
			}
			return DataSelector.DataSelectorObject;
		}

		public string[] GetDataSelectorParameters()
		{
			// Mirrors GetDataSelectorForGridWebForm and never returns null. With the default
			// selector, the result is the first context variable with & in front; for example, a
			// context variable CompanyId gives a single entry, &CompanyId. With no context
			// variable, or an own DataSelector without arguments, the result is an empty array.
			if (DataSelector == null)
			{
				var model = Instance.Model;
				KBObject genexusDataSelector = SELDAZOGeneralSettings.Get(model).GetPropertyValue<KBObjectReference>("UniversalDefaultDataSelector")?.GetKBObject(model);
				if (genexusDataSelector != null && genexusDataSelector is DataSelector && UseDefaultDataselectorIfAvailable)
				{
					SettingsContextVariableElement variableElement = this.Instance.Settings.Context.GetFirstContextVariable();
					if (variableElement != null)
					{
						return new[] { "&" + variableElement.Name };
					}
				}
			}
			else if (DataSelector.Arguments != null)
			{
				// Takes the Value of each data selector argument, in order, as the parameter
				// strings.
				return DataSelector.Arguments.Arguments.Select(a => a.Value).ToArray();
			}
			return new string[] {};
		}

		public bool ShouldGenerateGridWithoutBaseTable()
		{
			// Only the Inline edit mode generates the grid without a base table.
			return this.EditMode == EditModeValue.Inline;
		}

		public string GetConditions()
		{
			return this.Conditions;
		}

		public string GetGridMetadataVariableName()
		{
			// These variable names are fixed for every sub work-with grid; generators must use the
			// same strings when they emit the variable definitions.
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

		public bool ShouldIncludeRowSelection()
		{
			// Multirow selection is decided by the grid generation helper, not by a property of
			// this element.
			return GetGridGenerationHelper().ShouldGenerateMultirow();
		}

		#region IGridDataProvider Members
		/// <summary>
		/// The members down to InitializeDataProviderParameters belong to the data provider grid
		/// contract. They return empty values here because this grid is loaded with a for-each, as
		/// ForEachCollection shows.
		/// </summary>
		public DataProvider DataProviderObject
		{
			// Not applicable for SWW.
			get { return null; }
		}

		public string DataProviderItemVariableName
		{
			// Not applicable for SWW.
			get { return string.Empty; }
		}

		public IEnumerable<VariableDefinition> GetDataProviderParameterVariables()
		{
			// Not applicable for SWW.
			return Enumerable.Empty<VariableDefinition>();
		}

		public VariableDefinition GetDataProviderItemVariableDefinition()
		{
			// Not applicable for SWW.
			return null;
		}

		public void InitializeDataProviderParameters(StringBuilder sb)
		{
			// Not applicable for SWW.
		}

		IGridOrders IGrid.OrdersComponent
		{
			get { return GetOrders(); }
		}

		public string GetGridExtensionsUCControlName()
		{
			return "ExtendedGridUC";
		}

		bool IGrid.GridContainsColumnFilters()
		{
			// Without Attributes there are no columns, so the answer is false.
			return Attributes?.GridContainsColumnFilters() ?? false;
		}

		/// <summary>
		/// Returns true if the grid has at least one action group to show in the grid.
		/// </summary>
		/// <returns></returns>
		bool IGrid.ContainsActionGroups()
		{
			if (Actions == null)
				return false;

			// Only action groups whose layout is exactly InGrid count; the string comparison is
			// case-sensitive.
			return Actions.GetActionGroups().Any(ag => ag.GetLayout() == "InGrid");
		}

		/// <summary>
		/// Checks if the grid has summary aggregations.
		/// </summary>
		/// <returns>Whether the grid has summary aggregations.</returns>
		bool IGrid.GridContainsAggregations()
		{
			return GetGridGenerationHelper().GridContainsAggregations(false);
		}

		bool IGrid.ContainsOverflowActionMenu()
		{
			// Without an actions containment there are no overflow actions.
			return this.Actions?.HasOverflowGridActions() ?? false;
		}

		bool IGrid.IsGeneratingResponsive()
		{
			return this.Instance.IsGeneratingResponsive;
		}

		#region IGrid.RowDetailWebComponentContainer Members

		bool IGrid.GridContainsRowDetailWebComponent()
		{
			// A row detail web component needs grid attributes to decide on; without them none is
			// generated.
			if (Attributes == null)
			{
				return false;
			}

			return RowDetailWebComponentHelper.ShouldGenerateRowDetailComponent(Attributes);
		}

		#endregion
		bool IGridObjectElement.GetHasNoPagingGridView()
		{
			// Delegated to IGridElementHelper, which inspects this element through the grid
			// interfaces.
			return IGridElementHelper.GetHasNoPagingGridView(this);
		}

		IGridElementContent IGrid.CalendarView
		{
			get
			{
				return this.CalendarView;
			}
		}

		/// <summary>
		/// Constant name of the control that contains the secondary content views.
		/// </summary>
		string ICollectionView.GetContentsContainerControlName()
		{
			return "GridSecondaryViewsContainer";
		}

		bool IGrid.GridContainsPillsInColumns()
		{
			return this.GetGridGenerationHelper().GridContainsPillsInColumns();
		}

		IRowDetailWebComponentContainer IGrid.RowDetailWebComponentContainer
		{
			get
			{
				// Returns the Attributes containment, which is null when no attributes child
				// exists.
				return this.GetAttributes();
			}
		}
		#endregion
		#region IFilterContext members
		
		bool IFilterContext.HasSaveFilterState()
		{
			// Dereferences GetIGridSettings, so the instance must implement IGetGridSettings here.
			return GetIGridSettings().SaveGridState;
		}
		
		/// <summary>
		/// Configures a generated KB object. Export objects are handled by the export generators;
		/// report objects, the grid SDT and CSV import previews get their own branches; anything
		/// else must be a web panel, which gets the description, security, refresh, theme and focus
		/// settings. The permission prefix is applied last, whatever kind of object was given.
		/// </summary>
		public void SetProperties(KBObject kbObject, PatternObject patternObject, SELDAZOGeneralSettings generalSettings)
		{
			// A null object is rejected before any property is touched.
			if (kbObject == null)
				throw new PatternApplicationException(string.Format("{0} Is Null", "kbObject"));

			var setting = Instance.Settings;
			// A true result means one of the export generators recognised and configured kbObject,
			// so the branches below are skipped. The permission prefix step after them still runs.
			if (!ExportGenerators.SetProperties(kbObject))
			{
				if (patternObject == GarroTixObject.ReportWorkWith)
				{
					// Report objects take IsMain from the report standard action settings and are
					// always called over HTTP.
					kbObject.SetPropertyValue("IsMain", setting.StandardActions.Report.MainProgram);
					kbObject.SetPropertyValue("CALL_PROTOCOL", "HTTP");
				}
				else if (patternObject == GarroTixObject.GridSDT || patternObject == GarroTixObject.ImportFromCsvPreview)
				{ }
				else
				{
					// The grid SDT and CSV import preview objects leave the preceding branch with
					// nothing set. Any other object that reaches this point must be a web panel,
					// or the method throws.
					if (!(kbObject is WebPanel))
						throw new PatternApplicationException(String.Format("{0} is not a {1}", kbObject.Name, "WebPanel"));

					WebPanel wpKBObj = kbObject as WebPanel;

					// Copies this element's Description onto the generated web panel.
					wpKBObj.Description = this.Description;

					// High integrated security is set only when the template asks for
					// authorization on web components and the related transaction has security
					// enabled. Otherwise the property is left as it is.
					if (setting.Template.SetAuthorizationToWebComponents && HasSecurity)
					{
						wpKBObj.SetPropertyValue("IntegratedSecurityLevel", "SecurityHigh");
					}

					// VARS_CHANGE or NO follows the effective refresh value, which combines this
					// element's AutomaticRefresh with the instance grid settings.
					if (this.ValueAutomaticRefresh)
					{
						wpKBObj.SetPropertyValue("AUTO_REFRESH", "VARS_CHANGE");
					}
					else
					{
						wpKBObj.SetPropertyValue("AUTO_REFRESH", "NO");
					}

					if (setting.Template.SetAllowNonStandardFunctions)
					{
						wpKBObj.SetPropertyValue("STD_FUNC_OBJECT", "No");
					}

					// WebUX is written only when it differs from the smooth UX value in the
					// general settings, so an object that already matches is not modified.
					string smoothUxValue = generalSettings.GetSmoothUXValue();
					if (smoothUxValue != wpKBObj.GetPropertyValue<string>("WebUX"))
					{ 
						wpKBObj.SetPropertyValue("WebUX", smoothUxValue);
					}

					// Theme precedence: the instance's own theme first, then the general settings
					// theme (the responsive theme property when generating responsive, otherwise
					// Theme), and otherwise the property is reset. When SetObjectTheme is off, the
					// theme is always reset.
					if (generalSettings.GetPropertyValue<bool>("SetObjectTheme"))
					{
						if (this.Instance.Theme != null)
							wpKBObj.SetPropertyValue("Theme", new Artech.Genexus.Common.CustomTypes.ThemeWebReference(this.Instance.Theme.Key));
						else
						{
							string generalSettingsThemeProperty = Instance.ShouldGenerateResponsive()
																		? LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.Instance.Name
																		: "Theme";
							if (generalSettings.GetPropertyValue<KBObjectReference>(generalSettingsThemeProperty) != null)
								wpKBObj.SetPropertyValue("Theme", new Artech.Genexus.Common.CustomTypes.ThemeWebReference(generalSettings.GetPropertyValue<KBObjectReference>(generalSettingsThemeProperty).EntityKey));
							else
								wpKBObj.GetPropertyDefinition("Theme").ResetValue(kbObject);
						}
					}
					else
					{
						wpKBObj.GetPropertyDefinition("Theme").ResetValue(kbObject);
					}

					// When the entity manager's component UI generation is DefinedInComponents,
					// auto focus is turned off; otherwise the property goes back to its default.
					// The components element and its entity manager must both be reachable.
					bool isUICustomizationChecked = GetComponentsElement().GetEntityManager().GetComponentsUIGenerationEffectiveValue() == "DefinedInComponents";
					if (isUICustomizationChecked)
						wpKBObj.SetPropertyValue("WEB_AUTO_FOCUS", "No");
					else
						wpKBObj.GetPropertyDefinition("WEB_AUTO_FOCUS").ResetValue(kbObject);
				}
			}
			// Runs for every object kind, including those the export generators handled.
			if (generalSettings.GetPropertyValue<bool>("SetPermissionPrefixInAllObjects"))
			{
				if (generalSettings.GetPropertyValue<bool>("EntitySecurityNameAsPermissionPrefix"))
				{
					// The entity security name is used only when ValidatePermissionPrefix accepts
					// it. Otherwise the object's prefix property is left unchanged.
					var prefix = RelatedTransactionElement.EntitySecurityName;
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.ValidatePermissionPrefix(prefix))
					{
						kbObject.SetPropertyValue("IntegratedSecurityPermissionPrefix", prefix);
					}
				}
				else
				{
					// Copies the related transaction's own permission prefix, so a related
					// transaction must be set on this path.
					kbObject.SetPropertyValue("IntegratedSecurityPermissionPrefix", RelatedTransaction.GetPropertyValue<string>("IntegratedSecurityPermissionPrefix"));
				}
			}
		}

		#region IForm
		// IForm hands out the layout web panel as 001's LayoutObject.
		Jalnora.SELDAZO.Common.LayoutObject IForm.LayoutObject => LayoutObject == null ? null : new Jalnora.SELDAZO.Common.LayoutObject(LayoutObject);

		/// <summary>
		/// The form's KB object is the instance's parent object, not the generated web panel.
		/// </summary>
		KBObject IForm.KBObject
		{
			get { return Instance.ParentObject; }
		}

		bool IForm.AutomaticRefresh
		{
			get { return ValueAutomaticRefresh; }
		}

		/// <summary>
		/// The model comes from the related transaction, not from the instance, so it is null when
		/// no related transaction is set.
		/// </summary>
		KBModel IForm.Model
		{
			get
			{
				var transaction = RelatedTransaction as KBObject;
				return transaction == null ? null : transaction.Model;
			}
		}

		string IForm.GetWebPanelQualifiedName()
		{
			return QualifiedName;
		}
		#endregion

		/// <summary>
		/// The element is its own form.
		/// </summary>
		IForm IGrid.Form
		{
			
			get { return this; }
		}

		string IGrid.ControlName
		{
			// Grid and container names come from a fresh grid generation helper, so they follow
			// its naming rules.
			get { return GetGridGenerationHelper().GetGridName(); }
		}

		string IGrid.GridContainerControlName
		{
			get { return GetGridGenerationHelper().GetContainerTableName(); }
		}

		/// <summary>
		/// The grid rows come from a for-each and never from a data provider, which matches the
		/// inert data provider members.
		/// </summary>
		public bool ForEachCollection
		{
			get { return true; }
		}

		public bool DataProviderCollection
		{
			get { return false; }
		}

		IStandardGridContent IGrid.StandardGridContent
		{
			// Returns Attributes as the standard grid content, which is null when no attributes
			// child was loaded.
			get { return Attributes; }
		}

		IGridElementContent IGrid.LayoutContent
		{
			get { return this.LayoutContentElement; }
		}

		IGridElementContent IGrid.BusinessAnalysisView
		{
			get { return this.BusinessAnalysisViewElement; }
		}
		
		#endregion
		#region [IFilterContext] members
		
		IFiltersComponent IFilterContext.Filters
		{
			get { return Filter; }
		}

		bool IGrid.AllowColumnSelection
		{
			// Dereferences Attributes without a null check, so an attributes containment must
			// exist when this is read.
			get { return Attributes.GetEffectiveAllowRunTimeColumnSelection(); }
		}

		/// <summary>
		/// Gets the effective value of the column selection property for the grids
		/// </summary>
		/// <returns>"Yes", unless the attributes define another value while generating responsive</returns>
		public Jalnora.SELDAZO.Common.PropertyDefinitions.RuntimeColumnReorderValue GetAllowRuntimeColumnOrderCustomizationEffectiveValue()
		{
			// The conditional applies ?? only inside the responsive branch. When not generating
			// responsive the value is always Yes. When generating responsive it is the attributes'
			// setting, or Yes when Attributes is null.
			return this.Instance.IsGeneratingResponsive ?
				this.Attributes?.AllowRuntimeColumnOrderCustomization ?? Jalnora.SELDAZO.Common.PropertyDefinitions.RuntimeColumnReorderValue.Yes :
				Jalnora.SELDAZO.Common.PropertyDefinitions.RuntimeColumnReorderValue.Yes;
		}

		string IGrid.Conditions
		{
			// Returns the raw Conditions text; AllContextConditions is the split list.
			get { return Conditions; }
		}

		/// <summary>
		/// Gets all the conditions applied to the main part of the filter
		/// </summary>
		public IEnumerable<string> AllContextConditions
		{
			get
			{
				// Builds a new list on each read, in a fixed order: parameter conditions from the
				// parameters helper, then filter conditions if a filter exists, then the pieces of
				// Conditions.
				var retList = new BaseCollection<string>();
				ParametersHelper.defineParametersConditionForWhere(retList);
				if (Filter != null)
					retList.AddRange(Filter.GetFilterConditions());
				retList.AddRange(ConditionsHelper.GetConditionList(this.Conditions));
				return retList;
			}			
		}

		/// <summary>
		/// The grid does not rename anything, so variable, control and event identifiers are
		/// returned unchanged.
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

		Jalnora.SELDAZO.Common.PropertyDefinitions.ImportErrorManagementPolicyOptions IGrid.ImportErrorManagementPolicy
		{
			get { return this.Modes.ImportErrorManagementPolicy; }
		}

		ImportFromCsvInfo IGrid.ImportFromCsvInfo
		{
			get
			{
				// Builds a new info object on each read, with the three generated object names
				// derived from this element's Name by the property definitions' defaults.
				return new ImportFromCsvInfo()
				{
					GeneratedPreviewObjectName = Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvPreviewGeneratedObjectNameProperty.GetDefaultValue(Instance.Model, this.Name, string.Empty),
					GeneratedPreviewPanelObjectName = Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvPreviewPanelGeneratedObjectNameProperty.GetDefaultValue(Instance.Model, this.Name, string.Empty),
					GeneratedObjectName = Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvGeneratedObjectNameProperty.GetDefaultValue(Instance.Model, this.Name, string.Empty)
				};
			}
		}
		#endregion	
		#region reports and export to CSV
		public ExportGenerators ExportGenerators
		{
			get
			{
				// Created once and kept for the element's lifetime.
				if (m_ExportGenerators == null)
				{
					m_ExportGenerators = new ExportGenerators(this, this);
				}
				return m_ExportGenerators;
			}
		}		

		public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
		{
			// Returns null when no generator is registered for the requested report type.
			return ExportGenerators.Get(exportAction)?.BaseReportHelper;
		}

		public Procedure ExportLayoutProcedure
		{
			get
			{
				// The export layout procedure comes from the modes containment.
				return this.Modes.ExportLayout;
			}
		}

		public DataSelector FormDataSelector
		{
			// FormDataSelector and DataSelectorParameterValues read Attributes without a null
			// check, so an attributes containment must exist.
			get { return Attributes.FormDataSelector; }
		}

		public string[] DataSelectorParameterValues
		{
			get { return Attributes.DataSelectorParameterValues; }
		}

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
				// True exactly when an orders containment exists; check it before calling
				// GenerateOrderExpressionForForEach.
				return Orders != null;
			}
		}

		public void GenerateOrderExpressionForForEach(StringBuilder sb)
		{
			// Dereferences Orders without a null check, so HasOrders must be true.
			Orders.GenerateOrderExpressionForForEach(sb);
		}

		/// <summary>
		/// Does nothing without orders. Otherwise the order variables are collected into a
		/// name-to-definition dictionary and converted into VariableDefinition entries that are
		/// appended to varDefinition.
		/// </summary>
		public void DefineOrderVariables(List<VariableDefinition> varDefinition)
		{
			if (Orders != null)
			{
				Dictionary<string, string> definition = new Dictionary<string, string>();
				Orders.DefineVariables(definition, false, false);
				varDefinition.AddRange(VariableDefinitionHelper.ConvertDefinitionDictionaryToVariableDefinition(definition));
			}
		}

		string IGrid.OrderByVariableName
		{
			get
			{
				return "&OrderedBy";
			}
		}

		string IGrid.GetUserControlSelectedOrderByVariableName()
		{
			return "UC_OrderedBy";
		}

		string IGrid.GetUserControlSelectedColumnOrderVariableName()
		{
			return "SelectedColumnOrder";
		}

		string IGrid.GetGridConfigurationVariableName()
		{
			return "GridConfiguration";
		}
		
		public IEnumerable<VariableDefinition> VariablesForGrid()
		{
			// Yields filter variables first, then order variables. Being an iterator, it runs only
			// on enumeration, so a missing Orders shows up while enumerating and not at the call.
			var filterDefinitions = FilterHelper.DefineFiltersForReports(Filter, GetModel());
			foreach (var def in filterDefinitions) yield return def;
			IEnumerable<VariableDefinition> orderDefinition = Orders.Variables(false, false);
			foreach (var def in orderDefinition) yield return def;
		}

		/// <summary>
		/// Attributes must exist. Grid view variables are collected into a dictionary and appended
		/// to the given list as VariableDefinition entries.
		/// </summary>
		public void DefineGridViewVariables( List<VariableDefinition> variableDefinition )
		{
			Dictionary<string, string> definition = new Dictionary<string, string>();
			Attributes.DefineVariablesInGridView(definition, false, false);
			variableDefinition.AddRange(definition.ConvertDefinitionDictionaryToVariableDefinition());
		}

		public bool HasOrderSelection
		{
			get
			{
				// Unlike HasOrders, this dereferences Orders directly, so an orders containment
				// must exist.
				return Orders.NeedsChoice;
			}
		}
		/// <summary>
		/// Gets available parameters
		/// </summary>
		/// <returns></returns>		
		public IEnumerable<String> GetParameters()
		{
			// Relies on ParametersHelper being a Parameters, as GetGridStateKey and
			// DefineParameters do.
			return (ParametersHelper as Parameters).GetObjectParameters();
		}

		/// <summary>
		/// Add variables to parameters in <paramref name="variableDefinitions"/>
		/// </summary>
		/// <param name="variableDefinitions">the list which will contains the new variables</param>
		/// <param name="model">Model for the current Work with </param>
		public void DefineParameters(List<VariableDefinition> variableDefinitions, KBModel model)
		{
			(ParametersHelper as Parameters).DefineVariables(variableDefinitions, model);
		}

		/// <summary>
		/// Gets the component Code
		/// </summary>
		public override string GetCode()
		{
			// The overrides from here to GetStartCollapsed expose this element's properties
			// through the AbstractComponentElement contract, so the component generators read
			// Code, Condition, Description, title, icon and position from here.
			return this.Code;
		}

		/// <summary>
		/// Gets the component "Condition" property
		/// </summary>
		public override string GetCondition()
		{
			return this.Condition;
		}

		public override bool ShouldCheckConditionInForEach()
		{
			return this.CheckConditionInForEach;
		}

		/// <summary>
		/// Gets the component Description
		/// </summary>
		public override string GetDescription()
		{
			return this.Description;
		}

		/// <summary>
		/// Gets the component Title Expression, when the property "Title" has the value "Text"
		/// </summary>
		public override string GetTitleExpression()
		{
			return this.TitleValue;
		}

		/// <summary>
		/// Gets the component Title Att.
		/// </summary>
		public override Artech.Genexus.Common.Objects.Attribute GetTitleAttribute()
		{
			return this.TitleAtt;
		}

		/// <summary>
		/// Gets the component image generated by the property IconFileName
		/// </summary>
		public override Image GetComponentIconImage()
		{
			return this.Icon;
		}

		/// <summary>
		/// Gets the display name for the current component
		/// </summary>
		/// <returns>Name of the component</returns>
		public override string GetObjectName()
		{
			return this.Name;
		}

		/// <summary>
		/// Gets the component Position, when the property "Title Position" is equal to "User object zone"
		/// </summary>
		public override ComponentPosition GetComponentPosition()
		{
			return this.ComponentPosition;
		}

		public override GarroTix.ComponentsElement GetComponentsElement()
		{
			// The components element that owns this node is its Parent.
			return this.Parent;
		}

		/// <summary>
		/// Gets the current Genexus Transaction
		/// </summary>
		public override Artech.Genexus.Common.Objects.Transaction GetRelatedTransaction()
		{
			return this.RelatedTransaction;
		}

		/// <summary>
		/// Gets the Component type
		/// </summary>
		/// <returns>"SubWorkWith"</returns>
		public override string GetComponentType()
		{
			return "SubWorkWith";
		}

		/// <summary>
		/// Web component arguments are generated with the true flag from this element's
		/// ArgumentsHelper.
		/// </summary>
		public override string GetWebComponentArguments()
		{
			return this.ArgumentsHelper.GenerateArguments(true);
		}

		/// <summary>
		/// Returns null, meaning no security condition, when there is no related transaction or its
		/// transaction security property is false. Otherwise the check code comes from
		/// Security.CheckSecurityCode.
		/// </summary>
		public override string GetSecurityCondition()
		{
			if (RelatedTransaction == null)
				return null;

			if (Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityTrnProperty.Instance.GetValue(RelatedTransaction) == false)
				return null;

			return Security.CheckSecurityCode(this);
		}

		public bool HasSecurity
		{
			get
			{
				// Reads SecurityProperty, not SecurityTrnProperty, from the related transaction,
				// with no null guard. SetProperties uses it to decide the web panel security
				// level.
				return Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityProperty.Instance.GetValue(RelatedTransaction);
			}
		}

		string ISecurity.EntityName
		{
			get { return EntitySecurityName; }
		}

		string ISecurity.TransactionName
		{
			get { return this.RelatedTransaction.Name; }
		}

		Jalnora.SELDAZO.Common.StandardActivityType ISecurity.StandardActivityType
		{
			// A sub work-with grid has no standard activity of its own; the list activity is
			// reported through UserActivity.
			get { return Jalnora.SELDAZO.Common.StandardActivityType.None; }
		}	

		string ISecurity.UserActivity
		{
			get { return UserActivityList; }
		}

		string ISecurity.ObjectName
		{
			get { return Name; }
		}

		/// <summary>
		/// Gets the "Collapsible" property
		/// </summary>
		public override bool IsCollapsible()
		{
			return Collapsible;
		}

		/// <summary>
		/// Gets the "StartCollapsed" property
		/// </summary>
		public override bool GetStartCollapsed()
		{
			return StartCollapsed;
		}

		/// <summary>
		/// Gets an <see cref="SubWorkWithObject"/>
		/// </summary>
		/// <returns>More about <see cref="SubWorkWithObject"/></returns>
		public BaseAllObject GetHelper()
		{
			// Builds the SubWorkWithObject once, bound to the instance model, and returns the
			// cached object until DeleteHelper clears it.
			if (_tabHelper == null)
				_tabHelper = new SubWorkWithObject(Instance.Model, this);
			return _tabHelper;
		}

		/// <summary>
		/// Gets the entity security name of the related transaction
		/// </summary>
		public string EntitySecurityName { get { return Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(this.RelatedTransaction); } }

		/// <summary>
		/// The user activity values are read from the related transaction's properties on every
		/// call, so they follow later changes to that transaction.
		/// </summary>
		public string UserActivityInsert { get { return Jalnora.SELDAZO.Common.PropertyDefinitions.InsertUserActivityProperty.Instance.GetValue(this.RelatedTransaction); } }

		public string UserActivityUpdate { get { return Jalnora.SELDAZO.Common.PropertyDefinitions.UpdateUserActivityProperty.Instance.GetValue(this.RelatedTransaction); } }

		public string UserActivityDelete { get { return Jalnora.SELDAZO.Common.PropertyDefinitions.DeleteUserActivityProperty.Instance.GetValue(this.RelatedTransaction); } }

		public string UserActivityDisplay { get { return Jalnora.SELDAZO.Common.PropertyDefinitions.DisplayUserActivityProperty.Instance.GetValue(this.RelatedTransaction); } }

		/// <summary>
		/// Gets The user activity property value registered for the method list
		/// </summary>
		public string UserActivityList { get { return Jalnora.SELDAZO.Common.PropertyDefinitions.ListUserActivityProperty.Instance.GetValue(this.RelatedTransaction); } }

		public bool GenerateAnyNoStandardActionsSecurity
		{
			get
			{
				// False when no actions containment exists.
				return Actions != null && Actions.GenerateAnyActionSecurity;
			}
		}

		/// <summary>
		/// Null-safe: without a related transaction the answer is false. RelatedTransactionElement
		/// is read twice, so two wrappers are built.
		/// </summary>
		public bool GenerateStandardActionsSecurity { get { return RelatedTransactionElement == null ? false : Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityTrnProperty.Instance.GetValue(this.RelatedTransactionElement.Transaction); } }
		/// <summary>
		/// Gets a <see cref="BaseParameters"/>
		/// </summary>
		/// <returns>More about <see cref="BaseParameters"/></returns>
		public BaseParameters ParametersHelper
		{
			get
			{
				// Ensures a ParametersElement exists before building the helper. Reading this
				// property can therefore add an empty parameters containment, which SaveTo will
				// then write out.
				if (_parametersHelper == null){
					if (Parameters == null)
					{
						Parameters = new ParametersElement();
					}
					_parametersHelper = new SubWorkWithParameters(this);
				}
				return _parametersHelper;
			}
		}

		/// <summary>
		/// Gets a <see cref="BaseArguments"/>
		/// </summary>
		/// <returns>More about <see cref="BaseArguments"/></returns>
		public BaseArguments ArgumentsHelper
		{
			get
			{
				// Created once and reused for GetWebComponentArguments and any later argument
				// generation.
				if (_argumentsHelper == null)
					_argumentsHelper = new SubWorkWithArguments(this);
				return _argumentsHelper;
			}
		}

		public FixedDataElement RelatedFixedData
		{
			// Fixed data comes from the entity manager element, not from this node.
			get { return this.EntityManagerElement.FixedData; }
		}

		public CommonParameters IParameters
		{
			get { return Parameters; }
		}
		public bool ValueAutomaticRefresh
		{
			get{	
				// Combines this element's AutomaticRefresh string (one of the
				// AutomaticRefreshValue constants) with the SubWorkWithGrid automatic refresh from
				// the instance settings through Helpers.ValidValue. SetProperties, IForm and
				// HasAutomaticRefresh all use the result.
				return Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(AutomaticRefresh, Instance.Settings.Grid.SubWorkWithGrid.AutomaticRefresh );
			}
		}

		public IBaseCollection<IBaseItem> IItems
		{
			get
			{
				// Attributes must exist. Items that do not implement IBaseItem become null
				// entries, because the conversion uses as.
				return Attributes.Items.ConvertAll<IBaseItem>(esInstanceElement => esInstanceElement as IBaseItem);
			}
		}
		public IPropertyBag ItemProperties
		{
			get
			{
				// Returns the attribute bag of the element stored by OnLoadedFrom, so it needs
				// LoadFrom to have run.
				return m_element.Attributes;
			}
		}
#endregion

		#region IRulesCode Members

		public string RulesCode()
		{
			// Writes the rules in a fixed order: the parm rule, then the element's own rules, then
			// filter, form section and attribute rules. For example, if the parameters helper
			// returns in: &A, the first written rule is parm(in: &A);. An empty result writes no
			// parm rule.
			StringBuilder sb = new StringBuilder();
			string parm;
			if ((parm = ParametersHelper.GenerateParameters(true, "in: ")) != string.Empty)
				sb.AppendLine(string.Format("parm({0});", parm));

			if (Rules != null)
				Rules.RulesCode(sb);

			Filter?.RulesCode(sb);

			if (FormSection != null)
				FormSection.RulesCode(sb);

			if (Attributes != null)
				Attributes.RulesCode(sb);

			return sb.ToString();
		}

		#endregion
		///<summary>
		///Generates the code for the parent refresh items
		///</summary>
		public void ItemsRefreshCode(StringBuilder sb)
		{
			// Refresh code covers variables and the form section only; the attributes take part in
			// the load code but not here.
			if (Variables != null)
				Variables.ItemsRefreshCode(sb);
			if (FormSection != null)
				FormSection.ItemsRefreshCode(sb);
		}
		///<summary>
		///Generates the code for the parent load items
		///</summary>
		public void ItemsLoadCode(StringBuilder sb)
		{
			// Load code is appended in order: variables, form section, then attributes, each only
			// when present.
			if (Variables != null)
				Variables.ItemsLoadCode(sb);
			if (FormSection != null)
				FormSection.ItemsLoadCode(sb);
			if (Attributes != null)
				Attributes.ItemsLoadCode(sb);
		}
		
		/// <summary>
		/// Returns true if the Work With should have the Order By user control (user grid hubs).
		/// </summary>
		/// <returns></returns>
		public bool ShouldGenerateOrderByUserControl()
		{
			// Returns false whenever server-side column header sorting is off in the general
			// settings.
			var h = SELDAZOGeneralSettings.Get(this.Instance.Model);
			bool generateColumnHeaderSortingInServer = h.GetPropertyValue<bool>("GenerateColumnHeaderSortingInServer");
			if (!generateColumnHeaderSortingInServer)
			{
				return false;
			}
			// Otherwise Attributes and Orders must both exist, Orders must need a choice, and at
			// least one entry of GecyviLorptions must have an attribute whose key matches a grid
			// attribute's key.
			return (Attributes != null && Orders != null && Orders.NeedsChoice && Orders.GecyviLorptions().Any(o => o.Attribute != null && this.Attributes.Attributes.Any(att => att.Attribute.Key == o.Attribute.Key)));
		}

		/// <summary>
		/// Gets a LayoutObject for the current <see cref="EntityManagerElement"/>
		/// </summary>
		/// <returns>A <see cref="LayoutObject"/> attached to the current Work With</returns>
		public LayoutObject GetLayoutObject()
		{
			// A preview layout, when set, wins over every other source.
			if (this.PreviewLayoutObject != null)
				return this.PreviewLayoutObject;

			EntityKey layoutKey;
			// Reads the stored references directly rather than the properties, so no KB object has
			// to be loaded to get the key. Master Detail uses the master-detail reference, and
			// other modes use the plain one, for both responsive and non-responsive generation.
			if (Instance.IsGeneratingResponsive)
			{
				if (EditMode == EditModeValue.MasterDetail)
					layoutKey = m_MasterDetailResponsiveLayoutObjectReference?.EntityKey;
				else
					layoutKey = m_ResponsiveLayoutObjectReference?.EntityKey;
			}
			else
			{
				if (EditMode == EditModeValue.MasterDetail)
					layoutKey = m_MasterDetailLayoutObjectReference?.EntityKey;
				else
					layoutKey = m_LayoutObjectReference?.EntityKey;
			}

			// Try with settings if no layout was defined.
			if (layoutKey == null)
			{
				// The settings cache is reset before reading, so layouts changed in the settings
				// are seen. Master Detail maps to the two-pane layouts. For example, responsive
				// generation in Master Detail with no element reference uses
				// ResponsiveSubWorkWithTwoPaneLayout.
				GarroTixSettings.ResetCache(this.Instance.Model);
				var settings = GarroTixSettings.Get(this.Instance.Model);
				if (Instance.IsGeneratingResponsive)
				{
					if (EditMode == EditModeValue.MasterDetail)
						layoutKey = settings.Layout.ResponsiveSubWorkWithTwoPaneLayout?.Key;
					else
						layoutKey = settings.Layout.ResponsiveSubWorkWithLayout?.Key;
				}
				else
				{
					if (EditMode == EditModeValue.MasterDetail)
						layoutKey = settings.Layout.SubWorkWithTwoPaneLayout?.Key;
					else
						layoutKey = settings.Layout.SubWorkWithLayout?.Key;
				}
			}

			// Turns the key into a layout object through the shared LayoutObjectCache.
			if (layoutKey != null)
				return LayoutObjectCache.GetLayoutObject(layoutKey, this.Instance.Model);

			// When no key is found anywhere, the method throws. In responsive generation the
			// message also names the design system family from the general settings.
			if (Instance.IsGeneratingResponsive)
			{
				var designSystem = LanviRa.Utils.PropertiesDefinition.DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(Instance.Model));
				throw new PatternApplicationException(string.Format(LanviRa.Resources.Messages.ResponsiveLayoutNotFoundForElementExceptionMessage, InternalPath, designSystem));
			}
			throw new PatternApplicationException(string.Format(LanviRa.Resources.Messages.NonResponsiveLayoutNotFoundForElementExceptionMessage, InternalPath));
		}

		void IFilterContext.AppendForceRefresh(StringBuilder sb)
		{
			// Both force-refresh hooks emit the same code: a changed filter value refreshes the
			// grid exactly like an explicit refresh.
			GetGridGenerationHelper().AppendForceRefresh(sb);
		}

		void IFilterContext.AppendForceRefreshAfterFilterValueChange(StringBuilder sb)
		{
			GetGridGenerationHelper().AppendForceRefresh(sb);
		}

		bool IFilterContext.ShouldGeneratePreviousValueFilters()
		{
			return this.GetGridGenerationHelper().ShouldGeneratePreviuosValueFilters();
		}

		bool IFilterContext.NeedsAutomaticRefreshEmulation()
		{
			// This grid needs no emulated automatic refresh and always shows the condition
			// properties.
			return false;
		}

		bool IFilterContext.ShowConditionProperties()
		{
			return true;
		}

		AttributeReferenceList IFilterContext.GetConditionAttributesDefaultList()
		{
			// This context has no default condition attribute list; any call throws
			// NotSupportedException.
			throw new NotSupportedException();
		}

		string ICollectionView.GetViewSwitchToolbarControlName()
		{
			// The view switch toolbar and view selector names are derived from the generated grid
			// name, so they change when the grid is renamed.
			return Jalnora.SELDAZO.Common.IGridExtensions.GetViewSwitchToolbarControlName(GetGridGenerationHelper().GetGridName());
		}

		IEnumerable<IGridElementContent> ICollectionView.GetAvailableContentViewOptions()
		{
			return Jalnora.SELDAZO.Common.IGridExtensions.GetAvailableContentViewOptions(this);
		}

		string ICollectionView.ViewSelectorVariableName()
		{
			return Jalnora.SELDAZO.Common.IGridExtensions.ViewSelectorVariableName(GetGridGenerationHelper().GetGridName());
		}
		#endregion Methods

		#region Ctors

		/// <summary>
		/// Initializes a new instance of the <see cref="T:GarmeLin.GarroTix.SubWorkWithElement" /> class
		/// </summary>
		public SubWorkWithElement()
		{
			// Initialize sets every field to its default, including a Modes containment whose
			// parent is this element.
			this.Initialize();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:GarmeLin.GarroTix.SubWorkWithElement" /> class
		/// </summary>
		public SubWorkWithElement( string code )
		{
			// Code is set after Initialize through the setter, so its is-default flag is false and
			// SaveTo will write it.
			this.Initialize();
			this.Code = code;

		}

		/// <summary>
		/// Initializes all the properties with their default values.
		/// </summary>
		public void Initialize()
		{
			// Puts every property back to the same defaults as the field initializers, with each
			// is-default flag true, creates a new parented ModesElement and clears every other
			// containment. Parent, InternalPath, the helper caches, the stored element and the
			// values set by OnLoadedFrom are not reset.
			m_ElementName = "<Unknown>";
			m_Name = "";
			m_IsNameDefault = true;
			m_Code = "";
			m_IsCodeDefault = true;
			m_Description = "";
			m_IsDescriptionDefault = true;
			m_TitleAtt = null;
			m_TitleAttReference = null;
			m_IsTitleAttDefault = true;
			m_TitleValue = "";
			m_IsTitleValueDefault = true;
			m_Icon = null;
			m_IconReference = null;
			m_IsIconDefault = true;
			m_RelatedTransaction = null;
			m_RelatedTransactionReference = null;
			m_IsRelatedTransactionDefault = true;
			m_EditMode = EditModeValue.Standard;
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
			m_Condition = "";
			m_IsConditionDefault = true;
			m_CheckConditionInForEach = true;
			m_IsCheckConditionInForEachDefault = true;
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
			m_Collapsible = false;
			m_IsCollapsibleDefault = true;
			m_StartCollapsed = false;
			m_IsStartCollapsedDefault = true;
			m_NoResultsLabel = "";
			m_IsNoResultsLabelDefault = true;
			m_AllowGridViewPersistence = false;
			m_IsAllowGridViewPersistenceDefault = true;
			m_Modes = new ModesElement();
			m_Modes.Parent = this;
			m_Parameters = null;
			m_Attributes = null;
			m_CalendarView = null;
			m_LayoutContent = null;
			m_BusinessAnalysisView = null;
			m_Filter = null;
			m_Orders = null;
			m_Actions = null;
			m_Variables = null;
			m_FormSection = null;
			m_Rules = null;
			m_Events = null;
			m_DataSelector = null;
			m_GeneXus90ErrorToFixInConversion = null;
			m_GeneXus90WaringInConversion = null;
		}

		#endregion Ctors

		#region IK2BInstanceElement Members

		/// <summary>
		/// Gets the pattern instance in which this element is defined.
		/// </summary>
		public GarroTixInstance Instance
		{
			// Casts Parent, so it needs Parent to be set. Every lazy KB object lookup reaches
			// Instance.Model through here.
			get { return ((IGarroTixInstanceElement)this.Parent).Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			// Unlike the public Instance property, this explicit version returns null when there
			// is no parent.
			get { return ((IK2BInstanceElement)this.Parent)?.Instance; }
		}

		/// <summary>
		/// Gets the pattern instance in which this element is defined.
		/// </summary>
		public TData GetInstance<TData>() where TData : class
		{
			// The cast through object throws InvalidCastException when the instance is not a
			// TData.
			return (TData)(object)this.Instance;
		}

		#endregion

		#region IK2BInstanceElement Members

		/// <summary>
		/// Gets or sets the parent element of the current element.
		/// </summary>
		public ComponentsElement Parent
		{
			get { return this.m_Parent; }
			// Only code inside the assembly can attach this element to a components element.
			internal set { this.m_Parent = value; }
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get { return this.Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return this.Parent; }
		}
		#endregion

		#region IK2BInstanceElement Members

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}
		#endregion

		internal string ElementName
		{
			get { return this.m_ElementName; }
		}

		#region Name

		/// <summary>
		/// Gets or sets the name of the element.
		/// </summary>
		public string Name
		{
			get { return this.m_Name; }
			set
			{
				// Any assignment, even of the current value, marks the property as non-default, so
				// SaveTo will persist it. The other simple setters below follow the same rule.
				m_Name = value;
				m_IsNameDefault = false;
			}
		}
		#endregion Name

		#region Code

		/// <summary>
		/// Gets or sets the value of the "code"  element.
		/// </summary>
		public string Code
		{
			get { return this.m_Code; }
			set
			{
				m_Code = value;
				m_IsCodeDefault = false;
			}
		}
		#endregion Code

		#region Description

		/// <summary>
		/// Gets or sets the value of the "description"  element.
		/// </summary>
		public string Description
		{
			get { return this.m_Description; }
			set
			{
				m_Description = value;
				m_IsDescriptionDefault = false;
			}
		}
		#endregion Description

		#region TitleAtt

		/// <summary>
		/// Gets or sets the value of the "Title Att" element.
		/// </summary>
		public Artech.Genexus.Common.Objects.Attribute TitleAtt
		{
			get
			{
				// Resolves the reference through Instance.Model on the first read and caches the
				// result. The cast throws if the reference points to something other than an
				// attribute.
				if (m_TitleAtt == null && m_TitleAttReference != null)
					m_TitleAtt = (Artech.Genexus.Common.Objects.Attribute)m_TitleAttReference.GetKBObject(Instance.Model);
				return this.m_TitleAtt;
			}
			set
			{
				// The setter keeps the object and its reference together; assigning null clears
				// both.
				m_TitleAtt = value;
				m_TitleAttReference = value != null ? new KBObjectReference(value) : null;
				m_IsTitleAttDefault = false;
			}
		}

		/// <summary>
		/// Gets The name of the attribute 
		/// </summary>
		public string TitleAttName
		{
			get
			{
				// Reading the name triggers the lazy resolution of TitleAtt.
				if (TitleAtt == null)
					return null;
				return TitleAtt.Name;
			}
		}
		#endregion TitleAtt

		#region TitleValue

		/// <summary>
		/// Gets or sets the value of the "Title Value" element.
		/// </summary>
		public string TitleValue
		{
			get { return this.m_TitleValue; }
			set
			{
				m_TitleValue = value;
				m_IsTitleValueDefault = false;
			}
		}
		#endregion TitleValue

		#region Icon

		/// <summary>
		/// Gets or sets the value of the "Icon" element.
		/// </summary>
		public Artech.Genexus.Common.Objects.Image Icon
		{
			get
			{
				// Same lazy resolve-and-cache pattern as TitleAtt, for an image reference.
				if (m_Icon == null && m_IconReference != null)
					m_Icon = (Artech.Genexus.Common.Objects.Image)m_IconReference.GetKBObject(Instance.Model);
				return this.m_Icon;
			}
			set
			{
				m_Icon = value;
				m_IconReference = value != null ? new KBObjectReference(value) : null;
				m_IsIconDefault = false;
			}
		}

		/// <summary>
		/// Gets the name of the image
		/// </summary>
		public string IconName
		{
			get
			{
				if (Icon == null)
					return null;
				return Icon.Name;
			}
		}
		#endregion Icon

		#region RelatedTransaction

		/// <summary>
		/// Gets or sets the value of the "Related Transaction" element.
		/// </summary>
		public Artech.Genexus.Common.Objects.Transaction RelatedTransaction
		{
			get
			{
				// Same lazy pattern. Security, SetProperties, the user activity values and
				// IForm.Model all read through this property.
				if (m_RelatedTransaction == null && m_RelatedTransactionReference != null)
					m_RelatedTransaction = (Artech.Genexus.Common.Objects.Transaction)m_RelatedTransactionReference.GetKBObject(Instance.Model);
				return this.m_RelatedTransaction;
			}
			set
			{
				m_RelatedTransaction = value;
				m_RelatedTransactionReference = value != null ? new KBObjectReference(value) : null;
				m_IsRelatedTransactionDefault = false;
			}
		}

		/// <summary>
		/// Gets the name of the related transaction 
		/// </summary>
		public string RelatedTransactionName
		{
			get
			{
				if (RelatedTransaction == null)
					return null;
				return RelatedTransaction.Name;
			}
		}
		#endregion RelatedTransaction

		#region EditMode

		/// <summary>
		/// Gets or sets the value of the "Edit Mode" element.
		/// </summary>
		public string EditMode
		{
			// A free string compared with the EditModeValue constants by exact match; note that
			// Master Detail contains a space.
			get { return this.m_EditMode; }
			set
			{
				m_EditMode = value;
				m_IsEditModeDefault = false;
			}
		}

		/// <summary>
		/// The allowed values of the <see cref="P:EditMode"/> element.
		/// </summary>
		public static class EditModeValue
		{
			/// <summary>
			/// Value: "Standard".
			/// </summary>
			public const string Standard = "Standard";
			/// <summary>
			/// Value: "PopUp".
			/// </summary>
			public const string PopUp = "PopUp";
			/// <summary>
			/// Value: "Master Detail".
			/// </summary>
			public const string MasterDetail = "Master Detail";
			/// <summary>
			/// Value: "Inline".
			/// </summary>
			public const string Inline = "Inline";
		}
		#endregion EditMode

		#region LayoutObject

		/// <summary>
		/// Gets or sets the value of the "LayoutObject" element.
		/// </summary>
		public Artech.Genexus.Common.Objects.WebPanel LayoutObject
		{
			get
			{
				// GetLayoutObject reads the stored references for this and the other three layout
				// properties, not these getters.
				if (m_LayoutObject == null && m_LayoutObjectReference != null)
					m_LayoutObject = (Artech.Genexus.Common.Objects.WebPanel)m_LayoutObjectReference.GetKBObject(Instance.Model);
				return this.m_LayoutObject;
			}
			set
			{
				m_LayoutObject = value;
				m_LayoutObjectReference = value != null ? new KBObjectReference(value) : null;
				m_IsLayoutObjectDefault = false;
			}
		}

		/// <summary>
		/// Gets the name of the layoutObject
		/// </summary>
		public string LayoutObjectName
		{
			get
			{
				if (LayoutObject == null)
					return null;
				return LayoutObject.Name;
			}
		}
		#endregion LayoutObject

		#region MasterDetailLayoutObject

		/// <summary>
		/// Gets or sets the value of the "Master Detail LayoutObject" element.
		/// </summary>
		public Artech.Genexus.Common.Objects.WebPanel MasterDetailLayoutObject
		{
			get
			{
				if (m_MasterDetailLayoutObject == null && m_MasterDetailLayoutObjectReference != null)
					m_MasterDetailLayoutObject = (Artech.Genexus.Common.Objects.WebPanel)m_MasterDetailLayoutObjectReference.GetKBObject(Instance.Model);
				return this.m_MasterDetailLayoutObject;
			}
			set
			{
				m_MasterDetailLayoutObject = value;
				m_MasterDetailLayoutObjectReference = value != null ? new KBObjectReference(value) : null;
				m_IsMasterDetailLayoutObjectDefault = false;
			}
		}

		/// <summary>
		/// Gets the name of the Master Detail LayoutObject
		/// </summary>
		public string MasterDetailLayoutObjectName
		{
			get
			{
				if (MasterDetailLayoutObject == null)
					return null;
				return MasterDetailLayoutObject.Name;
			}
		}
		#endregion MasterDetailLayoutObject

		#region ResponsiveLayoutObject

		/// <summary>
		/// Gets or sets the value of the "Responsive LayoutObject" element.
		/// </summary>
		public Artech.Genexus.Common.Objects.WebPanel ResponsiveLayoutObject
		{
			get
			{
				if (m_ResponsiveLayoutObject == null && m_ResponsiveLayoutObjectReference != null)
					m_ResponsiveLayoutObject = (Artech.Genexus.Common.Objects.WebPanel)m_ResponsiveLayoutObjectReference.GetKBObject(Instance.Model);
				return this.m_ResponsiveLayoutObject;
			}
			set
			{
				m_ResponsiveLayoutObject = value;
				m_ResponsiveLayoutObjectReference = value != null ? new KBObjectReference(value) : null;
				m_IsResponsiveLayoutObjectDefault = false;
			}
		}

		/// <summary>
		/// Gets the name of the Responsive layout object generated
		/// </summary>
		public string ResponsiveLayoutObjectName
		{
			get
			{
				if (ResponsiveLayoutObject == null)
					return null;
				return ResponsiveLayoutObject.Name;
			}
		}
		#endregion ResponsiveLayoutObject

		#region MasterDetailResponsiveLayoutObject

		/// <summary>
		/// Gets or sets the value of the "Master Detail Responsive LayoutObject" element.
		/// </summary>
		public Artech.Genexus.Common.Objects.WebPanel MasterDetailResponsiveLayoutObject
		{
			get
			{
				if (m_MasterDetailResponsiveLayoutObject == null && m_MasterDetailResponsiveLayoutObjectReference != null)
					m_MasterDetailResponsiveLayoutObject = (Artech.Genexus.Common.Objects.WebPanel)m_MasterDetailResponsiveLayoutObjectReference.GetKBObject(Instance.Model);
				return this.m_MasterDetailResponsiveLayoutObject;
			}
			set
			{
				m_MasterDetailResponsiveLayoutObject = value;
				m_MasterDetailResponsiveLayoutObjectReference = value != null ? new KBObjectReference(value) : null;
				m_IsMasterDetailResponsiveLayoutObjectDefault = false;
			}
		}

		/// <summary>
		/// Gets the name of the Master Detail Responsive LayoutObject 
		/// </summary>
		public string MasterDetailResponsiveLayoutObjectName
		{
			get
			{
				if (MasterDetailResponsiveLayoutObject == null)
					return null;
				return MasterDetailResponsiveLayoutObject.Name;
			}
		}
		#endregion MasterDetailResponsiveLayoutObject

		#region Condition

		/// <summary>
		/// Gets or sets the value of the "Condition" element.
		/// </summary>
		public string Condition
		{
			get { return this.m_Condition; }
			set
			{
				m_Condition = value;
				m_IsConditionDefault = false;
			}
		}
		#endregion Condition

		#region CheckConditionInForEach

		/// <summary>
		/// Gets or sets the value of the "Check Condition In ForEach" element.
		/// </summary>
		public bool CheckConditionInForEach
		{
			get { return this.m_CheckConditionInForEach; }
			set
			{
				m_CheckConditionInForEach = value;
				m_IsCheckConditionInForEachDefault = false;
			}
		}
		#endregion CheckConditionInForEach

		#region AutomaticRefresh

		/// <summary>
		/// Gets or sets the value of the "Automatic Refresh for filters" element.
		/// </summary>
		public string AutomaticRefresh
		{
			// Stored as a string, one of AutomaticRefreshValue; ValueAutomaticRefresh turns it
			// into a boolean.
			get { return this.m_AutomaticRefresh; }
			set
			{
				m_AutomaticRefresh = value;
				m_IsAutomaticRefreshDefault = false;
			}
		}

		/// <summary>
		/// The allowed values of the <see cref="P:AutomaticRefresh"/> element.
		/// </summary>
		public static class AutomaticRefreshValue
		{
			/// <summary>
			/// Value: "&lt;default&gt;".
			/// </summary>
			public const string Default = "<default>";
			/// <summary>
			/// Value: "True".
			/// </summary>
			public const string True = "True";
			/// <summary>
			/// Value: "False".
			/// </summary>
			public const string False = "False";
		}
		#endregion AutomaticRefresh

		#region Conditions

		/// <summary>
		/// Gets or sets the value of the "Conditions" element.
		/// </summary>
		public string Conditions
		{
			get { return this.m_Conditions; }
			set
			{
				m_Conditions = value;
				m_IsConditionsDefault = false;
			}
		}
		#endregion Conditions

		#region GenerateGridSettings

		/// <summary>
		/// Gets or sets the value of the "Generate Grid Settings" element.
		/// </summary>
		public bool GenerateGridSettings
		{
			get { return this.m_GenerateGridSettings; }
			set
			{
				m_GenerateGridSettings = value;
				m_IsGenerateGridSettingsDefault = false;
			}
		}
		#endregion GenerateGridSettings

		#region pageCount

		/// <summary>
		/// Gets or sets the value of the "Display page count in paging bar" element.
		/// </summary>
		public bool PageCount
		{
			get { return this.m_PageCount; }
			set
			{
				m_PageCount = value;
				m_IsPageCountDefault = false;
			}
		}
		#endregion pageCount

		#region PersistSelectedRows

		/// <summary>
		/// Gets or sets the value of the "Persist selected rows" element.
		/// </summary>
		public bool PersistSelectedRows
		{
			get { return this.m_PersistSelectedRows; }
			set
			{
				m_PersistSelectedRows = value;
				m_IsPersistSelectedRowsDefault = false;
			}
		}
		#endregion "PersistSelectedRows"		

		#region HidePagingBarIfOnePage

		/// <summary>
		/// Gets or sets the value of the "Hide paging bar" element.
		/// </summary>
		public bool HidePagingBarIfOnePage
		{
			get { return this.m_HidePagingBarIfOnePage; }
			set
			{
				m_HidePagingBarIfOnePage = value;
				m_IsHidePagingBarIfOnePageDefault = false;
			}
		}
		#endregion HidePagingBarIfOnePage

		#region useBaseTrn

		/// <summary>
		/// Gets or sets the value of the "Use Related Transaction in Grid settings" element.
		/// </summary>
		public bool UseBaseTrn
		{
			get { return this.m_UseBaseTrn; }
			set
			{
				m_UseBaseTrn = value;
				m_IsUseBaseTrnDefault = false;
			}
		}
		#endregion useBaseTrn

		#region UseDefaultDataselectorIfAvailable

		/// <summary>
		/// Gets or sets if to use system's default DataSelector if available
		/// </summary>
		public bool UseDefaultDataselectorIfAvailable
		{
			get { return this.m_UseDefaultDataselectorIfAvailable; }
			set
			{
				m_UseDefaultDataselectorIfAvailable = value;
				m_IsUseDefaultDataselectorIfAvailableDefault = false;
			}
		}
		#endregion UseDefaultDataselectorIfAvailable

		#region Collapsible

		/// <summary>
		/// Gets or sets the value of the "Collapsible" element.
		/// </summary>
		public bool Collapsible
		{
			get { return this.m_Collapsible; }
			set
			{
				m_Collapsible = value;
				m_IsCollapsibleDefault = false;
			}
		}
		#endregion Collapsible

		#region StartCollapsed

		/// <summary>
		/// Gets or sets the value of the "Start Collapsed" element.
		/// </summary>
		public bool StartCollapsed
		{
			get { return this.m_StartCollapsed; }
			set
			{
				m_StartCollapsed = value;
				m_IsStartCollapsedDefault = false;
			}
		}
		#endregion StartCollapsed

		#region NoResultsLabel

		/// <summary>
		/// Gets or sets the value of the "No results label" element.
		/// </summary>
		public string NoResultsLabel
		{
			get { return this.m_NoResultsLabel; }
			set
			{
				m_NoResultsLabel = value;
				m_IsNoResultsLabelDefault = false;
			}
		}
		#endregion NoResultsLabel

		#region AllowGridViewPersistence

		/// <summary>
		/// Gets or sets the value of the "AllowGridViewPersistence" element.
		/// </summary>
		public bool AllowGridViewPersistence
		{
			get { return this.m_AllowGridViewPersistence; }
			set
			{
				m_AllowGridViewPersistence = value;
				m_IsAllowGridViewPersistenceDefault = false;
			}
		}
		#endregion AllowGridViewPersistence

		#region Modes

		/// <summary>
		/// Gets or sets the value of the "modes" containment.
		/// </summary>
		public ModesElement Modes
		{
			get { return this.m_Modes; }
			set
			{
				// Null is rejected, which keeps Modes always present. The new containment is
				// adopted by setting its Parent.
				if (value == null)
					throw new ArgumentNullException("value");

				this.m_Modes = value; this.m_Modes.Parent = this;
			}
		}
		#endregion Modes

		#region Parameters

		/// <summary>
		/// Gets or sets the value of the "parameters" containment.
		/// </summary>
		public ParametersElement Parameters
		{
			get { return this.m_Parameters; }
			set
			{
				// The containment setters below accept null and adopt any non-null value by
				// setting its Parent to this element, so children can reach Instance through it.
				this.m_Parameters = value;
				if (this.m_Parameters != null)
					this.m_Parameters.Parent = this;
			}
		}
		#endregion Parameters

		#region Attributes

		/// <summary>
		/// Gets or sets the value of the "attributes" containment.
		/// </summary>
		public AttributesElement Attributes
		{
			get { return this.m_Attributes; }
			set
			{
				this.m_Attributes = value;
				if (this.m_Attributes != null)
					this.m_Attributes.Parent = this;
			}
		}
		#endregion Attributes

		#region CalendarView

		/// <summary>
		/// Gets or sets the value of the "calendarView" containment.
		/// </summary>
		public CalendarViewElement CalendarView
		{
			get { return this.m_CalendarView; }
			set
			{
				this.m_CalendarView = value;
				if (this.m_CalendarView != null)
					this.m_CalendarView.Parent = this;
			}
		}
		#endregion CalendarView

		#region LayoutContent

		/// <summary>
		/// Gets or sets the value of the "layoutContent" containment.
		/// </summary>
		public LayoutContentElement LayoutContent
		{
			get { return this.m_LayoutContent; }
			set
			{
				this.m_LayoutContent = value;
				if (this.m_LayoutContent != null)
					this.m_LayoutContent.Parent = this;
			}
		}
		#endregion LayoutContent

		#region BusinessAnalysisView

		/// <summary>
		/// Gets or sets the value of the "businessAnalysisView" containment.
		/// </summary>
		public BusinessAnalysisViewElement BusinessAnalysisView
		{
			get { return this.m_BusinessAnalysisView; }
			set
			{
				this.m_BusinessAnalysisView = value;
				if (this.m_BusinessAnalysisView != null)
					this.m_BusinessAnalysisView.Parent = this;
			}
		}
		#endregion BusinessAnalysisView

		#region Filter

		/// <summary>
		/// Gets or sets the value of the "filter" containment.
		/// </summary>
		public FilterElement Filter
		{
			get { return this.m_Filter; }
			set
			{
				this.m_Filter = value;
				if (this.m_Filter != null)
					this.m_Filter.Parent = this;
			}
		}
		#endregion Filter

		#region Orders

		/// <summary>
		/// Gets or sets the value of the "orders" containment.
		/// </summary>
		public OrdersElement Orders
		{
			get { return this.m_Orders; }
			set
			{
				this.m_Orders = value;
				if (this.m_Orders != null)
					this.m_Orders.Parent = this;
			}
		}
		#endregion Orders

		#region Actions

		/// <summary>
		/// Gets or sets the value of the "actions" containment.
		/// </summary>
		public ActionsElement Actions
		{
			get { return this.m_Actions; }
			set
			{
				this.m_Actions = value;
				if (this.m_Actions != null)
					this.m_Actions.Parent = this;
			}
		}
		#endregion Actions

		#region Variables

		/// <summary>
		/// Gets or sets the value of the "variables" containment.
		/// </summary>
		public VariablesDefinitionElement Variables
		{
			get { return this.m_Variables; }
			set
			{
				this.m_Variables = value;
				if (this.m_Variables != null)
					this.m_Variables.Parent = this;
			}
		}
		#endregion Variables

		#region FormSection

		/// <summary>
		/// Gets or sets the value of the "formSection" containment.
		/// </summary>
		public FormSectionElement FormSection
		{
			get { return this.m_FormSection; }
			set
			{
				this.m_FormSection = value;
				if (this.m_FormSection != null)
					this.m_FormSection.Parent = this;
			}
		}
		#endregion FormSection

		#region Rules

		/// <summary>
		/// Gets or sets the value of the "rules" containment.
		/// </summary>
		public RulesElement Rules
		{
			get { return this.m_Rules; }
			set
			{
				this.m_Rules = value;
				if (this.m_Rules != null)
					this.m_Rules.Parent = this;
			}
		}
		#endregion Rules

		#region Events

		/// <summary>
		/// Gets or sets the value of the "events" containment.
		/// </summary>
		public EventsElement Events
		{
			get { return this.m_Events; }
			set
			{
				this.m_Events = value;
				if (this.m_Events != null)
					this.m_Events.Parent = this;
			}
		}
		#endregion Events
		
		#region DataSelector

		/// <summary>
		/// Gets or sets the value of the "dataSelector" containment.
		/// </summary>
		public DataSelectorElement DataSelector
		{
			get { return this.m_DataSelector; }
			set
			{
				this.m_DataSelector = value;
				if (this.m_DataSelector != null)
					this.m_DataSelector.Parent = this;
			}
		}
		#endregion DataSelector

		#region GeneXus90ErrorToFixInConversion

		/// <summary>
		/// Gets or sets the value of the "GeneXus90ErrorToFixInConversion" containment.
		/// </summary>
		public GeneXus90ErrorToFixInConversionElement GeneXus90ErrorToFixInConversion
		{
			get { return this.m_GeneXus90ErrorToFixInConversion; }
			set
			{
				this.m_GeneXus90ErrorToFixInConversion = value;
				if (this.m_GeneXus90ErrorToFixInConversion != null)
					this.m_GeneXus90ErrorToFixInConversion.Parent = this;
			}
		}
		#endregion GeneXus90ErrorToFixInConversion

		#region GeneXus90WaringInConversion

		/// <summary>
		/// Gets or sets the value of the "GeneXus90WaringInConversion" containment.
		/// </summary>
		public GeneXus90WaringInConversionElement GeneXus90WaringInConversion
		{
			get { return this.m_GeneXus90WaringInConversion; }
			set
			{
				this.m_GeneXus90WaringInConversion = value;
				if (this.m_GeneXus90WaringInConversion != null)
					this.m_GeneXus90WaringInConversion.Parent = this;
			}
		}
		#endregion GeneXus90WaringInConversion

		#region InternalPath

		public string InternalPath
		{
			get { return this.m_InternalPath; }
			// Assigned by LoadFrom and SaveTo from the pattern element's own path.
			internal set { this.m_InternalPath = value; }
		}

		#endregion

		#region LoadFrom

		internal void LoadFrom(PatternInstanceElement element)
		{
			// The element's InternalPath is copied before the type check, so it is kept even when
			// the type check throws.
			if (element == null)
				throw new ArgumentNullException("element");

			InternalPath = element.InternalPath;

			// Only elements whose type is SubWorkWith can be loaded.
			if (element.Type != "SubWorkWith")
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "SubWorkWith"));

			// Resetting first means that any child not present in the element stays null, and no
			// value from an earlier load survives.
			Initialize();

			// Each attribute below is read with its is-default flag. The flag controls whether
			// SaveTo writes the value back.
			m_ElementName = element.Name;
			#region Name

			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			#endregion Name

			#region Code

			m_Code = element.Attributes.GetPropertyValue<string>("code");
			m_IsCodeDefault = element.Attributes.IsPropertyDefault("code");
			#endregion Code

			#region Description

			m_Description = element.Attributes.GetPropertyValue<string>("description");
			m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");
			#endregion Description

			#region TitleAtt

			// Only the reference is loaded; the object is resolved on first read. The value is
			// read under titleAttReference, while the default flag comes from titleAtt.
			m_TitleAttReference = element.Attributes.GetPropertyValue<KBObjectReference>("titleAttReference");
			m_IsTitleAttDefault = element.Attributes.IsPropertyDefault("titleAtt");
			#endregion TitleAtt

			#region TitleValue

			m_TitleValue = element.Attributes.GetPropertyValue<string>("titleValue");
			m_IsTitleValueDefault = element.Attributes.IsPropertyDefault("titleValue");
			#endregion TitleValue

			#region Icon

			m_IconReference = element.Attributes.GetPropertyValue<KBObjectReference>("iconReference");
			m_IsIconDefault = element.Attributes.IsPropertyDefault("icon");
			#endregion Icon

			#region RelatedTransaction

			m_RelatedTransactionReference = element.Attributes.GetPropertyValue<KBObjectReference>("relatedTransactionReference");
			m_IsRelatedTransactionDefault = element.Attributes.IsPropertyDefault("relatedTransaction");
			#endregion RelatedTransaction

			#region EditMode

			m_EditMode = element.Attributes.GetPropertyValue<string>("EditMode");
			m_IsEditModeDefault = element.Attributes.IsPropertyDefault("EditMode");
			#endregion EditMode

			#region LayoutObject

			m_LayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
			m_IsLayoutObjectDefault = element.Attributes.IsPropertyDefault("LayoutObject");
			#endregion LayoutObject

			#region MasterDetailLayoutObject

			m_MasterDetailLayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("MasterDetailLayoutObjectReference");
			m_IsMasterDetailLayoutObjectDefault = element.Attributes.IsPropertyDefault("MasterDetailLayoutObject");
			#endregion MasterDetailLayoutObject

			#region ResponsiveLayoutObject

			m_ResponsiveLayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference");
			m_IsResponsiveLayoutObjectDefault = element.Attributes.IsPropertyDefault("ResponsiveLayoutObject");
			#endregion ResponsiveLayoutObject

			#region MasterDetailResponsiveLayoutObject

			m_MasterDetailResponsiveLayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("MasterDetailResponsiveLayoutObjectReference");
			m_IsMasterDetailResponsiveLayoutObjectDefault = element.Attributes.IsPropertyDefault("MasterDetailResponsiveLayoutObject");
			#endregion MasterDetailResponsiveLayoutObject

			#region Condition

			m_Condition = element.Attributes.GetPropertyValue<string>("condition");
			m_IsConditionDefault = element.Attributes.IsPropertyDefault("condition");
			#endregion Condition

			#region CheckConditionInForEach

			m_CheckConditionInForEach = element.Attributes.GetPropertyValue<bool>("checkConditionInForEach");
			m_IsCheckConditionInForEachDefault = element.Attributes.IsPropertyDefault("checkConditionInForEach");
			#endregion CheckConditionInForEach

			#region AutomaticRefresh

			// Read as a raw string, so any of the AutomaticRefreshValue strings passes through
			// unchanged.
			m_AutomaticRefresh = element.Attributes.GetPropertyValue<string>("automaticRefresh");
			m_IsAutomaticRefreshDefault = element.Attributes.IsPropertyDefault("automaticRefresh");
			#endregion AutomaticRefresh

			#region Conditions

			m_Conditions = element.Attributes.GetPropertyValue<string>("conditions");
			m_IsConditionsDefault = element.Attributes.IsPropertyDefault("conditions");
			#endregion Conditions

			#region GenerateGridSettings

			m_GenerateGridSettings = element.Attributes.GetPropertyValue<bool>("generateGridSettings");
			m_IsGenerateGridSettingsDefault = element.Attributes.IsPropertyDefault("generateGridSettings");
			#endregion GenerateGridSettings

			#region pageCount

			m_PageCount = element.Attributes.GetPropertyValue<bool>("pageCount");
			m_IsPageCountDefault = element.Attributes.IsPropertyDefault("pageCount");
			#endregion pageCount

			#region PersistSelectedRows
			m_PersistSelectedRows = element.Attributes.GetPropertyValue<bool>("persistSelectedRows");
			m_IsPersistSelectedRowsDefault = element.Attributes.IsPropertyDefault("persistSelectedRows");
			#endregion PersistSelectedRows

			#region HidePaginBarIfOnePage

			m_HidePagingBarIfOnePage = element.Attributes.GetPropertyValue<bool>("hidePagingBarIfOnePage");
			m_IsHidePagingBarIfOnePageDefault = element.Attributes.IsPropertyDefault("hidePagingBarIfOnePage");
			#endregion HidePagingBarIfOnePage

			#region useBaseTrn

			m_UseBaseTrn = element.Attributes.GetPropertyValue<bool>("useBaseTrn");
			m_IsUseBaseTrnDefault = element.Attributes.IsPropertyDefault("useBaseTrn");
			#endregion useBaseTrn

			#region UseDefaultDataselectorIfAvailable

			m_UseDefaultDataselectorIfAvailable = element.Attributes.GetPropertyValue<bool>("UseDefaultDataselectorIfAvailable");
			m_IsUseDefaultDataselectorIfAvailableDefault = element.Attributes.IsPropertyDefault("UseDefaultDataselectorIfAvailable");

			#endregion UseDefaultDataselectorIfAvailable

			#region Collapsible

			m_Collapsible = element.Attributes.GetPropertyValue<bool>("collapsible");
			m_IsCollapsibleDefault = element.Attributes.IsPropertyDefault("collapsible");
			#endregion Collapsible

			#region StartCollapsed

			m_StartCollapsed = element.Attributes.GetPropertyValue<bool>("startCollapsed");
			m_IsStartCollapsedDefault = element.Attributes.IsPropertyDefault("startCollapsed");
			#endregion StartCollapsed

			#region NoResultsLabel
			m_NoResultsLabel = element.Attributes.GetPropertyValue<string>("noResultsLabel");
			m_IsNoResultsLabelDefault = element.Attributes.IsPropertyDefault("noResultsLabel");
			#endregion NoResultsLabel

			#region AllowGridViewPersistence
			m_AllowGridViewPersistence = element.Attributes.GetPropertyValue<bool>("allowGridViewPersistence");
			m_IsAllowGridViewPersistenceDefault = element.Attributes.IsPropertyDefault("allowGridViewPersistence");
			#endregion AllowGridViewPersistence
		
			// Children are matched by name. Names not listed are ignored, and a repeated name
			// replaces the containment built from an earlier child of that name.
			foreach (PatternInstanceElement childElement in element.Children)
			{
				switch (childElement.Name)
				{
					case "modes":
						// The loaded modes replace the ones Initialize created, through the setter
						// that sets their parent.
						ModesElement modes = new ModesElement();
						modes.LoadFrom(childElement);
						this.Modes = modes;
						break;
					case "parameters":
						ParametersElement parameters = new ParametersElement();
						parameters.LoadFrom(childElement);
						this.Parameters = parameters;
						break;
					case "attributes":
						AttributesElement attributes = new AttributesElement();
						attributes.LoadFrom(childElement);
						this.Attributes = attributes;
						break;
					case "calendarView":
						CalendarViewElement calendarView = new CalendarViewElement();
						calendarView.LoadFrom(childElement);
						this.CalendarView = calendarView;
						break;
					case "layoutContent":
						LayoutContentElement layoutContent = new LayoutContentElement();
						layoutContent.LoadFrom(childElement);
						this.LayoutContent = layoutContent;
						break;
					case "businessAnalysisView":
						BusinessAnalysisViewElement businessAnalysisView = new BusinessAnalysisViewElement();
						businessAnalysisView.LoadFrom(childElement);
						this.BusinessAnalysisView = businessAnalysisView;
						break;
					case "filter":
						FilterElement filter = new FilterElement();
						filter.LoadFrom(childElement);
						this.Filter = filter;
						break;
					case "orders":
						OrdersElement orders = new OrdersElement();
						orders.LoadFrom(childElement);
						this.Orders = orders;
						break;
					case "actions":
						ActionsElement actions = new ActionsElement();
						actions.LoadFrom(childElement);
						this.Actions = actions;
						break;
					case "variables":
						VariablesDefinitionElement variables = new VariablesDefinitionElement();
						variables.LoadFrom(childElement);
						this.Variables = variables;
						break;
					case "formSection":
						FormSectionElement formSection = new FormSectionElement();
						formSection.LoadFrom(childElement);
						this.FormSection = formSection;
						break;
					case "rules":
						RulesElement rules = new RulesElement();
						rules.LoadFrom(childElement);
						this.Rules = rules;
						break;
					case "events":
						EventsElement events = new EventsElement();
						events.LoadFrom(childElement);
						this.Events = events;
						break;
					case "dataSelector":
						DataSelectorElement dataSelector = new DataSelectorElement();
						dataSelector.LoadFrom(childElement);
						this.DataSelector = dataSelector;
						break;
					case "GeneXus90ErrorToFixInConversion":
						GeneXus90ErrorToFixInConversionElement genexus90ErrorToFixInConversion = new GeneXus90ErrorToFixInConversionElement();
						genexus90ErrorToFixInConversion.LoadFrom(childElement);
						this.GeneXus90ErrorToFixInConversion = genexus90ErrorToFixInConversion;
						break;
					case "GeneXus90WaringInConversion":
						GeneXus90WaringInConversionElement genexus90WaringInConversion = new GeneXus90WaringInConversionElement();
						genexus90WaringInConversion.LoadFrom(childElement);
						this.GeneXus90WaringInConversion = genexus90WaringInConversion;
						break;
				}
			}

			// Runs last, so the extended properties and the stored element reflect the loaded
			// state.
			OnLoadedFrom(element);
		}

		private void OnLoadedFrom(PatternInstanceElement element)
		{
			// Reads the unique, position and record count properties from the element's attribute
			// bag and keeps the element itself for ItemProperties.
			Unique = ExtendProperties.UniqueProperty.Instance.GetValue(element.Attributes);
			m_element = element;
			ComponentPosition = ComponentPositionProperty.Instance.GetValue(element.Attributes);
			GenerateRecordCountTextblock = GarmeLin.SELDAZO.Common.PropertyDefinitions.GenerateRecordCountTextblockProperty.Instance.GetValue(element.Attributes);
			RecordCountCaption = GarmeLin.SELDAZO.Common.PropertyDefinitions.RecordCountCaptionProperty.Instance.GetValue(element.Attributes);
		}
		#endregion LoadFrom

		#region SaveTo

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			// Only elements whose type is SubWorkWith can be written to.
			if (element.Type != "SubWorkWith")
				throw new PatternInstanceException(string.Format(
					"Objects of class '{0}' can only be saved to elements of type '{1}'", 
					this.GetType().FullName, 
					"SubWorkWith"));

			// The target element is reinitialized before writing, so only what is written below
			// ends up in it.
			element.Initialize();

			// The serializing flag is set silently and reset silently at the end, bracketing all
			// the writes below.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			#region Name
			// Each SaveAttribute call writes its value only when the is-default flag is false and
			// the value is not null.
			this.SaveAttribute(element, "name", m_Name, m_IsNameDefault);
			#endregion Name

			#region Code
			this.SaveAttribute(element, "code", m_Code, m_IsCodeDefault);
			#endregion Code

			#region Description
			this.SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
			#endregion Description

			#region TitleAtt
			// References are saved under their Reference names; LoadFrom reads the same names
			// back.
			this.SaveAttribute(element, "titleAttReference", m_TitleAttReference, m_IsTitleAttDefault);
			#endregion TitleAtt

			#region TitleValue
			this.SaveAttribute(element, "titleValue", m_TitleValue, m_IsTitleValueDefault);
			#endregion TitleValue

			#region Icon
			this.SaveAttribute(element, "iconReference", m_IconReference, m_IsIconDefault);
			#endregion Icon

			#region RelatedTransaction
			this.SaveAttribute(element, "relatedTransactionReference", m_RelatedTransactionReference, m_IsRelatedTransactionDefault);
			#endregion RelatedTransaction

			#region EditMode
			this.SaveAttribute(element, "EditMode", m_EditMode, m_IsEditModeDefault);
			#endregion EditMode

			#region LayoutObject
			this.SaveAttribute(element, "LayoutObjectReference", m_LayoutObjectReference, m_IsLayoutObjectDefault);
			#endregion LayoutObject

			#region MasterDetailLayoutObject
			this.SaveAttribute(element, "MasterDetailLayoutObjectReference", m_MasterDetailLayoutObjectReference, m_IsMasterDetailLayoutObjectDefault);
			#endregion MasterDetailLayoutObject

			#region ResponsiveLayoutObject
			this.SaveAttribute(element, "ResponsiveLayoutObjectReference", m_ResponsiveLayoutObjectReference, m_IsResponsiveLayoutObjectDefault);
			#endregion ResponsiveLayoutObject

			#region MasterDetailResponsiveLayoutObject
			this.SaveAttribute(element, "MasterDetailResponsiveLayoutObjectReference", m_MasterDetailResponsiveLayoutObjectReference, m_IsMasterDetailResponsiveLayoutObjectDefault);
			#endregion MasterDetailResponsiveLayoutObject

			#region Condition
			this.SaveAttribute(element, "condition", m_Condition, m_IsConditionDefault);
			#endregion Condition

			#region CheckConditionInForEach
			this.SaveAttribute(element, "checkConditionInForEach", m_CheckConditionInForEach, m_IsCheckConditionInForEachDefault);
			#endregion CheckConditionInForEach

			#region AutomaticRefresh
			this.SaveAttribute(element, "automaticRefresh", m_AutomaticRefresh, m_IsAutomaticRefreshDefault);
			#endregion AutomaticRefresh

			#region Conditions
			this.SaveAttribute(element, "conditions", m_Conditions, m_IsConditionsDefault);
			#endregion Conditions

			#region GenerateGridSettings
			this.SaveAttribute(element, "generateGridSettings", m_GenerateGridSettings, m_IsGenerateGridSettingsDefault);
			#endregion GenerateGridSettings

			#region pageCount
			this.SaveAttribute(element, "pageCount", m_PageCount, m_IsPageCountDefault);
			#endregion pageCount

			#region PersistSelectedRows
			this.SaveAttribute(element, "persistSelectedRows", m_PersistSelectedRows, m_IsPersistSelectedRowsDefault);
			#endregion PersistSelectedRows

			#region HidePagingBarIfOnePage
			this.SaveAttribute(element, "hidePagingBarIfOnePage", m_HidePagingBarIfOnePage, m_IsHidePagingBarIfOnePageDefault);
			#endregion HidePagingBarIfOnePage

			#region useBaseTrn
			this.SaveAttribute(element, "useBaseTrn", m_UseBaseTrn, m_IsUseBaseTrnDefault);
			#endregion useBaseTrn

			#region UseDefaultDataselectorIfAvailable
			this.SaveAttribute(element, "UseDefaultDataselectorIfAvailable", m_UseDefaultDataselectorIfAvailable, m_IsUseDefaultDataselectorIfAvailableDefault);
			#endregion UseDefaultDataselectorIfAvailable

			#region Collapsible
			this.SaveAttribute(element, "collapsible", m_Collapsible, m_IsCollapsibleDefault);
			#endregion Collapsible

			#region StartCollapsed
			this.SaveAttribute(element, "startCollapsed", m_StartCollapsed, m_IsStartCollapsedDefault);
			#endregion StartCollapsed
			
			#region NoResultsLabel
			this.SaveAttribute(element, "noResultsLabel", m_NoResultsLabel, m_IsNoResultsLabelDefault);
			#endregion NoResultsLabel

			#region AllowGridViewPersistence
			this.SaveAttribute(element, "allowGridViewPersistence", m_AllowGridViewPersistence, m_IsAllowGridViewPersistenceDefault);
			#endregion AllowGridViewPersistence

			if (m_Modes != null)
			{
				// Modes are written into the child looked up through the modes indexer, while the
				// other containments add a new child each.
				PatternInstanceElement modes = element.Children["modes"];
				m_Modes.SaveTo(modes);
			}
			if (this.m_Parameters != null)
			{
				// Containments that are null are not written, so a later LoadFrom leaves them
				// null.
				PatternInstanceElement parameters = element.Children.AddNewElement("parameters");
				this.m_Parameters.SaveTo(parameters);
			}
			if (this.m_Attributes != null)
			{
				PatternInstanceElement attributes = element.Children.AddNewElement("attributes");
				this.m_Attributes.SaveTo(attributes);
			}
			if (this.m_CalendarView != null)
			{
				PatternInstanceElement calendarView = element.Children.AddNewElement("calendarView");
				this.m_CalendarView.SaveTo(calendarView);
			}
			if (this.m_LayoutContent != null)
			{
				PatternInstanceElement layoutContent = element.Children.AddNewElement("layoutContent");
				this.m_LayoutContent.SaveTo(layoutContent);
			}
			if (this.m_BusinessAnalysisView != null)
			{
				PatternInstanceElement businessAnalysisView = element.Children.AddNewElement("businessAnalysisView");
				this.m_BusinessAnalysisView.SaveTo(businessAnalysisView);
			}
			if (this.m_Filter != null)
			{
				PatternInstanceElement filter = element.Children.AddNewElement("filter");
				this.m_Filter.SaveTo(filter);
			}
			if (this.m_Orders != null)
			{
				PatternInstanceElement orders = element.Children.AddNewElement("orders");
				this.m_Orders.SaveTo(orders);
			}
			if (this.m_Actions != null)
			{
				PatternInstanceElement actions = element.Children.AddNewElement("actions");
				this.m_Actions.SaveTo(actions);
			}
			if (this.m_Variables != null)
			{
				PatternInstanceElement variables = element.Children.AddNewElement("variables");
				this.m_Variables.SaveTo(variables);
			}
			if (this.m_FormSection != null)
			{
				PatternInstanceElement formSection = element.Children.AddNewElement("formSection");
				this.m_FormSection.SaveTo(formSection);
			}
			if (this.m_Rules != null)
			{
				PatternInstanceElement rules = element.Children.AddNewElement("rules");
				this.m_Rules.SaveTo(rules);
			}
			if (this.m_Events != null)
			{
				PatternInstanceElement events = element.Children.AddNewElement("events");
				this.m_Events.SaveTo(events);
			}
			if (this.m_DataSelector != null)
			{
				PatternInstanceElement dataSelector = element.Children.AddNewElement("dataSelector");
				this.m_DataSelector.SaveTo(dataSelector);
			}
			if (this.m_GeneXus90ErrorToFixInConversion != null)
			{
				PatternInstanceElement genexus90ErrorToFixInConversion = element.Children.AddNewElement("GeneXus90ErrorToFixInConversion");
				this.m_GeneXus90ErrorToFixInConversion.SaveTo(genexus90ErrorToFixInConversion);
			}
			if (this.m_GeneXus90WaringInConversion != null)
			{
				PatternInstanceElement genexus90WaringInConversion = element.Children.AddNewElement("GeneXus90WaringInConversion");
				this.m_GeneXus90WaringInConversion.SaveTo(genexus90WaringInConversion);
			}

			// After saving, this element takes the target element's path.
			InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		#region SaveAttribute
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// A property keeps its default by not being written. For example, a Name that was
			// never set stays default and is skipped, while a Name explicitly set to an empty
			// string is written because the empty string is not null.
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}
		#endregion SaveAttribute
		#endregion SaveTo

		#region Clone

		public SubWorkWithElement Clone()
		{
			// The copy goes through the public setters, so every is-default flag in the clone is
			// false. Saving the clone therefore writes every non-null value, including ones that
			// were defaults in the source.
			SubWorkWithElement newElement = new SubWorkWithElement();

			newElement.Name = this.Name;
			
			newElement.Code = this.Code;
			
			newElement.Description = this.Description;
			
			// Reading TitleAtt, Icon, RelatedTransaction and the layout properties resolves their
			// references, so the source needs a Parent here. The clone shares the resolved KB
			// objects.
			newElement.TitleAtt = this.TitleAtt;
			
			newElement.TitleValue = this.TitleValue;
			
			newElement.Icon = this.Icon;
			
			newElement.RelatedTransaction = this.RelatedTransaction;
			
			newElement.EditMode = this.EditMode;
			
			newElement.LayoutObject = this.LayoutObject;
			
			newElement.MasterDetailLayoutObject = this.MasterDetailLayoutObject;

			newElement.ResponsiveLayoutObject = this.ResponsiveLayoutObject;

			newElement.MasterDetailResponsiveLayoutObject = this.MasterDetailResponsiveLayoutObject;

			newElement.Condition = this.Condition;
			
			newElement.CheckConditionInForEach = this.CheckConditionInForEach;
			
			newElement.AutomaticRefresh = this.AutomaticRefresh;
			
			newElement.Conditions = this.Conditions;
			
			newElement.GenerateGridSettings = this.GenerateGridSettings;
			
			newElement.PageCount = this.PageCount;
			
			newElement.PersistSelectedRows = this.PersistSelectedRows;
			
			newElement.HidePagingBarIfOnePage = this.HidePagingBarIfOnePage;
			
			newElement.UseBaseTrn = this.UseBaseTrn;

			newElement.UseDefaultDataselectorIfAvailable = this.UseDefaultDataselectorIfAvailable;
			
			newElement.Collapsible = this.Collapsible;
			
			newElement.StartCollapsed = this.StartCollapsed;
			
			newElement.NoResultsLabel = this.NoResultsLabel;

			newElement.AllowGridViewPersistence = this.AllowGridViewPersistence;

			// Modes is cloned without a null check because it is always present. The other
			// containments are cloned only when set.
			newElement.Modes = this.Modes.Clone();

			if (this.Parameters != null)
				newElement.Parameters = this.Parameters.Clone();

			if (this.Attributes != null)
				newElement.Attributes = this.Attributes.Clone();

			if (this.CalendarView != null)
				newElement.CalendarView = this.CalendarView.Clone();

			if (this.LayoutContent != null)
				newElement.LayoutContent = this.LayoutContent.Clone();

			if (BusinessAnalysisView != null)
				newElement.BusinessAnalysisView = this.BusinessAnalysisView.Clone();

			if (this.Filter != null)
				newElement.Filter = this.Filter.Clone();

			if (this.Orders != null)
				newElement.Orders = this.Orders.Clone();

			if (this.Actions != null)
				newElement.Actions = this.Actions.Clone();

			if (this.Variables != null)
				newElement.Variables = this.Variables.Clone();

			if (this.FormSection != null)
				newElement.FormSection = this.FormSection.Clone();

			if (this.Rules != null)
				newElement.Rules = this.Rules.Clone();

			if (this.Events != null)
				newElement.Events = this.Events.Clone();

			if (this.DataSelector != null)
				newElement.DataSelector = this.DataSelector.Clone();

			if (this.GeneXus90ErrorToFixInConversion != null)
				newElement.GeneXus90ErrorToFixInConversion = this.GeneXus90ErrorToFixInConversion.Clone();

			if (this.GeneXus90WaringInConversion != null)
				newElement.GeneXus90WaringInConversion = this.GeneXus90WaringInConversion.Clone();


			// The clone has no Parent, InternalPath or stored element and none of the values set
			// by OnLoadedFrom; the caller must attach it before reading Instance through it.
			return newElement;
		}
		#endregion Clone

		#region Clone
		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}
		#endregion Clone

		#region GetElement

		/// <summary>
		/// Gets the element corresponding to path elements.
		/// </summary>
		/// <param name="path">The path to get.</param>
		/// <returns>The child XmlElement if found, null otherwise</returns>
		/// <exception cref="InstancePatternException">if the child element is not found.</exception>
		internal object GetElement(List<string> path)
		{
			// An empty path means this element itself is the target.
			if (path.Count == 0)
				return this;

			string childId;
			int childIndex;
			// Splits the first segment into a child id and an index, then removes it from the
			// caller's list, so the list is consumed as the walk goes down. The index is not used
			// at this level.
			GarroTixInstance.ParseChildPath(path[0], out childId, out childIndex);
			path.RemoveAt(0);

			// A known child that is absent yields null, while an unknown child id throws. For
			// example, filter[0] descends into Filter when one exists.
			switch (childId)
			{
				case "modes":
					if (this.Modes != null)
						return this.Modes.GetElement(path);
					return null;
				case "parameters":
					if (this.Parameters != null)
						return this.Parameters.GetElement(path);
					return null;
				case "attributes":
					if (this.Attributes != null)
						return this.Attributes.GetElement(path);
					return null;
				case "calendarView":
					if (this.CalendarView != null)
						return this.CalendarView.GetElement(path);
					return null;
				case "layoutContent":
					if (this.LayoutContent != null)
						return this.LayoutContent.GetElement(path);
					return null;
				case "businessAnalysisView":
					if (this.BusinessAnalysisView != null)
						return this.BusinessAnalysisView.GetElement(path);
					return null;
				case "filter":
					if (this.Filter != null)
						return this.Filter.GetElement(path);
					return null;
				case "orders":
					if (this.Orders != null)
						return this.Orders.GetElement(path);
					return null;
				case "actions":
					if (this.Actions != null)
						return this.Actions.GetElement(path);
					return null;
				case "variables":
					if (this.Variables != null)
						return this.Variables.GetElement(path);
					return null;
				case "formSection":
					if (this.FormSection != null)
						return this.FormSection.GetElement(path);
					return null;
				case "rules":
					if (this.Rules != null)
						return this.Rules.GetElement(path);
					return null;
				case "events":
					if (this.Events != null)
						return this.Events.GetElement(path);
					return null;
				case "dataSelector":
					if (this.DataSelector != null)
						return this.DataSelector.GetElement(path);
					return null;
				case "GeneXus90ErrorToFixInConversion":
					if (this.GeneXus90ErrorToFixInConversion != null)
						return this.GeneXus90ErrorToFixInConversion.GetElement(path);
					return null;
				case "GeneXus90WaringInConversion":
					if (this.GeneXus90WaringInConversion != null)
						return this.GeneXus90WaringInConversion.GetElement(path);
					return null;
				default:
					throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childId, this.GetType()));
			}
		}
		#endregion GetElement

		/// <summary>
		/// Gets a string that represents the current element.
		/// </summary>
		/// <returns>A string that represents the current element</returns>
		public override string ToString()
		{
			// Formats with the current culture; for example, a Description of Languages gives
			// SubWorkWith (Languages).
			return String.Format(
				System.Globalization.CultureInfo.CurrentCulture,
				"SubWorkWith ({0})", 
				this.Description);
		}
		#endregion Methods
	}
}
