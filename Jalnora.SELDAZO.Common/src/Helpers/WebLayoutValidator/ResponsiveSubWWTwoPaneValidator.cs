/*
 * Adds a two-pane rule to the ResponsiveSubWWValidator checks through the ValidateLayoutRelated3
 * override. The web form XML may leave out the TwoPaneNoItemSelectedContainer table. If that table
 * is there, it must contain the TwoPaneNoItemSelected text block. When it does not, one error is
 * recorded in the output messages and the method returns false.
 */
using System.Xml;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    class ResponsiveSubWWTwoPaneValidator : ResponsiveSubWWValidator
    {
        private static object _responsiveSubWWTwoPaneLayoutValidator;

        /// <summary>
        /// Returns the object held in the static field, cast to this type, when that field is set;
        /// otherwise it builds a new validator on each call.
        /// </summary>
        public static ResponsiveSubWWTwoPaneValidator GetInstance()
        {
            if (_responsiveSubWWTwoPaneLayoutValidator == null)
            {
                return new ResponsiveSubWWTwoPaneValidator();
            }
            return (ResponsiveSubWWTwoPaneValidator)_responsiveSubWWTwoPaneLayoutValidator;
        }

        protected override bool ValidateLayoutRelated3(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            ControlToFindInLayout controlToFindNoItemSelectedContainer = BaseLayoutValidator.ControlToFindRWDTable("TwoPaneNoItemSelectedContainer");
            XmlNode tableNoItemSelectedContainer = xmlDocumentWebForm.SelectSingleNode(controlToFindNoItemSelectedContainer.XPath());
            if (tableNoItemSelectedContainer != null)
            {
                ControlToFindInLayout controlToFindNoItemSelectedText = BaseLayoutValidator.ControlToFindRWDTextBlock("TwoPaneNoItemSelected");
                // The text-block search runs on the container node, not on the whole document.
                if (tableNoItemSelectedContainer.SelectSingleNode(controlToFindNoItemSelectedText.XPath()) != null)
                {
                    return true;
                }
                outputMessages.Add(new OutputError(string.Format(Messages.LayoutValidationErrorMustBeChild, webPanel.Name, controlToFindNoItemSelectedText.FriendlyToString(), controlToFindNoItemSelectedContainer.FriendlyToString())));
                return false;
            }
            return true;
        }
    }
}
