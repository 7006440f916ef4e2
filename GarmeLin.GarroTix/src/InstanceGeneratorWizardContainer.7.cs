/*
 * Part of the instance generator wizard container: it applies the options chosen in the wizard
 * result to the instance held in m_EsInstance, and supplies the close and cancel handling.
 */
using LanviRa.Utils.UI.HtmlWizard;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Wizards.WizardHandlers.Generation;

using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Collections;
using Artech.Packages.Patterns.WorkWithForWeb.WizardHandlers;
using GarmeLin.SD.Objects.Controllers;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Controllers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.InstanceGeneratorWizard;
using Artech.Common.Framework.Selection;
using Artech.Packages.Patterns.UI.Framework;
using Artech.Architecture.Common.Framework;

public partial class InstanceGeneratorWizardContainer : Container
{
    public void ApplyOption()
    {
        // The two checks are independent: a null or empty name skips its controller, so both, one
        // or neither option may be applied, with the work-with option applied first.
        if (!string.IsNullOrEmpty(m_Result.SelectedWorkWithOption))
        {
            m_WorWithPredefinedOptionsController.ApplyOption(m_Result.SelectedWorkWithOption, m_EsInstance);
        }

        if (!string.IsNullOrEmpty(m_Result.SelectedEntityManagerOption))
        {
            m_entityManagerPredefinedOptionsController.ApplyOption(m_Result.SelectedEntityManagerOption, m_EsInstance);
        }

    }

    /// <summary>
    /// Closing does no work here.
    /// </summary>
    public override void OnClose()
    {

    }

    public override void OnCancel()
    {
        base.OnCancel();
    }
}
