/*
 * Extends the list-page grid validator with two-pane master-detail controls. Its constructor runs
 * after the ResponsiveGridLayoutValidator and ResponsiveWWLayoutValidator constructors and appends
 * to the lists they built, which the base class then checks. ValidateLayoutRelated3 is reached
 * only through ResponsiveWWLayoutValidator.ValidateLayoutRelated2, so it runs only after the
 * filter section passes and WarningMissingViews returns true.
 */
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using System.Xml;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    /// <summary>
    /// Adds the two-pane items on top of the list-page lists. This class keeps one instance, so the
    /// items are appended once.
    /// </summary>
    class ResponsiveWWMasterDetailValidator : ResponsiveWWLayoutValidator
    {
        static readonly ResponsiveWWMasterDetailValidator Instance = new ResponsiveWWMasterDetailValidator();

        public static ResponsiveWWMasterDetailValidator GetInstance()
        {
            return Instance;
        }

        protected ResponsiveWWMasterDetailValidator()
        {
            // The lists are already filled when this runs. The 13 grid items plus the 2 list-page
            // items make 15, and these five additions bring the total to 20 required items. The
            // container list grows from 2 to 3.
            _atomicItems.Add(ControlToFindRWDTextBlock("TwoPaneNoItemSelected"));
            _atomicItems.Add(ControlToFindRWDTextBlock("TwoPaneMoreInformation"));
            _atomicItems.Add(ControlToFindRWDTextBlock("TwoPaneTitle"));
            _atomicItems.Add(new ControlToFindInLayout("component", "TwoPaneComponent", "WebComponent", true));
            _atomicItems.Add(ControlToFindRWDTable("TwoPaneNoItemSelectedContainer"));

            _containerItems.Add(ControlToFindRWDTable("TwoPaneActionsContainer"));
        }

        /// <summary>
        /// TwoPaneNoItemSelected must sit inside its container when the container is present. If
        /// the container is absent, the check passes.
        /// </summary>
        protected override bool ValidateLayoutRelated3(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            var twoPaneNoItemSelectedContainer = ControlToFindRWDTable("TwoPaneNoItemSelectedContainer");
            // A null result means the container is absent, and the method returns true with no
            // message.
            var twoPaneNoItemSelectedContainerNode = xmlDocumentWebForm.SelectSingleNode(twoPaneNoItemSelectedContainer.XPath());
            if (twoPaneNoItemSelectedContainerNode != null)
            {
                var twoPaneNoItemSelected = ControlToFindRWDTextBlock("TwoPaneNoItemSelected");
                // This search runs from the container node found above rather than from the
                // document.
                if (twoPaneNoItemSelectedContainerNode.SelectSingleNode(twoPaneNoItemSelected.XPath()) == null)
                {
                    // Example: the container exists but TwoPaneNoItemSelected lies outside it. One
                    // must-be-child message is added, naming both controls, and the method returns
                    // false.
                    outputMessages.Add(new OutputError(string.Format(Messages.LayoutValidationErrorMustBeChild, webPanel.Name, twoPaneNoItemSelected.FriendlyToString(), twoPaneNoItemSelectedContainer.FriendlyToString())));
                    return false;
                }
            }
            return true;
        }
    }
}
