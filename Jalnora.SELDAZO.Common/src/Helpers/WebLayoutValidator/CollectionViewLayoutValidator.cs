/*
 * Checks a collection-view web form's layout XML. The constructor leaves both control lists empty.
 * The override requires a ContentPlaceholder section and a ContentViewToolbar textblock, then
 * passes the form to ResponsivePELRETECValidator.ValidateFilterSection. One instance is built when
 * the class is first used and is shared through the public Instance field.
 */
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator;
using LanviRa.Resources;
using System.Xml;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    internal class CollectionViewLayoutValidator : BaseLayoutValidator
    {
        public static readonly CollectionViewLayoutValidator Instance = new CollectionViewLayoutValidator();

        private CollectionViewLayoutValidator()
        {
            // Both lists start empty, so the base-class fields _atomicItems and _containerItems
            // get no entries from this layout.
            _atomicItems = new System.Collections.Generic.List<ControlToFindInLayout>();
            _containerItems = new System.Collections.Generic.List<ControlToFindInLayout>(); ;
        }

        protected override bool ValidateLayoutRelated(Artech.Genexus.Common.Objects.WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            var isValid = true;

            // The && chain short-circuits: when the placeholder check fails, the filter section is
            // never examined, so at most one of the two checks adds an error.
            isValid = isValid && ValidateContentPlaceholder(webPanel, xmlDocumentWebForm, outputMessages);
            isValid = isValid && ResponsivePELRETECValidator.ValidateFilterSection(webPanel, xmlDocumentWebForm, outputMessages);

            return isValid;
        }

        bool ValidateContentPlaceholder(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            // The checks run in order and return at the first missing node, so a form lacking both
            // gets only the ContentPlaceholder error.
            if (xmlDocumentWebForm.SelectSingleNode("//section[@controlName='ContentPlaceholder']") == null)
            {
                outputMessages.Add(new OutputError(string.Format(Messages.LayoutErrorContentPlaceholderNotFound, webPanel.Name)));
                return false;
            }

            if (xmlDocumentWebForm.SelectSingleNode("//textblock[@controlName=\"ContentViewToolbar\"]") == null)
            {
                outputMessages.Add(new OutputError(string.Format(Messages.LayoutErrorContentViewToolbarNotFound, webPanel.Name)));
                return false;
            }

            return true;
        }
    }
}
