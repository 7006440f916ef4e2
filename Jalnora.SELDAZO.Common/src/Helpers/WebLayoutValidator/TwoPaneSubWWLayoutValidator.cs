/*
 * Extends the SubWwLayoutValidator checks through ValidateLayoutRelated2 with one two-pane rule:
 * if the form has a TwoPaneNoItemSelectedContainer table, the TwoPaneNoItemSelected text block
 * must be found under it. Forms without the container pass unchanged. A missing text block adds
 * one error and returns false.
 */
using System.Xml;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    class TwoPaneSubWWLayoutValidator : SubWwLayoutValidator
    {
        private static object _twoPaneLayoutValidator;

        /// <summary>
        /// Returns the static field's object cast to this type when it is set; otherwise it returns
        /// a new instance each call.
        /// </summary>
        public static TwoPaneSubWWLayoutValidator GetInstance()
        {
            if (_twoPaneLayoutValidator == null)
            {
                return new TwoPaneSubWWLayoutValidator();
            }
            return (TwoPaneSubWWLayoutValidator)_twoPaneLayoutValidator;
        }
        
        protected override bool ValidateLayoutRelated2(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            // The descriptor is built directly from tag, control name, type name and false, where
            // the responsive validators call BaseLayoutValidator.ControlToFindRWDTable.
            ControlToFindInLayout controlToFindNoItemSelectedContainer = new ControlToFindInLayout("TABLE", "TwoPaneNoItemSelectedContainer", "Table", false);
            XmlNode noItemSelectedContainer = xmlDocumentWebForm.SelectSingleNode(controlToFindNoItemSelectedContainer.XPath());

            // No container means the two-pane section is absent, so there is nothing to check.
            if (noItemSelectedContainer == null)
            {
                return true;
            }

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
