/*
 * Inspects a layout web panel once, when the object is built, and records what its web form offers
 * as flags, lists and references, so callers can query them without parsing the form again. The
 * constructor reads the layout type and a few object properties, parses the form's editable XML,
 * and then tests that XML with XPath expressions built from the class's constants; most flags only
 * record whether a matching node exists. Some steps rely on earlier ones: the scrollbar value and
 * the action regions read LayoutType, and clean-filter support reads SupportsGenericFilters.
 * Callers get the parsed form only as clones, so their edits never reach the documents the flags
 * were computed from.
 */
using Artech.Common.Properties;
using System;
using Artech.Architecture.Common.Objects;
using static LanviRa.Utils.Constants;
using Artech.Genexus.Common.Objects;
using System.Linq;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Types;
using System.Xml;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// Holds the results of inspecting one layout web panel. Apart from GridSettingsLayout and
    /// CSVImportLayout, which read the object each time they are accessed, every value is computed
    /// in the constructor and is not recomputed.
    /// </summary>
    public class LayoutObject
    {
        /// <summary>
        /// Layout types treated as carrying a grid. This list differs from gridPatternLayouts,
        /// which decides whether the "InGrid" action region is offered: General and CollectionView
        /// appear only there, and WebPanelDesigner is the only type in both lists.
        /// </summary>
        public static readonly LayoutType_Enum[] LayoutsWithGrid = 
        {
            LayoutType_Enum.WebPanelDesigner,
            LayoutType_Enum.WorkWith,
            LayoutType_Enum.SubWorkWith,
            LayoutType_Enum.TwoPaneWorkWith,
            LayoutType_Enum.TwoPaneSubWorkWith,
            LayoutType_Enum.Prompt,
            LayoutType_Enum.ImportPreview
        };

        #region InstanceVariables
        /// <summary>
        /// Layout types that get the extra "InGrid" entry in AvailableActionsRegions, checked
        /// against LayoutType in UpdateAvailableActionRegions.
        /// </summary>
        private readonly LayoutType_Enum[] gridPatternLayouts = new[] { LayoutType_Enum.WebPanelDesigner, LayoutType_Enum.General, LayoutType_Enum.CollectionView };

        /// <summary>
        /// Each of these four flags is true when the FilterSummary textblock for one filter layout
        /// sits inside that layout's table. SupportsFilterSummary returns them one at a time, and
        /// HasFilterSummary is their OR.
        /// </summary>
        private readonly bool m_HasFilterSummaryForOnlyGeneric;
        private readonly bool m_HasFilterSummaryForOnlyDetailed;
        private readonly bool m_HasFilterSummaryForCombined;
        private readonly bool m_HasFilterSummaryForOnlyOffSection;
        #endregion

       

        #region EntityManagerRegionsConstants
        public static readonly string EntityManagerEventSubscriptionImage = @"EntityManagerEventSubscriptionImage";
        public static readonly string EntityManagerCommentsImage = @"EntityManagerCommentsImage";
        public static readonly string EntityManagerCloseCommentsImage = @"EntityManagerCloseCommentsImage";
        public static readonly string EntityManagerCommentsSection = @"EntityManagerCommentsSection";
        public static readonly string EntityManagerInstanceCommentsComponent = @"EntityManagerInstanceCommentsComponent";
        #endregion
        #region EntityManagerRegionsXPaths
        /// <summary>
        /// These paths match an image or table by a controlName equal to the name constants above;
        /// the quotes are doubled because the strings are verbatim.
        /// </summary>
        public static readonly string EntityManagerCloseCommentsImagePath = @"//image[@controlName=""EntityManagerCloseCommentsImage""]";
        public static readonly string EntityManagerEventSubscriptionImagePath = @"//image[@controlName=""EntityManagerEventSubscriptionImage""]";
        public static readonly string EntityManagerCommentsImagePath = @"//image[@controlName=""EntityManagerCommentsImage""]";
        public static readonly string EntityManagerCommentsSectionPath = @"//table[@controlName=""EntityManagerCommentsSection""]";
        #endregion
        #region ContentView
        public const string ContentViewToolbar = @"ContentViewToolbar";
        public const string BusinessAnalysisRegion = "BusinessAnalysisViewRegion";
        public readonly static string BusinessAnalysisRegionPath = $"//textblock[@controlName=\"{BusinessAnalysisRegion}\"]";
        #endregion

        #region SelectionSummary
        /// <summary>
        /// The region paths below, including the selected-items grid container, back the
        /// selection-summary flags. The general selection summary needs this textblock and both "no
        /// items" paths, while the tab, textblock and container flags are each tested on their own.
        /// </summary>
        public const string SelectionSummaryRegionPath = "//textblock[@controlName='SelectionSummary']";
        public const string SelectionSummaryAllTextblockRegionPath = "//textblock[@controlName='SelectionSummaryAllItemsTextblock']";
        public const string SelectionSummarySelectedTextblockRegionPath = "//textblock[@controlName='SelectionSummarySelectedItemsTextblock']";
        public const string SelectionSummaryAllTabRegionPath = "//tab/item[@itemControlName='SelectionSummaryAllItemsTab']";
        public const string SelectionSummarySelectedTabRegionPath = "//tab/item[@itemControlName='SelectionSummarySelectedItemsTab']";
        #region Layout selectionSummaryTab items
        public const string SelectionSummarySelectionItemsGridContainer = "//*[@controlName='SelectionItemsGridContainer']";
        #endregion
        #region Layout selectionSummaryTab : items not selected
        /// <summary>
        /// This path and the next are required, together with the summary textblock, for
        /// SupportsSelectionSummary to be true.
        /// </summary>
        public const string SelectionSummaryNoItemsSelectedContainer = "//*[@controlName='SelectionSummaryNoItemsTable']";
        public const string SelectionSummaryNoItemsSelectedTextblock = "//textblock[@controlName='SelectionSummaryNoItemsTextblock']";
        #endregion
        #endregion

        #region Record & Selection Counters
        public const string RecordCountTextblockName = "GridRecordCount";
        /// <summary>
        /// Built by concatenation from the name constant, so renaming RecordCountTextblockName also
        /// changes what HasRecordCountTextblock looks for.
        /// </summary>
        public static readonly string RecordCountTextblockRegionXPath = "//textblock[@controlName='" + RecordCountTextblockName + "']";
        public const string SelectionCountTextblockName = "GridSelectionCount";
        public static readonly string SelectionCountTextblockRegionXPath = "//textblock[@controlName='" + SelectionCountTextblockName + "']";
        public const string FirstRowFixedDataRegionXPath = "//textblock[@controlName='FirstRowFixedData']";
        /// <summary>
        /// Control and variable names for the saved grid views feature. Several of them feed the
        /// XPath expressions further down.
        /// </summary>
        public const string GridViewsSectionControlName = "SavedGridViewContainer";
        public const string NoSavedGridViewsSectionControlName = "NoSavedGridViewsSection";
        public const string DeleteGridViewControlName = "DeleteGridView";
        public const string SavedGridViewIdVariableName = "SavedGridViewId";
        public const string SavedGridViewNameVariableName = "SavedGridViewName";
        public const string SavedGridViewDraftNameVariableName = "SavedGridViewDraftName";
        public const string SavedGridViewsGridControlName = "SavedGridViews";
        public const string SaveGridViewActionControlName = "SaveGridViewAction";
        public const string SavedGridViewNameTextblockControlName = "SavedGridViewNameTB";
        #endregion

        #region GetDataPanelLayout
        #region 0.GridSettings
        public const string GridSettingsOuterTableControlName = "GlobalTable";
        public const string GridSettingsSaveButtonControlName = "Save";
        public const string GridSettingsContentOuterTable = "ContentOuterTable";
        public const string GridSettingsToggleControlName = "Toggle";
        public const string GridSettingsCustomizationContentControlName = "CustomizationContent";
        public const string GridSettingsCustomizationContainerControlName = "CustomizationContainer";
        public const string GridSettingsAttributeContainer = "AttributeContainer";
        public const string GridSettingsOrderByContainer = "OrderByContainer";
        public const string GridSettingsRowsPerPageContainer = "RowsPerPageContainer";
        public const string GridSettingsFreezeColumnTitlesContainer = "FreezeColumnTitlesContainer";
        public const string GridSettingsRuntimeColumnSelectionContainer = "RuntimeColumnSelectionContainer";
        #endregion

        #endregion

        #region TableModalConstants
        public const string TableModalControlName = "TableModal";
        public const string ImportPreviewTableName = "ImportPreview";
        public const string ImportPreviewMessagesJsonVariableName = "MessagesJSon";
        public const string ImportPreviewViewMessagesVariableName = "ViewMessages";
        public const string ImportPreviewAfterConfirmSubroutineName = "AfterConfirm";
        public const string ImportPreviewMessagesVariableName = "Messages";
        public const string ImportPreviewRecordCountVariableName = "RecordCount";
        public const string ImportPreviewImportOptionsVariableName = "ImportOptions";
        public const string ImportPreviewCurrentPageName = "CurrentPage";
        public const string ImportPreviewFullFileNameVariableName = "FullFileName";
        public const string ImportPreviewValidateVariableName = "Validate";
        public const string ImportPreviewRowNumberVariableName = "RowNumber";
        #endregion TableModalConstants

        #region XPathExpressions

        #region 0.GridSettings
        /// <summary>
        /// Each GridSettings path pairs an element kind with one of the control names above. The
        /// toggle has both a textblock path and an image path, but the constructor tests only the
        /// textblock path, to set GridSettingsToggleIsTextblock.
        /// </summary>
        public static readonly string GridSettingsOuterTableXPath = "//table[@controlName='" + GridSettingsOuterTableControlName + "']";
        public static readonly string GridSettingsSaveButtonXPath = "//button[@controlName='" + GridSettingsSaveButtonControlName + "']";
        public static readonly string GridSettingsContentOuterTableXPath = "//table[@controlName='" + GridSettingsContentOuterTable + "']";
        public static readonly string GridSettingsToggleTextblockXPath = "//textblock[@controlName='" + GridSettingsToggleControlName + "']";
        public static readonly string GridSettingsToggleImageXPath = "//image[@controlName='" + GridSettingsToggleControlName + "']";
        public static readonly string GridSettingsCustomizationContentXPath = "//table[@controlName='" + GridSettingsCustomizationContentControlName + "']";
        public static readonly string GridSettingsCustomizationContainerXPath = "//table[@controlName='" + GridSettingsCustomizationContainerControlName + "']";
        public static readonly string GridSettingsAttributeContainerXPath = "//table[@controlName='" + GridSettingsAttributeContainer + "']";
        public static readonly string GridSettingsOrderByContainerXPath = "//table[@controlName='" + GridSettingsOrderByContainer + "']";
        public static readonly string GridSettingsRowsPerPageContainerXPath = "//table[@controlName='" + GridSettingsRowsPerPageContainer + "']";
        public static readonly string GridSettingsFreezeColumnTitlesContainerXPath = "//table[@controlName='" + GridSettingsFreezeColumnTitlesContainer + "']";
        public static readonly string GridSettingsRuntimeColumnSelectionContainerXPath = "//table[@controlName='" + GridSettingsRuntimeColumnSelectionContainer + "']";
        public static readonly string GridViewsSectionXPath = $@"//*[@controlName=""{GridViewsSectionControlName}""]";
        public static readonly string NoSavedGridViewsSectionXPath = $@"//*[@controlName=""{NoSavedGridViewsSectionControlName}""]";
        public static readonly string SavedGridViewsGridXPath = $@"//*[@controlName=""{SavedGridViewsGridControlName}""]";
        public static readonly string DeleteGridViewXPath = $@"//*[@controlName=""{DeleteGridViewControlName}""]";
        /// <summary>
        /// These variable paths match any element by patternRole rather than by controlName, so
        /// renaming a variable control does not affect them.
        /// </summary>
        public static readonly string SavedGridViewIdVariableXPath = $@"//*[@patternRole=""EntityManagerSavedGridViewIdVariable""]";
        public static readonly string SavedGridViewNameVariableXPath = $@"//*[@patternRole=""EntityManagerSavedGridViewNameVariable""]";
        public static readonly string SavedGridViewNameTextblockXPath = $@"//*[@controlName=""{SavedGridViewNameTextblockControlName}""]";
        public static readonly string SavedGridViewDraftNameVariableXPath = $@"//*[@patternRole=""EntityManagerSavedGridViewDraftNameVariable""]";
        public static readonly string SaveGridViewActionXPath = $@"//*[@controlName=""{SaveGridViewActionControlName}""]";
        #endregion
        #endregion

        /// <summary>
        /// Reads what a layout web panel offers: its layout type and the properties that the
        /// layout descriptor sets on it, and the regions found in its web form (filter summaries,
        /// selection summary, record count, entity manager comments, grid settings and grid
        /// views, clean filter actions and action regions).
        /// </summary>
        public LayoutObject(WebPanel layoutObject)
        {
            // A null panel is rejected at once, because every later step reads properties or the
            // web form from it.
            if (layoutObject == null)
                throw new ArgumentNullException(nameof(layoutObject));

            Layout = layoutObject;
            LayoutType = layoutObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
            IsAbstractLayout = WebLayoutHelper.WebPanelFormRootIsAbstract(layoutObject);
            HasVariables = layoutObject.GetPropertyValue<bool>("LanviRa_LayoutTypeHasVariables");
            HasEventsCode = layoutObject.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode");
            // EventSource stays null when the panel has no Events part.
            EventSource = layoutObject.Events?.Source;
            MasterPageReference = layoutObject.GetPropertyValue<WebPanelReference>("MasterPage");
            TabbedViewReference = layoutObject.GetPropertyValue<KBObjectReference>("LanviRa_TabbedViewObject");
            SelectionSummaryContentLayout = layoutObject.GetPropertyValue<KBObjectReference>("LayoutSelectionDynamicLayoutObject");
            SelectionSummaryPositionPreview = layoutObject.GetPropertyValue<KBObjectReference>("LayoutSelectionSummaryPositionImage");

            // Both documents are always created, so when the form content is null or empty they
            // remain empty. Every XPath probe on an empty document finds nothing, and all region
            // flags come out false.
            m_WebFormContent = new XmlDocument();
            m_WebPanelDesignerGridLayout = new XmlDocument();
            string content = layoutObject.WebForm?.EditableContent;
            if (!string.IsNullOrEmpty(content))
            {
                // LoadXml throws an XmlException if the content is not well-formed, and the
                // exception escapes the constructor.
                m_WebFormContent.LoadXml(content);
                m_WebPanelDesignerGridLayout.LoadXml(content);
            }

            // The four filter summaries are looked for only inside their own filter layout table.
            // A FilterSummary textblock placed anywhere else does not count.
            m_HasFilterSummaryForOnlyGeneric = LayoutRegionExists("//table[@controlName='OnlyGenericFilterLayout']//textblock[@controlName='FilterSummary_OnlyGeneric']");
            m_HasFilterSummaryForOnlyDetailed = LayoutRegionExists("//table[@controlName='OnlyDetailedFilterLayout']//textblock[@controlName='FilterSummary_OnlyDetailed']");
            m_HasFilterSummaryForCombined = LayoutRegionExists("//table[@controlName='CombinedFilterLayout']//textblock[@controlName='FilterSummary_Combined']");
            m_HasFilterSummaryForOnlyOffSection = LayoutRegionExists("//table[@controlName='OnlyOffSectionFilterLayout']//textblock[@controlName='FilterSummary_OnlyOffSection']");
            HasFilterSummary = m_HasFilterSummaryForOnlyGeneric || m_HasFilterSummaryForOnlyDetailed || m_HasFilterSummaryForCombined || m_HasFilterSummaryForOnlyOffSection;

            // These probes must run after the form has been loaded above, because
            // LayoutRegionExists queries m_WebFormContent.
            SupportsGenericFilters = GetSupportsGenericFilters();
            SupportBusinessAnalysisView = GetSupportBusinessAnalysisView();
            SupportsContentViews = GetSupportContentViews();
            SupportsSelectionSummary = GetSupportsSelectionSummary();
            SupportsSelectionSummaryAllTextblock = GetSupportsSelectionSummaryAllTextblock();
            SupportsSelectionSummarySelectedTextblock = GetSupportsSelectionSummarySelectedTextblock();
            SupportsSelectionSummaryAllTab = GetSupportsSelectionSummaryAllTab();
            SupportsSelectionSummarySelectedTab = GetSupportsSelectionSummarySelectedTab();
            SupportsSelectionSummarySelectedTabGridContainer = GetSupportSelectionSummarySelectedTabGridContainer();

            // Entity comments need both the comments image and the comments section. The close
            // action is tracked separately and does not affect this flag.
            SupportsEntityComments = LayoutRegionExists(EntityManagerCommentsImagePath) && LayoutRegionExists(EntityManagerCommentsSectionPath);
            HasEntityManagerCommentsCloseAction = LayoutRegionExists(EntityManagerCloseCommentsImagePath);
            SupportsEventSubscription = LayoutRegionExists(EntityManagerEventSubscriptionImagePath);

            HasRecordCountTextblock = LayoutRegionExists(RecordCountTextblockRegionXPath);
            HasMultirowSelectionCountTextblock = LayoutRegionExists(SelectionCountTextblockRegionXPath);
            HasFirstRowFixedData = LayoutRegionExists(FirstRowFixedDataRegionXPath);
            ContainsModalWindowUC = LayoutRegionExists("//*[@controlName='" + ModalWindowHelper.ModalWindowControlName + "']");

            GridSettingsToggleIsTextblock = LayoutRegionExists(GridSettingsToggleTextblockXPath);
            GridSettingsSupportsGridViews = LayoutRegionExists(GridViewsSectionXPath);
            ContainsSavedGridViewNameVariable = LayoutRegionExists(SavedGridViewNameVariableXPath);
            ContainsSavedGridViewNameTextblock = LayoutRegionExists(SavedGridViewNameTextblockXPath);
            ContainsNoSavedGridViewsSection = LayoutRegionExists(NoSavedGridViewsSectionXPath);

            // Runs after LayoutType is set, because the grid it reads depends on the layout type.
            InfiniteScrollingScrollBarvalue = GetInfiniteScrollBarValue();
            // Must follow GetSupportsGenericFilters, which decides whether the per-filter-layout
            // clean actions are searched at all.
            UpdateCleanFilterActionLayoutSupportForPattern();
            // Runs last, because it reads IsAbstractLayout and LayoutType, which are set at the
            // start of the constructor.
            UpdateAvailableActionRegions(layoutObject);
        }

        #region WebFormContent

        /// <summary>
        /// The parsed web form that every region probe runs against. Outside code sees it only
        /// through the cloning WebFormContent property.
        /// </summary>
        private readonly XmlDocument m_WebFormContent;
        /// <summary>
        /// A second, separately parsed copy of the same content, exposed through
        /// WebPanelDesignerGridLayout.
        /// </summary>
        private readonly XmlDocument m_WebPanelDesignerGridLayout;
        #endregion

        #region CleanFilterAction
        /// <summary>
        /// Returns "Form" only when the main grid's custom properties hold a ScrollBar property
        /// whose Value is exactly "Form". Any other value, a missing property or a missing grid
        /// gives "Grid". For example, Value "form" in lower case yields "Grid".
        /// </summary>
        private string GetInfiniteScrollBarValue()
        {
            XmlNode mainGridNode;
            if (LayoutType == LayoutType_Enum.WebPanelDesigner)
            {
                // Web panel designer layouts name their main grid GridContent, while every other
                // layout type looks for MainGrid.
                mainGridNode = m_WebFormContent.SelectSingleNode("//simplegrid[@controlName='GridContent']");
            }
            else
            {
                mainGridNode = m_WebFormContent.SelectSingleNode("//simplegrid[@controlName='MainGrid']");
            }
            if (mainGridNode != null)
            {
                if ((mainGridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null) &&
                    (mainGridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value != null))
                {
                    XmlDocument mainGridCustomProperties = new XmlDocument();
                    // The attribute holds an XML fragment of its own, so it is parsed into a
                    // separate document. A malformed fragment makes LoadXml throw.
                    mainGridCustomProperties.LoadXml(mainGridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value);
                    // Finds the Value sibling of a Name element whose text is ScrollBar, that is,
                    // a Property element containing both.
                    XmlNode infiniteScrollingScrollbarValue = mainGridCustomProperties.SelectSingleNode("//Name[text() = 'ScrollBar']/parent::Property/Value");
                    if (infiniteScrollingScrollbarValue != null && infiniteScrollingScrollbarValue.InnerText != null)
                    {
                        if (infiniteScrollingScrollbarValue.InnerText == "Form")
                        {
                            return "Form";
                        }
                        else
                        {
                            return "Grid";
                        }
                    }
                }
            }
            return "Grid";
        }

        /// <summary>
        /// Decides where clean-filter actions can go. The names of controls found inside the filter
        /// layout tables are gathered in controlsAccountedFor, and any clean-action control left
        /// over means the layout also offers a global one.
        /// </summary>
        private void UpdateCleanFilterActionLayoutSupportForPattern()
        {
            // Must be set before ContainsControlForCleanAction runs, because that method filters
            // against this list.
            CleanActionControlList = GetCleanActionControls();
            List<string> controlsAccountedFor = new List<string>();
            if (SupportsGenericFilters)
            {
                // filterGlobalContainer is not null here, because SupportsGenericFilters is true
                // only when this same table was found.
                XmlNode filterGlobalContainer = m_WebFormContent.SelectSingleNode("//table[@controlName=\"FilterGlobalContainer\"]");
                // The same list instance is passed to all four calls, so it collects matches from
                // every filter layout.
                SupportsCleanFiltersActionOnlyGeneric = ContainsControlForCleanAction(filterGlobalContainer.SelectSingleNode(".//table[@controlName=\"OnlyGenericFilterLayout\"]"), controlsAccountedFor);
                SupportsCleanFiltersActionOnlyDetailed = ContainsControlForCleanAction(filterGlobalContainer.SelectSingleNode(".//table[@controlName=\"OnlyDetailedFilterLayout\"]"), controlsAccountedFor);
                SupportsCleanFiltersActionCombined = ContainsControlForCleanAction(filterGlobalContainer.SelectSingleNode(".//table[@controlName=\"CombinedFilterLayout\"]"), controlsAccountedFor);
                SupportsCleanFiltersActionOnlyOffSection = ContainsControlForCleanAction(filterGlobalContainer.SelectSingleNode(".//table[@controlName=\"OnlyOffSectionFilterLayout\"]"), controlsAccountedFor);
            }
            else
            {
                SupportsCleanFiltersActionCombined = false;
                SupportsCleanFiltersActionOnlyDetailed = false;
                SupportsCleanFiltersActionOnlyGeneric = false;
            }

            // For example, three clean-action controls in the form with two of them inside filter
            // layouts gives 3 > 2, so the global action is supported. If all three sit inside
            // filter layouts, it is false.
            SupportsCleanFiltersActionGlobal = CleanActionControlList.Count > controlsAccountedFor.Count;
        }

        /// <summary>
        /// Collects the controlName of every control bound to the DoCleanFilters event. Actions are
        /// matched by their onClickEvent attribute and images by the eventGX entry in their custom
        /// properties. The single quotes are part of the matched value.
        /// </summary>
        private List<string> GetCleanActionControls()
        {
            // Union removes a node that both queries return, and a control without a controlName
            // contributes a null entry.
            var cleanFilterActionsControlNamesInTable = m_WebFormContent.SelectNodes("//action[@onClickEvent=\"'DoCleanFilters'\"]").Cast<XmlNode>()
                .Union(m_WebFormContent.SelectNodes("//image[@PATTERN_ELEMENT_CUSTOM_PROPERTIES]").Cast<XmlNode>()
                    .Where(i => ImageReferencesCleanFiltersEvent(i)))
                .Select(n => n.Attributes["controlName"]?.Value);
            return new List<string>(cleanFilterActionsControlNamesInTable);
        }

        /// <summary>
        /// Reports whether an image's custom properties set eventGX to 'DoCleanFilters'. When the
        /// attribute is missing, the document stays empty, the lookup returns null and the result
        /// is false.
        /// </summary>
        private bool ImageReferencesCleanFiltersEvent(XmlNode i)
        {
            var customProperties = new XmlDocument();
            if (i != null && (i.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null) &&
                (i.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value != null))
            {
                customProperties.LoadXml(i.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value);
            }
            var result = customProperties.SelectSingleNode(@"//Name[text() = 'eventGX']/parent::Property/Value");
            return result?.InnerText == "'DoCleanFilters'";
        }

        /// <summary>
        /// Returns true when at least one action or image below p is in CleanActionControlList, and
        /// appends those control names to controlsAccountedFor. A null table, meaning that filter
        /// layout is absent, returns false and adds nothing.
        /// </summary>
        private bool ContainsControlForCleanAction(XmlNode p, List<string> controlsAccountedFor)
        {
            if (p == null)
            {
                return false;
            }

            // The query is deferred, so it is evaluated twice: once for Any and again for the
            // AddRange projection.
            var controlsWithCleanFilterActionXpath = p.SelectNodes(".//action | .//image").Cast<XmlNode>()
                .Where(n => CleanActionControlList.Contains(n.Attributes["controlName"].Value));

            if (controlsWithCleanFilterActionXpath.Any())
            {
                controlsAccountedFor.AddRange(controlsWithCleanFilterActionXpath.Select(n => n.Attributes["controlName"].Value));
                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Names of the grid settings event slots. The value of HasGridViewsAndCustomization is
        /// "HasBothGridViewsAndCustomization", which does not match the constant's name, so callers
        /// must use the constant rather than the name.
        /// </summary>
        public static class GridSettingsEventSlots
        {
            public const string HasGridCustomization = @"HasGridCustomization";
            public const string HasRuntimeColumnSelection = @"HasRuntimeColumnSelection";
            public const string HasGridViews = @"HasGridViews";
            public const string HasGridViewsAndCustomization = @"HasBothGridViewsAndCustomization";
        }
        #region LayoutStructure

        private bool GetSupportsSelectionSummarySelectedTextblock()
        {
            return LayoutRegionExists(SelectionSummarySelectedTextblockRegionPath);
        }
        private bool GetSupportSelectionSummarySelectedTabGridContainer()
        {
            return LayoutRegionExists(SelectionSummarySelectionItemsGridContainer);
        }
        private bool GetSupportsSelectionSummarySelectedTab()
        {
            return LayoutRegionExists(SelectionSummarySelectedTabRegionPath);
        }

        private bool GetSupportsSelectionSummaryAllTextblock()
        {
            return LayoutRegionExists(SelectionSummaryAllTextblockRegionPath);
        }
        private bool GetSupportsSelectionSummaryAllTab()
        {
            return LayoutRegionExists(SelectionSummaryAllTabRegionPath);
        }

        /// <summary>
        /// All three nodes must be present: the summary textblock, the container shown when nothing
        /// is selected, and that container's textblock.
        /// </summary>
        private bool GetSupportsSelectionSummary()
        {
            return LayoutRegionExists(SelectionSummaryRegionPath) && LayoutRegionExists(SelectionSummaryNoItemsSelectedContainer) && LayoutRegionExists(SelectionSummaryNoItemsSelectedTextblock);
        }

        /// <summary>
        /// True when the XPath expression matches at least one node in the parsed form. On an empty
        /// form it is always false.
        /// </summary>
        private bool LayoutRegionExists(string xPathExpression)
        {
            var regionNode = m_WebFormContent.SelectSingleNode(xPathExpression);
            return regionNode != null;
        }

        /// <summary>
        /// In an abstract layout, the standard regions are those whose placeholder exists in the
        /// form. Otherwise a fixed list is chosen by the object's LanviRa_LayoutType property
        /// rather than by LayoutType.
        /// </summary>
        private void UpdateAvailableActionRegions(WebPanel layoutObject)
        {
            // In an abstract layout, a standard region is kept only when the form contains its
            // actions placeholder.
            if (IsAbstractLayout)
            {
                AvailableActionsRegions = new List<string>(ActionLayoutHelper.StandardActionRegions.Where(region => m_WebFormContent.SelectSingleNode(ActionLayoutHelper.GetActionsPlaceHolderXpathExpressionForRegion(region).Expression) != null));
            }
            else
            {
                // Reads the layout type property from the object again instead of using
                // LayoutType. Both come from the same property unless LayoutType has been set
                // since.
                if (layoutObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") == LayoutType_Enum.WebPanelDesigner)
                {
                    AvailableActionsRegions = new List<string>() { "Grid-Associated (Left)", "Grid-Associated (Right)" };
                }
                else
                {
                    AvailableActionsRegions = new List<string>() { "Bottom", "Top", "Top (Right)", "Top (Left)" };
                }
            }
            // Adds "InGrid" for WebPanelDesigner, General and CollectionView layouts. A
            // WebPanelDesigner layout therefore ends up with the two grid-associated regions plus
            // "InGrid".
            if (gridPatternLayouts.Contains(LayoutType))
            {
                AvailableActionsRegions.Add("InGrid");
            }

            // Any textblock whose controlName matches the custom region pattern adds that match's
            // regionName group as another region. Each textblock is expected to carry a
            // controlName attribute.
            foreach (XmlNode textblockRegions in m_WebFormContent.SelectNodes("//textblock"))
            {
                var controlName = textblockRegions.Attributes["controlName"].Value;
                Match match = ActionLayoutHelper.customRegionRegex.Match(controlName);
                if (match.Success)
                {
                    AvailableActionsRegions.Add(match.Groups["regionName"].Value);
                }
            }
            // A deferred query: it is re-evaluated against the current AvailableActionsRegions
            // list each time it is enumerated, keeping the regions whose container table exists in
            // the form.
            LayoutRegionsWithContainer = AvailableActionsRegions.Where(region => m_WebFormContent.SelectSingleNode(ActionLayoutHelper.GetContainerTableXpathExpressionForRegion(region).Expression) != null);
        }


        /// <summary>
        /// The literal "ContentViewToolbar" here equals the ContentViewToolbar constant; the two
        /// must stay in step.
        /// </summary>
        private bool GetSupportContentViews()
        {
            return m_WebFormContent.SelectSingleNode("//textblock[@controlName=\"ContentViewToolbar\"]") != null;
        }
        private bool GetSupportBusinessAnalysisView()
        {
            return m_WebFormContent.SelectSingleNode(BusinessAnalysisRegionPath) != null;
        }
        /// <summary>
        /// Generic filters need FilterGlobalContainer to hold the only-generic, only-detailed and
        /// combined layout tables. The off-section layout is not required.
        /// </summary>
        private bool GetSupportsGenericFilters()
        {
            var filterGlobalContainer = m_WebFormContent.SelectSingleNode("//table[@controlName='FilterGlobalContainer']");
            return (filterGlobalContainer != null &&
                    filterGlobalContainer.SelectSingleNode(".//table[@controlName='OnlyGenericFilterLayout']") != null &&
                    filterGlobalContainer.SelectSingleNode(".//table[@controlName='OnlyDetailedFilterLayout']") != null &&
                    filterGlobalContainer.SelectSingleNode(".//table[@controlName='CombinedFilterLayout']") != null);
        }
        #endregion
        #region Properties

        /// <summary>
        /// LayoutType has a public setter, but the values derived from it during construction are
        /// not recomputed when it changes.
        /// </summary>
        public LayoutType_Enum LayoutType { get; set; }
        public bool IsAbstractLayout { get; set; }
        public bool HasVariables { get; private set; }
        public bool HasEventsCode { get; private set; }
        public bool HasFilterSummary { get; private set; }
        public bool SupportsGenericFilters { get; private set; }
        public bool SupportBusinessAnalysisView { get; private set; }
        public bool SupportsContentViews { get; private set; }
        public bool SupportsSelectionSummary { get; private set; }
        public bool SupportsSelectionSummaryAllTextblock { get; private set; }
        public bool SupportsSelectionSummarySelectedTextblock { get; private set; }
        public bool SupportsSelectionSummaryAllTab { get; private set; }
        public bool SupportsSelectionSummarySelectedTab { get; private set; }
        public bool SupportsSelectionSummarySelectedTabGridContainer { get; private set; }
        public bool SupportsEntityComments { get; private set; }
        public bool SupportsEventSubscription { get; private set; }
        public bool HasRecordCountTextblock { get; set; }
        public bool HasFirstRowFixedData { get; set; }
        public bool HasEntityManagerCommentsCloseAction { get; set; }
        public bool SupportsCleanFiltersActionGlobal { get; set; }
        public bool SupportsCleanFiltersActionOnlyDetailed { get; set; }
        public bool SupportsCleanFiltersActionCombined { get; set; }
        public bool SupportsCleanFiltersActionOnlyOffSection { get; set; }
        public bool SupportsCleanFiltersActionOnlyGeneric { get; set; }
        public string InfiniteScrollingScrollBarvalue { get; private set; }
        public List<string> CleanActionControlList { get; set; }
        public WebPanel Layout { get; private set; }
        public WebPanelReference MasterPageReference { get; private set; }
        public KBObjectReference TabbedViewReference { get; private set; }
        public List<string> AvailableActionsRegions { get; private set; }
        public IEnumerable<string> LayoutRegionsWithContainer { get; private set; }
        public bool ContainsModalWindowUC { get; private set; }
        /// <summary>
        /// Each access returns a new deep clone, so callers can edit the result freely, but
        /// repeated calls each pay the cost of the copy.
        /// </summary>
        public XmlDocument WebFormContent => (XmlDocument)m_WebFormContent.Clone();
        public XmlDocument WebPanelDesignerGridLayout => (XmlDocument)m_WebPanelDesignerGridLayout.Clone();

        public KBObjectReference SelectionSummaryPositionPreview { get; private set; }
        public KBObjectReference SelectionSummaryContentLayout { get; private set; }
        /// <summary>
        /// Read from the panel's properties on every access, so it reflects the panel's current
        /// value rather than a value captured at construction.
        /// </summary>
        public KBObjectReference GridSettingsLayout => Layout.GetPropertyValue<KBObjectReference>("GridSettingsLayoutObject");
        public KBObjectReference CSVImportLayout => Layout.GetPropertyValue<KBObjectReference>("CSVImportLayoutObject");
        public bool GridSettingsToggleIsTextblock { get; private set; }
        public bool GridSettingsSupportsGridViews { get; private set; }
        public bool ContainsSavedGridViewNameVariable { get; private set; }
        public bool ContainsSavedGridViewNameTextblock { get; private set; }
        public bool ContainsNoSavedGridViewsSection { get; private set; }
        public bool HasMultirowSelectionCountTextblock { get; private set; }
        public string EventSource { get; private set; }
        #endregion

        /// <summary>
        /// Looks up the flag stored for one filter layout. NoFilters always gives false, and an
        /// enum value with no case throws NotImplementedException.
        /// </summary>
        public bool SupportsFilterSummary(FilterLayoutEnum f)
        {
            switch (f)
            {
                case FilterLayoutEnum.Combined:
                    return m_HasFilterSummaryForCombined;
                case FilterLayoutEnum.NoFilters:
                    return false;
                case FilterLayoutEnum.OnlyDetailed:
                    return m_HasFilterSummaryForOnlyDetailed;
                case FilterLayoutEnum.OnlyGeneric:
                    return m_HasFilterSummaryForOnlyGeneric;
                case FilterLayoutEnum.OnlyOffSection:
                    return m_HasFilterSummaryForOnlyOffSection;
                default:
                    throw new NotImplementedException($"FilterLayoutEnum {f} not supported");
            }
        }
        /// <summary>
        /// Hands every run of word characters in source to the evaluator built from controlNameMap
        /// and splices in what it returns. For example, "Grid1.Visible = true" passes "Grid1",
        /// "Visible" and "true" in turn, while the dot, spaces and equals sign are kept as they
        /// are.
        /// </summary>
        public static string GetMappedSourceFromLayout(string source, Dictionary<string, string> controlNameMap)
        {
            var ev = new ControlMatchEvaluator(controlNameMap);
            return Regex.Replace(source, @"(\w+)", new MatchEvaluator(ev.Evaluator));
        }
    }
}
