/*
 * Drives the predefined-options step of a wizard for a work with pattern element. The option list
 * comes from the model's metadata, and the option the user picks is stored on the wizard's
 * PatternResult and read back from it. Each preview is rendered from an element obtained from
 * GarroTixPreviewProvider after the option is applied to it. Options flagged as needing detailed
 * filters are hidden when the element has no filter attributes. ApplyOption writes a chosen option
 * onto the constructor's element or onto one the caller passes.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Editor;
using LanviRa.Utils;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using System.Runtime.CompilerServices;
using LanviRa.Utils.PredefinedOptionsWizard;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
    public class WorkWithPredefinedOptionsController : PredefinedOptionsController
    {
        // The element and the constructor the wizard container calls.
        private readonly PatternInstanceElement _workWithElement;

        /// <summary>
        /// The base controller gets the parent of the element's instance, not the instance itself,
        /// along with the model. A null workWithInstanceElement or a null Instance makes this base
        /// call throw.
        /// </summary>
        public WorkWithPredefinedOptionsController(KBModel model, PatternInstanceElement workWithInstanceElement) : base(workWithInstanceElement.Instance.Parent, model)
        {
            _workWithElement = workWithInstanceElement;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StyleObject GetStyleObject()
        {
            return ControllerHelper.GetStyleObject(_workWithElement.Instance.Model);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string Namespace()
        {
            return "WorkWith";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
        {
            // The result argument is not used, so the option list depends only on the model held
            // by the base class.
            return K2BESPredefinedOptionGenerator.OptionGenerator.GetWorkWithPredefinedOptionsFromMetadata(m_Model);
        }

        /// <summary>
        /// The selection lives on the wizard result, which must be a PatternResult. With any other
        /// type the as cast yields null, and both this setter and GetSelectedOption throw
        /// NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetSelectedOption(Result result, string selectedOption)
        {
            (result as PatternResult).SelectedWorkWithOption = selectedOption;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSelectedOption(Result result)
        {
            return (result as PatternResult).SelectedWorkWithOption;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetPreviewHtml(Result result, string selectedOption)
        {
            // The option is applied to the element this call returns, so the preview never calls
            // ApplyWorkWithPredefinedOption on _workWithElement.
            PatternInstanceElement workWithElement = GarroTixPreviewProvider.CreateAndGetDummyInstanceElement(_workWithElement.Instance as PatternInstance, _workWithElement);
            // A null or empty selection previews the element with no option applied.
            if (!String.IsNullOrEmpty(selectedOption))
            {
                K2BESPredefinedOptionGenerator.OptionGenerator.ApplyWorkWithPredefinedOption(selectedOption, workWithElement);
            }

            // Any exception thrown while building or refreshing the grid preview becomes the
            // no-preview HTML from ControllerHelper instead of reaching the wizard.
            try
            {
                GridObjectPreviewProvider provider = new GridObjectPreviewProvider(workWithElement);
                provider.RefreshContents();
                return provider.PreviewHtml;
            }
            catch (Exception ex)
            {
                return ControllerHelper.NoPreviewAvaiable(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyOption(string optionCode)
        {
            // This overload changes the element given to the constructor.
            K2BESPredefinedOptionGenerator.OptionGenerator.ApplyWorkWithPredefinedOption(optionCode, _workWithElement);
        }

        // The form the wizard container calls: the option applied to the work with element given.
        public void ApplyOption(string optionCode, PatternInstanceElement workWithElement)
        {
            K2BESPredefinedOptionGenerator.OptionGenerator.ApplyWorkWithPredefinedOption(optionCode, workWithElement);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
        {
            // An option whose ShowOnlyIfHasDetailedFilters is false is always shown. One with true
            // is shown only when HasDetailedFilters finds at least one filterAttribute. The
            // metadata must be a WorkWithPredefinedOptionMetadata, or the cast gives null and the
            // read throws.
            return !(predefinedOption as WorkWithPredefinedOptionMetadata).ShowOnlyIfHasDetailedFilters || HasDetailedFilters();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasDetailedFilters()
        {
            // Without a filter child the element has no detailed filters, and false is returned
            // without searching further.
            PatternInstanceElement detailedFiltersElement = _workWithElement.SelectSingleElement("filter");
            return detailedFiltersElement != null && detailedFiltersElement.SelectElements(".//filterAttribute").Count > 0;//We make a select inside because sometimes we want a filterAttribute at root level and not just attributes inside of conditional filters
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDesignSystemFamily()
        {
            return ControllerHelper.GetDesingSystemFamily(m_Model);
        }
    }
}
