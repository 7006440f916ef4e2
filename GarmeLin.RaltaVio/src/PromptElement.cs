/*
 * Holds one prompt pattern-instance element: it loads its settings and child elements from a
 * PatternInstanceElement, writes them back, clones them, and turns them into generated source text
 * for a web panel. Generation runs through methods that return or append text (variable
 * definitions, rules, Start, Refresh and other events, hidden form items). Most of them walk the
 * same nullable child elements (Filter, FixedData, FormSection, Actions, Variables) and hand grid
 * work to a new CommonGridGenerationHelper built over this element. Instance, settings and model
 * are all reached through Parent, so Parent must be set before any generation method runs.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects;

using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.SELDAZO.Common.Item;

using GarmeLin.RaltaVio.Helpers.ObjectLayout;
using SELDAZOControlType = Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum;

namespace GarmeLin.RaltaVio
{
	// Internal representation of a PatternInstance of type 'RaltaVio-Prompt-1_0'
	public partial class PromptElement  : ISetProperties, IReplaceObjectLayoutObject, IGridObjectElement, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, IPopOverGenerator, IReportGenerator, IForm, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		// SELDAZOTypeSDT name for column structures
		public const string SELDAZOColumnsSDTName = "SELDAZOGridColumns";

		/// <summary>
		/// Name of the item level of the columns SDT: the SDT name, a dot, then the item type name.
		/// The same pattern is used for the other SDT item types that DefineVariables declares.
		/// </summary>
		public const string SELDAZOColumnsSDTLevelName = "SELDAZOGridColumns.SELDAZOGridColumnsItem";

		// name of the prompt control where the name of the program is echoed
		public const string DescriptionTextblockControlName = "PgmDescriptorTextBlock";

		/// <summary>
		/// Control name of the one-row table that AbstractHiddenFilters emits around the hidden
		/// filters.
		/// </summary>
		public const string HiddenFiltersContainerTable = "MainHiddenFiltersContainer";
		/// <summary>
		/// Appended to each fixed-data attribute name to form a variable name. EventStartCode
		/// assigns these variables inside a For Each, and DefineVariables declares them with the
		/// same suffix, so both sides must use this constant. Example: attribute CustomerName gives
		/// &amp;CustomerName_FixedDataPrompt.
		/// </summary>
		public const string FixedDataAttAsVariableSuffix = "_FixedDataPrompt";
		/// <summary>
		/// Used by DefineVariables both as the variable name and as its lookup key for the
		/// contextual help controls list. GetContextualHelpUserControlAbstractForm binds the user
		/// control to &amp;ControlsList, so that name must stay the same.
		/// </summary>
		public const string ContextHelpControlsListPartKey = "ControlsList";

		/// <summary>
		/// Set only by OnLoadedFrom from the "MasterPageObject" property and read through
		/// MasterPage when SetProperties applies the master page.
		/// </summary>
		private WebPanelReference m_MasterPageObject;
		/// <summary>
		/// Read from the element attributes in OnLoadedFrom; GetUnique and IGrid.Unique return it.
		/// </summary>
		public UniqueType Unique;
		/// <summary>
		/// Stays "&lt;Unknown&gt;" until LoadFrom copies the source element's name.
		/// </summary>
		protected string m_ElementName;
		private string m_Name;
		/// <summary>
		/// Each value field has a matching m_Is...Default flag. Initialize sets every flag to true,
		/// each public setter clears its flag, LoadFrom reads it from the element, and SaveTo
		/// writes a value only when its flag is false.
		/// </summary>
		private bool m_IsNameDefault;
		private string m_Description;
		private bool m_IsDescriptionDefault;
		private string m_Caption;
		private bool m_IsCaptionDefault;
		/// <summary>
		/// Resolved lazily from m_LayoutObjectReference by the LayoutObject getter. The reference,
		/// not the object, is what SaveTo persists.
		/// </summary>
		private WebPanel m_LayoutObject;
		private KBObjectReference m_LayoutObjectReference;
		private bool m_IsLayoutObjectDefault;
		/// <summary>
		/// Responsive counterpart of m_LayoutObject; GetLayoutObject picks between the two
		/// references according to Instance.IsGeneratingResponsive.
		/// </summary>
		private WebPanel m_ResponsiveLayoutObject;
		private KBObjectReference m_ResponsiveLayoutObjectReference;
		private bool m_IsResponsiveLayoutObjectDefault;
		/// <summary>
		/// Kept as text that starts as "&lt;default&gt;". ValueAutomaticRefresh combines it with
		/// the prompt grid setting into the bool that generation uses.
		/// </summary>
		private string m_AutomaticRefresh;
		private bool m_IsAutomaticRefreshDefault;
		private string m_Conditions;
		private bool m_IsConditionsDefault;
		private bool m_GenerateGridSettings;
		private bool m_IsGenerateGridSettingsDefault;
		private bool m_PageCount;
		private bool m_IsPageCountDefault;
		private bool m_HidePagingBarIfOnePage;
		private bool m_IsHidePagingBarIfOnePageDefault;
		private bool m_UseBaseTrn;
		private bool m_IsUseBaseTrnDefault;
		private bool m_UseDefaultDataselectorIfAvailable;
		private bool m_IsUseDefaultDataselectorIfAvailableDefault;
		/// <summary>
		/// Text value ("&lt;default&gt;", "True" or "False" per IsMainValue). SetProperties
		/// resolves it against the template setting and sets the web panel's IsMain to true only
		/// when the result is "True".
		/// </summary>
		private string m_IsMain;
		private bool m_IsIsMainDefault;
		private string m_EntityManagerPatternInstanceName;
		private bool m_IsEntityManagerPatternInstanceNameDefault;
		private string m_NoResultsLabel;
		private bool m_IsNoResultsLabelDefault;
		private bool m_AllowGridViewPersistence;
		private bool m_IsAllowGridViewPersistenceDefault;
		/// <summary>
		/// Never null after construction: Initialize creates it and the Modes setter rejects null.
		/// Much of the generation code reads Modes without a null check.
		/// </summary>
		private ModesElement m_Modes;
		private InOutParametersElement m_Parameters;
		private FixedDataElement m_FixedData;
		/// <summary>
		/// Also never null after construction (Initialize plus the throwing setter). Several
		/// methods dereference Attributes directly.
		/// </summary>
		private AttributesElement m_Attributes;
		private FilterElement m_Filter;
		private OrdersElement m_Orders;
		private ActionsElement m_Actions;
		private VariablesDefinitionElement m_Variables;
		private RulesElement m_Rules;
		private EventsElement m_Events;
		private FormSectionElement m_FormSection;
		private DataSelectorElement m_DataSelector;
		/// <summary>
		/// Owning transaction element. Instance, RelatedTransaction, EntitySecurityName and the
		/// security properties all go through it.
		/// </summary>
		private TransactionElement m_Parent;
		/// <summary>
		/// Path of the element this was last loaded from or saved to, copied in LoadFrom and
		/// SaveTo.
		/// </summary>
		private string m_InternalPath;

		public string GetNoResultsLabel() { return NoResultsLabel; }

		public void GridRefreshCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Appends popover refresh code and then the popover security initialization for the grid
		/// attributes, in that order.
		/// </summary>
		public void PopOverGridRefreshCode(StringBuilder sb)
		{
			PopOverHelper.AppendPopOverGridRefresh(sb, Attributes);
			CommonPopOver.AppendPopOverSecurityInitialization(sb, Attributes);
		}

		public void PopOverGridLoadCode(StringBuilder sb)
		{
			PopOverHelper.AppendPopOverPlainCode(sb, Attributes, true);
		}

		/// <summary>
		/// Reports that the grid always has paging. This is consistent with
		/// GetCurrentGridViewHasPagingCondition returning no condition.
		/// </summary>
		public bool GetHasNoPagingGridView()
		{
			return false;
		}

		public string GetCurrentGridViewHasPagingCondition()
		{
			return null;
		}

		/// <summary>
		/// With no Attributes element, conditions are assumed to go in the conditions part.
		/// </summary>
		public bool GenerateConditionsInConditionsPart()
		{
			return Attributes?.GenerateConditionsInConditionsPart() ?? true;
		}

		#region Generator
		/// <summary>
		/// Conditions come from the grid attributes element. Attributes is never null, so no check
		/// is made.
		/// </summary>
		public string GenerateConditions()
		{
			return Attributes.DefineConditions();
		}

		/// <summary>
		/// Gathers every variable the prompt's generated code needs into a name-keyed dictionary,
		/// then joins the values one per line. Each section below adds entries only when its
		/// element or setting is present. The variables declared here must match the names used by
		/// the event and rule code generated elsewhere in this class, such as PromptFilter,
		/// AttributeValue, ActivityList and GridState.
		/// </summary>
		public string DefineVariables()
		{
			// Holds definitions that are added only if no definition of that name exists yet
			// (modal window and extended control values). FlushToKWMDefinitionDictionary merges it
			// into the dictionary just before the join.
			TemporaryVariableDefinitionSet variableDefinitions = new TemporaryVariableDefinitionSet();
			IDictionary<string, string> definitions = new Dictionary<string, string>();

			GetGridGenerationHelper().DefineVariablesRelatedToGrid(definitions, false);

			Instance.Settings.Context.DefineVariables(definitions);

			if (Parameters != null)
			{
				Parameters.DefineVariables(definitions);
			}

			if (Variables != null)
			{
				Variables.DefineVariables(definitions);
			}

			if (Filter != null)
			{
				Filter.DefineVariables(definitions, false);

				// Previous-value filter variables are declared under the same three conditions
				// that GeneratePreviousValueFiltersAssignment uses to emit their initialization:
				// paging on, page count off, and automatic refresh on. HasAutomaticRefresh returns
				// ValueAutomaticRefresh, so both checks agree.
				if (GetGridGenerationHelper().ShouldGeneratePaging(false) && !GetGridGenerationHelper().GetDisplayPageCount()
					&& this.ValueAutomaticRefresh)//PreviousValue filters generates the count again for grid 
				{
					Filter.DefinePreviousValuesFilters(definitions);
				}
			}

			if (Orders != null)
			{
				// Order variables depend on whether grid settings are generated and whether the
				// order-by user control is needed. Attributes is checked for null here even though
				// it is never null.
				Orders.DefineVariables(definitions, ShouldGenerateGridSettings(), Attributes != null && Attributes.ShouldGenerateOrderByUserControl());
			}

			if (FixedData != null)
			{
				// Fixed data gets two sets: the variables of its own attribute items, and one
				// suffixed variable per attribute that the Start event's For Each fills.
				FixedData.Attributes.DefineVariables(definitions);
				FixedData.DefineVariablesAttAsVars(FixedDataAttAsVariableSuffix, definitions);
			}

			if (Actions != null)
			{
				Actions.DefineVariablesActionGroups("all", definitions);
				Actions.DefineVariablesGridActions(definitions, false);
				Actions.DefineVariablesStandaloneActions("all", definitions);
				// Row selection variables are typed from the generated grid SDT, qualified by the
				// parent object's module. Example: ObjectName "PromptCustomer" gives the
				// collection type PromptCustomerSDT and the item type
				// PromptCustomerSDT.PromptCustomerSDTItem.
				if (Actions.HasRowSelection("Single") || Actions.HasRowSelection("Multiple"))
				{
					var qualifiedName = ModuleHelper.GetSDTQualifiedName(this.Instance.ParentObject, GeneratedGridSdtName);
					var qualifiedNameItem = ModuleHelper.GetSDTQualifiedName(this.Instance.ParentObject, GeneratedGridSdtName + "." + GeneratedGridSdtName + "Item");
					Helper.AddVariable(definitions, "SelectedRows", Artech.Genexus.Common.Helpers.Variables.Sdt("SelectedRows", qualifiedName));
					Helper.AddVariable(definitions, "SelectedRow", Artech.Genexus.Common.Helpers.Variables.Sdt("SelectedRow", qualifiedNameItem));
					Helper.AddVariable(definitions, "Selected", Artech.Genexus.Common.Helpers.Variables.Basic("Selected", null, eDBType.BOOLEAN));
				}
				Actions.DefineWindowsVariable(definitions, false);
				Actions.DefineConfirmVariables(definitions, false);
			}

			if (FormSection != null)
			{
				FormSection.DefineVaribles(definitions);
			}

			// These variables back the LoadGridState and SaveGridState subroutines that
			// NoStandardEventsCode emits and that the Start and Refresh events call under the same
			// setting.
			if (this.Instance.Settings.Grid.PromptGrid.SaveGridState)
			{
				Helper.AddVariable(definitions, "GridStateKey", Artech.Genexus.Common.Helpers.Variables.Basic("GridStateKey", null, eDBType.CHARACTER));
				Helper.AddVariable(definitions, "GridState", Artech.Genexus.Common.Helpers.Variables.Sdt("GridState", "SELDAZOGridState"));
				Helper.AddVariable(definitions, "GridStateFilterValue", Artech.Genexus.Common.Helpers.Variables.Sdt("GridStateFilterValue", "SELDAZOGridState.FilterValue"));
				Helper.AddVariable(definitions, LanviRa.Utils.StandardVariables.HttpRequest);
			}

			// The controls list variables are needed when any filter, fixed-data item or form
			// section item carries contextual help.
			if ((Filter != null && Filter.HasContextualHelp) || (FixedData != null && FixedData.Attributes.HasContextualHelp)
				|| (FormSection != null && FormSection.HasContextualHelp))
			{
				Helper.AddVariable(definitions, ContextHelpControlsListPartKey, Artech.Genexus.Common.Helpers.Variables.Sdt(ContextHelpControlsListPartKey, "SELDAZOControlsList"));
				Helper.AddVariable(definitions, "ControlsListItem", Artech.Genexus.Common.Helpers.Variables.Sdt("ControlsListItem", "SELDAZOControlsList.ControlsListItem"));
			}

			//Generated when we Generate grid using Standard Actions (Using ACTION_SECURITY property for transaction[so this is SELDAZOTransactionActionSecurity])
			if (this.GenerateAnyNoStandardActionsSecurity || this.GenerateStandardActionsSecurity || this.Attributes.HasAutolinkSecurity())
			{
				if (this.GenerateAnyNoStandardActionsSecurity || this.GenerateStandardActionsSecurity)
				{
					Helper.AddVariable(definitions, "ActivityList", Artech.Genexus.Common.Helpers.Variables.Sdt("ActivityList", "SELDAZOActivityList"));
				}
				if (this.Attributes.HasAutolinkSecurity())
				{
					Helper.AddVariable(definitions, "AutoLinksActivityList", Artech.Genexus.Common.Helpers.Variables.Sdt("AutoLinksActivityList", "SELDAZOActivityList"));
				}
				Helper.AddVariable(definitions, "ActivityListItem", Artech.Genexus.Common.Helpers.Variables.Sdt("ActivityListItem", "SELDAZOActivityList.SELDAZOActivityListItem"));
			}

			// Message queue variables are declared only when the general setting asks for the
			// display code and insert mode is on. EventStartCode gates the matching code on insert
			// mode as well.
			var generalSetttings = SELDAZOGeneralSettings.Get(Instance.Model);
			if (generalSetttings.GetPropertyValue<bool>("GenerateMessageQueueDisplayCode")
				&& Modes.Insert)
			{
				Helper.AddVariable(definitions, "Messages", Artech.Genexus.Common.Helpers.Variables.Sdt("Messages", "Messages, GeneXus.Common"));
				Helper.AddVariable(definitions, "Message", Artech.Genexus.Common.Helpers.Variables.Sdt("Message", "Messages.Message, GeneXus.Common"));
			}

			// TrnContext is filled by the PrepareTransaction subroutine. The after-insert mode
			// then decides how a newly inserted record returns. ReturnToPrompt with a description
			// filter uses PromptFilter (read in GenerateDACode). ReturnToTransaction uses
			// AttributeValue and its item (read in GeneratePKCode).
			if (this.Modes.Insert)
			{
				Helper.AddVariable(definitions, "TrnContext", Artech.Genexus.Common.Helpers.Variables.Sdt("TrnContext", "SELDAZOTrnContext"));
				if (this.Modes.AfterInsert == "ReturnToPrompt" && this.HasDAFilterAttribute())
				{
					var attribute = GetDAFilterAttribute();
					// GetDAFilterAttribute was already non-null in the condition above; it is
					// fetched again only to keep the declaration local.
					if (attribute != null)
					{
						var variableName = "PromptFilter";
						Helper.AddVariable(definitions, variableName, Artech.Genexus.Common.Helpers.Variables.Basic(variableName, "PromptFilter", eDBType.VARCHAR));
					}
				}
				else if (this.Modes.AfterInsert == "ReturnToTransaction")
				{
					Helper.AddVariable(definitions, "AttributeValue", Artech.Genexus.Common.Helpers.Variables.Sdt("AttributeValue", LanviRa.Utils.StandardVariables.AttributeValue.Datatype));
					Helper.AddVariable(definitions, "AttributeValueItem", Artech.Genexus.Common.Helpers.Variables.Sdt("AttributeValueItem", LanviRa.Utils.StandardVariables.GetAttributeValueItemDefinition(Instance.Model)));
				}
			}

			// Layout variables come from the responsive or the classic layout helper, matching the
			// form that Instance is generating.
			if (Instance.IsGeneratingResponsive)
			{
				AbstractWebFormLayoutHelper.DefineLayoutVariables(definitions, this.Instance, this);
			}
			else
			{
				ObjectLayoutHelper.DefineLayoutVariables(definitions, this.Instance, this);
			}

			// PopOver Designer Variables are defined in the respective UserControl
			// so, it's necessary to define there is anyone control with PopOver
			PopOverHelper.DefineAllVariablesForPopOver(definitions, this);

			if (Attributes != null)
			{
				CommonPopOver.DefinePopOverSecurityVariables(definitions, this);
			}

			// Modal window variables accompany the modal events and close code that are emitted
			// under the same ShouldGenerateModalWindow check.
			if(ShouldGenerateModalWindow())
			{
				variableDefinitions.AddIfNotExists(ModalWindowHelper.GetVariableDefinitions(this.Instance.Model));
			}
			// For each extended, image, attachment or signature control, the helper returns the
			// variable definitions for its values, category, data provider item, domain element,
			// match count and iterator. AddIfNotExists keeps a single definition when several
			// items produce the same name.
			variableDefinitions.AddIfNotExists(GetDataItemWithControlInfo()
												.Where(di => di.ControlType == SELDAZOControlType.LanviRaExtendedGet ||
															 di.ControlType == SELDAZOControlType.LanviRaExtendedImageGet ||
															 di.ControlType == SELDAZOControlType.LanviRaAttachmentGet ||
															 di.ControlType == SELDAZOControlType.LanviRaSignatureControl)//This types of get dont have items. So combo values variable is generated now
												.SelectMany(i => LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(
																Instance.Model,
																i.GetControlInfo(),
																i.GetK2BDynamicComboValueVariableName(),
																i.GetK2BDynamicComboValuesVariableName(),
																i.GetK2BDynamicComboCategoryValueVariableName(),
																i.GetK2BDynamicComboSourceDataProviderItemVariableName(),
																i.GetDomainElementVariableName(),
																i.GetDataSourceFrom(),
																i.GetControlInfoItemCategory(),
																i.GetEnumeratedBasedOnDomain(),
																i.GetValuesDataProvider(),
																i.GetMatchCountVariableName(),
																i.GetIteratorVariableName())));
			// Merges the temporary set into the dictionary so the join below includes it.
			variableDefinitions.FlushToKWMDefinitionDictionary(definitions);

			// The result has one definition per line and is empty when nothing was added.
			return string.Join(Environment.NewLine, definitions.Values.ToArray());
		}

		/// <summary>
		/// True when any form-section, filter or fixed-data item is a control with the create-item
		/// option. DefineVariables, EventStartCode and AppendCommonVariableInFormSectionEvents all
		/// use this same test, so the modal window variables, close code and events are generated
		/// together or not at all.
		/// </summary>
		public bool ShouldGenerateModalWindow()
		{
			return GetDataItemWithControlInfo()
				.Any(di => di.IsLanviRaControlWithCreateItemOption());
		}

		/// <summary>
		/// Merges three optional sources: the variables and attributes of every form-section
		/// attributes section, the filter items, and the fixed-data variables. A missing source
		/// contributes an empty sequence, and Union drops repeated items. The sequence is lazy, so
		/// it is evaluated again on each enumeration.
		/// </summary>
		private IEnumerable<IDataItemWithControlInfo> GetDataItemWithControlInfo()
		{
			return (
					(FormSection?.AttributesSections.SelectMany(att => att.Attributes.GetVariables().Cast<IDataItemWithControlInfo>()
																	   .Union(att.Attributes.GetAttributes().Cast<IDataItemWithControlInfo>())))
					?? Enumerable.Empty<IDataItemWithControlInfo>()
					).Union((
							 Filter?.GetIItems().Cast<IDataItemWithControlInfo>()
							 ?? Enumerable.Empty<CommonVariableInFormSection>()
							 ))
					.Union((
							 FixedData?.Attributes?.GetVariables()
							 ?? Enumerable.Empty<CommonVariableInFormSection>()
							 ));
		}

		/// <summary>
		/// Same three sources as GetDataItemWithControlInfo, but OfType keeps only the items that
		/// support pills, so other item types are skipped instead of cast.
		/// </summary>
		private IEnumerable<IDataItemWithPills> GetDataItemWithPills()
		{
			return (
					(FormSection?.AttributesSections.SelectMany(att => att.Attributes.GetVariables().OfType<IDataItemWithPills>()
																	   .Union(att.Attributes.GetAttributes().OfType<IDataItemWithPills>())))
					?? Enumerable.Empty<IDataItemWithPills>()
					).Union((
							 Filter?.GetIItems().OfType<IDataItemWithPills>()
							 ?? Enumerable.Empty<IDataItemWithPills>()
							 ))
					.Union((
							 FixedData?.Attributes?.GetVariables()
							 ?? Enumerable.Empty<IDataItemWithPills>()
							 ));

		}

		// IForm asks for the layout object under this name (PromptElement.LayoutObject is the stored web panel).
		LayoutObject IForm.LayoutObject => GetLayoutObject();

		/// <summary>
		/// Picks the responsive or the classic layout reference according to what Instance is
		/// generating, then resolves it through LayoutObjectCache by entity key. It returns null
		/// when the chosen reference is unset. This is separate from the LayoutObject property,
		/// which returns the stored WebPanel.
		/// </summary>
		public LayoutObject GetLayoutObject()
		{
			KBObjectReference KBObjReference = null;
		
			if (Instance.IsGeneratingResponsive)
			{
				KBObjReference = m_ResponsiveLayoutObjectReference;
			}
			else
			{
				KBObjReference = m_LayoutObjectReference;
			}
		
			return KBObjReference == null ? null : LayoutObjectCache.GetLayoutObject(KBObjReference.EntityKey, Instance.Model);
		}

		/// <summary>
		/// Builds the selected-key variable name. Example: attribute CustomerId gives
		/// GridKey_CustomerId.
		/// </summary>
		protected string GetSelectedKeyName(Artech.Genexus.Common.Objects.Attribute attribute)
		{
			return "GridKey_" + attribute.Name;
		}

		/// <summary>
		/// Builds the rules section. The parm rule comes first, and only when Parameters yields a
		/// non-empty list, as parm(&lt;list&gt;);. The element rules, filter, fixed data, form
		/// section and grid attribute rules follow in that order. The result is empty when no part
		/// adds anything.
		/// </summary>
		public string RulesCode()
		{
			StringBuilder sb = new StringBuilder();

			if (Parameters != null)
			{
				string parms = Parameters.GenerateParameters();
				if (parms != string.Empty)
				{
					sb.AppendLine(string.Format("parm({0});", parms));
				}
			}

			if (Rules != null)
			{
				Rules.RulesCode(sb);
			}

			if (Filter != null)
			{
				Filter.RulesCode(sb);
			}

			if (FixedData != null)
			{
				FixedData.Attributes.RulesCode(sb);
			}

			if (FormSection != null)
			{
				FormSection.RulesCode(sb);
			}

			if (Attributes != null)
			{
				Attributes.RulesCode(sb);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Property name read and written on the target web panel by SetMasterPageInPrompt.
		/// </summary>
		readonly static string MasterPagePropertyName = "MasterPage";
	
		WebPanelReference MasterPage
		{
			get { return m_MasterPageObject; }
		}
	
		/// <summary>
		/// Both this and RecordCountCaption are filled from the element attributes in OnLoadedFrom.
		/// </summary>
		public bool GenerateRecordCountTextblock { get; private set; }
		public string RecordCountCaption { get; private set; }
		#endregion

		/// <summary>
		/// Combines the AutomaticRefresh text (initially "&lt;default&gt;") with the prompt grid's
		/// AutomaticRefresh setting through ValidValue. The resulting bool drives DefineVariables,
		/// SetProperties, HasAutomaticRefresh, IForm.AutomaticRefresh and the advanced filter
		/// events.
		/// </summary>
		public bool ValueAutomaticRefresh { get { return Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(AutomaticRefresh, this.Instance.Settings.Grid.PromptGrid.AutomaticRefresh); }}

		/// <summary>
		/// Combines Name (initially "&lt;default&gt;") with the prompt object name template from
		/// settings, in which "&lt;TrnName&gt;" is replaced by the parent transaction name.
		/// Example: template "Prompt&lt;TrnName&gt;" and transaction Customer give PromptCustomer.
		/// </summary>
		public string ObjectName { get { return Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(Name, Instance.Settings.Objects.Prompt.Replace("<TrnName>", Parent.TransactionName)); } }

		/// <summary>
		/// Classic-form layout helper; DefineVariables uses it when Instance is not generating
		/// responsive.
		/// </summary>
		public BaseObjectLayoutHelper ObjectLayoutHelper
		{
			get { return PromptObjectLayoutHelper.GetInstance(); }
		}

		/// <summary>
		/// Responsive layout helper, chosen by DefineVariables when Instance.IsGeneratingResponsive
		/// is true.
		/// </summary>
		public BaseObjectLayoutHelper AbstractWebFormLayoutHelper
		{
			get { return ResponsivePromptObjectLayoutHelper.GetInstance(); }
		}

		/// <summary>
		/// Emitted only when the filter has no visible detailed filters. It writes one table with
		/// one row and one cell per filter attribute that is not visible and whose effective
		/// display-in value is Hidden. When no filter matches, the row is empty.
		/// </summary>
		public void AbstractHiddenFilters(StringBuilder sb)
		{
			if (Filter != null)
			{
				if (Filter.HasVisibleDetailedFilters == false)
				{
					sb.Append(WebLayoutHelper.BeginTable(HiddenFiltersContainerTable, null));
					sb.Append(WebLayoutHelper.BeginTableRow());

					var hiddenFilters = Filter.GetIItems().OfType<FilterAttributeElement>().Where(v => v.GetVisible() == false && v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Hidden);
					foreach (CommonFilterAttribute attribute in hiddenFilters)
					{
						sb.Append(WebLayoutHelper.BeginTableCell());
						sb.Append(attribute.AbstractLayoutValue(new Dictionary<string, object>()));
						sb.Append(WebLayoutHelper.EndTableCell());
					}
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.EndTable());
				}
			}
		}

		/// Generates the hidden items in form during editing (useful for storing hidden FK
		/// values in new transactions, for example).
		public void FormHiddenBottomItems(StringBuilder sb)
		{
			// Grid-level hidden items from the shared helper go first, before the contextual help,
			// order-by and filter items.
			GetGridGenerationHelper().FormHiddenBottomItems(sb);

			// Adds the contextual help user control when any filter, form section, fixed-data or
			// grid attribute item has contextual help.
			if ((Filter != null && Filter.HasContextualHelp) || (FormSection != null && FormSection.HasContextualHelp) 
				|| (FixedData != null && FixedData.Attributes.HasContextualHelp || Attributes.HasContextualHelp))
			{
				sb.Append(WebFormHelper.ContextualHelpUserControl());
			}

			if (Attributes.ShouldGenerateOrderByUserControl())
			{
				// The order-by control binds its attributes to variables, with "&amp;" standing
				// for the & prefix inside the markup. The variable names come from CommonOrders,
				// so they match the ones declared by Orders.DefineVariables.
				sb.Append("<gxSELDAZOOrderBy ControlName =\"" + CommonOrders.GetSELDAZOOrderByUserControlControlName() + "\" "
						+ "GridOrders=\"&amp;" + CommonOrders.GetGridOrdersVariableName() + "\" "
						+ "GridControlName=\"&amp;Grid\" " +
						"SelectedOrderBy=\"&amp;" + CommonOrders.GetUCOrderByVariableName() + "\" />");
			}

			if (Filter != null)
			{
				if (Filter.HasVisibleDetailedFilters == false)
				{
					// Selects the same hidden filters as AbstractHiddenFilters, but writes each as
					// an HTML value for the classic form instead of a table cell.
					var hiddenFilters = Filter.GetIItems().Where(v => (v as CommonFilterAttribute).GetVisible() == false && (v as CommonFilterAttribute).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Hidden);
					foreach (CommonFilterAttribute attribute in hiddenFilters)
					{
						sb.Append(attribute.HtmlValue(new Dictionary<string, object>()));
					}
				}
			}

			// Without smooth UX, an in-grid confirm action needs one selected-key variable per
			// grid attribute marked as selected key. ActionsStartCode hides exactly these
			// variables under the same conditions.
			if (!SELDAZOGeneralSettings.Get(Instance.Model).HasSmoothUX())
			{
				if (Actions != null && Actions.HasInGridConfirmAction())
				{
					string SelectedKeyName;
					foreach (AttributeElement attElem in Attributes.Attributes)
					{
						if (attElem.GetIsSelectedKey())
						{
							SelectedKeyName = GarmeLin.SELDAZO.Common.Helpers.Actions.GridAction.GetSelectedKeyName(attElem.Attribute.Name);
							sb.Append(WebForm.Variable(SelectedKeyName));
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Sets the target web panel's master page from the designer value (MasterPage) or, failing
		/// that, from the layout object. It takes the panel's own value into account after a reset.
		/// </summary>
		private void SetMasterPageInPrompt(WebPanel prompt, RaltaVioSettings settings)
		{
			// Resetting first means the value read next is the property's reset value, not
			// whatever an earlier application left on the panel.
			prompt.ResetProperty(MasterPagePropertyName);
			var propValue = prompt.GetPropertyValue<WebPanelReference>(MasterPagePropertyName);
			// When both the reset value and the designer value exist, the property is written only
			// if their object keys differ. Otherwise the panel keeps its current value.
			if (propValue != null && MasterPage != null)
			{
				//If the MasterPage is different, then we set it. If not --> Do nothing.
				if (propValue.ObjKey != MasterPage.ObjKey)
				{
					prompt.SetPropertyValue(MasterPagePropertyName, MasterPage);
				}
			}
			else
			{
				//If the MasterPageObject property is set by the designer, we set it on the object.
				if (MasterPage != null)
				{
					prompt.SetPropertyValue(MasterPagePropertyName, MasterPage);
				}
				else
				{
					// Without a designer setting (default or not), the layout object's master page
					// is used, or null when there is no layout object.
					prompt.SetPropertyValue(MasterPagePropertyName, GetLayoutObject()?.MasterPageReference);
				}
			}
		}	

		/// <summary>
		/// Throws when kbObject is null. It acts only when patternObject is the prompt object and
		/// raises PatternApplicationException when the object is not a WebPanel. Other pattern
		/// objects are left untouched.
		/// </summary>
		public void SetProperties(KBObject kbObject, PatternObject patternObject, SELDAZOGeneralSettings generalSettings)
		{
			if (kbObject == null)
			{
				throw new PatternApplicationException(string.Format("{0} Is Null", "kBObject"));
			}

			if (patternObject == RaltaVioObject.Prompt)
			{
				RaltaVioInstance instance = Instance;

				if (!(kbObject is WebPanel))
				{
					throw new PatternApplicationException(string.Format("{0} is not a {1}", kbObject.Name, "WebPanel"));
				}

				RaltaVioSettings settings = Instance.Settings;
				WebPanel prompt = kbObject as WebPanel;

				// properties
				prompt.Description = Description;

				// IsMain resolves against the template's PromptIsMain. Only the exact text "True"
				// sets the property to true; anything else sets false.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(IsMain, settings.Template.PromptIsMain) == "True")
				{
					prompt.SetPropertyValue("IsMain", true);
				}
				else
				{
					prompt.SetPropertyValue("IsMain", false);
				}

				SetMasterPageInPrompt(prompt, settings);

				// Encryption is turned off only when the template asks for it. Otherwise the
				// panel's USE_ENCRYPTION value is left as it was.
				if(settings.Template.DisablePromptEncryption)
				{
					prompt.SetPropertyValue("USE_ENCRYPTION", "NO");
				}

				// Automatic refresh maps to VARS_CHANGE when on and NO when off.
				if (this.ValueAutomaticRefresh)
				{
					prompt.SetPropertyValue("AUTO_REFRESH", "VARS_CHANGE");
				}
				else
				{
					prompt.SetPropertyValue("AUTO_REFRESH", "NO");
				}

				// When object themes are applied, the instance theme wins. Otherwise the general
				// setting's theme is used, read from the responsive theme property when
				// WebFormDefaults is "Responsive Web Design" and from "Theme" otherwise. With
				// neither theme, the panel's Theme property is reset to its default.
				if (generalSettings.GetPropertyValue<bool>("SetObjectTheme"))
				{
					if (instance.Theme != null)
					{
						prompt.SetPropertyValue("Theme", new ThemeWebReference(instance.Theme));
					}
					else
					{
						string themePropertyName = Instance.WebFormDefaults == "Responsive Web Design" 
							? LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.Instance.Name
							: "Theme";
						var generalThemeReference = generalSettings.GetPropertyValue<KBObjectReference>(themePropertyName);
						if (generalThemeReference != null)
						{
							prompt.SetPropertyValue("Theme", new ThemeWebReference(generalThemeReference.EntityKey));
						}
						else
						{
							kbObject.GetPropertyDefinition("Theme").ResetValue(kbObject);
						}
					}
				}

				// When the entity security name is the permission prefix, it is applied only if
				// ValidatePermissionPrefix accepts it; otherwise the panel's prefix stays
				// unchanged. Without that option, the related transaction's own prefix is copied
				// as is.
				if (generalSettings.GetPropertyValue<bool>("SetPermissionPrefixInAllObjects"))
				{
					if (generalSettings.GetPropertyValue<bool>("EntitySecurityNameAsPermissionPrefix"))
					{
						var entitySecurityNameTrn = Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(RelatedTransaction);
						if (Jalnora.SELDAZO.Common.Helpers.Helpers.ValidatePermissionPrefix(entitySecurityNameTrn))
						{
							prompt.SetPropertyValue("IntegratedSecurityPermissionPrefix", entitySecurityNameTrn);
						}
					}
					else
					{
						prompt.SetPropertyValue("IntegratedSecurityPermissionPrefix", RelatedTransaction.GetPropertyValue<string>("IntegratedSecurityPermissionPrefix"));
					}
				}
			}
		}

		internal bool ShouldGenerateGridTotalsUserControl()
		{
			return GetGridGenerationHelper().ShouldGenerateGridTotalsUserControl(false);
		}

		internal bool ShouldGenerateGridFiltersUserControl()
		{
			// False when there is no Filter element.
			return Filter?.ContainsColumnFilters() ?? false;
		}

		/// <summary>
		/// Wraps the grid attribute items as IBaseItem. The as conversion puts null in place of any
		/// item that does not implement IBaseItem.
		/// </summary>
		public IBaseCollection<IBaseItem> IItems
		{
			get { return Attributes.Items.ConvertAll<IBaseItem>(ptInstanceElement => ptInstanceElement as IBaseItem); }
		}

		/// <summary>
		/// Emits activity list code for the "start" or "refresh" event, with the name compared
		/// case-insensitively. Other names emit nothing. ResetAutoNumber restarts the instance
		/// counter on every call, so the index taken in the start branch is the first number after
		/// the reset.
		/// </summary>
		void LoadActivityListSDT(StringBuilder sb, string eventName)
		{
			Instance.ResetAutoNumber();
			if (eventName.ToLowerInvariant() == "start")
			{
				bool bIsAuthorized = this.GenerateStandardActionsSecurity;
				int iActivityStandardIdx = 0;
				if (bIsAuthorized)
				{
					//Standar activities
					sb.AppendLine("&ActivityList = new SELDAZOActivityList()");
					// The number taken right after the list is created is later used to address
					// the standard List activity in the authorization check.
					iActivityStandardIdx = Instance.GetNextNumber;
					sb.AppendLine("&ActivityListItem = new SELDAZOActivityList.SELDAZOActivityListItem()");
					sb.AppendLine(string.Format("&ActivityListItem.Activity.EntityName = !\"{0}\"", this.EntitySecurityName));
					sb.AppendLine(string.Format("&ActivityListItem.Activity.TransactionName = !\"{0}\"", this.RelatedTransactionName));
					sb.AppendLine("&ActivityListItem.Activity.StandardActivityType = SELDAZOStandardActivityType.List");
					sb.AppendLine(string.Format("&ActivityListItem.Activity.UserActivityType = !\"{0}\"", this.UserActivityList));
					sb.AppendLine("&ActivityListItem.Activity.PgmName = &pgmName");
					sb.AppendLine("&ActivityList.Add(&ActivityListItem)");
				}

				string customActivityListCode = string.Empty;
				//Non standar activities
				if (Actions != null)
				{
					customActivityListCode = this.Actions.LoadActivityListSDTStartEvent(this.Instance.Model);
				}

				// Custom activity code needs the list even when standard security is off, so the
				// list is created here in that case only.
				if (bIsAuthorized == false && customActivityListCode != string.Empty)
				{
					sb.AppendLine("&ActivityList = new SELDAZOActivityList()");
				}
				sb.AppendLine(customActivityListCode);
				//We check security information against the SDT
				if (bIsAuthorized || customActivityListCode != string.Empty)
				{
					sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&ActivityList)");
				}

				// A failed standard List activity calls SELDAZONotAuthorized with that item's
				// entity, transaction, activity types and program name, all read by the index
				// captured above.
				if (bIsAuthorized)
				{
					sb.AppendLine(string.Format("If not &ActivityList.Item({0}).IsAuthorized", iActivityStandardIdx));
					sb.AppendLine(string.Format("SELDAZONotAuthorized.Call(&ActivityList.Item({0}).Activity.EntityName, &ActivityList.Item({0}).Activity.TransactionName,&ActivityList.Item({0}).Activity.StandardActivityType, &ActivityList.Item({0}).Activity.UserActivityType, &ActivityList.Item({0}).Activity.PgmName)", iActivityStandardIdx));
					sb.AppendLine("EndIf");
				}
			}
			else if (eventName.ToLowerInvariant() == "refresh")
			{
				// In Refresh, the list is rebuilt and checked only when Actions exists, some
				// security applies, and Actions returned non-empty code.
				if (this.Actions != null)
				{
					if (this.GenerateStandardActionsSecurity || this.Actions.GenerateAnyActionSecurity)
					{
						var code = this.Actions.LoadActivityListSDTRefreshEvent(this.Instance.Model);
						if (!string.IsNullOrEmpty(code))
						{
							sb.AppendLine("&ActivityList = new SELDAZOActivityList()");
							sb.Append(code);
							sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&ActivityList)");
						}
					}
				}
			}
		}

		/// <summary>
		/// True when some filter attribute shares its name with the related transaction's
		/// description attribute.
		/// </summary>
		public bool HasDAFilterAttribute()
		{
			return GetDAFilterAttribute() != null;
		}
		/// <summary>
		/// Returns the first filter attribute whose name equals the name of the root level's
		/// description attribute. It returns null when the transaction has no description
		/// attribute, there is no filter or filter attribute list, or no name matches.
		/// </summary>
		public FilterAttributeElement GetDAFilterAttribute()
		{
			if(RelatedTransaction.Structure.Root.DescriptionAttribute != null
				&& Filter != null && Filter.FilterAttributes != null)
			{
				foreach (FilterAttributeElement filAttributeElement in Filter.FilterAttributes)
				{
					if (filAttributeElement.Name == RelatedTransaction.Structure.Root.DescriptionAttribute.Name)
					{
						return filAttributeElement;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Read from the parent transaction's entity security name property. The Start activity
		/// list code embeds it in the generated text.
		/// </summary>
		public string EntitySecurityName { get { return Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(Parent.Transaction); } }

		public string UserActivityList {get { return Jalnora.SELDAZO.Common.PropertyDefinitions.ListUserActivityProperty.Instance.GetValue(Parent.Transaction); } }

		/// <summary>
		/// Page size of the grid, taken from the attributes element.
		/// </summary>
		public int GridPageSize { get { return Attributes.Page; } }

		#region Generator
		/// <summary>
		/// Builds the Start event in a fixed order. Activity list authorization and context loading
		/// come first, then variable and action initialization, paging and captions. Message queue,
		/// hidden paging, transaction preparation and grid state follow. The last steps are
		/// previous-value filters, after-insert return code, fixed data, line separators, filters,
		/// grid initialization, popovers, grid settings and modal close. Later steps can rely on
		/// variables that earlier steps set.
		/// </summary>
		public string EventStartCode()
		{
			RaltaVioSettings settings = Instance.Settings;
			bool saveGridState = settings.Grid.PromptGrid.SaveGridState;

			StringBuilder sb = new StringBuilder();
			LoadActivityListSDT(sb, "start");
			settings.Context.AppendContextLoadCode(sb);

			VariablesStartCode(sb);
			ActionsStartCode(sb);

			GetGridGenerationHelper().AppendPagingInitializationCode(sb, false);

			// The description echo textblock is used only in the classic form. The description is
			// the format pattern and the parent object's description is its argument. The same
			// pattern is applied to the form caption below.
			if (!string.IsNullOrEmpty(Description) && !Instance.IsGeneratingResponsive)
			{
				sb.AppendLine("PgmDescriptorTextBlock.Caption = format(\"" + Description + "\", \"" + Instance.ParentObject.Description + "\")");
			}

			if (!string.IsNullOrEmpty(Caption))
			{
				sb.AppendLine("Form.Caption = format(\"" + Caption + "\", \"" + Instance.ParentObject.Description + "\")");
			}

			// Message queue display code requires both the model setting and insert mode, the same
			// pair DefineVariables checks for the Messages variables.
			if(MessageQueueHelper.GenerateMessageQueueCode(this.Instance.Model) && Modes.Insert)
			{
				MessageQueueHelper.AppendShowAllMessagesCode(sb);
			}

			if (!Instance.IsGeneratingResponsive)
			{
				GetGridGenerationHelper().HiddenPagingVariables(sb);
			}

			// Calls the PrepareTransaction subroutine that SubPrepareTransaction writes into
			// NoStandardEventsCode.
			if (Modes.InvokeTrn)
			{
				sb.AppendLine("Do 'PrepareTransaction'");
			}

			if (saveGridState)
			{
				sb.AppendLine("Do 'LoadGridState'");
			}

			GeneratePreviousValueFiltersAssignment(sb);

			// After an insert, ReturnToPrompt with a description filter restores that filter from
			// the value kept for the transaction. ReturnToTransaction copies the stored key values
			// into the out parameters and returns.
			if (Modes.Insert)
			{
				if (Modes.AfterInsert == "ReturnToPrompt" && this.HasDAFilterAttribute())
				{
					sb.AppendLine(GenerateDACode());
				}
				else if (Modes.AfterInsert == "ReturnToTransaction")
				{
					sb.AppendLine(GeneratePKCode());
				}
			}

			// Emits at most one For Each over the fixed data. The first attribute item (variables
			// are skipped) opens the loop and adds the Parameters where condition when there is
			// one. Each attribute is copied into its suffixed variable, and exit leaves after the
			// first record. Example: attribute CustomerName gives &CustomerName_FixedDataPrompt =
			// CustomerName. With no attribute items, nothing is emitted.
			if (FixedData != null)
			{
				bool first = true;

				foreach (IElementRelativePositionItem item in FixedData.Attributes.GetIItems())
				{
					if (!item.GetIsVariable())
					{
						if (first)
						{
							first = false;
							sb.AppendLine("For Each");
							string where = Parameters?.WhereCondition();
							if (!string.IsNullOrEmpty(where))
							{
								sb.AppendLine(where);
							}
						}
						sb.AppendLine(string.Format("&{0}{2} = {1}", item.GetBaseItemName(), item.GetTypeInfo().Name, FixedDataAttAsVariableSuffix));
					}
				}
				if (first == false)
				{
					sb.AppendLine("\texit");
					sb.AppendLine("EndFor");
				}
			}

			AppendLineSeparatorInitializationCode(sb);

			// Fixed filter values are applied only when grid state is saved and smooth UX is on.
			// HasSaveFilterState reads GetIGridSettings without a null check.
			if (HasSaveFilterState())
			{
				if (SELDAZOGeneralSettings.Get(Instance.Model).HasSmoothUX())
				{
					if (Filter != null)
					{
						Filter.AppendFixFilterValuesInvokation(sb);
					}
				}
			}

			// The multiple-filters block is preceded by a blank line and is skipped when empty.
			var multipleFilters = GenerateMultipleFiltersInicialization();
			if(!string.IsNullOrEmpty(multipleFilters))
			{
				sb.AppendLine();
				sb.AppendLine(multipleFilters);
			}

			GetGridGenerationHelper().AppendStartEventInitializationCode(sb, false);

			PopOverHelper.AppendPopOverPlainCode(sb, this, false);

			GetGridGenerationHelper().GenerateGridSettingsInitializationCode(sb);

			// Modal window close code uses the same control names as GenerateModalWindowWebForm
			// and the OnClose event.
			if (ShouldGenerateModalWindow())
			{
				ModalWindowHelper.AppendCloseModalCode(sb, "K2BT_ModalWindow", "K2BT_ModalWindowComponent");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Returns an empty string when there is no Filter element.
		/// </summary>
		public string GenerateMultipleFiltersInicialization()
		{
			var sb = new StringBuilder();
			if(Filter != null)
			{
				Filter.GenerateMultipleFiltersInicialization(sb);
			}
			return sb.ToString();
		}

		public string HideShowColumnsCode()
		{
			return Attributes.HideShowColumnsCode(ShouldGenerateGridSettings(), ShouldGenerateGridWithoutBaseTable());
		}
		
		/// <summary>
		/// Returns null when there is no Filter element.
		/// </summary>
		public string GetFilterEventCode()
		{
			if(Filter != null)
				return Filter.GenerateFilterEventCode(Instance.Model);
			return null;
		}

		public string GenerateGridSettingsEvents()
		{
			StringBuilder sb = new StringBuilder();
			GetGridGenerationHelper().GenerateGridSettingsEvents(sb);
			return sb.ToString();
		}

		public bool ShouldGenerateGridSettings()
		{
			return GetGridGenerationHelper().ShouldGenerateGridSettings();
		}

		/// <summary>
		/// Emits code that fetches the key values stored for the related transaction, removes them,
		/// and assigns each one to the matching Out or InOut parameter before returning. Example:
		/// Out parameter CustomerId gives a Case on !"CustomerId" that runs
		/// &amp;pCustomerId.FromString(&amp;AttributeValueItem.AttributeValue). With no parameters,
		/// the result is empty.
		/// </summary>
		private string GeneratePKCode()
		{
			StringBuilder sb = new StringBuilder();
			if (Parameters != null && Parameters.Parameters != null && Parameters.Parameters.Count > 0)
			{
				sb.AppendLine(string.Format("&AttributeValue = SELDAZOGetTransactionPK.Udp(!\"{0}\")", RelatedTransaction.QualifiedName));
				sb.AppendLine(string.Format("SELDAZORemoveTransactionPK.Call(!\"{0}\")", RelatedTransaction.QualifiedName));
				sb.AppendLine("if &AttributeValue.Count > 0");
				sb.AppendLine("For &AttributeValueItem in &AttributeValue");
				sb.AppendLine("Do Case");
				foreach (InOutParameterElement outPara in Parameters.Parameters)
				{
					if (outPara.Type == "Out" || outPara.Type == "InOut")
					{
						sb.AppendLine(string.Format("Case &AttributeValueItem.AttributeName= !\"{0}\"", outPara.Name));
						sb.AppendLine(string.Format("&p{0}.FromString(&AttributeValueItem.AttributeValue)", outPara.Name));
					}
				}
				sb.AppendLine("EndCase");
				sb.AppendLine("EndFor");
				sb.AppendLine("return");
				sb.AppendLine("EndIf");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Emits code that reads the description value stored for the related transaction. When
		/// that value is not empty, it is loaded into the filter variable of the description
		/// attribute and the stored value is removed. The result is empty when GetDAFilterAttribute
		/// finds no attribute.
		/// </summary>
		private string GenerateDACode()
		{
			StringBuilder sb = new StringBuilder();
			FilterAttributeElement attribute = GetDAFilterAttribute();

			if (attribute != null)
			{
				sb.AppendLine(string.Format("&PromptFilter = SELDAZOGetPromptDA.Udp(!\"{0}\")", RelatedTransaction.QualifiedName));
				sb.AppendLine("If (not &PromptFilter.IsEmpty())");
				sb.AppendLine(string.Format("&{0}.FromString(&PromptFilter)", attribute.Name));
				sb.AppendLine(string.Format("SELDAZORemovePromptDA.Call(!\"{0}\")", RelatedTransaction.QualifiedName));
				sb.AppendLine("EndIf");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Builds the Refresh event. Grid state saving and grid configuration come first, then
		/// paging refresh (only without smooth UX), the activity list, variables, action loading,
		/// form section and fixed-data link expressions. The grid helper's refresh and container
		/// class code closes it.
		/// </summary>
		public string EventRefreshCode()
		{
			bool saveGridState = this.Instance.Settings.Grid.PromptGrid.SaveGridState;

			StringBuilder sb = new StringBuilder();

			if (saveGridState) sb.AppendLine("Do 'SaveGridState'");

			if (this.Attributes.ShouldGenerateGridConfiguration())
			{
				sb.AppendLine("Do 'ApplyGridConfiguration'");
			}

			if (!SELDAZOGeneralSettings.Get(Instance.Model).HasSmoothUX())
			{
				GetGridGenerationHelper().AppendPagingRefreshCode(sb, Instance.Settings.Labels.UseDeprecatedTranslationScheme,
																	  Instance.Settings.Labels.Page,
																	  Instance.Settings.Labels.Of, false);
			}

			LoadActivityListSDT(sb, "refresh");
			VariablesRefreshCode(sb);

			if (Actions != null)
			{
				Actions.LoadCodeStandaloneActions(sb, "all");
				Actions.LoadCodeActionGroups(sb, "all");
			}

			if (FormSection != null)
			{
				FormSection.LoadCode(sb);
			}

			// Link expressions are generated only when fixed data exists, and always on the grid
			// attributes element.
			if (FixedData != null)
			{
				Attributes.LinkExpressions(sb, ShouldGenerateGridWithoutBaseTable());
			}

			sb.AppendLine("Grid.BackColorStyle = 3");

			GetGridGenerationHelper().AppendRefreshEventCode(sb);
			GetGridGenerationHelper().AppendContainerGridClasses(sb, false);
			GetGridGenerationHelper().SetClassesToGridContainerCode(sb, false);

			return sb.ToString();
		}

		/// <summary>
		/// Same three conditions as the previous-value filter variables in DefineVariables, so each
		/// emitted assignment has a declared variable.
		/// </summary>
		public void GeneratePreviousValueFiltersAssignment(StringBuilder sb)
		{
			if (!GetGridGenerationHelper().GetDisplayPageCount()
				&& GetGridGenerationHelper().ShouldGeneratePaging(false)
				&& GetGridGenerationHelper().HasAutomaticRefresh())
			{
				if (Filter != null)
				{
					Filter.GeneratePreviousValueFiltersInitialization(sb);
				}
			}
		}

		/// <summary>
		/// Builds the remaining events and subroutines: grid load and handling, search, grid state
		/// subroutines, paging, order change, the action events, column selection, grid
		/// configuration, transaction preparation, popovers, line separators and form-section item
		/// events.
		/// </summary>
		public string NoStandardEventsCode()
		{
			StringBuilder sb = new StringBuilder();
			GetGridGenerationHelper().AppendGridLoadEvents(sb, false, ShouldGenerateGridWithoutBaseTable());
			GetGridGenerationHelper().AppendGridEventHandling(sb, false);

			bool saveGridState = this.Instance.Settings.Grid.PromptGrid.SaveGridState;
			bool paging = GetGridGenerationHelper().ShouldGeneratePaging(false);
			if (Filter != null)
			{
				GetGridGenerationHelper().SearchClickCode(sb, Filter.SearchButtonEvent);
			}

			if (saveGridState)
			{
				GetGridGenerationHelper().AppendLoadGridStateSubroutine(sb);
				GetGridGenerationHelper().AppendSaveGridStateSubroutine(sb);
			}

			sb.AppendLine();

			// The paging subroutine and events, which the grid's load and refresh code and the paging controls call.
			GetGridGenerationHelper().ToEventsPagingSubAndEvents(sb, false);

			bool generateGridSettings = GetGridGenerationHelper().ShouldGenerateGridSettings();

			// A separate OrderedBy click event is needed only with paging, order-by UI and no grid
			// settings. It saves grid state when that is enabled.
			if(paging && GetGridGenerationHelper().ShouldGenerateOrderByUI() && !generateGridSettings)
			{
				sb.AppendLine("Event &OrderedBy.Click");
				if (saveGridState)
				{
					sb.AppendLine("Do 'SaveGridState'");
				}
				sb.AppendLine("EndEvent");
				sb.AppendLine();
			}

			if (Actions != null)
			{
				Actions.StandaloneActionEvents(ref sb, "all");
				sb.AppendLine();
				Actions.GridActionEvents(sb, false);
				sb.AppendLine();
				Actions.ActionGroupEvents(ref sb, "all");
				sb.AppendLine(Actions.AuxiliarSubroutines(Instance.Model, ShouldGenerateGridWithoutBaseTable()));
				Actions.ConfirmOkCancelEvents(sb, false);

				sb.Append(Actions.GenerateRefreshActionsCode(Instance.Model, false, false, GetGridGenerationHelper()));
			}

			// The classic form gets a click event opening the column selection popup followed by a
			// refresh. Both forms get the LoadAvailableColumns and HideShowColumns subroutines.
			if (this.Attributes.GetEffectiveAllowRunTimeColumnSelection())
			{
				if (!Instance.IsGeneratingResponsive)
				{
					sb.AppendLine("Event SELDAZOSelectAttributes.Click");
					sb.AppendLine("SELDAZOSelectColumns.Popup(&Pgmname, !\"" + GetGridId() + "\")");
					sb.AppendLine("Refresh");
					sb.AppendLine("EndEvent");
				}

				sb.AppendLine("Sub 'LoadAvailableColumns'");
				sb.AppendLine(this.Attributes.LoadAvailableColumns());
				sb.AppendLine("EndSub");

				sb.AppendLine("Sub 'HideShowColumns'");
				sb.Append(this.Attributes.HideShowColumnsCode(ShouldGenerateGridSettings(), ShouldGenerateGridWithoutBaseTable()));
				sb.AppendLine("EndSub");
			}

			this.Attributes.GenerateApplyGridConfigurationSubroutines(sb);

			// The subroutine matches the PrepareTransaction call in EventStartCode and uses the
			// TrnContext variable declared for insert mode.
			if (this.Modes.Insert)
			{
				SubPrepareTransaction(sb);
			}

			PopOverHelper.GenerateAllPopOverEvents(sb, this);
			this.AppendLineSeparatorEvents(sb);
			this.AppendCommonVariableInFormSectionEvents(sb);

			return sb.ToString();
		}

		/// <summary>
		/// Writes a subroutine that reads the related transaction's context and sets it to return
		/// to the caller in popup mode. SavePK is added for ReturnToTransaction. Filter attributes
		/// then provide contextual defaults before the context is stored back under the same
		/// transaction name.
		/// </summary>
		private void SubPrepareTransaction(StringBuilder sb)
		{
			sb.AppendLine("Sub 'PrepareTransaction'");
			sb.AppendLine("SELDAZOGetTrnContextByName.Call(!\"" + RelatedTransaction.QualifiedName + "\", &TrnContext)");
			sb.AppendLine("&TrnContext.AfterInsert.AfterTrn = SELDAZOAfterTrnNavigation.ReturnToCaller");
			sb.AppendLine("&TrnContext.ReturnMode = SELDAZOTrnReturnMode.Popup");
			if (this.Modes.AfterInsert == "ReturnToTransaction")
			{
				sb.AppendLine("&TrnContext.SavePK = True");
			}
			// Filters is the Filter element, so a prompt without filters passes null attribute
			// lists.
			ContextualDefault.InitializeTrnContext(this.Filters?.FilterAttributes, Instance.Model, sb);
			sb.AppendLine("SELDAZOSetTrnContextByName(!\"" + RelatedTransaction.QualifiedName + "\", &TrnContext)");
			sb.AppendLine("EndSub");
		}

		/// <summary>
		/// Emits action initialization: general actions, standalone, group and grid actions, then
		/// the confirm dialog when any confirm action exists.
		/// </summary>
		private void ActionsStartCode(StringBuilder sb)
		{
			if (Actions != null)
			{
				Actions.InitializationCodeActions(sb, Instance.Model);
				Actions.InitializationCodeStandaloneActions(sb, "all");
				Actions.InitializationCodeActionGroups(sb, "all");
				Actions.InitializationCodeGridActions(sb);
				if (Actions.HasConfirmAction())
				{
					Actions.InitializeConfirmDialog(sb, false);
					// Hides the selected-key variables that FormHiddenBottomItems writes into the
					// form under the same smooth-UX and in-grid confirm conditions.
					if (!SELDAZOGeneralSettings.Get(Instance.Model).HasSmoothUX())
					{
						if (Actions.HasInGridConfirmAction())
						{
							string SelectedKeyName;
							foreach (AttributeElement attElem in Attributes.Attributes)
							{
								if (attElem.GetIsSelectedKey())
								{
									SelectedKeyName = GarmeLin.SELDAZO.Common.Helpers.Actions.GridAction.GetSelectedKeyName(attElem.Attribute.Name);
									sb.AppendLine(string.Concat("&", SelectedKeyName, ".Visible = False"));
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Start code for items: fixed data, filter, variables, then form section.
		/// </summary>
		private void VariablesStartCode(StringBuilder sb)
		{
			if (FixedData != null)
			{
				FixedData.Attributes.ItemsStartCode(sb);
			}
			if (Filter != null)
			{
				Filter.ItemsStartCode(sb);
			}
			if (Variables != null)
			{
				Variables.ItemsStartCode(sb);
			}
			if (FormSection != null)
			{
				FormSection.ItemsStartCode(sb);
			}
		}

		/// <summary>
		/// Refresh code for items, same order as Start but without the filter.
		/// </summary>
		private void VariablesRefreshCode(StringBuilder sb)
		{
			if (FixedData != null)
			{
				FixedData.Attributes.ItemsRefreshCode(sb);
			}
			if (Variables != null)
			{
				Variables.ItemsRefreshCode(sb);
			}
			if (FormSection != null)
			{
				FormSection.ItemsRefreshCode(sb);
			}
		}
	
		/// <summary>
		/// Load code for items, adding the grid attributes last.
		/// </summary>
		public void ItemsLoadCode(StringBuilder sb)
		{
			if (FixedData != null)
			{
				FixedData.Attributes.ItemsLoadCode(sb);
			}
			if (Variables != null)
			{
				Variables.ItemsLoadCode(sb);
			}
			if (FormSection != null)
			{
				FormSection.ItemsLoadCode(sb);
			}
			if (Attributes != null)
			{
				Attributes.ItemsLoadCode(sb);
			}
		}

		/// <summary>
		/// Builds the handler for the order-by user control, or returns an empty string when that
		/// control is not generated. The responsive form listens on ExtendedGridUC and the classic
		/// form on the order-by control. The handler copies the selection into &amp;OrderedBy and
		/// into the grid settings order when both apply, then refreshes the grid. The text is
		/// indented before return.
		/// </summary>
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			StringBuilder sb = new StringBuilder();
			if (Attributes.ShouldGenerateOrderByUserControl())
			{
				if (Instance.IsGeneratingResponsive)
				{
					sb.AppendLine("Event ExtendedGridUC.OrderByChanged()");
				}
				else
				{
					sb.AppendLine("Event " + CommonOrders.GetSELDAZOOrderByUserControlControlName() + ".OrderByChanged()");
				}
				sb.AppendLine("&OrderedBy = &" + CommonOrders.GetUCOrderByVariableName());
				if (GetGridGenerationHelper().ShouldGenerateOrderByUI() && GetGridGenerationHelper().ShouldGenerateGridSettings())
				{
					sb.AppendLine("&GridSettingsOrderedBy = &OrderedBy");
				}
				sb.AppendLine("Grid.Refresh()");
				sb.AppendLine("EndEvent");
				return EventCodeIndenter.IndentEventCode(sb.ToString());
			}
			return string.Empty;
		}
		#endregion

		/// <summary>
		/// Read from the parent transaction's security property.
		/// </summary>
		public bool GenerateStandardActionsSecurity
		{
			get { return Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityProperty.Instance.GetValue(Parent.Transaction); }
		}

		/// <summary>
		/// False when there is no Actions element.
		/// </summary>
		public bool GenerateAnyNoStandardActionsSecurity
		{
			get { return this.Actions != null && this.Actions.GenerateAnyActionSecurity; }
		}

		public string RelatedTransactionName
		{
			get { return this.Parent.Transaction.Name; }
		}

		public Transaction RelatedTransaction
		{
			get { return this.Parent.Transaction; }
		}

		/// <summary>
		/// Example: ObjectName PromptCustomer gives PromptCustomerSDT, the type of the row
		/// selection variables in DefineVariables.
		/// </summary>
		public string GeneratedGridSdtName
		{
			get { return this.ObjectName + "SDT"; }
		}

		public string PopOverUCName { get { return "PopOver_UC"; } }
		public string PopOverWebComponentName { get { return "PopOver_PopOver_WC"; } }
		public string PopOverSectionName { get { return "PopOver_Section"; } }
		public string PopOverControlsSDT { get { return "PopOverControls"; } }
		public string PopOverControlsSDTITem { get { return "PopOverControlsItem"; } }
		public string PopOverSelectedUrl { get { return "PopOverSelectedURL"; } }

		/// <summary>
		/// Only the grid attributes act as a popover generator.
		/// </summary>
		public System.Collections.Generic.IEnumerable<IPopOverGenerator> GetPopOverGenerators()
		{
			yield return Attributes;
		}

		/// <summary>
		/// Lazily yields the popover of every form-section attribute, then of every form-section
		/// variable, section by section, skipping items without one.
		/// </summary>
		public System.Collections.Generic.IEnumerable<IPopOverNode> GetPopOverDirectElements()
		{
			if(this?.FormSection?.GetAttributesSections() != null)
			{
				foreach (var attSection in FormSection.GetAttributesSections())
				{
					var commonAtt = attSection.GetAttributes();
					if(commonAtt != null)
					{
						foreach (var att in commonAtt?.GetAttributes())
						{
							if(att.GetPopOver() != null)
							{
								yield return att.GetPopOver();
							}
						}

						foreach (var varInFormSection in commonAtt?.GetVariables())
						{
							if (varInFormSection.GetPopOver() != null)
							{
								yield return varInFormSection.GetPopOver();
							}
						}
					}
				}
			}
		}

		public bool HasParent { get { return false; } }

		bool IReportGenerator.GeneratesReport { get { return false; } }
		string IReportGenerator.QualifiedReportName { get { return null; } }
		IReportGenerator IGridObjectElement.ReportGenerator { get { return this; } }

		private string GetGridId()
		{
			return GetGridGenerationHelper().GetGridName();
		}

		/// <summary>
		/// When runtime column selection is allowed, returns the image control that the column
		/// selection click event in NoStandardEventsCode listens on. Its theme comes from the grid
		/// object theme. Otherwise it returns an empty string.
		/// </summary>
		internal string RuntimeColumnsManagerHtmlCode()
		{
			if (this.Attributes.AllowRuntimeColumnSelection)
			{
				var theme = Attributes.GetInstance<GarmeLin.SELDAZO.Common.IGetObjectTheme>()?.GetObjectTheme<IGridObjectTheme>(Attributes);
				return WebForm.Image("SELDAZOSelectAttributes", theme.RuntimeColumnSelectionButtonTheme, "SELDAZOSelectColumn", null);
			}
			return string.Empty;
		}

		/// <summary>
		/// Requires the general column-header sorting setting, an Orders element that needs a
		/// choice, and at least one order option whose attribute is also a grid column, matched by
		/// key. Example: orders on Name and Date with only Name in the grid still return true.
		/// </summary>
		public bool ShouldGenerateOrderByUserControl()
		{
			if (!SELDAZOGeneralSettings.Get(Instance.Model).GetPropertyValue<bool>("GenerateColumnHeaderSortingInServer"))
			{
				return false;
			}
			return Orders != null && Orders.NeedsChoice && Orders.GecyviLorptions().Any(o => o.Attribute != null && this.Attributes.Attributes.Any(att => att.Attribute.Key == o.Attribute.Key));
		}

		/// <summary>
		/// Line separators need initialization and toggle events only in the responsive form; the
		/// classic form gets neither.
		/// </summary>
		public void AppendLineSeparatorInitializationCode(StringBuilder sb)
		{
			if (Instance.IsGeneratingResponsive)
			{
				foreach (CommonLineSeparator line in this.GetLineSeparators())
				{
					line.AppendStartEventInitializationCode(sb);
				}
			}
		}

		public void AppendLineSeparatorEvents(StringBuilder sb)
		{
			if (Instance.IsGeneratingResponsive)
			{
				foreach (CommonLineSeparator line in GetLineSeparators())
				{
					line.AppendLineSeparatorToggleEvent(sb);
				}
			}
		}

		/// <summary>
		/// Returns a new list each call with the filter's separators first, then each form
		/// section's separators in section order.
		/// </summary>
		public IList<CommonLineSeparator> GetLineSeparators()
		{
			List<CommonLineSeparator> lines = new List<CommonLineSeparator>();

			if (Filter != null)
			{
				lines.AddRange(Filter.GetLineSeparators());
			}

			if (FormSection != null)
			{
				foreach (AttributesSectionElement section in FormSection.AttributesSections)
				{
					foreach(CommonLineSeparator line in section.Attributes.GetLineSeparators())
					{
						lines.Add(line);
					}
				}
			}

			return lines;
		}

		/// <summary>
		/// Pills methods come first. Control-info methods go straight into sb, while each item's
		/// modal confirmed and cancelled cases are collected in separate buffers. When a modal
		/// window is needed, each buffer becomes the body of a single Do Case inside the global
		/// event, followed by the OnClose event that runs the close code.
		/// </summary>
		private void AppendCommonVariableInFormSectionEvents(StringBuilder sb)
		{
			foreach (var item in this.GetDataItemWithPills())
			{
				DataItemWithPillsHelper.AppendDataItemWithPillsRelatedMethods(item, sb, this.Instance.Model);
			}

			var modalConfirmedSB = new StringBuilder();//This string builder is for Modal Window related Code
			var modalCancelledSB = new StringBuilder();//This string builder is for Modal Window related Code

			foreach (var item in this.GetDataItemWithControlInfo())
			{
				item.AppendControlInfoRelatedMethods(sb);
				item.AppendModalConfirmedCode(modalConfirmedSB);
				item.AppendModalCancelledCode(modalCancelledSB);
			}
			if (this.ShouldGenerateModalWindow())
			{
				sb.AppendLine($"Event {Artech.Architecture.Common.Objects.GlobalEventsHelper.GetGlobalEventsQualifiedName(Instance.Model)}.K2BT_ModalConfirmed(&ModalEventProgramName, &ModalEventReturnValues)");
				sb.AppendLine("Do Case");
				sb.Append(modalConfirmedSB);
				sb.AppendLine("EndCase");
				sb.AppendLine("EndEvent");

				sb.AppendLine($"Event {Artech.Architecture.Common.Objects.GlobalEventsHelper.GetGlobalEventsQualifiedName(Instance.Model)}.K2BT_ModalCancelled(&ModalEventProgramName)");
				sb.AppendLine("Do Case");
				sb.Append(modalCancelledSB);
				sb.AppendLine("EndCase");
				sb.AppendLine("EndEvent");

				sb.AppendLine("Event K2BT_ModalWindow.OnClose");
				ModalWindowHelper.AppendCloseModalCode(sb, "K2BT_ModalWindow", "K2BT_ModalWindowComponent");
				sb.AppendLine("EndEvent");
			}
		}

		/// <summary>
		/// Variables from every form-section attributes section merged with the fixed-data
		/// variables. A missing part contributes nothing, and Union drops repeats.
		/// </summary>
		public IEnumerable<CommonVariableInFormSection> GetCommonVariablesInFormSection()
		{
			return (FormSection?.AttributesSections?.SelectMany(a => a.GetAttributes().GetVariables()) ??
					Enumerable.Empty<CommonVariableInFormSection>())
					.Union(FixedData?.GetAttributes()?.GetVariables()
							?? Enumerable.Empty<CommonVariableInFormSection>());
		}

		/// <summary>
		/// Unlike the checks in DefineVariables and FormHiddenBottomItems, this one does not look
		/// at fixed data.
		/// </summary>
		public bool ShouldGenerateContextualHelpUserControl()
		{
			if(Filter != null && Filter.HasContextualHelp ||
			   FormSection != null && FormSection.HasContextualHelp ||
			   Attributes != null && (Attributes.HasContextualHelp))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Binds the contextual help control's ListControls to &amp;ControlsList, the variable
		/// DefineVariables declares under ContextHelpControlsListPartKey.
		/// </summary>
		internal string GetContextualHelpUserControlAbstractForm()
		{
			var customTableProps = new Dictionary<string,object>();
			customTableProps["ListControls"] = "&ControlsList";
			return WebLayoutHelper.UserControl(Instance.Model, "SELDAZOContextualHelpUserControl",
															   "ContextHelp",
															   customTableProps);
		}

		/// <summary>
		/// Returns the advanced filter events only when a filter with advanced filters exists and
		/// smooth UX is on, otherwise null. Whether the row delete events also refresh follows
		/// ValueAutomaticRefresh.
		/// </summary>
		public string GenerateAdvancedFiltersEvents()
		{
			if (Filter != null)
			{
				var advancedFilters = Filter.GetAdvancedFilters();
				if (advancedFilters != null && SELDAZOGeneralSettings.Get(Instance.Model).HasSmoothUX())
				{
					var generateRefreshInvokation = this.ValueAutomaticRefresh;

					var sb = new StringBuilder();
					//+Metodo con evento de mostrar todos los filtros habilitados
					advancedFilters.GenerateShowEnabledFiltersSubroutine(sb);
					//+Evento para el addfilter
					advancedFilters.GenerateAddFilterEvent(sb);
					//+Evento para el toggle
					advancedFilters.GenerateToggleFilterSectionEvent(sb);
					//+Evento para el savedfilter
					advancedFilters.GenerateAddSavedFilterSubroutine(sb);
					//+Eventos Delete filters por fila
					advancedFilters.GenerateDeleteFilterRowEvents(generateRefreshInvokation, sb);
					advancedFilters.GenerateFilterOptionClickEvents(sb);

					return sb.ToString();
				}
			}

			return null;
		}

		public static class AutomaticRefreshValue
		{
			/// <summary>
			/// The "&lt;default&gt;" value is also what Initialize assigns to m_AutomaticRefresh.
			/// </summary>
			public const string Default = "<default>";
			public const string True = "True";
			public const string False = "False";
		}

		public static class IsMainValue
		{
			/// <summary>
			/// The "&lt;default&gt;" value is also what Initialize assigns to m_IsMain.
			/// </summary>
			public const string Default = "<default>";
			public const string True = "True";
			public const string False = "False";
		}

		public static class EntityManagerPatternInstanceNameValue
		{
			/// <summary>
			/// The "NotSet" value is also what Initialize assigns to
			/// m_EntityManagerPatternInstanceName.
			/// </summary>
			public const string NotSet = "NotSet";
		}

		public CommonAttributes GetAttributes()
		{
			return this.Attributes;
		}

		public CommonLayoutContent GetLayoutContent()
		{
			return null;
		}

		public CommonFilter GetFilters()
		{
			return this.Filter;
		}

		public CommonOrders GetOrders()
		{
			return this.Orders;
		}

		/// <summary>
		/// Creates and keeps an empty Actions element on first use. After this call Actions is no
		/// longer null, so the null checks elsewhere pass, and SaveTo writes an actions child.
		/// </summary>
		public CommonActions GetActions()
		{
			if(this.Actions == null)
			{
				this.Actions = new ActionsElement();
				this.Actions.Parent = this;
			}
			return this.Actions;
		}

		public bool GetDisplayPageCount()
		{
			return PageCount;
		}

		public UniqueType GetUnique()
		{
			return Unique;
		}

		public bool HasAutomaticRefresh()
		{
			return ValueAutomaticRefresh;
		}

		public Artech.Architecture.Common.Objects.KBModel GetModel()
		{
			return Instance.Model;
		}

		public IK2BInstance GetInstance()
		{
			return Instance;
		}

		public IGridSettings GetIGridSettings()
		{
			// Returns null when the instance does not provide grid settings.
			return ((this as IK2BInstanceElement).Instance as IGetGridSettings)?.GetGridSettings<IGridSettings>(this);
		}

		public bool GetHidePagingBarIfOnePage()
		{
			return HidePagingBarIfOnePage;
		}

		public IGridObjectTheme GetIGridObjectTheme()
		{
			return (this.Instance as IGetObjectTheme).GetObjectTheme<IGridObjectTheme>(this);
		}

		public ISettingsContext GetISettingsContext()
		{
			return RaltaVioSettings.Get(Instance.Model).Context;
		}

		public IPaginationLabelsSettings GetPaginationLabelsSettings()
		{
			return RaltaVioSettings.Get(Instance.Model).Labels;
		}

		public bool GetPersistSelectedRows()
		{
			//Do not display the switch because it is not implemented yet.
			return false;
		}

		/// <summary>
		/// Returns a new helper over this element on every call, so no helper state carries over
		/// between the many calls in this class.
		/// </summary>
		public CommonGridGenerationHelper GetGridGenerationHelper()
		{
			return new CommonGridGenerationHelper(this);
		}

		/// <summary>
		/// Delegates to Parameters without a null check.
		/// </summary>
		public string GetGridStateKey()
		{
			return Parameters.GridStateKey();
		}

		public bool GetAllowGridViewPersistence()
		{
			return this.AllowGridViewPersistence;
		}

		/// <summary>
		/// Always false; every call that passes this value to the attributes, actions or grid
		/// helper passes false.
		/// </summary>
		public bool ShouldGenerateGridWithoutBaseTable()
		{
			return false;
		}

		public string GetConditions()
		{
			return Conditions;
		}

		public Transaction GetBaseTrn()
		{
			return RelatedTransaction;
		}

		public bool ShouldUseBaseTrn()
		{
			return UseBaseTrn;
		}

		public bool GetGenerateGridSettings()
		{
			return GenerateGridSettings;
		}

		IRowDetailWebComponentContainer IGrid.RowDetailWebComponentContainer => GetAttributes();

		bool IGrid.GridContainsRowDetailWebComponent()
		{
			return this.Attributes?.ShouldGenerateRowDetailComponent() ?? false;
		}

		/// <summary>
		/// Uses the same modal window control names as the close code in the Start and OnClose
		/// events.
		/// </summary>
		public string GenerateModalWindowWebForm()
		{
			StringBuilder sb = new StringBuilder();

			ModalWindowHelper.AppendModalWindowWebForm(sb, Instance.Model, "K2BT_ModalWindow", "K2BT_ModalWindowComponent");

			return sb.ToString();
		}

		internal bool ShouldGenerateGridOverflowMenu()
		{
			return this.Attributes.ShouldGenerateGridOverflowMenu();
		}

		/// <summary>
		/// The grid metadata variable names below are fixed for this element.
		/// </summary>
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
			// Same name as the Selected variable declared for row selection in DefineVariables.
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
			return GetGridGenerationHelper().ShouldGenerateMultirow();
		}

		public Artech.Genexus.Common.Objects.DataProvider DataProviderObject => null;

		public string DataProviderItemVariableName => string.Empty;

		public IEnumerable<LanviRa.Utils.VariableDefinition> GetDataProviderParameterVariables()
		{
			return Enumerable.Empty<LanviRa.Utils.VariableDefinition>();
		}

		public LanviRa.Utils.VariableDefinition GetDataProviderItemVariableDefinition()
		{
			return null;
		}

		public void InitializeDataProviderParameters(StringBuilder sb)
		{
			//Do nothing
		}

		public IForm Form => this;

		public string ControlName => GetGridId();

		string IGrid.GridContainerControlName => GetGridGenerationHelper().GetContainerTableName();

		public bool ForEachCollection => true;

		public bool DataProviderCollection => false;

		public IStandardGridContent StandardGridContent => this.Attributes;

		public IGridElementContent LayoutContent => null;

		public IGridElementContent BusinessAnalysisView => null;

		public IFiltersComponent Filters => this.Filter;

		public bool HasSaveFilterState()
		{
			return GetIGridSettings().SaveGridState;
		}

		public IGridOrders OrdersComponent => this.Orders;

		/// <summary>
		/// Builds a new collection on each read: the filter conditions first, then the Conditions
		/// text split by ConditionsHelper.
		/// </summary>
		public IEnumerable<string> AllContextConditions
		{
			get
			{
				BaseCollection<string> collection = new BaseCollection<string>();
				if (this.Filter != null)
				{
					collection.AddRange(this.Filter.GetFilterConditions());
				}

				collection.AddRange(Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetConditionList(Conditions));

				return collection;
			}
		}
		public Artech.Genexus.Common.Objects.DataSelector FormDataSelector => this.Attributes.FormDataSelector;

		public string[] DataSelectorParameterValues => this.Attributes.DataSelectorParameterValues;

		IGridElementContent IGrid.CalendarView => null;

		Artech.Genexus.Common.CustomTypes.UniqueType IGrid.Unique => this.GetUnique();

		/// <summary>
		/// Unlike the other variable names here, this one includes the &amp; prefix.
		/// </summary>
		string IGrid.OrderByVariableName => "&OrderedBy";

		string IGrid.GetUserControlSelectedOrderByVariableName() { return "UC_OrderedBy"; }

		string IGrid.GetUserControlSelectedColumnOrderVariableName() { return "SelectedColumnOrder"; }

		string IGrid.GetGridConfigurationVariableName() { return "GridConfiguration"; }

		bool IGrid.IsGeneratingResponsive()
		{
			return Instance.IsGeneratingResponsive;
		}

		public bool HasOrders { get => this.Orders != null; }

		public bool HasOrderSelection => this.Orders.NeedsChoice;

		public bool AllowColumnSelection => this.Attributes.AllowRuntimeColumnSelection;

		public Jalnora.SELDAZO.Common.PropertyDefinitions.RuntimeColumnReorderValue GetAllowRuntimeColumnOrderCustomizationEffectiveValue()
		{
			return this.Attributes?.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() ?? Jalnora.SELDAZO.Common.PropertyDefinitions.RuntimeColumnReorderValue.DragAndDrop;
		}

		KBObject IForm.KBObject => this.Instance.ParentObject;

		bool IForm.AutomaticRefresh => this.ValueAutomaticRefresh;

		KBModel IForm.Model => this.Instance.Model;

		string IForm.GetWebPanelQualifiedName()
		{
			return ModuleHelper.GetQualifiedName(this.Instance.ParentObject, this.ObjectName);
		}

		/// <summary>
		/// Names are returned unchanged; this element does not rename variables, controls or
		/// events.
		/// </summary>
		string IGrid.GetVariableActualName(string variableId) { return variableId; }

		string IGrid.GetControlActualName(string controlId) { return controlId; }

		string IGrid.GetEventActualName(string eventId) { return eventId; }

		public void GenerateOrderExpressionForForEach(StringBuilder sb)
		{
			Orders?.GenerateOrderExpressionForForEach(sb);
		}

		public string GetGridExtensionsUCControlName()
		{
			return "ExtendedGridUC";
		}

		bool IGrid.GridContainsColumnFilters()
		{
			return this.Attributes?.GridContainsColumnFilters() ?? false;
		}

		bool IGrid.ContainsActionGroups()
		{
			return this.Actions?.GetActionGroups().Any(ag => ag.GetLayout() == "InGrid") ?? false;
		}

		bool IGrid.GridContainsAggregations()
		{
			return GetGridGenerationHelper().GridContainsAggregations(false);
		}

		bool IGrid.ContainsOverflowActionMenu()
		{
			return this.Actions?.HasOverflowGridActions() ?? false;
		}

		/// <summary>
		/// Both force-refresh hooks emit the same helper code.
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

		bool IFilterContext.NeedsAutomaticRefreshEmulation()
		{
			return false;
		}

		bool IFilterContext.ShowConditionProperties()
		{
			return true;
		}

		string ICollectionView.GetViewSwitchToolbarControlName()
		{
			return this.GetGridGenerationHelper().GetGridName().GetViewSwitchToolbarControlName();
		}

		IEnumerable<IGridElementContent> ICollectionView.GetAvailableContentViewOptions()
		{
			return (this as IGrid).GetAvailableContentViewOptions();
		}

		string ICollectionView.ViewSelectorVariableName()
		{
			return this.GetGridGenerationHelper().GetGridName().ViewSelectorVariableName();
		}

		string ICollectionView.GetContentsContainerControlName()
		{
			return "GridSecondaryViewsContainer";
		}

		bool IGrid.GridContainsPillsInColumns()
		{
			return GetGridGenerationHelper().GridContainsPillsInColumns();
		}

		/// <summary>
		/// Starts from the same defaults that LoadFrom restores before reading an element.
		/// </summary>
		public PromptElement()
		{
			Initialize();
		}

		/// <summary>
		/// Resets every value to its default and marks it as default. Only Modes and Attributes are
		/// created, with this element as their Parent; every other child becomes null. LoadFrom
		/// calls this first, so children missing from the source element stay null.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Name = "<default>";
			m_IsNameDefault = true;
			m_Description = "";
			m_IsDescriptionDefault = true;
			m_Caption = "";
			m_IsCaptionDefault = true;
			m_LayoutObject = null;
			m_LayoutObjectReference = null;
			m_IsLayoutObjectDefault = true;
			m_ResponsiveLayoutObject = null;
			m_ResponsiveLayoutObjectReference = null;
			m_IsResponsiveLayoutObjectDefault = true;
			m_AutomaticRefresh = "<default>";
			m_IsAutomaticRefreshDefault = true;
			m_Conditions = "";
			m_IsConditionsDefault = true;
			m_GenerateGridSettings = false;
			m_IsGenerateGridSettingsDefault = true;
			m_PageCount = false;
			m_IsPageCountDefault = true;
			m_HidePagingBarIfOnePage = false;
			m_IsHidePagingBarIfOnePageDefault = true;
			m_UseBaseTrn = false;
			m_IsUseBaseTrnDefault = true;
			m_UseDefaultDataselectorIfAvailable = true;
			m_IsUseDefaultDataselectorIfAvailableDefault = true;
			m_IsMain = "<default>";
			m_IsIsMainDefault = true;
			m_EntityManagerPatternInstanceName = "NotSet";
			m_IsEntityManagerPatternInstanceNameDefault = true;
			m_NoResultsLabel = "";
			m_IsNoResultsLabelDefault = true;
			m_AllowGridViewPersistence = false;
			m_IsAllowGridViewPersistenceDefault = true;
			m_Modes = new ModesElement();
			m_Modes.Parent = this;
			m_Parameters = null;
			m_FixedData = null;
			m_Attributes = new AttributesElement();
			m_Attributes.Parent = this;
			m_Filter = null;
			m_Orders = null;
			m_Actions = null;
			m_Variables = null;
			m_Rules = null;
			m_Events = null;
			m_FormSection = null;
			m_DataSelector = null;
		}

		public RaltaVioInstance Instance
		{
			// Fails when Parent is null, because the cast gives null and .Instance is then
			// dereferenced; the IK2BInstanceElement form below returns null instead.
			get { return ((IRaltaVioInstanceElement)Parent).Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get { return ((IK2BInstanceElement)Parent)?.Instance; }
		}

		public TData GetInstance<TData>() where TData : class
		{
			// Throws InvalidCastException when the instance is not a TData.
			return (TData)(object)Instance;
		}

		public TransactionElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		public string Name
		{
			get { return m_Name; }
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
			}
		}

		public string Description
		{
			get { return m_Description; }
			set
			{
				m_Description = value;
				m_IsDescriptionDefault = false;
			}
		}

		public string Caption
		{
			get { return m_Caption; }
			set
			{
				m_Caption = value;
				m_IsCaptionDefault = false;
			}
		}

		/// <summary>
		/// On first read, resolves the stored reference against the instance model and keeps the
		/// result. The setter stores both the object and a new reference, or clears both for null.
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
		/// Null when no layout object resolves.
		/// </summary>
		public string LayoutObjectName
		{
			get { return LayoutObject != null ? LayoutObject.Name : null; }
		}

		/// <summary>
		/// Lazily resolved from its reference like LayoutObject.
		/// </summary>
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

		public string ResponsiveLayoutObjectName
		{
			get { return ResponsiveLayoutObject != null ? ResponsiveLayoutObject.Name : null; }
		}

		public string AutomaticRefresh
		{
			get { return m_AutomaticRefresh; }
			set
			{
				m_AutomaticRefresh = value;
				m_IsAutomaticRefreshDefault = false;
			}
		}

		public string Conditions
		{
			get { return m_Conditions; }
			set
			{
				m_Conditions = value;
				m_IsConditionsDefault = false;
			}
		}

		public bool GenerateGridSettings
		{
			get { return m_GenerateGridSettings; }
			set
			{
				m_GenerateGridSettings = value;
				m_IsGenerateGridSettingsDefault = false;
			}
		}

		public bool PageCount
		{
			get { return m_PageCount; }
			set
			{
				m_PageCount = value;
				m_IsPageCountDefault = false;
			}
		}

		public bool HidePagingBarIfOnePage
		{
			get { return m_HidePagingBarIfOnePage; }
			set
			{
				m_HidePagingBarIfOnePage = value;
				m_IsHidePagingBarIfOnePageDefault = false;
			}
		}

		public bool UseBaseTrn
		{
			get { return m_UseBaseTrn; }
			set
			{
				m_UseBaseTrn = value;
				m_IsUseBaseTrnDefault = false;
			}
		}

		public bool UseDefaultDataselectorIfAvailable
		{
			get { return m_UseDefaultDataselectorIfAvailable; }
			set
			{
				m_UseDefaultDataselectorIfAvailable = value;
				m_IsUseDefaultDataselectorIfAvailableDefault = false;
			}
		}

		public string IsMain
		{
			get { return m_IsMain; }
			set
			{
				m_IsMain = value;
				m_IsIsMainDefault = false;
			}
		}

		public string EntityManagerPatternInstanceName
		{
			get { return m_EntityManagerPatternInstanceName; }
			set
			{
				m_EntityManagerPatternInstanceName = value;
				m_IsEntityManagerPatternInstanceNameDefault = false;
			}
		}

		public string NoResultsLabel
		{
			get { return m_NoResultsLabel; }
			set
			{
				m_NoResultsLabel = value;
				m_IsNoResultsLabelDefault = false;
			}
		}

		public bool AllowGridViewPersistence
		{
			get { return m_AllowGridViewPersistence; }
			set
			{
				m_AllowGridViewPersistence = value;
				m_IsAllowGridViewPersistenceDefault = false;
			}
		}

		/// <summary>
		/// Rejects null and sets this element as the new value's Parent. Attributes behaves the
		/// same; the other child setters accept null.
		/// </summary>
		public ModesElement Modes
		{
			get { return m_Modes; }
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

		/// <summary>
		/// Optional child; a non-null value gets this element as Parent.
		/// </summary>
		public InOutParametersElement Parameters
		{
			get { return m_Parameters; }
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
			get { return m_FixedData; }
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
			get { return m_Attributes; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Attributes = value;
				m_Attributes.Parent = this;
			}
		}

		public FilterElement Filter
		{
			get { return m_Filter; }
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
			get { return m_Orders; }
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
			get { return m_Actions; }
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
			get { return m_Variables; }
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
			get { return m_Rules; }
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
			get { return m_Events; }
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
			get { return m_FormSection; }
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
			get { return m_DataSelector; }
			set
			{
				m_DataSelector = value;
				if (m_DataSelector != null)
				{
					m_DataSelector.Parent = this;
				}
			}
		}

		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		/// <summary>
		/// Loads only from an element of type "Prompt". Initialize resets everything first, then
		/// each value and its default flag are read from the element attributes. Known children are
		/// loaded into new objects and assigned through the setters, which sets their Parent.
		/// Unknown child names are ignored, and OnLoadedFrom reads the extra properties last.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			if (element.Type != "Prompt")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Prompt"));
			}

			Initialize();
			m_ElementName = element.Name;

			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			m_Description = element.Attributes.GetPropertyValue<string>("description");
			m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");
			m_Caption = element.Attributes.GetPropertyValue<string>("caption");
			m_IsCaptionDefault = element.Attributes.IsPropertyDefault("caption");
			m_LayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
			m_IsLayoutObjectDefault = element.Attributes.IsPropertyDefault("LayoutObject");
			m_ResponsiveLayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference");
			m_IsResponsiveLayoutObjectDefault = element.Attributes.IsPropertyDefault("ResponsiveLayoutObject");
			m_AutomaticRefresh = element.Attributes.GetPropertyValue<string>("automaticRefresh");
			m_IsAutomaticRefreshDefault = element.Attributes.IsPropertyDefault("automaticRefresh");
			m_Conditions = element.Attributes.GetPropertyValue<string>("conditions");
			m_IsConditionsDefault = element.Attributes.IsPropertyDefault("conditions");
			m_GenerateGridSettings = element.Attributes.GetPropertyValue<bool>("generateGridSettings");
			m_IsGenerateGridSettingsDefault = element.Attributes.IsPropertyDefault("generateGridSettings");
			m_PageCount = element.Attributes.GetPropertyValue<bool>("pageCount");
			m_IsPageCountDefault = element.Attributes.IsPropertyDefault("pageCount");
			m_HidePagingBarIfOnePage = element.Attributes.GetPropertyValue<bool>("hidePagingBarIfOnePage");
			m_IsHidePagingBarIfOnePageDefault = element.Attributes.IsPropertyDefault("hidePagingBarIfOnePage");
			m_UseBaseTrn = element.Attributes.GetPropertyValue<bool>("useBaseTrn");
			m_IsUseBaseTrnDefault = element.Attributes.IsPropertyDefault("useBaseTrn");
			m_UseDefaultDataselectorIfAvailable = element.Attributes.GetPropertyValue<bool>("UseDefaultDataselectorIfAvailable");
			m_IsUseDefaultDataselectorIfAvailableDefault = element.Attributes.IsPropertyDefault("UseDefaultDataselectorIfAvailable");
			m_IsMain = element.Attributes.GetPropertyValue<string>("isMain");
			m_IsIsMainDefault = element.Attributes.IsPropertyDefault("isMain");
			m_EntityManagerPatternInstanceName = element.Attributes.GetPropertyValue<string>("entityManagerPatternInstanceName");
			m_IsEntityManagerPatternInstanceNameDefault = element.Attributes.IsPropertyDefault("entityManagerPatternInstanceName");
			m_NoResultsLabel = element.Attributes.GetPropertyValue<string>("noResultsLabel");
			m_IsNoResultsLabelDefault = element.Attributes.IsPropertyDefault("noResultsLabel");
			m_AllowGridViewPersistence = element.Attributes.GetPropertyValue<bool>("allowGridViewPersistence");
			m_IsAllowGridViewPersistenceDefault = element.Attributes.IsPropertyDefault("allowGridViewPersistence");

			// A repeated child name loads again and replaces the earlier object.
			foreach (PatternInstanceElement child in element.Children)
			{
				switch (child.Name)
				{
					case "modes":
						ModesElement modes = new ModesElement();
						modes.LoadFrom(child);
						Modes = modes;
						break;
					case "parameters":
						InOutParametersElement parameters = new InOutParametersElement();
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
				}
			}

			OnLoadedFrom(element);
		}

		/// <summary>
		/// Reads the unique setting, master page, record-count textblock flag and caption, none of
		/// which SaveTo writes.
		/// </summary>
		private void OnLoadedFrom(PatternInstanceElement element)
		{
			Unique = GarmeLin.SELDAZO.Common.ExtendProperties.UniqueProperty.Instance.GetValue(element.Attributes);
			m_MasterPageObject = element.Attributes.GetPropertyValue<WebPanelReference>("MasterPageObject");
			GenerateRecordCountTextblock = GarmeLin.SELDAZO.Common.PropertyDefinitions.GenerateRecordCountTextblockProperty.Instance.GetValue(element.Attributes);
			RecordCountCaption = GarmeLin.SELDAZO.Common.PropertyDefinitions.RecordCountCaptionProperty.Instance.GetValue(element.Attributes);
		}

		/// <summary>
		/// Writes only to a "Prompt" element. The element is re-initialized, then values are
		/// written with the serializing flag set; the flag is reset at the end. Modes and
		/// attributes go into children fetched by name, and every other present child is added as a
		/// new element. Each child's SaveTo fills its own element.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			if (element.Type != "Prompt")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Prompt"));
			}

			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			// Each value is written only when it is not default and not null, so default values
			// are left unset on the element.
			SaveAttribute(element, "name", m_Name, m_IsNameDefault);
			SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
			SaveAttribute(element, "caption", m_Caption, m_IsCaptionDefault);
			SaveAttribute(element, "LayoutObjectReference", m_LayoutObjectReference, m_IsLayoutObjectDefault);
			SaveAttribute(element, "ResponsiveLayoutObjectReference", m_ResponsiveLayoutObjectReference, m_IsResponsiveLayoutObjectDefault);
			SaveAttribute(element, "automaticRefresh", m_AutomaticRefresh, m_IsAutomaticRefreshDefault);
			SaveAttribute(element, "conditions", m_Conditions, m_IsConditionsDefault);
			SaveAttribute(element, "generateGridSettings", m_GenerateGridSettings, m_IsGenerateGridSettingsDefault);
			SaveAttribute(element, "pageCount", m_PageCount, m_IsPageCountDefault);
			SaveAttribute(element, "hidePagingBarIfOnePage", m_HidePagingBarIfOnePage, m_IsHidePagingBarIfOnePageDefault);
			SaveAttribute(element, "useBaseTrn", m_UseBaseTrn, m_IsUseBaseTrnDefault);
			SaveAttribute(element, "UseDefaultDataselectorIfAvailable", m_UseDefaultDataselectorIfAvailable, m_IsUseDefaultDataselectorIfAvailableDefault);
			SaveAttribute(element, "isMain", m_IsMain, m_IsIsMainDefault);
			SaveAttribute(element, "entityManagerPatternInstanceName", m_EntityManagerPatternInstanceName, m_IsEntityManagerPatternInstanceNameDefault);
			SaveAttribute(element, "noResultsLabel", m_NoResultsLabel, m_IsNoResultsLabelDefault);
			SaveAttribute(element, "allowGridViewPersistence", m_AllowGridViewPersistence, m_IsAllowGridViewPersistenceDefault);

			if (m_Modes != null)
			{
				PatternInstanceElement modesElement = element.Children["modes"];
				m_Modes.SaveTo(modesElement);
			}

			if (m_Parameters != null)
			{
				PatternInstanceElement parametersElement = element.Children.AddNewElement("parameters");
				m_Parameters.SaveTo(parametersElement);
			}

			if (m_FixedData != null)
			{
				PatternInstanceElement fixedDataElement = element.Children.AddNewElement("fixedData");
				m_FixedData.SaveTo(fixedDataElement);
			}

			if (m_Attributes != null)
			{
				PatternInstanceElement attributesElement = element.Children["attributes"];
				m_Attributes.SaveTo(attributesElement);
			}

			if (m_Filter != null)
			{
				PatternInstanceElement filterElement = element.Children.AddNewElement("filter");
				m_Filter.SaveTo(filterElement);
			}

			if (m_Orders != null)
			{
				PatternInstanceElement ordersElement = element.Children.AddNewElement("orders");
				m_Orders.SaveTo(ordersElement);
			}

			if (m_Actions != null)
			{
				PatternInstanceElement actionsElement = element.Children.AddNewElement("actions");
				m_Actions.SaveTo(actionsElement);
			}

			if (m_Variables != null)
			{
				PatternInstanceElement variablesElement = element.Children.AddNewElement("variables");
				m_Variables.SaveTo(variablesElement);
			}

			if (m_Rules != null)
			{
				PatternInstanceElement rulesElement = element.Children.AddNewElement("rules");
				m_Rules.SaveTo(rulesElement);
			}

			if (m_Events != null)
			{
				PatternInstanceElement eventsElement = element.Children.AddNewElement("events");
				m_Events.SaveTo(eventsElement);
			}

			if (m_FormSection != null)
			{
				PatternInstanceElement formSectionElement = element.Children.AddNewElement("formSection");
				m_FormSection.SaveTo(formSectionElement);
			}

			if (m_DataSelector != null)
			{
				PatternInstanceElement dataSelectorElement = element.Children.AddNewElement("dataSelector");
				m_DataSelector.SaveTo(dataSelectorElement);
			}

			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// The silent setter is used for every value; null or default values are skipped.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Copies every value through the public setters, so each default flag on the clone is
		/// cleared. Modes and Attributes are always cloned because they are never null, and each
		/// optional child only when present. The setters make the clone the Parent of every cloned
		/// child.
		/// </summary>
		public PromptElement Clone()
		{
			PromptElement clone = new PromptElement();
			clone.Name = Name;
			clone.Description = Description;
			clone.Caption = Caption;
			clone.LayoutObject = LayoutObject;
			clone.ResponsiveLayoutObject = ResponsiveLayoutObject;
			clone.AutomaticRefresh = AutomaticRefresh;
			clone.Conditions = Conditions;
			clone.GenerateGridSettings = GenerateGridSettings;
			clone.PageCount = PageCount;
			clone.HidePagingBarIfOnePage = HidePagingBarIfOnePage;
			clone.UseBaseTrn = UseBaseTrn;
			clone.UseDefaultDataselectorIfAvailable = UseDefaultDataselectorIfAvailable;
			clone.IsMain = IsMain;
			clone.EntityManagerPatternInstanceName = EntityManagerPatternInstanceName;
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
			clone.Attributes = Attributes.Clone();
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

			return clone;
		}

		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Walks a path one segment at a time. The first segment is removed from the caller's list
		/// and parsed into a child name and index, and the rest is passed to that child. Example:
		/// ["filter", X] returns Filter.GetElement([X]). An empty path returns this, a missing
		/// child returns null, and an unknown name throws PatternInstanceException.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}

			string childName;
			int childIndex;
			RaltaVioInstance.ParseChildPath(path[0], out childName, out childIndex);
			path.RemoveAt(0);

			switch (childName)
			{
				case "modes":
					return Modes != null ? Modes.GetElement(path) : null;
				case "parameters":
					return Parameters != null ? Parameters.GetElement(path) : null;
				case "fixedData":
					return FixedData != null ? FixedData.GetElement(path) : null;
				case "attributes":
					return Attributes != null ? Attributes.GetElement(path) : null;
				case "filter":
					return Filter != null ? Filter.GetElement(path) : null;
				case "orders":
					return Orders != null ? Orders.GetElement(path) : null;
				case "actions":
					return Actions != null ? Actions.GetElement(path) : null;
				case "variables":
					return Variables != null ? Variables.GetElement(path) : null;
				case "rules":
					return Rules != null ? Rules.GetElement(path) : null;
				case "events":
					return Events != null ? Events.GetElement(path) : null;
				case "formSection":
					return FormSection != null ? FormSection.GetElement(path) : null;
				case "dataSelector":
					return DataSelector != null ? DataSelector.GetElement(path) : null;
				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
			}
		}

		public override string ToString()
		{
			// Example: Description "Customers" gives Prompt (Customers).
			return string.Format(CultureInfo.CurrentCulture, "Prompt ({0})", Description);
		}
	}
}
