/*
 * Gathers layout options into typed definitions, each built from a name, one of four settings
 * objects (or a part of one) and a key string, some with an array of further definitions attached.
 * Members exposes the top-level definitions as a list built once on first read. GetDefinition
 * looks a definition up by name in that list, and AnyChangedOfType flattens each member's Items to
 * report whether any changed entry matches a given type. Both lists are cached, so replacing a
 * public field after its first read leaves the old object in the lists.
 */
using System;
using System.Collections.Generic;
using GarmeLin.GarroTix;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils.DesignSystemCfg;
using System.Linq;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common;
using GarmeLin.RaltaVio;

namespace LanviRa.KBUtilities.DesignSystemConfiguration
{
	public class LayoutItems
	{
		/// <summary>
		/// Each public field holds one top-level definition and is also an entry of Members, 17 in
		/// all, so a new field needs adding to the Members initializer as well.
		/// </summary>
		public LayoutItemDefinition<string> insertPosition;
		public LayoutItemDefinition<string> updatePosition;
		public LayoutItemDefinition<string> actionsInGridPosition;
		public LayoutItemDefinition<bool> displayActionEnabled;
		public LayoutItemDefinition<bool> reportEnabled;
		public LayoutItemDefinition<bool> exportEnabled;
		public LayoutItemDefinition<string> exportPosition;
		public LayoutItemDefinition<DescriptionLayoutValue> fieldLabelPosition;
		public LayoutItemDefinition<DescriptionLayoutValue> filterLabelPosition;
		public LayoutItemDefinition<bool> showGenericFilter;
		public LayoutItemDefinition<bool> columnSelectionEnabled;
		public LayoutItemDefinition<string> rowsPerPage;
        public LayoutItemDefinition<GridActionsVisibility> actionsInGridVisibility;
        public LayoutItemDefinition<bool> showRecordCount;
        public LayoutItemDefinition<bool> showPageCount;
        public LayoutItemDefinition<bool> showPanelTitle;
        public LayoutItemDefinition<OverflowMenuPositionEnum> overflowPosition;

        /// <summary>
        /// Cache behind Members, null until the first read.
        /// </summary>
        List<LayoutItemDefinition> m_Members;

