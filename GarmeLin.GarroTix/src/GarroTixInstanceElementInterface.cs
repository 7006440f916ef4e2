using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Resources;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Item;
using Artech.Packages;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// An instance element of the pattern, with access to its owning instance.
	/// </summary>
	public interface IGarroTixInstanceElement : IK2BInstanceElement
	{
		GarroTixInstance Instance { get; }

		/// <summary>
		/// Returns the pattern instance element parent/owner, considering the parent structure defined in the pattern specification
		/// </summary>
		IGarroTixInstanceElement Parent { get; }

		/// <summary>
		/// Returns a semi-fresh (BeforeRun) copy of the element. Note that it is semi-fresh because the Settings won't return the current settings but the original
		/// settings (as they have been defined for this element).
		/// </summary>
		/// <returns>The newly cloned element.</returns>
		IGarroTixInstanceElement Clone();
	}

	/// <summary>
	/// The same shape for settings elements; Parent and Clone stay within the settings tree.
	/// </summary>
	public interface IGarroTixSettingsElement
	{
		GarroTixSettings Settings { get; }

		/// <summary>
		/// Returns the pattern instance element parent/owner, considering the parent structure defined in the pattern specification
		/// </summary>
		IGarroTixSettingsElement Parent { get; }

		/// <summary>
		/// Returns a semi-fresh (BeforeRun) copy of the element. Note that it is semi-fresh because the Settings won't return the current settings but the original
		/// settings (as they have been defined for this element).
		/// </summary>
		/// <returns>The newly cloned element.</returns>
		IGarroTixSettingsElement Clone();
	}

/// <summary>
/// Gives an element its related transaction and the names used for its security checks and user
/// activities.
/// </summary>
public interface IGetRelatedTransactionElement : GarmeLin.GarroTix.IGetSettingsThemeElement
	{
		/// <summary>
		/// Gets the object related Transaction.
		/// </summary>
		/// <value>
		/// The transaction.
		/// </value>
		Artech.Genexus.Common.Objects.Transaction RelatedTransaction { get; }

		GarmeLin.GarroTix.Helpers.IReferencedTransaction RelatedTransactionElement { get; }

		string RelatedTransactionName { get; }
		string EntitySecurityName { get; }

		string UserActivityInsert { get; }
		string UserActivityUpdate { get; }
		string UserActivityDelete { get; }
		string UserActivityDisplay { get; }
		string UserActivityList { get; }

		bool GenerateAnyNoStandardActionsSecurity { get; }
	}

	/// <summary>
	/// Adds the helpers that build parameter and argument lists for the element's related
	/// transaction.
	/// </summary>
	public interface IGetParmArgHelper : IGetRelatedTransactionElement
	{
		GarmeLin.SELDAZO.Common.Helpers.Arg_Par.BaseParameters ParametersHelper { get; }
		Jalnora.SELDAZO.Common.BaseArguments ArgumentsHelper { get; }
	}

	/// <summary>
	/// Shared members of the pattern's generated components: naming, parameters, actions,
	/// variables, form section, events and rules.
	/// </summary>
	public interface IK2BESComponent : IGetParmArgHelper, IGarroTixInstanceElement
	{
		string Name { get; }
		string Description { get; }
		ParametersElement Parameters { get; }
		ActionsElement Actions { get; set; }
		VariablesDefinitionElement Variables { get; }
		FormSectionElement FormSection { get; set; }

		EntityManagerElement EntityManagerElement { get; }
		EventsElement Events { get; }
		RulesElement Rules { get; }
		/// <summary>
		/// Path of the element inside the pattern instance parts, as used when code is generated
		/// for it.
		/// </summary>
		string InternalPatternInstancePartPath { get; }

		IBaseCollection<IBaseItem> IItems { get; }

		string RulesCode();
	}

	/// <summary>
	/// A grid component, including its modes, orders, filter, data selector and export or report
	/// generation.
	/// </summary>
	public interface IGridElement : IK2BESComponent, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator
	{
		ModesElement Modes { get; }
		OrdersElement Orders { get; set; }
		FilterElement Filter { get; set; }
		DataSelectorElement DataSelector { get; }
		BusinessAnalysisViewElement BusinessAnalysisViewElement { get; }
		string GeneratedExportObjectName { get; }
		string GeneratedExportToCsvObjectName { get; }
		string GeneratedReportObjectName { get; }
		string GeneratedQualifiedReportName { get; }
		string GeneratedQualifiedExportName { get; }
		string GeneratedQualifiedExportToCsvName { get; }
		/// <summary>
		/// AutomaticRefresh is the stored text of the setting, and ValueAutomaticRefresh is its
		/// boolean meaning.
		/// </summary>
		string AutomaticRefresh { get; }
		bool ValueAutomaticRefresh { get; }
		bool GenerateGridSettings { get; }
		FixedDataElement RelatedFixedData { get; }
		string NoResultsLabel { get; }
		ExportGenerators ExportGenerators { get; }

		ExportToExcel GetExportToExcel();
		ReportObject GetReportHelper();
		string GeneratedGridSdtName { get; }
		AttributesElement Attributes { get; }
		/// <summary>
		/// Hides the inherited LayoutContentElement member and gives it this stronger return type.
		/// </summary>
		new LayoutContentElement LayoutContentElement { get;}
		CalendarViewElement CalendarViewElement { get; }
		bool UseDefaultDataselectorIfAvailable { get; }
		string EditMode { get; }
		bool HasMasterDetailMoreInformationAction { get; }
		bool PersistSelectedRows { get; }
		bool PageCount { get; }
		bool HidePagingBarIfOnePage { get; }
		CommonGridGenerationHelper GetGridGenerationHelper();
		DataSelector GetDataSelectorForGridWebForm();
		string[] GetDataSelectorParameters();
		/// <summary>
		/// True when the grid has to be generated without a base table.
		/// </summary>
		bool ShouldGenerateGridWithoutBaseTable();
	}

	/// <summary>
	/// A tabular component showing one record's attributes, with display and edit modes and its
	/// activity log settings.
	/// </summary>
	public interface ITabularElement : IK2BESComponent, IGetParmArgHelper, IGetParameters, IStandardActionsSecurity
	{
		string GetCode();
		TabularModesElement Modes { get; }
		string ContentInDisplayMode { get; }
		string ContentInEditModes { get; }
		WebPanel ContentWebComponent { get; }

		AttributesInFormSectionElement Attributes { get; }

		ActivityLogValue ActivityLogValue { get; }
		ActivityLogDefaultItems ActivityLogDefaultItems { get; }

		ActivityLogItemsCollection ActivityLogItemsCollection { get; }

		string ActivityLogClass { get; }

		bool HasConditionalAction();

		/// <summary>
		/// Returns the layout object used to generate this tabular element.
		/// </summary>
		LayoutObject GetLayoutObject();
	}
}
