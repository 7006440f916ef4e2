/*
 * Builds wizard pages of predefined options for the Work With and Entity Manager elements, then
 * applies whatever options the user picked. Initialize creates one PatternResult and passes it to
 * every page, so each page records its selection into that shared object. ApplyOption later reads
 * those selections and passes each one, with the matching element found by path search in the
 * instance, to the controller that Initialize created. Because of that, Initialize must run before
 * ApplyOption.
 */
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
    public partial class InstanceGeneratorWizardContainer : Container
    {
        private void Initialize()
        {
            // This one result object is shared by both pages and later read by ApplyOption, so it
            // must exist before any page is added.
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

        private PatternInstanceElement GetPreviewInstanceElement(PatternInstance instance, PatternInstanceElement nodeToFind)
        {
            return (PatternInstanceElement)instance.PatternPart.SelectSingleElement(nodeToFind.Path);
        }

        private PatternInstanceElement GetDefaultWorkWithInstanceElement(PatternInstance instance)
        {
            // "//workWith" searches the whole tree under the root, so if several such nodes exist,
            // the first one found receives the option.
            PatternInstanceElement element = (PatternInstanceElement)instance.PatternPart.RootElement.SelectSingleElement("//workWith");
            return element;
        }

        private PatternInstanceElement GetDefaultEntityManagerInstanceElement(PatternInstance instance)
        {
            PatternInstanceElement element = (PatternInstanceElement)instance.PatternPart.RootElement.SelectSingleElement("//entityManager");
            return element;
        }

        public void ApplyOption()
        {
            // A null or empty selection means the user chose no Work With option, so that
            // controller is not called.
            if (!string.IsNullOrEmpty(m_Result.SelectedWorkWithOption))
            {
                PatternInstanceElement firstElement = GetDefaultWorkWithInstanceElement(m_EsInstance);
                this.m_WorWithPredefinedOptionsController.ApplyOption(m_Result.SelectedWorkWithOption, firstElement);
            }
            if (!string.IsNullOrEmpty(m_Result.SelectedEntityManagerOption))
            {
                PatternInstanceElement firstElement = GetDefaultEntityManagerInstanceElement(m_EsInstance);
                this.m_entityManagerPredefinedOptionsController.ApplyOption(m_Result.SelectedEntityManagerOption, firstElement);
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
