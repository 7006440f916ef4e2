/*
 * Builds wizard pages of predefined options for a pattern instance's Work With and Entity Manager
 * elements, then applies the options the user picked. Initialize creates one PatternResult and
 * adds a page, with its controller, only for each element that is non-null. ApplyOption reads the
 * selections back from that shared result and hands each non-empty one to its controller. Helper
 * methods find elements in an instance's pattern part by path or by tag.
 */
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
	public partial class InstanceGeneratorWizardContainer : Container
	{
		private void Initialize()
		{
			// Both pages receive this same result object, so ApplyOption can read both selections
			// from one place.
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
			// Matches on the node's path, so it finds the element at that same position in another
			// instance's pattern part.
			return instance.PatternPart.SelectSingleElement(nodeToFind.Path);
		}

		private PatternInstanceElement GetDefaultWorkWithInstanceElement(PatternInstance instance)
		{
			// The descendant search returns the first workWith element at any depth under the
			// root.
			return instance.PatternPart.RootElement.SelectSingleElement("//workWith");
		}

		private PatternInstanceElement GetDefaultEntityManagerInstanceElement(PatternInstance instance)
		{
			return instance.PatternPart.RootElement.SelectSingleElement("//entityManager");
		}

		public void ApplyOption()
		{
			if (!string.IsNullOrEmpty(m_Result.SelectedWorkWithOption))
			{
				m_WorWithPredefinedOptionsController.ApplyOption(m_Result.SelectedWorkWithOption);
			}

			if (!string.IsNullOrEmpty(m_Result.SelectedEntityManagerOption))
			{
				m_entityManagerPredefinedOptionsController.ApplyOption(m_Result.SelectedEntityManagerOption);
			}
		}

		public override void OnClose()
		{
		}
	}
}
