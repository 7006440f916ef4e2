/*
 * Builds the wizard's predefined-option pages and later applies the chosen options to the
 * instance. Initialize adds a Work With page and an Entity Manager page only when their elements
 * are set, and all pages share one PatternResult. ApplyOption then reads that result and passes
 * each chosen option to its controller.
 */
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
	public partial class InstanceGeneratorWizardContainer : Container
	{
		private void Initialize()
		{
			// One result object is shared by every page, so choices from both pages land in one
			// place for ApplyOption to read.
			m_Result = new PatternResult();

			if (_workWithElement != null)
			{
				m_WorWithPredefinedOptionsController = new WorkWithPredefinedOptionsController(m_EsInstance.Model, _workWithElement);
				AddPage(new PredefinedOptionsPage("Work With", m_WorWithPredefinedOptionsController, m_Result));
			}

			if (_entityManagerElement != null)
			{
				m_entityManagerPredefinedOptionsController = new EntityManagerPredefinedOptionsController(m_EsInstance.Model, _entityManagerElement);
				AddPage(new PredefinedOptionsPage("Entity Manager", m_entityManagerPredefinedOptionsController, m_Result));
			}
		}

		private PatternInstanceElement GetPreviewInstanceElement(PatternInstance instance, PatternInstanceElement nodeToFind)
		{
			// Finds the element in the given instance by the path of an element that may belong to
			// another instance.
			return instance.PatternPart.SelectSingleElement(nodeToFind.Path);
		}

		private PatternInstanceElement GetDefaultWorkWithInstanceElement(PatternInstance instance)
		{
			return instance.PatternPart.RootElement.SelectSingleElement("//workWith");
		}

		private PatternInstanceElement GetDefaultEntityManagerInstanceElement(PatternInstance instance)
		{
			return instance.PatternPart.RootElement.SelectSingleElement("//entityManager");
		}

		public void ApplyOption()
		{
			// A null or empty selection skips that section, so a page left unchosen changes
			// nothing.
			if (!string.IsNullOrEmpty(m_Result.SelectedWorkWithOption))
			{
				m_WorWithPredefinedOptionsController.ApplyOption(m_Result.SelectedWorkWithOption,
					GetDefaultWorkWithInstanceElement(m_EsInstance));
			}

			if (!string.IsNullOrEmpty(m_Result.SelectedEntityManagerOption))
			{
				m_entityManagerPredefinedOptionsController.ApplyOption(m_Result.SelectedEntityManagerOption,
					GetDefaultEntityManagerInstanceElement(m_EsInstance));
			}
		}

		public override void OnClose()
		{

		}

		public override void OnCancel()
		{
			base.OnCancel();
		}
	}
}
