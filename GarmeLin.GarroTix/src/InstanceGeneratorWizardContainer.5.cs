/*
 * Builds a wizard that offers predefined options for a pattern instance's Work With and Entity
 * Manager elements, then applies the chosen ones. Initialize creates one PatternResult shared by
 * every page, and adds a controller and page only for each element that is present. ApplyOption
 * later reads the selected option names from that result. It passes each one to its controller
 * along with the matching element, which is searched for in the instance's pattern part.
 * Initialize must run before ApplyOption, because ApplyOption reads m_Result.
 */
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.InstanceGeneratorWizard;
using Jalnora.Packages.Patterns;
using LanviRa.Utils.UI.HtmlWizard;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;

namespace GarmeLin.GarroTix
{
	public partial class InstanceGeneratorWizardContainer : Container
	{
		private void Initialize()
		{
			// Both pages receive this same object, so selections made on either page end up in one
			// place for ApplyOption.
			m_Result = new PatternResult();

			if (_workWithElement != null)
			{
				m_WorWithPredefinedOptionsController = new WorkWithPredefinedOptionsController(m_EsInstance.Model, _workWithElement);

				AddPage(new PredefinedOptionsPage("Work With", m_WorWithPredefinedOptionsController, m_Result, false));
			}

			if (_entityManagerElement != null)
			{
				m_entityManagerPredefinedOptionsController = new EntityManagerPredefinedOptionsController(m_EsInstance.Model, _entityManagerElement);
				AddPage(new PredefinedOptionsPage("Entity Manager", m_entityManagerPredefinedOptionsController, m_Result, false));
			}
		}

		private PatternInstanceElement GetPreviewInstanceElement(PatternInstance instance, PatternInstanceElement nodeToFind)
		{
			// Maps a node to the element at the same path within the given instance's pattern
			// part.
			return instance.PatternPart.SelectSingleElement(nodeToFind.Path);
		}

		private PatternInstanceElement GetDefaultWorkWithInstanceElement(PatternInstance instance)
		{
			// The "//" form matches a workWith element at any depth below the root, and a single
			// element is returned.
			return instance.PatternPart.RootElement.SelectSingleElement("//workWith");
		}

		private PatternInstanceElement GetDefaultEntityManagerInstanceElement(PatternInstance instance)
		{
			return instance.PatternPart.RootElement.SelectSingleElement("//entityManager");
		}

		public void ApplyOption()
		{
			// A null or empty selection means nothing was chosen on that page, so that controller
			// is not called.
			if (!string.IsNullOrEmpty(m_Result.SelectedWorkWithOption))
			{
				m_WorWithPredefinedOptionsController.ApplyOption(m_Result.SelectedWorkWithOption, GetDefaultWorkWithInstanceElement(m_EsInstance));
			}

			if (!string.IsNullOrEmpty(m_Result.SelectedEntityManagerOption) )
			{
				m_entityManagerPredefinedOptionsController.ApplyOption(m_Result.SelectedEntityManagerOption, GetDefaultEntityManagerInstanceElement(m_EsInstance));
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
