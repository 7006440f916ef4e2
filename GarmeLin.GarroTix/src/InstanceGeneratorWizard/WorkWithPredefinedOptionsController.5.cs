/*
 * Drives the predefined-options wizard page for a work-with pattern instance element, under the
 * "WorkWith" namespace. Option metadata and option application are delegated to
 * K2BESPredefinedOptionGenerator.OptionGenerator, and style and design-system family to
 * ControllerHelper. The chosen option code is stored on the PatternResult passed in. Previews
 * apply the option to an element obtained from GarroTixPreviewProvider and render it with
 * GridObjectPreviewProvider. Options that require detailed filters are hidden when the element's
 * filter has no filterAttribute.
 */
using Artech.Architecture.Common.Objects;
using GarmeLin.GarroTix.Editor;
using K2BESWebProperties;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using System.Collections.Generic;
using System.Linq;
using System;
using GarmeLin.GarroTix.UI;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
    public class WorkWithPredefinedOptionsController : PredefinedOptionsController
    {
        public override LanviRa.Utils.StyleObject GetStyleObject()
        {
            return ControllerHelper.GetStyleObject(this._workWithElement.Instance.Model);
        }

        public override string Namespace()
        {
			return "WorkWith";
        }

        public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
        {
            // The result argument is not used, and the list comes solely from m_Model.
            return K2BESPredefinedOptionGenerator.OptionGenerator.GetWorkWithPredefinedOptionsFromMetadata(m_Model);
        }

        public override void SetSelectedOption(Result result, string selectedOption)
        {
			// The selection is kept on the wizard result so that GetSelectedOption can read it
			// back later.
			PatternResult patternResult = result as PatternResult;
			patternResult.SelectedWorkWithOption = selectedOption;
        }

        public override string GetSelectedOption(Result result)
		{
			PatternResult patternResult = result as PatternResult;
			return patternResult.SelectedWorkWithOption;
		}

        public override string GetPreviewHtml(Result result, string selectedOption)
        {
			// The option is applied to the element returned here, not to _workWithElement itself.
			Jalnora.Packages.Patterns.Objects.PatternInstanceElement workWithElement = (Jalnora.Packages.Patterns.Objects.PatternInstanceElement)GarroTixPreviewProvider.CreateAndGetDummyInstanceElement(this._workWithElement.Instance as Jalnora.Packages.Patterns.Objects.PatternInstance, this._workWithElement);
			// A null or empty option previews the returned element with no option applied.
			if (!string.IsNullOrEmpty(selectedOption))
            {
				K2BESPredefinedOptionGenerator.OptionGenerator.ApplyWorkWithPredefinedOption(selectedOption, workWithElement);
            }
			try
			{
				GridObjectPreviewProvider PreviewProvider = new GridObjectPreviewProvider(workWithElement);
				PreviewProvider.RefreshContents();
				return PreviewProvider.PreviewHtml;
			}
			catch (Exception ex)
            {
				// Any exception while building or refreshing the preview becomes fallback HTML
				// from ControllerHelper instead of propagating.
				return ControllerHelper.NoPreviewAvaiable(ex);
			}
        }

		/// <summary>
		/// Applies the option directly to the caller's element, whereas GetPreviewHtml works on its
		/// own element.
		/// </summary>
		public void ApplyOption(string optionCode, Jalnora.Packages.Patterns.Objects.PatternInstanceElement workWithElement)
        {
			K2BESPredefinedOptionGenerator.OptionGenerator.ApplyWorkWithPredefinedOption(optionCode, workWithElement);
		}

		protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
		{
			// Only options flagged ShowOnlyIfHasDetailedFilters are checked, and every other
			// option is always shown.
			if ((predefinedOption as WorkWithPredefinedOptionMetadata).ShowOnlyIfHasDetailedFilters)
			{
				if (!HasDetailedFilters()) 
					return false;
			}
			return true;
		}

		private bool HasDetailedFilters()
        {
			Jalnora.Packages.Patterns.Objects.PatternInstanceElement filterDef = (Jalnora.Packages.Patterns.Objects.PatternInstanceElement)_workWithElement.SelectSingleElement("filter");
			// ".//filterAttribute" matches at any depth below the filter element. A missing filter
			// element, or one with no such descendants, counts as having no detailed filters.
			return filterDef != null && filterDef.SelectElements(".//filterAttribute").Count() > 0;
        }

		public override string GetDesignSystemFamily()
		{
			return ControllerHelper.GetDesingSystemFamily(m_Model);
		}
	}
}
