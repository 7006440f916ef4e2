/*
 * Builds an HTML wizard that offers predefined options for an entity-services pattern instance,
 * with up to two pages: one for its work-with element and one for its entity-manager element. Each
 * constructor fills in the element fields and then calls Initialize, which adds a page only for
 * each element that is non-null. Both pages get the same PatternResult. ApplyOption later reads
 * the chosen options from that result and passes them to the matching controllers.
 */
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.InstanceGeneratorWizard;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using System;

namespace Jalnora.SELDAZO.Packages.Common.UI.EntityServices.InstanceGeneratorWizard
{
	public class InstanceGeneratorWizardContainer : Container
	{
		private readonly PatternInstance m_EsInstance;
		private WorkWithPredefinedOptionsController m_WorWithPredefinedOptionsController;
		private EntityManagerPredefinedOptionsController m_entityManagerPredefinedOptionsController;
		private PatternResult m_Result;
		private readonly PatternInstanceElement _workWithElement;
		private readonly PatternInstanceElement _entityManagerElement;
		public InstanceGeneratorWizardContainer(WebBrowser browser, PatternInstance esInstance) : base("Instance Template Selection", browser, true, false)
		{
			m_EsInstance = esInstance;
			// SelectSingleElement can return null here. In that case Initialize adds no page for
			// that part.
			_workWithElement = this.GetDefaultWorkWithInstanceElement(esInstance);
			_entityManagerElement = this.GetDefaultEntityManagerInstanceElement(esInstance);
			this.Initialize();
		}
		/// <summary>
		/// Only one element field is set: the one whose name matches the element's Type. Initialize
		/// runs only when Type is "WorkWith" or "EntityManager"; any other value leaves the
		/// container with no pages and no result.
		/// </summary>
		public InstanceGeneratorWizardContainer(WebBrowser browser, PatternInstanceElement instanceElement) : base("Instance Generator Wizard", browser, true, false)
		{
			m_EsInstance = (instanceElement.Instance as PatternInstance);
			if (instanceElement.Type == "WorkWith")
			{
				_workWithElement = instanceElement;
				this.Initialize();
				return;
			}
			if (instanceElement.Type == "EntityManager")
			{
				_entityManagerElement = instanceElement;
				this.Initialize();
			}
		}
		private void Initialize()
		{
			// The single result object is shared by every page added below, so ApplyOption can
			// read all choices from one place.
			this.m_Result = new PatternResult();
			if ((this._workWithElement != null))
			{
				this.m_WorWithPredefinedOptionsController = new WorkWithPredefinedOptionsController(m_EsInstance.Model, this._workWithElement);
				this.AddPage(new PredefinedOptionsPage("Work With", this.m_WorWithPredefinedOptionsController, this.m_Result, false));
			}
			if ((this._entityManagerElement != null))
			{
				this.m_entityManagerPredefinedOptionsController = new EntityManagerPredefinedOptionsController(m_EsInstance.Model, this._entityManagerElement);
				this.AddPage(new PredefinedOptionsPage("Entity Manager", this.m_entityManagerPredefinedOptionsController, this.m_Result, false));
			}
		}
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
		/// A selection is applied only when its option string is non-empty. Each controller is
		/// created together with its page, so an option chosen on a page always has a controller to
		/// receive it.
		/// </summary>
		public void ApplyOption()
		{
			if (!string.IsNullOrEmpty(this.m_Result.SelectedWorkWithOption))
			{
				this.m_WorWithPredefinedOptionsController.ApplyOption(this.m_Result.SelectedWorkWithOption);
			}
			if (!string.IsNullOrEmpty(this.m_Result.SelectedEntityManagerOption))
			{
				this.m_entityManagerPredefinedOptionsController.ApplyOption(this.m_Result.SelectedEntityManagerOption);
			}
		}
		public override void OnClose()
		{
		}
	}
}
