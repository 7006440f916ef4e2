// The element that owns a grid (a work with's list, a prompt): what the
// grid generation helper (CommonGridGenerationHelper) and the grid's attributes (CommonAttributes) read from it;
// the patterns' WorkWith, SubWorkWith and Prompt elements implement it.
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public interface IGridObjectElement : IGrid
    {
        IReportGenerator ReportGenerator { get; }
        IK2BInstance GetInstance();
        KBModel GetModel();
        ISettingsContext GetISettingsContext();
        IGridSettings GetIGridSettings();
        IGridObjectTheme GetIGridObjectTheme();
        IPaginationLabelsSettings GetPaginationLabelsSettings();

        CommonAttributes GetAttributes();
        CommonActions GetActions();
        CommonFilter GetFilters();
        CommonOrders GetOrders();
        CommonLayoutContent GetLayoutContent();

        string GetConditions();
        string GetNoResultsLabel();
        string GetGridStateKey();
        string GetCurrentGridViewHasPagingCondition();
        string RecordCountCaption { get; }
        bool GenerateRecordCountTextblock { get; }
        bool GetDisplayPageCount();
        bool GetHidePagingBarIfOnePage();
        bool GetHasNoPagingGridView();
        bool GetGenerateGridSettings();
        bool GetAllowGridViewPersistence();
        bool GetPersistSelectedRows();
        bool HasAutomaticRefresh();
        bool ShouldGenerateGridWithoutBaseTable();

        void ItemsLoadCode(StringBuilder sb);
        void GridRefreshCode(StringBuilder sb);
        void PopOverGridLoadCode(StringBuilder sb);
        void PopOverGridRefreshCode(StringBuilder sb);
    }
}
