/*
 * Validates PELRETEC-style web-panel layouts given as XML. A single instance carries two fixed
 * control lists into the base class. Its ValidateLayoutRelated override checks the left and right
 * grid action regions and adds the runtime-column deprecation notice from
 * ResponsiveGridLayoutValidator. It then applies the filter-section rules and the missing-views
 * warning. ValidateFilterSection and GetSupportsGenericFilters are static and read only the XML
 * and the panel name, so CollectionViewLayoutValidator calls them without an instance. Every
 * message goes into the shared OutputMessages, and the bool result says whether the layout passed.
 */
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using System;
using System.Collections.Generic;
using System.Xml;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    /// <summary>
    /// Validator for PELRETEC layouts. Its static lists are assigned directly as the item lists.
    /// </summary>
    internal class ResponsivePELRETECValidator : BaseLayoutValidator
    {
        /// <summary>
        /// Empty, so this validator requires no container items.
        /// </summary>
        private static List<ControlToFindInLayout> _container = new List<ControlToFindInLayout>
        {
        };

        /// <summary>
        /// Declared before the static instance field, so the list exists by the time the private
        /// constructor assigns it.
        /// </summary>
        private static List<ControlToFindInLayout> _atomic = new List<ControlToFindInLayout>
        {
            ControlToFindRWDTextBlock("Title"),
            ControlToFindRWDErrorViewer("K2BErrorViewer"),
            ControlToFindRWDTextBlock("HiddenItems"),
            ControlToFindRWDTextBlock("ConditionalConfirm"),
            ControlToFindRWDTextBlock("GridSettingsContainer"),
            ControlToFindRWDSimpleGrid("GridContent"),
            ControlToFindRWDTextBlock("ConditionalConfirm"),
            ControlToFindRWDTable("ContentTable"),
            ControlToFindRWDTable("PagingContainer"),
            ControlToFindRWDTable("OrderByContainer"),
            ControlToFindRWDTable("SummaryContainer"),
        };

        private ResponsivePELRETECValidator()
        {
            // Assigns the static list object itself, not a copy, so any change made through
            // _atomicItems also changes _atomic.
            _atomicItems = _atomic;
            _containerItems = _container;

        }

        /// <summary>
        /// Static initializers run in textual order, so this line must stay below _container and
        /// _atomic. If it moved above them, the constructor would store null lists.
        /// </summary>
        private static ResponsivePELRETECValidator instance = new ResponsivePELRETECValidator();

        public static ResponsivePELRETECValidator GetInstance()
        {
            return instance;
        }

       

        protected override bool ValidateLayoutRelated(Artech.Genexus.Common.Objects.WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            // isValid is carried through so that several checks can each add their messages before
            // returning.
            var isValid = true;

            // Either the named ActionsContainer table or the placeholder for the left
            // grid-associated region satisfies this check. Only this check makes the layout
            // invalid.
            if (!(xmlDocumentWebForm.SelectSingleNode(ControlToFindRWDTable("ActionsContainer").XPath()) != null ||
                xmlDocumentWebForm.SelectSingleNode(Jalnora.SELDAZO.Common.BasicLayout.ActionLayoutHelper.GetActionsPlaceHolderXpathExpressionForRegion("Grid-Associated (Left)").Expression) != null))
            {
                // Reported at DeprecatedApi level, unlike the right-side message. For example, a
                // layout with no ActionsContainer table but with the Grid-Associated (Left)
                // placeholder does not reach this line.
                outputMessages.Add(new OutputError(String.Format(Messages.PELRETECGridActionsLeftNotFoundInLayout, webPanel.Name, "ActionsContainer"), MessageLevel.DeprecatedApi));
                isValid = false;
            }

            // The right-side check only adds a compliance message and leaves isValid unchanged.
            if (!(xmlDocumentWebForm.SelectSingleNode(ControlToFindRWDTable("ActionsRightContainer").XPath()) != null ||
                xmlDocumentWebForm.SelectSingleNode(Jalnora.SELDAZO.Common.BasicLayout.ActionLayoutHelper.GetActionsPlaceHolderXpathExpressionForRegion("Grid-Associated (Right)").Expression) != null))
            {
                outputMessages.Add(new OutputError(String.Format(Messages.PELRETECGridActionsLeftNotFoundInLayout, webPanel.Name, "ActionsRightContainer"), MessageLevel.LayoutComplianceIssue));
            }

            // Adds a message only and never changes isValid.
            ResponsiveGridLayoutValidator.ShowDeprecatedWarningRunTimeColumnManagment(webPanel, xmlDocumentWebForm, outputMessages);
            // Short-circuit: once isValid is false, the filter section is not checked.
            isValid = isValid && ValidateFilterSection(webPanel, xmlDocumentWebForm, outputMessages);
            // The non-short-circuit & ensures WarningMissingViews always runs and reports, even
            // after an earlier failure.
            isValid = Jalnora.SELDAZO.Common.BusinessAnalysisView.Validate.WarningMissingViews(webPanel, xmlDocumentWebForm, outputMessages) & isValid;

            // Example: with the left action region missing, isValid is false, so the filter
            // section is skipped. WarningMissingViews still runs, and the method returns false.
            return isValid;
        }

        /// <summary>
        /// Shared with CollectionViewLayoutValidator. Unlike the grid version, the summary check
        /// fails when either summary is missing, so both FilterSummary_OnlyDetailed and
        /// FilterSummary_Combined are required.
        /// </summary>
        internal static bool ValidateFilterSection(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            // When generic filters are not supported, only the plain FiltersContainer table is
            // needed.
            if (GetSupportsGenericFilters(xmlDocumentWebForm))
            {
                // Validate Filter Summaries.
                if (xmlDocumentWebForm.SelectSingleNode("//table[@controlName='OnlyDetailedFilterLayout']//textblock[@controlName='FilterSummary_OnlyDetailed']") == null ||
                    xmlDocumentWebForm.SelectSingleNode("//table[@controlName='CombinedFilterLayout']//textblock[@controlName='FilterSummary_Combined']") == null ||
                    xmlDocumentWebForm.SelectSingleNode("//table[@controlName='OnlyDetailedFilterLayout']//textblock[@controlName='FilterSummary_OnlyDetailed']") == null &&
                    xmlDocumentWebForm.SelectSingleNode("//table[@controlName='CombinedFilterLayout']//textblock[@controlName='FilterSummary_Combined']") == null)
                {
                    // Example: all three layout tables sit under FilterGlobalContainer and
                    // FilterSummary_Combined is present, but FilterSummary_OnlyDetailed is
                    // missing. The method stops here with one message and returns false, so the
                    // container checks below are not run.
                    outputMessages.Add(new OutputError(string.Format(Messages.ErrorLayoutRulesFormatOperationNotExceptionMessage, webPanel.Name)));
                    return false;
                }

                // Validate Filter Containers in both layouts.
                if (xmlDocumentWebForm.SelectSingleNode("//table[@controlName='CombinedFilterLayout']//table[@controlName='FiltersContainer_Combined']") == null &&
                    xmlDocumentWebForm.SelectSingleNode("//section[@controlName='DetailedFiltersContainer_Combined']//table[@controlName='FiltersContainer_Combined']") == null)
                {
                    // The combined filters container may sit either under CombinedFilterLayout or
                    // under the DetailedFiltersContainer_Combined section, and either place
                    // passes.
                    outputMessages.Add(new OutputError(string.Format(Messages.LayoutFiltersContainerCombinedNotFoundInCombinedLayout, webPanel.Name)));
                    return false;
                }
                if (xmlDocumentWebForm.SelectSingleNode("//table[@controlName='OnlyDetailedFilterLayout']//table[@controlName='FiltersContainer_OnlyDetailed']") == null &&
                    xmlDocumentWebForm.SelectSingleNode("//section[@controlName='DetailedFiltersContainer_OnlyDetailed']//table[@controlName='FiltersContainer_OnlyDetailed']") == null)
                {
                    // Checked only after the combined container passed, so at most one container
                    // message is added per call.
                    outputMessages.Add(new OutputError(string.Format(Messages.LayoutFiltersContainerOnlyDetailedNotFoundInOnlyDetailedLayout, webPanel.Name)));
                    return false;
                }
            }
            else if (xmlDocumentWebForm.SelectSingleNode("//table[@controlName='FiltersContainer']") == null)
            {
                outputMessages.Add(new OutputError(string.Format(Messages.LayoutErrorFiltersContainerNotFound, webPanel.Name)));
                return false;
            }

            // Reached when generic filters are supported and both summaries and both containers
            // were found, or when generic filters are not supported and a plain FiltersContainer
            // exists.
            return true;
        }

        /// <summary>
        /// Same three-table rule as in ResponsiveGridLayoutValidator, kept static here for use from
        /// the static ValidateFilterSection.
        /// </summary>
        private static bool GetSupportsGenericFilters(XmlDocument xmlDocumentWebForm)
        {
            // The three layout tables are looked up relative to this node with ".//", so they must
            // be descendants of FilterGlobalContainer. The summary and container paths in
            // ValidateFilterSection start at the document root with "//".
            var filterGlobalContainer = xmlDocumentWebForm.SelectSingleNode("//table[@controlName='FilterGlobalContainer']");
            return filterGlobalContainer != null &&
                filterGlobalContainer.SelectSingleNode(".//table[@controlName='OnlyGenericFilterLayout']") != null &&
                filterGlobalContainer.SelectSingleNode(".//table[@controlName='OnlyDetailedFilterLayout']") != null &&
                filterGlobalContainer.SelectSingleNode(".//table[@controlName='CombinedFilterLayout']") != null;
        }
    }
}
