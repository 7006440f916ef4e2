/*
 * Checks an entity manager's layout XML. The constructor lists eight textblocks and no containers
 * for the base class. The override first demands a TabbedView or ComponentsSection textblock, then
 * defers to the base implementation.
 */
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Xml;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    internal class ResponsiveEntityManagerLayoutValidator : BaseLayoutValidator
    {
        /// <summary>
        /// Nothing in this class assigns this field, so it stays null and GetInstance takes the
        /// branch that builds a new validator on every call, rerunning the constructor.
        /// </summary>
        static ResponsiveEntityManagerLayoutValidator _responsiveEntityManagerLayoutValidator = null;

        protected ResponsiveEntityManagerLayoutValidator()
        {
            _atomicItems = new List<ControlToFindInLayout>() {
                ControlToFindRWDTextBlock("Description"), 
                ControlToFindRWDTextBlock("BottomFixedData"),  
                ControlToFindRWDTextBlock("BackToWorkWith"),  
                ControlToFindRWDTextBlock("FormSectionTop"),
                ControlToFindRWDTextBlock("FormSectionBottom"),
                ControlToFindRWDTextBlock("FormSectionLeft"),
                ControlToFindRWDTextBlock("FormSectionRight"),
                ControlToFindRWDTextBlock("HiddenItems")};

            _containerItems = new List<ControlToFindInLayout>();
        }

        public static ResponsiveEntityManagerLayoutValidator GetInstance()
        {
            if (_responsiveEntityManagerLayoutValidator == null)
                return new ResponsiveEntityManagerLayoutValidator();
            else
                return _responsiveEntityManagerLayoutValidator;
        }

        protected override bool ValidateLayoutRelated(Artech.Genexus.Common.Objects.WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            var hasTabbedView = xmlDocumentWebForm.SelectSingleNode("//textblock[@controlName='TabbedView']") != null;
            var hasComponentSection = xmlDocumentWebForm.SelectSingleNode("//textblock[@controlName='ComponentsSection']") != null;

            // Either textblock is enough; the check fails only when both are absent, and then the
            // base check is not run.
            if (!(hasTabbedView || hasComponentSection))
            {
                // This message is logged at MessageLevel.DeprecatedApi and, unlike the other
                // errors here, carries no web panel name.
                outputMessages.Add(new OutputError(Messages.EntityManagerLayoutsMustContainTabbedViewOrComponentsSection, MessageLevel.DeprecatedApi));
                return false;
            }

            // Reached only after the TabbedView/ComponentsSection check passes, so the base result
            // becomes this method's result.
            return base.ValidateLayoutRelated(webPanel, xmlDocumentWebForm, outputMessages);
        }
    }
    
}
