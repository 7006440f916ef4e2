/*
 * Checks web panel layouts for the classic (non-abstract) web panel designer layout type;
 * WebValidationFactoryHelper returns it in that case. A single shared instance is created when the
 * type initializes. Its constructor points the base class item lists at a static list of required
 * div sections and an empty container list. Validate parses the form's editable XML once and runs
 * both the base checks and the missing-views check. It combines the two with a non-short-circuit
 * AND, so both checks run and report messages even after one of them fails.
 */
using System.Collections.Generic;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using System.Xml;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    internal class PELRETECLayoutValidator : BaseLayoutValidator
    {
        /// <summary>
        /// These lists are declared before instance, so they are already set when the static
        /// initializer runs the constructor. Moving instance above them would hand null lists to
        /// the base class.
        /// </summary>
        static List<ControlToFindInLayout> _container = new List<ControlToFindInLayout>();
        static List<ControlToFindInLayout> _atomic = new List<ControlToFindInLayout>()
        {
            ControlToFindHtmlDiv("K2BSection_TitleContainerDelete"),
            ControlToFindHtmlDiv("K2BSection_TitleContainer"),
            ControlToFindHtmlDiv("K2BSection_ErrorViewerContainer"),
            ControlToFindHtmlDiv("K2BSection_ErrorViewerContainerDelete"),             
            ControlToFindHtmlDiv("K2BSection_ConditionalConfirm"),            
            ControlToFindHtmlDiv("K2BSection_AllGridContainer"),            
            ControlToFindHtmlDiv("K2BSection_DataGen"),
            ControlToFindHtmlDiv("K2BSection_HiddenItemsContainer"),
            ControlToFindHtmlDiv("K2BSectionFiltersContainer"),
            ControlToFindHtmlDiv("K2BSectionHiddenFiltersContainer"),
            ControlToFindHtmlDiv("K2BSectionRuntimeColumnsManagerContainer"),
            ControlToFindHtmlDiv("K2BSectionGridContainer"),
            ControlToFindHtmlDiv("K2BSection_GridActions"),
            ControlToFindHtmlDiv("K2BSection_GridSummary"),            
            ControlToFindHtmlDiv("K2BSectionOrderedByContainer"),
            ControlToFindHtmlDiv("K2BSectionPagingLeftContainer"),
            ControlToFindHtmlDiv("K2BSectionPagingPageCountContainer"),
            ControlToFindHtmlDiv("K2BSectionPagingRightContainer"),
         };
        static PELRETECLayoutValidator instance = new PELRETECLayoutValidator();

        PELRETECLayoutValidator()
        {
            _atomicItems = _atomic;
            _containerItems = _container;
        }

        /// <summary>
        /// Hides the base GetInstance and returns the shared instance built during type
        /// initialization.
        /// </summary>
        public static new PELRETECLayoutValidator GetInstance()
        {
            return instance;
        }

        public override bool Validate(WebPanel webPanel, OutputMessages outputMessages)
        {
            bool result = true;
            XmlDocument webPanelXml = new XmlDocument();
            // LoadXml throws an XmlException if the form's editable content is not well-formed
            // XML.
            webPanelXml.LoadXml(webPanel.WebForm.EditableContent);
            result &= base.Validate(webPanel, webPanelXml, outputMessages);
            result &= BusinessAnalysisView.Validate.WarningMissingViews(webPanel, webPanelXml, outputMessages);
            return result;
        }
    }
}
