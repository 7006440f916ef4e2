/*
 * Work-with grid validator. The constructor appends Description and BottomFixedData to the
 * thirteen inherited atomic entries. ValidateLayoutRelated2 chains
 * BusinessAnalysisView.Validate.WarningMissingViews with a ValidateLayoutRelated3 hook that
 * defaults to true. GetInstance creates a new validator on each call, and so reruns this
 * constructor.
 */
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using System.Xml;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    class ResponsiveWWLayoutValidator : ResponsiveGridLayoutValidator
    {
        static ResponsiveWWLayoutValidator _responsiveWWLayoutValidator = null;

        protected ResponsiveWWLayoutValidator()
        {
            // The base constructor has already created the lists, so these entries are appended to
            // them rather than replacing them.
            _atomicItems.Add(ControlToFindRWDTextBlock("Description"));
            _atomicItems.Add(ControlToFindRWDTextBlock("BottomFixedData"));
        }

        public static ResponsiveWWLayoutValidator GetInstance()
        {
            if (_responsiveWWLayoutValidator == null)
                return new ResponsiveWWLayoutValidator();
            else
                return _responsiveWWLayoutValidator;
        }

        protected virtual bool ValidateLayoutRelated3(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            return true;
        }

        protected override bool ValidateLayoutRelated2(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            // The hook runs only when WarningMissingViews returns true.
            return BusinessAnalysisView.Validate.WarningMissingViews(webPanel, xmlDocumentWebForm, outputMessages) &&
                ValidateLayoutRelated3(webPanel, xmlDocumentWebForm, outputMessages);
        }
    }
}
