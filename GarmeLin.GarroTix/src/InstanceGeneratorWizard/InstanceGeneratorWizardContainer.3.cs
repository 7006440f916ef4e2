/*
 * Builds wizard pages of predefined options for the work-with and entity-manager elements of a
 * pattern instance, then applies whichever options were chosen. Initialize creates one
 * PatternResult and adds a page for each of the two elements that is set. Both pages write their
 * selection into that shared result. ApplyOption reads the selections and hands each one, with the
 * default element found under the instance root, to its matching controller. Initialize must run
 * before ApplyOption because it creates the result and the controllers.
 */
using System;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
    {
    public partial class InstanceGeneratorWizardContainer : Container
        {
      
        #region Fields


        /// <summary>
        /// Shared by both pages, which store their selected option names here for ApplyOption to
        /// read.
        /// </summary>
        private PatternResult m_Result;
        private PatternInstance m_EsInstance;
        PatternInstanceElement _entityManagerElement;
        PatternInstanceElement _workWithElement;
        private WorkWithPredefinedOptionsController m_WorWithPredefinedOptionsController;
        private EntityManagerPredefinedOptionsController m_entityManagerPredefinedOptionsController;

        #endregion



        #region Methods

        private void Initialize()
            {

            m_Result = new PatternResult();
            // A page is added only when its element exists. The Work With page is added before the
            // Entity Manager page, so it comes first.
            if(_workWithElement != null)
                {
                m_WorWithPredefinedOptionsController = new WorkWithPredefinedOptionsController(m_EsInstance.Model, _workWithElement);
                AddPage(new PredefinedOptionsPage("Work With", m_WorWithPredefinedOptionsController, m_Result, false));
                }
            if ( _entityManagerElement != null)
                {
                 m_entityManagerPredefinedOptionsController = new EntityManagerPredefinedOptionsController(m_EsInstance.Model, _entityManagerElement);
                 AddPage(new PredefinedOptionsPage("Entity Manager", m_entityManagerPredefinedOptionsController, m_Result, false));
                }

            }

        /// <summary>
        /// Finds the element in this instance's pattern part that sits at the same path as
        /// nodeToFind, which may belong to another instance.
        /// </summary>
        private PatternInstanceElement GetPreviewInstanceElement( PatternInstance instance, PatternInstanceElement nodeToFind)
        {
           return instance.PatternPart.SelectSingleElement(nodeToFind.Path);
        }

        private PatternInstanceElement GetDefaultWorkWithInstanceElement (PatternInstance instance) 
        {
           // The search runs from the root element, so the result does not depend on which element
           // is currently selected.
           return instance.PatternPart.RootElement.SelectSingleElement("//workWith");

        }

        private PatternInstanceElement GetDefaultEntityManagerInstanceElement(PatternInstance instance)
        {

            return instance.PatternPart.RootElement.SelectSingleElement("//entityManager");
        }

        public void ApplyOption()
        {
            // A null or empty selection means no option was chosen on that page, so nothing is
            // applied.
            if (!String.IsNullOrEmpty(m_Result.SelectedWorkWithOption))
                {
                    m_WorWithPredefinedOptionsController.ApplyOption(m_Result.SelectedWorkWithOption, GetDefaultWorkWithInstanceElement(m_EsInstance));

                }
            if(!String.IsNullOrEmpty(m_Result.SelectedEntityManagerOption))
                m_entityManagerPredefinedOptionsController.ApplyOption(m_Result.SelectedEntityManagerOption, GetDefaultEntityManagerInstanceElement(m_EsInstance));


        }


        #endregion

        /// <summary>
        /// Closing the wizard does nothing here. Selected options take effect only when ApplyOption
        /// is called.
        /// </summary>
        public override void OnClose()
        {
        }
    }
}
