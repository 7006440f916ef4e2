/*
 * Builds a wizard with up to two predefined-options pages, one each for the Work With and Entity
 * Manager elements that are present. Both pages write into one shared PatternResult. ApplyOption
 * later reads the chosen option names from that result and passes each to its controller with the
 * matching default element of the instance. Initialize creates the result and controllers, so it
 * has to run before ApplyOption.
 */
using GarmeLin.GarroTix;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Utils.UI.HtmlWizard;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
	public  partial class InstanceGeneratorWizardContainer : Container
	{

		private void Initialize()
		{
			// Both pages get this same object, so choices made on either page end up in one place.
			this.m_Result = new PatternResult();
			if (_workWithElement != null)
			{
				this.m_WorWithPredefinedOptionsController = new WorkWithPredefinedOptionsController(m_EsInstance.Model, _workWithElement);
				this.AddPage(new PredefinedOptionsPage("Work With", this.m_WorWithPredefinedOptionsController, this.m_Result, false));
			}

			if (_entityManagerElement != null)
			{
				this.m_entityManagerPredefinedOptionsController = new EntityManagerPredefinedOptionsController(m_EsInstance.Model, _entityManagerElement);
				this.AddPage(new PredefinedOptionsPage("Entity Manager", this.m_entityManagerPredefinedOptionsController, this.m_Result, false));
			}
		}

		/// <summary>
		/// Finds the element in the given instance that has the same path as nodeToFind.
		/// </summary>
		private PatternInstanceElement GetPreviewInstanceElement(PatternInstance instance, PatternInstanceElement nodeToFind)
		{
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

		/// <summary>
		/// Work With is applied before Entity Manager when both are chosen; for example Work With
		/// "" and Entity Manager "X" applies only "X", and two empty names apply nothing.
		/// </summary>
		public void ApplyOption()
		{
			if (string.IsNullOrEmpty(this.m_Result.SelectedWorkWithOption))
			{
				if (!string.IsNullOrEmpty(this.m_Result.SelectedEntityManagerOption))
				{
					this.m_entityManagerPredefinedOptionsController.ApplyOption(this.m_Result.SelectedEntityManagerOption, this.GetDefaultEntityManagerInstanceElement(this.m_EsInstance));
				}
			}
			else
			{
				this.m_WorWithPredefinedOptionsController.ApplyOption(this.m_Result.SelectedWorkWithOption, this.GetDefaultWorkWithInstanceElement(this.m_EsInstance));
				if (!string.IsNullOrEmpty(this.m_Result.SelectedEntityManagerOption))
				{
					this.m_entityManagerPredefinedOptionsController.ApplyOption(this.m_Result.SelectedEntityManagerOption, this.GetDefaultEntityManagerInstanceElement(this.m_EsInstance));
				}
			}
		}

		/// <summary>
		/// The base OnClose is not called; selections only take effect through ApplyOption.
		/// </summary>
		public override void OnClose()
		{
		}
	}

}