		public LayoutItems(SELDAZOGeneralSettings generalSettings, WebPanelDesignerSettings designerSettings, GarroTixSettings entityServicesSettings, RaltaVioSettings promptSettings)
		{
			// The array passed last attaches further definitions to this one, here one reading the
			// prompt settings' Insert action under the same "Layout" key.
			insertPosition = new LayoutItemDefinition<string>("insertPosition", entityServicesSettings.StandardActions.Insert, "Layout", new LayoutItemDefinition[] {
				new LayoutItemDefinition<string>("promptInsertPosition", promptSettings.StandardActions.Insert, "Layout") });

			// Update, Delete and Display positions are grouped under one definition, while Display
			// is also the target of displayActionEnabled below with a different key.
			updatePosition = new LayoutItemDefinition<string>("updatePosition", entityServicesSettings.StandardActions.Update, "Layout", new LayoutItemDefinition[] {
				new LayoutItemDefinition<string>("deletePosition", entityServicesSettings.StandardActions.Delete, "Layout"),
				new LayoutItemDefinition<string>("displayPosition", entityServicesSettings.StandardActions.Display, "Layout") });

			actionsInGridPosition = new LayoutItemDefinition<string>("actionsInGridPosition", entityServicesSettings.Grid.WorkWithGrid, "ActionsLayout", new LayoutItemDefinition[] {
				new LayoutItemDefinition<string>("subWwActionsInGridPosition", entityServicesSettings.Grid.SubWorkWithGrid, "ActionsLayout") });

			displayActionEnabled = new LayoutItemDefinition<bool>("displayActionEnabled", entityServicesSettings.StandardActions.Display, "DefaultMode");
			reportEnabled = new LayoutItemDefinition<bool>("reportEnabled", entityServicesSettings.StandardActions.Report, "DefaultMode");
			exportEnabled = new LayoutItemDefinition<bool>("exportEnabled", entityServicesSettings.StandardActions.Export, "DefaultMode");

			exportPosition = new LayoutItemDefinition<string>("exportPosition", entityServicesSettings.StandardActions.Export, "Layout", new LayoutItemDefinition[] {
				new LayoutItemDefinition<string>("reportPosition", entityServicesSettings.StandardActions.Report, "Layout") });

			// The attached definition is typed string while the outer one is
			// DescriptionLayoutValue, so a group may mix value types across general and designer
			// settings.
			fieldLabelPosition = new LayoutItemDefinition<DescriptionLayoutValue>("fieldLabelPosition", generalSettings, "TransactionDescriptionLayout", new LayoutItemDefinition[] {
				new LayoutItemDefinition<string>("descriptionsLayout", designerSettings, "DescriptionsLayout") });

			filterLabelPosition = new LayoutItemDefinition<DescriptionLayoutValue>("filterLabelPosition", generalSettings, "FilterDescriptionLayout", new LayoutItemDefinition[] {
				new LayoutItemDefinition<string>("filterDescriptionsLayout", designerSettings, "FilterDescriptionLayout") });

			showGenericFilter = new LayoutItemDefinition<bool>("showGenericFilter", generalSettings, "IncludeGenericFilter");

			columnSelectionEnabled = new LayoutItemDefinition<bool>("columnSelectionEnabled", entityServicesSettings.Grid, "AllowRuntimeColumnSelection");

			// Three sources share the "PageDefaultOptions" key: the grid settings, the designer
			// settings and the prompt grid settings.
			rowsPerPage = new LayoutItemDefinition<string>("rowsPerPage", entityServicesSettings.Grid, "PageDefaultOptions", new LayoutItemDefinition[] {
				new LayoutItemDefinition<string>("designerRowsPerPage", designerSettings, "PageDefaultOptions"),
				new LayoutItemDefinition<string>("promptRowsPerPage", promptSettings.Grid, "PageDefaultOptions") });

            actionsInGridVisibility = new LayoutItemDefinition<GridActionsVisibility>("actionsInGridVisibility", generalSettings, "GridActionsVisibility");

            showRecordCount = new LayoutItemDefinition<bool>("showRecordCount", generalSettings, "GenerateRecordCountTextblock");
            // Unlike the other show flags, which read generalSettings, this one reads the
            // WorkWithGrid grid settings.
            showPageCount = new LayoutItemDefinition<bool>("showPageCount", entityServicesSettings.Grid.WorkWithGrid, "DisplayPageCount");

            showPanelTitle = new LayoutItemDefinition<bool>("showPanelTitle", generalSettings, "GeneratePanelTitles");

            overflowPosition = new LayoutItemDefinition<OverflowMenuPositionEnum>("overflowPosition", generalSettings, "OverflowMenuPosition");
		}

		public List<LayoutItemDefinition> Members
		{
			get
			{
				// Built lazily on first access, after the constructor has assigned every field, so
				// the list holds those objects.
				if (m_Members == null)
				{
					m_Members = new List<LayoutItemDefinition>
					{
						insertPosition, updatePosition, actionsInGridPosition,
						displayActionEnabled, reportEnabled, exportEnabled, exportPosition,
						fieldLabelPosition, filterLabelPosition, showGenericFilter, columnSelectionEnabled, rowsPerPage, actionsInGridVisibility,
                        showRecordCount,showPageCount, showPanelTitle, overflowPosition
					};
				}

				return m_Members;
			}
		}
		public LayoutItemDefinition GetDefinition(string name)
		{
			// Searches only the top-level definitions, so a name such as "deletePosition" that
			// exists only inside another definition's array is not found here; List.Find returns
			// null on no match and the first match when names repeat.
			return Members.Find(x => x.Name == name);
		}
        /// <summary>
        /// Cache behind AllMembers, filled once from the Items of every member.
        /// </summary>
        List<LayoutItemDefinition> m_allMembers;
        List<LayoutItemDefinition> AllMembers
        {
            get
            {
                if (m_allMembers == null)
                {
                    m_allMembers = new List<LayoutItemDefinition>();
                    // Flattens the Items of each member in Members order; the cache is filled on
                    // first read and never rebuilt.
                    foreach (LayoutItemDefinition member in Members)
                    {
                        foreach (LayoutItemDefinition relatedItem in member.Items)
                        {
                            m_allMembers.Add(relatedItem);
                        }
                    }
                }
                return m_allMembers;
            }
        }
        public bool AnyChangedOfType(Type type)
        {
            // True when at least one flattened entry reports Changed and matches the type; false
            // when nothing changed or the list is empty.
            return AllMembers.Any(x => x.Changed && x.OfType(type));
        }

	}

}
