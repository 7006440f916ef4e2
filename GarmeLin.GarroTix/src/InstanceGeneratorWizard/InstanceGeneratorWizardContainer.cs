/*
 * Builds an HTML wizard with one predefined-options page for a pattern instance's WorkWith element
 * and one for its EntityManager element, then applies what was chosen. The constructors pick which
 * elements get a page. Initialize creates a controller and page for each element, and every page
 * writes into one shared PatternResult. ApplyOption then reads the selections from that result and
 * passes each to its matching controller.
 */
using System.IO;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
    public partial class InstanceGeneratorWizardContainer : Container
    {
        // The wizard's result, instance, work with and entity manager elements and option controllers, and its constructors.
        private PatternResult m_Result;
        private readonly PatternInstance m_EsInstance;
        private readonly PatternInstanceElement _entityManagerElement;
        private readonly PatternInstanceElement _workWithElement;
        private WorkWithPredefinedOptionsController m_WorWithPredefinedOptionsController;
        private EntityManagerPredefinedOptionsController m_entityManagerPredefinedOptionsController;

        /// <summary>
        /// Both elements are searched for from the instance root. Either may be null when no such
        /// node exists, and then its page is skipped.
        /// </summary>
        public InstanceGeneratorWizardContainer(LanviRa.Utils.UI.Controls.WebBrowser browser, PatternInstance esInstance) : base("Instance Template Selection", browser, true, false)
        {
            m_EsInstance = esInstance;
            _workWithElement = GetDefaultWorkWithInstanceElement(esInstance);
            _entityManagerElement = GetDefaultEntityManagerInstanceElement(esInstance);
            Initialize();
        }

        /// <summary>
        /// Only the element whose Type matches is kept. Initialize runs only for the "WorkWith" and
        /// "EntityManager" types.
        /// </summary>
        public InstanceGeneratorWizardContainer(LanviRa.Utils.UI.Controls.WebBrowser browser, PatternInstanceElement instanceElement) : base("Instance Generator Wizard", browser, true, false)
        {
            m_EsInstance = instanceElement.Instance as PatternInstance;
            if (instanceElement.Type == "WorkWith")
            {
                _workWithElement = instanceElement;
                Initialize();
                return;
            }
            if (instanceElement.Type == "EntityManager")
            {
                _entityManagerElement = instanceElement;
                Initialize();
            }
        }

        private void Initialize()
        {
			// A single result object is shared by both pages, so ApplyOption can read both
			// selections from one place.
			m_Result = new PatternResult();

			if (_workWithElement != null)
			{
				m_WorWithPredefinedOptionsController = new WorkWithPredefinedOptionsController(this.m_EsInstance.Model, _workWithElement);
				AddPage(new PredefinedOptionsPage("Work With", m_WorWithPredefinedOptionsController, m_Result, false));
			}

			if (_entityManagerElement != null)
			{
				m_entityManagerPredefinedOptionsController = new EntityManagerPredefinedOptionsController(this.m_EsInstance.Model, _entityManagerElement);
				AddPage(new PredefinedOptionsPage("Entity Manager", m_entityManagerPredefinedOptionsController, m_Result, false));
			}
        }

        /// <summary>
        /// Looks up the element at nodeToFind's path in the given instance's pattern part.
        /// </summary>
        private PatternInstanceElement GetPreviewInstanceElement(PatternInstance instance, PatternInstanceElement nodeToFind)
        {
			var patternPart = instance.PatternPart;
			
			string patternPath = nodeToFind.Path;

			PatternInstanceElement patternInstanceElement = patternPart.SelectSingleElement(patternPath);
			return patternInstanceElement;
		}

		private PatternInstanceElement GetDefaultWorkWithInstanceElement(PatternInstance instance)
		{
			// The "//" prefix matches a workWith node at any depth below the root, not only a
			// direct child.
			return instance.PatternPart.RootElement.SelectSingleElement("//workWith");
		}

		private PatternInstanceElement GetDefaultEntityManagerInstanceElement(PatternInstance instance)
		{
			return instance.PatternPart.RootElement.SelectSingleElement("//entityManager");
		}

        public void ApplyOption()
        {
            // An option is applied only when its page recorded a non-empty selection. The target
            // is looked up again from the instance root rather than taken from the field. With the
            // element constructor, it is whichever workWith node that lookup returns.
            if (m_Result.SelectedWorkWithOption != null && !string.IsNullOrEmpty(m_Result.SelectedWorkWithOption))
            {
				m_WorWithPredefinedOptionsController.ApplyOption(m_Result.SelectedWorkWithOption, GetDefaultWorkWithInstanceElement(this.m_EsInstance));
            }

			if (m_Result.SelectedEntityManagerOption != null && !string.IsNullOrEmpty(m_Result.SelectedEntityManagerOption))
			{
				m_entityManagerPredefinedOptionsController.ApplyOption(m_Result.SelectedEntityManagerOption, GetDefaultEntityManagerInstanceElement(this.m_EsInstance));
			}
        }

        /// <summary>
        /// Closing the wizard applies nothing; choices take effect only through ApplyOption.
        /// </summary>
        public override void OnClose()
        {
        }
    }
}
