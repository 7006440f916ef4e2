/*
 * Checks a general responsive layout's XML. The constructor lists ten textblocks and no containers
 * for the base class. The override only warns when a ConditionalConfirm textblock is missing.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Xml;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    internal class ResponsiveGeneralLayoutValidator : BaseLayoutValidator
    {
        /// <summary>
        /// Nothing in this class assigns this field, so GetInstance always takes the branch that
        /// builds a new validator.
        /// </summary>
        static ResponsiveGeneralLayoutValidator _responsiveGeneralLayoutValidator = null;

        protected ResponsiveGeneralLayoutValidator()
        {
            _atomicItems = new List<ControlToFindInLayout>()
                {
                    ControlToFindRWDTextBlock("FormSectionTop"),
                    ControlToFindRWDTextBlock("FormSectionBottom"),
                    ControlToFindRWDTextBlock("FormSectionLeft"),
                    ControlToFindRWDTextBlock("FormSectionRight"),
                    ControlToFindRWDTextBlock("HiddenItems"), 
                    ControlToFindRWDTextBlock("BottomActions"), 
                    ControlToFindRWDTextBlock("TopActions"), 
                    ControlToFindRWDTextBlock("LeftActions"), 
                    ControlToFindRWDTextBlock("RightActions"), 
                    ControlToFindRWDTextBlock("Transaction"), 
                };
            _containerItems = new List<ControlToFindInLayout>();
        }

        protected override bool ValidateLayoutRelated(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            // The lookup XPath comes from the same ControlToFindRWDTextBlock helper that builds
            // the constructor's entries.
            var confirm = ControlToFindRWDTextBlock("ConditionalConfirm");

            bool isFound = xmlDocumentWebForm.SelectSingleNode(confirm.XPath()) != null;
            if (!isFound)
            {
                // The warning is logged at LayoutComplianceIssue level and carries a URL position
                // titled by Messages.HowToSolveThisProblem.
                outputMessages.Add(new OutputError(
                    string.Format(Messages.ControlNotFoundInLayoutValidationWarning, webPanel.Name, confirm.FriendlyToString()),
                    MessageLevel.LayoutComplianceIssue
                    , new IPosition[]{new UrlPosition("http://wiki.example/servlet/hwikibypageid?20957",Messages.HowToSolveThisProblem)}));
            }
            // The result is true whether or not ConditionalConfirm was found, so the warning never
            // fails validation.
            return true;
        }
        public static ResponsiveGeneralLayoutValidator GetInstance()
        {
            if (_responsiveGeneralLayoutValidator == null)
                return new ResponsiveGeneralLayoutValidator();
            else
                return _responsiveGeneralLayoutValidator;
        }
    }

    
}
