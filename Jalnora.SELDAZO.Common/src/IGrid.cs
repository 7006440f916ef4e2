/*
 * Declares the grid contract that generators work against, merged with the contracts for
 * standard-action security, filter context and collection view. It exposes the hosting form and
 * control names, and the alternative grid views: standard content, layout, business analysis and
 * calendar. It also gives the data source (data selector, base transaction, For Each or Data
 * Provider collection), ordering and column customization options, CSV import details, and
 * resolvers for the names of generated variables, controls and events. Code-producing members
 * write into a StringBuilder supplied by the caller. The Define methods add variable definitions
 * to a list the caller owns.
 */
using System.Collections.Generic;
using System.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Report;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.Common
{
    public interface IGrid: IStandardActionsSecurity, IFilterContext, ICollectionView
    {
        IForm Form { get; }

        /// <summary>
        /// Gets the name of the user control used to extend the functionalities of the grid.
        /// </summary>
        string GetGridExtensionsUCControlName();

        string ControlName { get; }
        string GridContainerControlName { get; }

        IStandardGridContent StandardGridContent { get; }
        IGridElementContent LayoutContent { get; }
        IGridElementContent BusinessAnalysisView { get; }
        IGridElementContent CalendarView { get; }
        IGridOrders OrdersComponent { get; }

        string Conditions { get; }
        bool ContainsActionGroups();


        /// <summary>
        /// Picks a report helper for one export action, taken from the ReportTypes enum of the
        /// Report namespace.
        /// </summary>
        IBaseReportHelper GetReportHelper(Jalnora.SELDAZO.Common.Report.ReportTypes exportAction);

        DataSelector FormDataSelector { get; }
        string[] DataSelectorParameterValues { get; }

        bool ShouldUseBaseTrn();
        Transaction GetBaseTrn();

        UniqueType Unique { get; }

        IEnumerable<string> GetParameters();
        IEnumerable<VariableDefinition> VariablesForGrid();

        /// <summary>
        /// These methods add to the list passed in rather than returning a new one, so a caller can
        /// gather the definitions from several Define calls into a single list.
        /// </summary>
        void DefineGridViewVariables(List<VariableDefinition> variableDefinitions);
        void DefineOrderVariables(List<VariableDefinition> variableDefinitions);
        string OrderByVariableName { get; }

        /// <summary>
        /// Unlike the two Define methods above, this one also receives the KBModel.
        /// </summary>
        void DefineParameters(List<VariableDefinition> variableDefinitions, KBModel model);

        /// <summary>
        /// Each of these maps an id to the name actually emitted for that variable, control or
        /// event.
        /// </summary>
        string GetVariableActualName(string variableId);
        string GetControlActualName(string controlId);
        string GetEventActualName(string eventId);
        string GetGridMetadataVariableName();
        string GetGridMetadataColumnVariableName();
        string GetMultiRowItemSelectedVariableName();
        string GetGridMetadataActionGroupVariableName();
        string GetMetadataColumnGroupVariableName();

        bool ShouldIncludeRowSelection();

        /// <summary>
        /// Two separate flags describe how the grid gets its data; the DataProvider members that
        /// follow go with the second one.
        /// </summary>
        bool ForEachCollection { get; }
        bool DataProviderCollection { get; }
        DataProvider DataProviderObject { get; }
        string DataProviderItemVariableName { get; }
        VariableDefinition GetDataProviderItemVariableDefinition();
        IEnumerable<VariableDefinition> GetDataProviderParameterVariables();

        void InitializeDataProviderParameters(StringBuilder sb);

        bool HasOrders { get; }
        bool HasOrderSelection { get; }
        /// <summary>
        /// Writes the order expression for a For Each into the supplied StringBuilder and returns
        /// nothing.
        /// </summary>
        void GenerateOrderExpressionForForEach(StringBuilder sb);
        bool ShouldGenerateOrderByUserControl();
        bool GridContainsColumnFilters();
        bool GridContainsAggregations();
        bool GridContainsPillsInColumns();

        ImportErrorManagementPolicyOptions ImportErrorManagementPolicy { get; }

        ImportFromCsvInfo ImportFromCsvInfo { get; }

        bool AllowColumnSelection { get; }

        RuntimeColumnReorderValue GetAllowRuntimeColumnOrderCustomizationEffectiveValue();

        string GetUserControlSelectedOrderByVariableName();

        bool ContainsOverflowActionMenu();

        string GetUserControlSelectedColumnOrderVariableName();
        string GetGridConfigurationVariableName();
        
        bool IsGeneratingResponsive();
        bool GridContainsRowDetailWebComponent();
        IRowDetailWebComponentContainer RowDetailWebComponentContainer { get; }
    }
}
