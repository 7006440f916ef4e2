/*
 * Builds a wizard with one predefined-options page for each present Work With or Entity Manager
 * element, all pages recording choices into one shared PatternResult. ApplyOption reads those
 * choices back and passes each non-empty one to its controller with the instance's matching
 * default element. Initialize must run first, since it creates the result and the controllers.
 */
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.InstanceGeneratorWizard;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;

public partial class InstanceGeneratorWizardContainer : Container
{
    private void Initialize()
    {
        // Created before the pages because each page receives this same object.
        m_Result = new PatternResult();

        if (_workWithElement != null) {
            m_WorWithPredefinedOptionsController =
                new WorkWithPredefinedOptionsController(m_EsInstance.Model as KBModel, _workWithElement);
            
            AddPage(new PredefinedOptionsPage("Work With", m_WorWithPredefinedOptionsController, m_Result, false));
        }

        if (_entityManagerElement != null) {
            m_entityManagerPredefinedOptionsController =
                new EntityManagerPredefinedOptionsController(m_EsInstance.Model as KBModel, _entityManagerElement);

            AddPage(new PredefinedOptionsPage("Entity Manager", m_entityManagerPredefinedOptionsController, m_Result, false));
        }
    }

    /// <summary>
    /// Looks up the node's path in this instance's pattern part, giving null if nothing matches or
    /// the match is not a PatternInstanceElement.
    /// </summary>
    private PatternInstanceElement GetPreviewInstanceElement(PatternInstance instance,
        PatternInstanceElement nodeToFind)
    {
        return instance.PatternPart.SelectSingleElement(nodeToFind.Path) as PatternInstanceElement;
    }

    private PatternInstanceElement GetDefaultWorkWithInstanceElement(PatternInstance instance)
    {
        // The "//" search takes the first workWith element at any depth, or null.
        return instance.PatternPart.RootElement.SelectSingleElement("//workWith") as PatternInstanceElement;
    }

    private PatternInstanceElement GetDefaultEntityManagerInstanceElement(PatternInstance instance)
    {
        return instance.PatternPart.RootElement.SelectSingleElement("//entityManager") as PatternInstanceElement;
    }

    public void ApplyOption()
    {
        string workWithMethodPath = m_Result.SelectedWorkWithOption;
        // A null or empty selection means nothing was chosen on that page, so its controller is
        // skipped.
        if (!string.IsNullOrEmpty(workWithMethodPath)) {
            m_WorWithPredefinedOptionsController.ApplyOption(workWithMethodPath, GetDefaultWorkWithInstanceElement(m_EsInstance));
        }

        string entityManagerPath = m_Result.SelectedEntityManagerOption;
        if (!string.IsNullOrEmpty(entityManagerPath)) {
            m_entityManagerPredefinedOptionsController.ApplyOption(entityManagerPath,
                GetDefaultEntityManagerInstanceElement(m_EsInstance));
        }
    }

    public override void OnClose()
    {
    }
}
