/*
 * Adds a two-pane rule to the ResponsiveWWLayoutValidator checks in ValidateLayoutRelated3. A form
 * without the TwoPaneNoItemSelectedContainer table passes. A form that has the table passes only
 * if the TwoPaneNoItemSelected text block is found under it. Otherwise a must-be-child error is
 * added to the output messages and the method returns false.
 */
using System.Xml;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    class ResponsiveWWTwoPaneValidator : ResponsiveWWLayoutValidator
    {
        private static object _responsiveWWTwoPaneLayoutValidator;

        /// <summary>
        /// Hands back the object in the static field, cast to this type, when one is set; otherwise
        /// it constructs a fresh validator each time.
        /// </summary>
        public static ResponsiveWWTwoPaneValidator GetInstance()
        {
            if (_responsiveWWTwoPaneLayoutValidator == null)
            {
                return new ResponsiveWWTwoPaneValidator();
            }
            return (ResponsiveWWTwoPaneValidator)_responsiveWWTwoPaneLayoutValidator;
        }
        protected override bool ValidateLayoutRelated3(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            ControlToFindInLayout controlToFindNoItemSelectedContainer = BaseLayoutValidator.ControlToFindRWDTable("TwoPaneNoItemSelectedContainer");
            XmlNode tableNoItemSelectedContainer = xmlDocumentWebForm.SelectSingleNode(controlToFindNoItemSelectedContainer.XPath());
            if (tableNoItemSelectedContainer != null)
            {
                ControlToFindInLayout controlToFindNoItemSelectedText = BaseLayoutValidator.ControlToFindRWDTextBlock("TwoPaneNoItemSelected");
                if (tableNoItemSelectedContainer.SelectSingleNode(controlToFindNoItemSelectedText.XPath()) != null)
                {
                    return true;
                }
                // The message is filled with the panel name, the text block's friendly name and
                // the container's friendly name, in that order.
                outputMessages.Add(new OutputError(string.Format(Messages.LayoutValidationErrorMustBeChild, webPanel.Name, controlToFindNoItemSelectedText.FriendlyToString(), controlToFindNoItemSelectedContainer.FriendlyToString())));
                return false;
            }
            return true;
        }
    }
}
