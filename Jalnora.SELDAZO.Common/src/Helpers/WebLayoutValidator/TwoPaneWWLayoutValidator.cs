/*
 * Adds one two-pane rule to the WWLayoutValidator checks in ValidateLayoutRelated2. The
 * TwoPaneNoItemSelectedContainer table is optional. When it is present, the TwoPaneNoItemSelected
 * text block must appear under it, or an error naming the panel and both controls is added and the
 * method returns false.
 */
using System.Xml;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    class TwoPaneWWLayoutValidator : WWLayoutValidator
    {
        private static object _twoPaneLayoutValidator;

        /// <summary>
        /// Uses the object in the static field, cast to this type, if it is set; otherwise a new
        /// validator is returned on every call.
        /// </summary>
        public static TwoPaneWWLayoutValidator GetInstance()
        {
            if (_twoPaneLayoutValidator == null)
            {
                return new TwoPaneWWLayoutValidator();
            }
            return (TwoPaneWWLayoutValidator)_twoPaneLayoutValidator;
        }

        protected override bool ValidateLayoutRelated2(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            ControlToFindInLayout controlToFindNoItemSelectedContainer = new ControlToFindInLayout("TABLE", "TwoPaneNoItemSelectedContainer", "Table", false);
            XmlNode noItemSelectedContainer = xmlDocumentWebForm.SelectSingleNode(controlToFindNoItemSelectedContainer.XPath());

            if (noItemSelectedContainer == null)
            {
                return true;
            }

            // This is reached only once the container exists; the gxTextBlock tag and TextBlock
            // type describe the text block to match.
            ControlToFindInLayout controlToFindNoItemSelectedText = new ControlToFindInLayout("gxTextBlock", "TwoPaneNoItemSelected", "TextBlock", false);
            if (noItemSelectedContainer.SelectSingleNode(controlToFindNoItemSelectedText.XPath()) == null)
            {
                outputMessages.Add(new OutputError(string.Format(Messages.LayoutValidationErrorMustBeChild, webPanel.Name, controlToFindNoItemSelectedText.FriendlyToString(), controlToFindNoItemSelectedContainer.FriendlyToString())));
                return false;
            }
            return true;
        }
    }
}
