/*
 * Supplies the "WorkWith" set of predefined options for a wizard page. It lists the options
 * generated from the model's metadata and stores or reads back the chosen option on the pattern
 * result. It renders an HTML preview of an option and hides options whose definition needs
 * detailed filters the work-with element lacks. The preview is built from the element returned by
 * CreateAndGetDummyInstanceElement, and ApplyOption is run on that element rather than on
 * _workWithElement.
 */
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Language.Services;
using Jalnora.Architecture.UI.Framework.Editor;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Parts.WorkWith;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.UI.WorkWithDevices;
using GarmeLin.GarroTix.Editor;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using System;
using System.Collections.Generic;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
    public class WorkWithPredefinedOptionsController : PredefinedOptionsController
    {
        public override LanviRa.Utils.StyleObject GetStyleObject()
        {
            return ControllerHelper.GetStyleObject(_workWithElement.Instance.Model);
        }

        public override string Namespace() { return "WorkWith"; }

        public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
        {
            // The option list is built from m_Model alone; the result argument is not consulted.
            return K2BESPredefinedOptionGenerator.OptionGenerator.GetWorkWithPredefinedOptionsFromMetadata(m_Model);
        }

        /// <summary>
        /// Writes the choice into SelectedWorkWithOption, the same member GetSelectedOption reads
        /// back.
        /// </summary>
        public override void SetSelectedOption(Result result, string selectedOption)
        {
            (result as PatternResult).SelectedWorkWithOption = selectedOption;
        }

        public override string GetSelectedOption(Result result)
        {
            return (result as PatternResult).SelectedWorkWithOption;
        }

        public override string GetPreviewHtml(Result result, string selectedOption)
        {
            // ApplyOption below works on this element instead of on _workWithElement itself.
            PatternInstanceElement workWithElement = GarroTixPreviewProvider.CreateAndGetDummyInstanceElement(_workWithElement.Instance as PatternInstance, _workWithElement);
            // A null or empty selection previews the element with no option applied.
            if (!string.IsNullOrEmpty(selectedOption))
            {
                ApplyOption(selectedOption, workWithElement);
            }
            try
            {
                GridObjectPreviewProvider objectProvider = new GridObjectPreviewProvider(workWithElement);
                // RefreshContents is called before PreviewHtml is read, so the HTML reflects the
                // element after any option was applied.
                objectProvider.RefreshContents();
                return objectProvider.PreviewHtml;
            }
            catch (Exception ex)
            {
                // Any exception from building the preview is turned into the fallback HTML from
                // NoPreviewAvaiable instead of reaching the caller.
                return ControllerHelper.NoPreviewAvaiable(ex);
            }
        }
        public void ApplyOption(string optionCode, PatternInstanceElement workWithElement)
        {
            K2BESPredefinedOptionGenerator.OptionGenerator.ApplyWorkWithPredefinedOption(optionCode, workWithElement);
        }

        protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
        {
            // Options flagged ShowOnlyIfHasDetailedFilters are hidden when HasDetailedFilters is
            // false; every other option is shown.
            if ((predefinedOption as WorkWithPredefinedOptionMetadata).ShowOnlyIfHasDetailedFilters && !HasDetailedFilters())
                return false;

            return true;
        }

        private bool HasDetailedFilters()
        {
            // Only the first "filter" child is checked, and ".//filterAttribute" matches at any
            // depth beneath it. A missing filter node, or one with no filterAttribute descendants,
            // counts as no detailed filters.
            PatternInstanceElement filtersElement = _workWithElement.SelectSingleElement("filter");

            return (filtersElement != null && filtersElement.SelectElements(".//filterAttribute").Count > 0);
        }

        public override string GetDesignSystemFamily()
        {
            return ControllerHelper.GetDesingSystemFamily(m_Model);
        }
    }
}
