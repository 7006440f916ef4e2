/*
 * Sub work-with grid validator. It fills the ValidateLayoutRelated2 hook with
 * BusinessAnalysisView.Validate.WarningMissingViews followed by a ValidateLayoutRelated3 hook that
 * defaults to success and that ResponsiveSubWWMasterDetailValidator overrides. GetInstance returns
 * a new validator per call, because nothing assigns the static field.
 */
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using System.Xml;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    class ResponsiveSubWWValidator : ResponsiveGridLayoutValidator
    {
        static ResponsiveSubWWValidator _responsiveSubWWLayoutValidator = null;

        public static ResponsiveSubWWValidator GetInstance()
        {
            if (_responsiveSubWWLayoutValidator == null)
                return new ResponsiveSubWWValidator();
            else
                return _responsiveSubWWLayoutValidator;
        }

        protected virtual bool ValidateLayoutRelated3(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            return true;
        }

        protected override bool ValidateLayoutRelated2(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            // ValidateLayoutRelated3 runs only when WarningMissingViews returns true, so a false
            // result there skips the subclass checks.
            return BusinessAnalysisView.Validate.WarningMissingViews(webPanel, xmlDocumentWebForm, outputMessages) &&
                ValidateLayoutRelated3(webPanel, xmlDocumentWebForm, outputMessages);
        }
    }
}
