/*
 * Builds wizard pages offering predefined options for Work With and Entity Manager elements and
 * applies the chosen options to the instance. Initialize adds a page only for an element that is
 * present, and both pages write into one shared result. ApplyOption reads that result and hands
 * each selection to its controller with the matching element from the instance.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
	public partial class InstanceGeneratorWizardContainer : Container
	{
		private void Initialize()
		{
			// Both pages receive this same object, so ApplyOption reads both selections from one
			// place.
			m_Result = new PatternResult();

			if (_workWithElement != null)
			{
				m_WorWithPredefinedOptionsController = new WorkWithPredefinedOptionsController(m_EsInstance.Model, _workWithElement); 
				this.AddPage(new PredefinedOptionsPage("Work With", m_WorWithPredefinedOptionsController, m_Result, false));
			}
			if (_entityManagerElement != null)
			{
				m_entityManagerPredefinedOptionsController = new EntityManagerPredefinedOptionsController(m_EsInstance.Model, _entityManagerElement); 
				this.AddPage(new PredefinedOptionsPage("Entity Manager", m_entityManagerPredefinedOptionsController, m_Result, false));
			}
		}

		/// <summary>
		/// Finds the element in this instance's pattern part at nodeToFind's path.
		/// </summary>
		private PatternInstanceElement GetPreviewInstanceElement(PatternInstance instance, PatternInstanceElement nodeToFind)
		{
			return instance.PatternPart.SelectSingleElement(nodeToFind.Path);
		}

		private PatternInstanceElement GetDefaultWorkWithInstanceElement(PatternInstance instance)
		{
			// The "//workWith" path searches beneath the root for a workWith element rather than
			// at a fixed position.
			return instance.PatternPart.RootElement.SelectSingleElement("//workWith");
		}

		private PatternInstanceElement GetDefaultEntityManagerInstanceElement(PatternInstance instance)
		{
			return instance.PatternPart.RootElement.SelectSingleElement("//entityManager");
		}

		public void ApplyOption()
		{
			// A null or empty selection means nothing was chosen on that page, so its controller
			// is skipped.
			if (!string.IsNullOrEmpty(m_Result.SelectedWorkWithOption))
			{
				m_WorWithPredefinedOptionsController.ApplyOption(m_Result.SelectedWorkWithOption, GetDefaultWorkWithInstanceElement(m_EsInstance));
			}
			if (!string.IsNullOrEmpty(m_Result.SelectedEntityManagerOption))
			{
				m_entityManagerPredefinedOptionsController.ApplyOption(m_Result.SelectedEntityManagerOption, GetDefaultEntityManagerInstanceElement(m_EsInstance));
			}
		}

		/// <summary>
		/// Closing does nothing here, so options change the instance only through ApplyOption.
		/// </summary>
		public override void OnClose()
		{
		}

	}
}
