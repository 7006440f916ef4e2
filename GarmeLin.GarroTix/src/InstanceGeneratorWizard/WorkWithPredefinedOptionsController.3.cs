/*
 * Runs the Work With part of the instance-generator wizard's predefined-options step. It loads the
 * available options from metadata for m_Model and stores the chosen option code on a
 * PatternResult. To preview, it applies an option to a dummy instance element and renders that
 * element's grid. An option flagged ShowOnlyIfHasDetailedFilters is offered only when the filter
 * element of _workWithElement contains a filterAttribute. The style object and the design-system
 * family both come from ControllerHelper.
 */
using System;
using System.Collections.Generic;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Instances;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using LanviRa.Utils.UI.HtmlWizard;
using System.Windows.Forms;
using LanviRa.Utils;
using Artech.Packages.Patterns;
using Artech.UdmComponents.Framework.Instance;
using Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix.Editor;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
    public class WorkWithPredefinedOptionsController : PredefinedOptionsController
    {
        public override StyleObject GetStyleObject()
        {
            PatternInstanceElement workWithElement = _workWithElement;
            return ControllerHelper.GetStyleObject(workWithElement.Instance.Model);
        }

        #region IPredefinedOptionsController Members

        public override string Namespace()
        {
            return "WorkWith";
        }

        public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
        {
            return K2BESPredefinedOptionGenerator.OptionGenerator.GetWorkWithPredefinedOptionsFromMetadata(m_Model);
        }

        public override void SetSelectedOption(Result result, string selectedOption)
        {
            // result is expected to be a PatternResult, and the chosen code is stored there so
            // that GetSelectedOption can read it back.
            PatternResult patternResult = result as PatternResult;
            patternResult.SelectedWorkWithOption = selectedOption;
        }

        public override string GetSelectedOption(Result result)
        {
            return (result as PatternResult).SelectedWorkWithOption as string;
        }



        public override string GetPreviewHtml(Result result, string selectedOption)
        {
            // The option is applied to a dummy element obtained from GarroTixPreviewProvider, not
            // to _workWithElement directly.
            PatternInstanceElement previewInstance =
                GarroTixPreviewProvider.CreateAndGetDummyInstanceElement(_workWithElement.Instance as PatternInstance, _workWithElement);

            // A null or empty selection skips applying any option, so the preview shows the dummy
            // element as it was created.
            if (!String.IsNullOrEmpty(selectedOption))
                K2BESPredefinedOptionGenerator.OptionGenerator.ApplyWorkWithPredefinedOption(selectedOption, previewInstance);
            try
            {
                GridObjectPreviewProvider gridPreviewProvider =
                                                new GridObjectPreviewProvider(previewInstance);

                gridPreviewProvider.RefreshContents();

                return gridPreviewProvider.PreviewHtml;
            }
            catch (Exception e)
            {
                // A failure while building or refreshing the grid preview becomes
                // ControllerHelper's no-preview HTML instead of an exception; errors from applying
                // the option above fall outside this try.
                return ControllerHelper.NoPreviewAvaiable(e);
            }
        }


        #region GetPreviewHelpers  

        public void ApplyOption(string optionCode, PatternInstanceElement workWithElement)
        {
            K2BESPredefinedOptionGenerator.OptionGenerator.ApplyWorkWithPredefinedOption(optionCode, workWithElement);
        }

        #endregion

        protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
        {

            WorkWithPredefinedOptionMetadata option =
                                    predefinedOption as WorkWithPredefinedOptionMetadata;
            // Example: an option with ShowOnlyIfHasDetailedFilters set is hidden when the filter
            // has zero filterAttribute descendants, and an option without the flag is always
            // shown.
            if (option.ShowOnlyIfHasDetailedFilters && !HasDetailedFilters())
                return false;
            else
                return true;
        }

        private bool HasDetailedFilters()
        {
            PatternInstanceElement filter = _workWithElement.SelectSingleElement("filter") as PatternInstanceElement;
            // A missing filter element counts as having no detailed filters, and
            // .//filterAttribute matches at any depth under filter.
            return (filter != null && filter.SelectElements(".//filterAttribute").Count > 0);
        }
        #endregion

       
        #region Seccion de llamadas a Designers

        public override string GetDesignSystemFamily()
        {
            return ControllerHelper.GetDesingSystemFamily(m_Model);
        }

        #endregion
    }
}
