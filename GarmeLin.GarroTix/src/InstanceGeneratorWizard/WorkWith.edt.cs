/*
 * Drives the predefined-option step of the instance generator wizard for a WorkWith element.
 * Listing and applying options are handed to K2BESPredefinedOptionGenerator.OptionGenerator, and
 * the user's choice is stored in PatternResult.SelectedWorkWithOption. Previews apply the chosen
 * option to a dummy element obtained from GarroTixPreviewProvider and render it through
 * GridObjectPreviewProvider. Options whose metadata sets ShowOnlyIfHasDetailedFilters are offered
 * only when the element's filter section contains at least one filterAttribute.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Designer;
using Artech.Architecture.UI.Framework.Controls;
using GarmeLin.GarroTix.Editor;
using LanviRa.Utils;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.Common;
using Artech.Architecture.UI.Framework;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using LanviRa.Utils.Controls;
using GarmeLin.GarroTix.Generators;
using GarmeLin.GarroTix.Generators.UI;
using Artech.Packages.Patterns.UI;
using LanviRa.Utils.UI;
using Artech.Packages.Patterns.Objects.UI;
using TemplateConsts = Jalnora.SELDAZO.Common.TemplateConsts;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{ 
    public class WorkWithPredefinedOptionsController : PredefinedOptionsController  
    {
        #region IPropertiesAndSectionsGetter Members

        public override StyleObject GetStyleObject()
        {
            return ControllerHelper.GetStyleObject(this._workWithElement.Instance.Model);
        }
        #endregion
        #region IOptionsAndItemsGetter Members
    
        public override string Namespace()
        {
            return "WorkWith";
        }

        public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
        {
            return K2BESPredefinedOptionGenerator.OptionGenerator.GetWorkWithPredefinedOptionsFromMetadata(base.m_Model);
        }

        /// <summary>
        /// The result must be a PatternResult; the `as` cast yields null for any other type, and
        /// the assignment then throws.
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
            // The option is applied to this dummy element, so _workWithElement is not the object
            // changed by the preview.
            PatternInstanceElement previewWorkWith = GarroTixPreviewProvider.CreateAndGetDummyInstanceElement(this._workWithElement.Instance as PatternInstance, _workWithElement);

            // A null or empty selection skips applying an option and previews the dummy element as
            // returned.
            if (!string.IsNullOrEmpty(selectedOption))
            {
                K2BESPredefinedOptionGenerator.OptionGenerator.ApplyWorkWithPredefinedOption(selectedOption, previewWorkWith);
            }

            // Any exception raised while building or refreshing the preview becomes the
            // NoPreviewAvaiable output instead of reaching the wizard.
            try
            {
                GridObjectPreviewProvider provider = new GridObjectPreviewProvider(previewWorkWith);
                provider.RefreshContents();
                return provider.PreviewHtml;
            }
            catch (Exception e)
            {
                return ControllerHelper.NoPreviewAvaiable(e);
            }
        }

        /// <summary>
        /// Unlike GetPreviewHtml, this applies the option straight to the element passed in.
        /// </summary>
        public void ApplyOption(string optionCode, PatternInstanceElement workWithElement)
        {
            K2BESPredefinedOptionGenerator.OptionGenerator.ApplyWorkWithPredefinedOption(optionCode, workWithElement);
        }

        protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
        {
            // Every option passed here must be a WorkWithPredefinedOptionMetadata, or the cast
            // gives null and the property access throws.
            if ((predefinedOption as WorkWithPredefinedOptionMetadata).ShowOnlyIfHasDetailedFilters)
            {
                if (!this.HasDetailedFilters())
                {
                    return false;
                }
            }

            return true;
        }

        private bool HasDetailedFilters()
        {
            // With no "filter" child the method returns false, so filter-dependent options are
            // hidden.
            PatternInstanceElement filterSection = (PatternInstanceElement)this._workWithElement.SelectSingleElement("filter");
            if (filterSection != null)
            {
                // ".//filterAttribute" matches filterAttribute elements at any depth below the
                // filter section, not only its direct children.
                return filterSection.SelectElements(".//filterAttribute").Count > 0;
            }

            return false;
        }

        #endregion   
        
    }
}
