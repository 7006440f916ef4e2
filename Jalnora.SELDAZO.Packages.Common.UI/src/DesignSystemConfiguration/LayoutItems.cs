/*
 * Builds a fixed set of seventeen typed layout item definitions and offers them as a list and by
 * name. Each definition ties a public name to a settings source and a string key. Initialize must
 * run first: it creates every definition, reading the GarroTixSettings singleton and its
 * StandardActions and Grid objects at that moment. The remaining sources are the
 * K2BGeneralSettings type or, for overflowPosition, its instance. Members then gathers the fields
 * into a new list on each read, and GetDefinition searches that list.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Common.Resolvers;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfiguration
{
    public class LayoutItems
    {    
        /// <summary>
        /// Every field is null until Initialize assigns it, and the generic argument fixes the
        /// value type each item carries: string, bool, DescriptionLayoutValue,
        /// GridActionsVisibility or OverflowMenuPositionEnum.
        /// </summary>
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<string> insertPosition;
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<string> updatePosition;
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<string> actionsInGridPosition;
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<bool> displayActionEnabled;
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<bool> reportEnabled;
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<bool> exportEnabled;
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<string> exportPosition;
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<DescriptionLayoutValue> fieldLabelPosition;
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<DescriptionLayoutValue> filterLabelPosition;
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<Boolean> showGenericFilter;
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<Boolean> columnSelectionEnabled;
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<string> rowsPerPage;
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<GridActionsVisibility> actionsInGridVisibility;
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<Boolean> showRecordCount;
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<Boolean> showPageCount;
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<Boolean> showPanelTitle;
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<Jalnora.SELDAZO.Common.Entities.OverflowMenuPositionEnum> overflowPosition;

        /// <summary>
        /// Replaces all seventeen fields with new definitions, and calling it again rebuilds them
        /// from whatever GarroTixSettings.Instance holds at that time. The first constructor
        /// argument of each definition matches the field's own name.
        /// </summary>
        public void Initialize()
        {
            insertPosition = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<string>("insertPosition",
                   GarroTixSettings.Instance.StandardActions.Insert,
                   "Layout");

            updatePosition = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<string>("updatePosition",
                    GarroTixSettings.Instance.StandardActions.Update,
                    "Layout");

            actionsInGridPosition = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<string>("actionsInGridPosition",
                   GarroTixSettings.Instance.Grid.WorkWithGrid,
                "ActionsLayout");

            displayActionEnabled = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<bool>("displayActionEnabled",
                   GarroTixSettings.Instance.StandardActions.Display,
                "DefaultMode");

            reportEnabled = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<bool>("reportEnabled",
                   GarroTixSettings.Instance.StandardActions.Report,
                "DefaultMode");

            // exportEnabled and exportPosition share the Export action as source and differ only
            // in key, DefaultMode versus Layout, so the same action feeds both a bool item and a
            // string item.
            exportEnabled = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<bool>("exportEnabled",
                   GarroTixSettings.Instance.StandardActions.Export,
                "DefaultMode");

            exportPosition = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<string>("exportPosition",
                   GarroTixSettings.Instance.StandardActions.Export,
                "Layout");

            // From here most sources are passed as a Type rather than an object, apart from the
            // Grid settings objects and the overflowPosition item.
            fieldLabelPosition = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<DescriptionLayoutValue>("fieldLabelPosition",
                    typeof(K2BGeneralSettings),
                    "TransactionDescriptionLayout");

            filterLabelPosition = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<DescriptionLayoutValue>("filterLabelPosition",
                    typeof(K2BGeneralSettings),
                    "FilterDescriptionLayout");

            showGenericFilter = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<bool>("showGenericFilter",
                typeof(K2BGeneralSettings),
                "IncludeGenericFilter");

            columnSelectionEnabled = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<bool>("columnSelectionEnabled",
                 GarroTixSettings.Instance.Grid,
                 "AllowRuntimeColumnSelection");

            rowsPerPage = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<string>("rowsPerPage",
                GarroTixSettings.Instance.Grid,
                "PageDefaultOptions");

            actionsInGridVisibility = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<GridActionsVisibility>("actionsInGridVisibility",
                    typeof(K2BGeneralSettings),
                    "GridActionsVisibility");

            showRecordCount = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<bool>("showRecordCount",
                typeof(K2BGeneralSettings),
                "GenerateRecordCountTextblock");

            showPageCount = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<bool>("showPageCount",
                GarroTixSettings.Instance.Grid.WorkWithGrid,
                "DisplayPageCount");

            showPanelTitle = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<bool>("showPanelTitle",
                typeof(K2BGeneralSettings),
                "GeneratePanelTitles");

            // This is the only item that uses K2BGeneralSettings.Instance rather than
            // typeof(K2BGeneralSettings) as its source.
            overflowPosition = new LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition<Jalnora.SELDAZO.Common.Entities.OverflowMenuPositionEnum>("overflowPosition",
                Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.Instance,
                "OverflowMenuPosition");
        }


        /// <summary>
        /// Each read allocates a new list holding the fields in declaration order, so changing the
        /// returned list does not affect this object. Before Initialize, the list contains
        /// seventeen null entries.
        /// </summary>
        public List<LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition> Members
        {
            get { return new List<LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition>() { insertPosition, updatePosition, actionsInGridPosition, displayActionEnabled, reportEnabled, exportEnabled, exportPosition, fieldLabelPosition, filterLabelPosition, showGenericFilter, columnSelectionEnabled, rowsPerPage, actionsInGridVisibility, showRecordCount, showPageCount, showPanelTitle, overflowPosition }; }
        }

        /// <summary>
        /// Returns the first member whose Name equals name, or null when none does; for example,
        /// "rowsPerPage" yields the rowsPerPage item, and an unknown name yields null. Every call
        /// scans a freshly built list of up to seventeen entries. Calling it before Initialize
        /// fails, because the lambda reads Name on null entries.
        /// </summary>
        public LanviRa.Utils.DesignSystemCfg.LayoutItemDefinition GetDefinition(string name)
        {
            return Members.Find(x => x.Name == name);
        }
    }
}
