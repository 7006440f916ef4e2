/*
 * Builds a wizard that offers predefined options for a work-with element and an entity-manager
 * element, then applies the chosen options to the instance. Initialize creates one shared result
 * object and adds a page for each element that is present, each page with its own controller.
 * ApplyOption later reads the selections from that result and hands each one to its controller,
 * together with the matching node of the instance. Initialize must therefore run before
 * ApplyOption.
 */
using System;
using System.Windows.Forms;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.UI.Wizard;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using GarmeLin.GarroTix.InstanceGeneratorWizard;

namespace GarmeLin.GarroTix
{
	public partial class InstanceGeneratorWizardContainer : Container
	{
	
		private void Initialize()
		{
			// Every page added below gets this same object, so choices made on either page end up
			// where ApplyOption reads them.
			m_Result = new InstanceGeneratorWizard.PatternResult();

			// A page and its controller are created only when the element exists; otherwise that
			// controller field stays unassigned.
			if (_workWithElement != null)			
			{
				this.m_WorWithPredefinedOptionsController = new WorkWithPredefinedOptionsController(this.m_EsInstance.Model, _workWithElement);
				this.AddPage(new PredefinedOptionsPage("Work With", m_WorWithPredefinedOptionsController, m_Result));
			}

			if (_entityManagerElement != null)
			{
				m_entityManagerPredefinedOptionsController = new InstanceGeneratorWizard.EntityManagerPredefinedOptionsController(this.m_EsInstance.Model, _entityManagerElement);
				this.AddPage(new PredefinedOptionsPage("Entity Manager", m_entityManagerPredefinedOptionsController, m_Result));
			}
		}

		private PatternInstanceElement GetPreviewInstanceElement(PatternInstance instance, PatternInstanceElement nodeToFind)
		{
			// Finds the node at nodeToFind's path within this instance's pattern part, so a node
			// taken from another tree maps to its counterpart here.
			PatternInstanceElement root = instance.PatternPart.SelectSingleElement(nodeToFind.Path);
			return root;
		}

		private PatternInstanceElement GetDefaultWorkWithInstanceElement(PatternInstance instance)
		{
			// The "//" prefix matches a workWith element at any depth below the root.
			var node = instance.PatternPart.RootElement.SelectSingleElement("//workWith");
			return node;
		}

		private PatternInstanceElement GetDefaultEntityManagerInstanceElement(PatternInstance instance)
		{
			var node = instance.PatternPart.RootElement.SelectSingleElement("//entityManager");
			return node;
		}

		public void ApplyOption()
		{
			bool finished = false;

			// Every path through the body sets finished, so the loop runs at most once.
			while (!finished)
			{
				// When neither option is selected, nothing is applied.
				if (String.IsNullOrEmpty(this.m_Result.SelectedWorkWithOption) && String.IsNullOrEmpty(this.m_Result.SelectedEntityManagerOption))
				{
					finished = true;
					continue;
				}

				                              
				if (!String.IsNullOrEmpty(this.m_Result.SelectedWorkWithOption))
				{
					// Evito que se aplique la opcion de base por defecto si se
					// cerro el dialogo, ya que no tengo forma de deshabilitarlos
					// con el wizard de patterns, y creo que no tiene sentido que
					// estén las opciones del patterns de pantallas y se generen
					// estos nodos.

					this.m_WorWithPredefinedOptionsController.ApplyOption(this.m_Result.SelectedWorkWithOption, GetDefaultWorkWithInstanceElement(this.m_EsInstance));
				}

				if (!String.IsNullOrEmpty(this.m_Result.SelectedEntityManagerOption))
				{
					// The selected option is applied to the first entityManager node found at any
					// depth.
					m_entityManagerPredefinedOptionsController.ApplyOption(this.m_Result.SelectedEntityManagerOption, GetDefaultEntityManagerInstanceElement(this.m_EsInstance));
				}
				
				finished = true;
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
