/*
 * Runs the predefined-options wizard for an entity manager element under the "EntityManager"
 * namespace. Options come from model metadata through the shared option generator, and the chosen
 * option code is stored on the wizard's PatternResult. Previews apply an option to a dummy
 * instance element built from the real one. The real element changes only through ApplyOption.
 * Some options are shown only when the element has enough components.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using GarmeLin.GarroTix.Editor;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using System.Linq;
using System.Collections.Generic;
using System;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using LanviRa.Utils.PredefinedOptionsWizard;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
    public partial class EntityManagerPredefinedOptionsController : PredefinedOptionsController
    {
        // The element and the constructor the wizard container calls.
        private readonly PatternInstanceElement _entityManagerElement;

        /// <summary>
        /// The base receives the instance's parent and the model. The element is kept for previews,
        /// component counts and the one-argument ApplyOption.
        /// </summary>
        public EntityManagerPredefinedOptionsController(KBModel model, PatternInstanceElement entityManagerElement) : base(entityManagerElement.Instance.Parent, model)
        {
            _entityManagerElement = entityManagerElement;
        }

        public override string Namespace() => "EntityManager";
        public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result) =>
            K2BESPredefinedOptionGenerator.OptionGenerator.GetEntityManagerPredefinedOptionsFromMetadata(m_Model);

        /// <summary>
        /// The result must be a PatternResult, since both accessors read and write its
        /// SelectedEntityManagerOption.
        /// </summary>
        public override void SetSelectedOption(Result result, string selectedOption) => (result as PatternResult).SelectedEntityManagerOption = selectedOption;

        public override string GetSelectedOption(Result result) => (result as PatternResult).SelectedEntityManagerOption;

        public override string GetPreviewHtml(Result result, string selectedOption)
        {
            // The option is applied to this dummy element rather than to _entityManagerElement.
            PatternInstanceElement dummyInstanceElement = GarroTixPreviewProvider.CreateAndGetDummyInstanceElement(_entityManagerElement.Instance as PatternInstance, _entityManagerElement);

            // A null or empty selection previews the dummy element with no option applied.
            if (!string.IsNullOrEmpty(selectedOption))
                K2BESPredefinedOptionGenerator.OptionGenerator.ApplyEntityManagerPredefinedOption(selectedOption, dummyInstanceElement);

            // Any exception while building or refreshing the preview becomes the no-preview HTML
            // instead of reaching the wizard.
            try
            {
                EntityManagerPreviewProvider entityManagerPreviewProvider = new EntityManagerPreviewProvider(dummyInstanceElement);
                entityManagerPreviewProvider.RefreshContents();
                return entityManagerPreviewProvider.PreviewHtml;
            }
            catch (Exception ex)
            {
                return ControllerHelper.NoPreviewAvaiable(ex);
            }
        }

        public override StyleObject GetStyleObject() => ControllerHelper.GetStyleObject(_entityManagerElement.Instance.Model);

        /// <summary>
        /// Applies the option to the element this controller was built with.
        /// </summary>
        public void ApplyOption(string optionCode) => K2BESPredefinedOptionGenerator.OptionGenerator.ApplyEntityManagerPredefinedOption(optionCode, _entityManagerElement);
        // The form the wizard container calls: the option applied to the entity manager element given.
        public void ApplyOption(string optionCode, PatternInstanceElement entityManagerElement) => K2BESPredefinedOptionGenerator.OptionGenerator.ApplyEntityManagerPredefinedOption(optionCode, entityManagerElement);

        protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
        {
            var currentOption = predefinedOption as EntityManagerPredefinedOptionsMetadata;
            // A threshold of zero or less always shows the option. Otherwise the count must
            // strictly exceed it, so a threshold of 2 shows the option with 3 components and hides
            // it with 2.
            return currentOption.ShowOnlyIfHasMoreThanXComponents <= 0 || GetEntityManagerComponentsCount() > currentOption.ShowOnlyIfHasMoreThanXComponents;
        }

        /// <summary>
        /// Counts the elements that the five-kind union selects from the components node. Kinds
        /// outside this union add nothing to the count.
        /// </summary>
        private int GetEntityManagerComponentsCount() => _entityManagerElement.SelectSingleElement("components").SelectElements("//general|//historyComponent|//paralelTransaction|//subWorkWith|//userDefined").Count();

        /// <summary>
        /// Like the style object, the design system family is read from the model.
        /// </summary>
        public override string GetDesignSystemFamily() => ControllerHelper.GetDesingSystemFamily(m_Model);
    }
}
