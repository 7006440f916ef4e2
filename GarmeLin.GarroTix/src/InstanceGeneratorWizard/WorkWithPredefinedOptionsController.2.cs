/*
 * Adapts the generic predefined-options controller to WorkWith pattern instances. Option metadata
 * comes from the shared generator for the inherited model. The chosen option code is stored on the
 * PatternResult as SelectedWorkWithOption. Previews apply the option to a dummy instance element
 * and render it, while ApplyOption changes the real `_workWithElement`. Options flagged as needing
 * detailed filters are offered only when the WorkWith has at least one filter attribute.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Storage;
using Artech.Architecture.Language.Base.Parser;
using Artech.Architecture.Language.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Diagnostics.Visualization;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Properties.UI;
using Artech.Common.Properties.UI.Panels;
using Artech.Packages.Patterns.Managers;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using Artech.Packages.Patterns.Objects.Messages;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.HtmlWizard;
using Artech.Common;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using LanviRa.Utils.Preview;
using Artech.Common.Objects;
using Artech.Packages.Patterns.UI.Dialog;
using Artech.Genexus.Common;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Editor;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
    public class WorkWithPredefinedOptionsController : PredefinedOptionsController
    {
        public override StyleObject GetStyleObject()
        {
            // Style is resolved from the model that owns the edited element's instance;
            // `_workWithElement` must be a PatternInstanceElement for the member access to
            // succeed.
            return ControllerHelper.GetStyleObject((_workWithElement as PatternInstanceElement).Instance.Model);
        }

        public override string Namespace()
        {
            return "WorkWith";
        }

        public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
        {
            var generator = K2BESPredefinedOptionGenerator.OptionGenerator;
            // The list depends only on the inherited model, so every result sees the same
            // candidate options.
            return generator.GetWorkWithPredefinedOptionsFromMetadata(m_Model);
        }

        /// <summary>
        /// Stores the code on the PatternResult so GetSelectedOption can read it back; `result`
        /// must be a PatternResult.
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
            // The option is tried on this dummy element, so previewing never changes
            // `_workWithElement`.
            PatternInstanceElement previewDummyInstance = GarroTixPreviewProvider.CreateAndGetDummyInstanceElement((_workWithElement as PatternInstanceElement).Instance as PatternInstance, (PatternInstanceElement)_workWithElement);

            // A null or empty selection previews the element with no option applied.
            if (!string.IsNullOrEmpty(selectedOption))
                K2BESPredefinedOptionGenerator.OptionGenerator.ApplyWorkWithPredefinedOption(selectedOption, previewDummyInstance);

            // Only rendering sits in the try: a failure there becomes fallback HTML, while an
            // exception from applying the option still propagates.
            try
            {
                var p = new GridObjectPreviewProvider(previewDummyInstance);
                p.RefreshContents();
                return p.PreviewHtml;
            }
            catch (Exception ex)
            {
                return ControllerHelper.NoPreviewAvaiable(ex);

            }
        }

        public void ApplyOption(string optionCode)
        {
            // Unlike GetPreviewHtml, this changes the real element.
            K2BESPredefinedOptionGenerator.OptionGenerator.ApplyWorkWithPredefinedOption(optionCode, (PatternInstanceElement)_workWithElement);
        }

        protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
        {
            WorkWithPredefinedOptionMetadata workWithOption = predefinedOption as WorkWithPredefinedOptionMetadata;

            // Options without the flag are always shown, and flagged ones only when detailed
            // filters exist; the `as` cast expects WorkWith metadata.
            return (!workWithOption.ShowOnlyIfHasDetailedFilters || HasDetailedFilters());
        }

        private bool HasDetailedFilters()
        {
            //check if there are detailed filters in the WorkWith
            string filterXPath = "filter";
            // Finds the direct child "filter"; the result is true only if it exists and has a
            // filterAttribute descendant at any depth.
            PatternInstanceElement myDefaultPart = (PatternInstanceElement)(_workWithElement as PatternInstanceElement).SelectSingleElement(filterXPath);

            return myDefaultPart != null && myDefaultPart.SelectElements(".//filterAttribute").Count > 0;
        }


        public override string GetDesignSystemFamily()
        {
            return ControllerHelper.GetDesingSystemFamily(m_Model);
        }
    }
}
