/*
 * Shared base for the responsive grid layouts such as work-with, sub work-with and prompt. The
 * constructor fills thirteen atomic entries, including the simplegrid MainGrid, and two container
 * tables; derived constructors append to those same lists. ValidateLayoutRelated first adds
 * non-blocking warnings. It then runs the filter-section check and, only if that passes, the
 * ValidateLayoutRelated2 hook that subclasses override to chain further checks.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Xml;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    internal abstract class ResponsiveGridLayoutValidator : BaseLayoutValidator
    {

        protected ResponsiveGridLayoutValidator()
        {
            // These list instances are created here, and derived constructors, which run after
            // this body, extend them with Add.
            _atomicItems = new List<ControlToFindInLayout>(){
                ControlToFindRWDTextBlock("HiddenItems"), 
                ControlToFindRWDTextBlock("FormSectionTop"),
                ControlToFindRWDTextBlock("FormSectionBottom"),
                ControlToFindRWDTextBlock("FormSectionLeft"),
                ControlToFindRWDTextBlock("FormSectionRight"),
                ControlToFindRWDTextBlock("LeftActions"), 
                ControlToFindRWDTextBlock("TopActions"), 
                ControlToFindRWDTextBlock("RightActions"), 
                ControlToFindRWDTextBlock("GridActionsLeft"), 
                ControlToFindRWDTextBlock("GridActionsRight"),
                ControlToFindRWDTextBlock("BottomActions"),         
                new ControlToFindInLayout("simplegrid" ,"MainGrid","Grid",true) ,
                ControlToFindRWDTextBlock("GridSettings")
                };
            _containerItems = new List<ControlToFindInLayout>(){
                ControlToFindRWDTable("OrderByContainer"),
                ControlToFindRWDTable("PagingContainer"),             
            };

        }

        /// <summary>
        /// Public and static so that ResponsivePELRETECValidator can reuse it. It only adds a message
        /// and never affects the result.
        /// </summary>
        public static void ShowDeprecatedWarningRunTimeColumnManagment(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            // Looks for a RuntimeColumnManagement textblock anywhere in the form; when found, the
            // message names the web panel and is logged at LayoutComplianceIssue level.
            var ctrl = ControlToFindRWDTextBlock("RuntimeColumnManagement");
            var hasRuntimeColumnManagement = xmlDocumentWebForm.SelectSingleNode(ctrl.XPath()) != null;
            if (hasRuntimeColumnManagement)
                outputMessages.Add(new OutputError(string.Format(Messages.DeprecatedRunTimeColumnManagment, webPanel.Name), MessageLevel.LayoutComplianceIssue));
        }

        protected override bool ValidateLayoutRelated(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            // A missing ConditionalConfirm produces the same URL-linked compliance warning as
            // ResponsiveGeneralLayoutValidator and does not change the result.
            var confirm = ControlToFindRWDTextBlock("ConditionalConfirm");

            bool isFound = xmlDocumentWebForm.SelectSingleNode(confirm.XPath()) != null;
            if (!isFound)
            {
                outputMessages.Add(new OutputError(
                    string.Format(Messages.ControlNotFoundInLayoutValidationWarning, webPanel.Name, confirm.FriendlyToString()),
                    MessageLevel.LayoutComplianceIssue
                    , new IPosition[]{new UrlPosition("http://wiki.example/servlet/hwikibypageid?20957",Messages.HowToSolveThisProblem)}));
            }
            // Both warnings are added before the blocking checks, so they appear even when a later
            // check fails.
            ShowDeprecatedWarningRunTimeColumnManagment(webPanel, xmlDocumentWebForm, outputMessages);
            // Short-circuit order: ValidateLayoutRelated2 runs only when the filter section is
            // valid, so a filter error hides any error the subclass hook would report.
            return  true &&
                    ValidateFilterSection(webPanel, xmlDocumentWebForm, outputMessages)&&
                    ValidateLayoutRelated2(webPanel, xmlDocumentWebForm, outputMessages);
        }

        private bool ValidateFilterSection(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            // There are two modes. With generic filters, all three layout variants must be well
            // formed; otherwise a single FiltersContainer table is required.
            if (GetSupportsGenericFilters(xmlDocumentWebForm))
            {
                // Validate Filter Summaries.
                if (xmlDocumentWebForm.SelectSingleNode("//table[@controlName='OnlyDetailedFilterLayout']//textblock[@controlName='FilterSummary_OnlyDetailed']") != null &&
                    xmlDocumentWebForm.SelectSingleNode("//table[@controlName='CombinedFilterLayout']//textblock[@controlName='FilterSummary_Combined']") == null ||
                    xmlDocumentWebForm.SelectSingleNode("//table[@controlName='OnlyDetailedFilterLayout']//textblock[@controlName='FilterSummary_OnlyDetailed']") == null &&
                    xmlDocumentWebForm.SelectSingleNode("//table[@controlName='CombinedFilterLayout']//textblock[@controlName='FilterSummary_Combined']") != null) {
                    // Example: only FilterSummary_Combined exists, so combined is true and the
                    // format gets FilterSummary_Combined then FilterSummary_OnlyDetailed; when
                    // only the OnlyDetailed summary exists the two names are swapped.
                    bool combined = xmlDocumentWebForm.SelectSingleNode("//table[@controlName='CombinedFilterLayout']//textblock[@controlName='FilterSummary_Combined']") != null;
                    outputMessages.Add(new OutputError(string.Format(Messages.LayoutFilterSummaryBothOrNone, webPanel.Name, combined ? "FilterSummary_Combined" : "FilterSummary_OnlyDetailed", combined ? "FilterSummary_OnlyDetailed" : "FilterSummary_Combined")));
                    return false;
                }

                // Validate Filter Containers in both layouts.
                if (xmlDocumentWebForm.SelectSingleNode("//table[@controlName='CombinedFilterLayout']//table[@controlName='FiltersContainer_Combined']") == null &&
                    xmlDocumentWebForm.SelectSingleNode("//section[@controlName='DetailedFiltersContainer_Combined']//table[@controlName='FiltersContainer_Combined']") == null) {
                    outputMessages.Add(new OutputError(string.Format(Messages.LayoutFiltersContainerCombinedNotFoundInCombinedLayout, webPanel.Name)));
                    return false;
                }
                if (xmlDocumentWebForm.SelectSingleNode("//table[@controlName='OnlyDetailedFilterLayout']//table[@controlName='FiltersContainer_OnlyDetailed']") == null &&
                    xmlDocumentWebForm.SelectSingleNode("//section[@controlName='DetailedFiltersContainer_OnlyDetailed']//table[@controlName='FiltersContainer_OnlyDetailed']") == null) {
                    outputMessages.Add(new OutputError(string.Format(Messages.LayoutFiltersContainerOnlyDetailedNotFoundInOnlyDetailedLayout, webPanel.Name)));
                    return false;
                }                    
            }
            else if (xmlDocumentWebForm.SelectSingleNode("//table[@controlName='FiltersContainer']") == null)
            {
                outputMessages.Add(new OutputError(string.Format(Messages.LayoutErrorFiltersContainerNotFound, webPanel.Name)));
                return false;
            }

            return true;
        }
                

        /// <summary>
        /// Generic filters count as supported only when a FilterGlobalContainer table holds all
        /// three layout tables among its descendants; if any one is missing, the form is checked in
        /// single-container mode.
        /// </summary>
        private bool GetSupportsGenericFilters(XmlDocument xmlDocumentWebForm)
        {
            var filterGlobalContainer = xmlDocumentWebForm.SelectSingleNode("//table[@controlName='FilterGlobalContainer']");
            return filterGlobalContainer != null &&
                filterGlobalContainer.SelectSingleNode(".//table[@controlName='OnlyGenericFilterLayout']") != null &&
                filterGlobalContainer.SelectSingleNode(".//table[@controlName='OnlyDetailedFilterLayout']") != null &&
                filterGlobalContainer.SelectSingleNode(".//table[@controlName='CombinedFilterLayout']") != null;
        }


        /// <summary>
        /// Hook called only after a passing filter-section check; the default adds nothing and
        /// passes.
        /// </summary>
        protected virtual bool ValidateLayoutRelated2(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            return true;
        }
    }
}
