/*
 * Drives a wizard step that offers predefined options for a WorkWith pattern element, with listing
 * and applying options handed to K2BESPredefinedOptionGenerator.OptionGenerator. The chosen option
 * code is stored on, and read back from, the wizard result, which is expected to be a
 * PatternResult. For a preview, GarroTixPreviewProvider creates a dummy instance element, the
 * option is applied to that element rather than to _workWithElement, and GridObjectPreviewProvider
 * renders the result as HTML. Options whose metadata sets ShowOnlyIfHasDetailedFilters are offered
 * only when the element's filter contains filterAttribute entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
    #region WorkWithPredefinedOptions
    public class WorkWithPredefinedOptionsController : LanviRa.Utils.UI.HtmlWizard.PredefinedOptions.PredefinedOptionsController
    {
        public override LanviRa.Utils.StyleObject GetStyleObject()
        {
            return ControllerHelper.GetStyleObject(_workWithElement.Instance.Model);
        }
        public override string Namespace()
        {
            return "WorkWith";
        }
        
        public override IEnumerable<LanviRa.Utils.UI.HtmlWizard.PredefinedOptions.GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(LanviRa.Utils.UI.HtmlWizard.PredefinedOptions.Result result)
        {
            return K2BESPredefinedOptionGenerator.OptionGenerator.GetWorkWithPredefinedOptionsFromMetadata(m_Model);
        }
        public override void SetSelectedOption(LanviRa.Utils.UI.HtmlWizard.PredefinedOptions.Result result, string selectedOption)
        {
            (result as PatternResult).SelectedWorkWithOption = selectedOption;
        }

        public override string GetSelectedOption(LanviRa.Utils.UI.HtmlWizard.PredefinedOptions.Result result)
        {
            return (result as PatternResult).SelectedWorkWithOption;
        }
        public override string GetPreviewHtml(LanviRa.Utils.UI.HtmlWizard.PredefinedOptions.Result result, string selectedOption)
        {

            Jalnora.Packages.Patterns.Objects.PatternInstanceElement workWithElementDummy;
            
            workWithElementDummy = GarmeLin.GarroTix.Editor.GarroTixPreviewProvider.CreateAndGetDummyInstanceElement(_workWithElement.Instance as Jalnora.Packages.Patterns.Objects.PatternInstance, _workWithElement);
            // A null or empty selection previews the dummy element exactly as it was created, with
            // no option applied.
            if (!string.IsNullOrEmpty(selectedOption))
                ApplyOption(selectedOption, workWithElementDummy);

            // Only building and refreshing the preview are guarded here, and their exceptions
            // become ControllerHelper's no-preview output. Failures while creating the dummy or
            // applying the option reach the caller instead.
            try
            {
                GarmeLin.GarroTix.Editor.GridObjectPreviewProvider preview = new GarmeLin.GarroTix.Editor.GridObjectPreviewProvider(workWithElementDummy);
                preview.RefreshContents();
                return preview.PreviewHtml;
            }
            catch(Exception e)
            {
                return ControllerHelper.NoPreviewAvaiable(e);
            }
        }
        /// <summary>
        /// This is also the method that GetPreviewHtml uses, so it applies the option to whatever
        /// element it receives, whether real or dummy.
        /// </summary>
        public void ApplyOption(string optionCode, Jalnora.Packages.Patterns.Objects.PatternInstanceElement workWithElement)
        {
            K2BESPredefinedOptionGenerator.OptionGenerator.ApplyWorkWithPredefinedOption(optionCode, workWithElement);
        }

        protected override bool ShowPredefinedOptionBasedOnDefinition(LanviRa.Utils.UI.HtmlWizard.PredefinedOptions.GenericPredefinedOptionMetadata predefinedOption)
        {
            // Options without the flag are always shown, while flagged options also need
            // HasDetailedFilters to return true.
            if ((predefinedOption as WorkWithPredefinedOptionMetadata).ShowOnlyIfHasDetailedFilters)
            { 
                if (!HasDetailedFilters())
                    return false;
            }
            return true;
        }

        private bool HasDetailedFilters()
        {
            var elementFilter = _workWithElement.SelectSingleElement("filter");
            // ".//filterAttribute" matches descendants at any depth under the filter element. A
            // missing filter element, or one with no such descendants, counts as having no
            // detailed filters.
            return elementFilter != null && elementFilter.SelectElements(".//filterAttribute").Count() > 0;
        }
        public override string GetDesignSystemFamily()
        {
            return ControllerHelper.GetDesingSystemFamily(m_Model);
        }
    }
    #endregion


}
