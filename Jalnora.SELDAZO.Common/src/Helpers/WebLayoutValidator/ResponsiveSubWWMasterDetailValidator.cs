/*
 * Extends the sub work-with check to master-detail two-pane layouts. The constructor appends
 * two-pane controls to the inherited lists. ValidateLayoutRelated3 adds a nesting rule that runs
 * last in the grid validator's chain. One instance is built eagerly and shared.
 */
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using System.Xml;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    class ResponsiveSubWWMasterDetailValidator : ResponsiveSubWWValidator
    {
        static readonly ResponsiveSubWWMasterDetailValidator Instance = new ResponsiveSubWWMasterDetailValidator();

        public static ResponsiveSubWWMasterDetailValidator GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Base constructors run first, so these Add calls extend the grid lists: thirteen atomic
        /// entries become eighteen, and two containers become three.
        /// </summary>
        protected ResponsiveSubWWMasterDetailValidator()
        {
            _atomicItems.Add(ControlToFindRWDTextBlock("TwoPaneNoItemSelected"));
            _atomicItems.Add(ControlToFindRWDTextBlock("TwoPaneMoreInformation"));
            _atomicItems.Add(ControlToFindRWDTextBlock("TwoPaneTitle"));
            _atomicItems.Add(new ControlToFindInLayout("component", "TwoPaneComponent", "WebComponent", true));
            _atomicItems.Add(ControlToFindRWDTable("TwoPaneNoItemSelectedContainer"));

            _containerItems.Add(ControlToFindRWDTable("TwoPaneActionsContainer"));
        }

        protected override bool ValidateLayoutRelated3(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            var twoPaneNoItemSelectedContainer = ControlToFindRWDTable("TwoPaneNoItemSelectedContainer");
            var twoPaneNoItemSelectedContainerNode = xmlDocumentWebForm.SelectSingleNode(twoPaneNoItemSelectedContainer.XPath());
            // When the container is absent, no error is raised here; only its presence triggers
            // the nesting check.
            if (twoPaneNoItemSelectedContainerNode != null)
            {
                var twoPaneNoItemSelected = ControlToFindRWDTextBlock("TwoPaneNoItemSelected");
                // The lookup is made from the container node. On failure, the error names the
                // panel, the textblock and the container it must sit in.
                if (twoPaneNoItemSelectedContainerNode.SelectSingleNode(twoPaneNoItemSelected.XPath()) == null)
                {
                    outputMessages.Add(new OutputError(string.Format(Messages.LayoutValidationErrorMustBeChild, webPanel.Name, twoPaneNoItemSelected.FriendlyToString(), twoPaneNoItemSelectedContainer.FriendlyToString())));
                    return false;
                }
            }
            return true;
        }
    }
}
