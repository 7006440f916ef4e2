/*
 * Wizard container that adds one predefined-options page for each Work With or Entity Manager
 * element present. Both pages share one PatternResult that records the user's choices. ApplyOption
 * later sends each non-empty choice to the matching controller. Preview helpers find elements in a
 * pattern instance by path or query.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Utilities;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Layout.Generator;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Objects;
using GarmeLin.K2B.WebPanel.Generator;
using GarmeLin.GarroTix.InstanceGeneratorWizard;
using LanviRa.Utils;
using LanviRa.Utils.Resources;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using LanviRa.WebSpeed.WebPanel.GXLinks;
using System.Runtime.CompilerServices;

public partial class InstanceGeneratorWizardContainer : Container
{
    private WorkWithPredefinedOptionsController m_WorWithPredefinedOptionsController;
    private EntityManagerPredefinedOptionsController m_entityManagerPredefinedOptionsController;
    /// <summary>
    /// Shared by both pages added in Initialize: the pages record selections here and ApplyOption
    /// reads them.
    /// </summary>
    private PatternResult m_Result;

    #region Constructor

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Initialize()
    {
        // Created before any page, so both pages receive the same result object.
        m_Result = new PatternResult();

        // A page and its controller are created only when the element exists, so a controller
        // field stays null when its element is absent.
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
    #endregion

    #region Preview
    /// <summary>
    /// Finds the element at the same path in another instance, mapping a node to its counterpart
    /// there.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private PatternInstanceElement GetPreviewInstanceElement(PatternInstance instance, PatternInstanceElement nodeToFind) => instance.PatternPart.SelectSingleElement(nodeToFind.Path);

    /// <summary>
    /// The "//" query matches at any depth below the root and returns a single element.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private PatternInstanceElement GetDefaultWorkWithInstanceElement(PatternInstance instance) => instance.PatternPart.RootElement.SelectSingleElement("//workWith");

    [MethodImpl(MethodImplOptions.NoInlining)]
    private PatternInstanceElement GetDefaultEntityManagerInstanceElement(PatternInstance instance) => instance.PatternPart.RootElement.SelectSingleElement("//entityManager");
    #endregion

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ApplyOption()
    {
        // A non-empty selection is expected only when the matching page was added, since
        // Initialize is where this controller is assigned.
        if (!string.IsNullOrEmpty(m_Result.SelectedWorkWithOption))
        {
            m_WorWithPredefinedOptionsController.ApplyOption(m_Result.SelectedWorkWithOption);
        }

        if (!string.IsNullOrEmpty(m_Result.SelectedEntityManagerOption))
        {
            m_entityManagerPredefinedOptionsController.ApplyOption(m_Result.SelectedEntityManagerOption);
        }
    }

    /// <summary>
    /// Nothing is saved or released when the wizard closes.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnClose()
    {
    }
}
