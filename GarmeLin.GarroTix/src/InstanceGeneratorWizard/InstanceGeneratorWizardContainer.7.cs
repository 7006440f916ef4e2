/*
 * Runs a wizard offering predefined options for the Work With and Entity Manager parts of a
 * pattern instance, then writes the chosen options into that instance. Initialize creates one
 * shared result and adds a page per element that is present, each page recording its choice there.
 * ApplyOption reads those choices afterward, so Initialize must run first.
 */
using System.Windows.Forms;

using Artech.Common.Helpers;

using Artech.Architecture.Common.Objects;
using Artech.GXplorer.Common;

using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Enhancements;

using LanviRa.Utils.UI.HtmlWizard;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
    public partial class InstanceGeneratorWizardContainer : LanviRa.Utils.UI.HtmlWizard.Container
    {
        private void Initialize()
        {
            m_Result = new PatternResult();

            // A null element gets neither a controller nor a page, so its option is never offered.
            if (_workWithElement != null)
            {
                m_WorWithPredefinedOptionsController = new WorkWithPredefinedOptionsController(m_EsInstance.Model, _workWithElement);
                this.AddPage(new LanviRa.Utils.UI.HtmlWizard.PredefinedOptions.PredefinedOptionsPage("Work With", m_WorWithPredefinedOptionsController, m_Result, false));
            }
            if (_entityManagerElement != null)
            {
                m_entityManagerPredefinedOptionsController = new EntityManagerPredefinedOptionsController(m_EsInstance.Model, _entityManagerElement);
                this.AddPage(new LanviRa.Utils.UI.HtmlWizard.PredefinedOptions.PredefinedOptionsPage("Entity Manager", m_entityManagerPredefinedOptionsController, m_Result, false));
            }
        }

        private PatternInstanceElement GetPreviewInstanceElement(PatternInstance instance, PatternInstanceElement nodeToFind)
        {
            // Finds the element at nodeToFind's path inside another instance; null when absent or
            // of another type.
            return instance.PatternPart.SelectSingleElement(nodeToFind.Path) as PatternInstanceElement;
        }

        private PatternInstanceElement GetDefaultWorkWithInstanceElement(PatternInstance instance)
        {
            // The descendant search picks the first workWith element anywhere under the root, or
            // null.
            return instance.PatternPart.RootElement.SelectSingleElement("//workWith") as PatternInstanceElement;
        }

        private PatternInstanceElement GetDefaultEntityManagerInstanceElement(PatternInstance instance)
        {
            return instance.PatternPart.RootElement.SelectSingleElement("//entityManager") as PatternInstanceElement;
        }


        public void ApplyOption()
        {
            // A null or empty selection means nothing was chosen, and that part is left unchanged.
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
        /// Closing does nothing here; options take effect only when ApplyOption is called.
        /// </summary>
        public override void OnClose()
        {
        }

        public override void OnCancel()
        {
            base.OnCancel();
        }
    }
}
