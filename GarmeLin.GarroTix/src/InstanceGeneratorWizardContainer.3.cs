/*
 * Builds and applies predefined options in an instance generator wizard. Initialize creates one
 * PatternResult and adds a predefined options page for the work-with element and for the
 * entity-manager element, each only if present. ApplyOption later reads the selections stored in
 * that shared result and hands each non-empty one to its controller, together with the matching
 * element found in the instance. Initialize must run first, because it creates the result and
 * controllers that ApplyOption uses.
 */
using System;
using System.ComponentModel;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils.UI.HtmlWizard;
using GarmeLin.K2B.Common.WizardExtensions;
using Artech.Common;

public partial class InstanceGeneratorWizardContainer : LanviRa.Utils.UI.HtmlWizard.Container
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Initialize()
    {
        // Both pages receive this same result object, so each page's selection lands where
        // ApplyOption reads it.
        this.m_Result = new GarmeLin.GarroTix.InstanceGeneratorWizard.PatternResult();

        // Without a work-with element, neither its controller nor its page is created.
        if (_workWithElement != null)
        {
            this.m_WorWithPredefinedOptionsController = new GarmeLin.GarroTix.InstanceGeneratorWizard.WorkWithPredefinedOptionsController(m_EsInstance.Model, this._workWithElement);
            this.AddPage(new LanviRa.Utils.UI.HtmlWizard.PredefinedOptions.PredefinedOptionsPage("Work With", m_WorWithPredefinedOptionsController, m_Result, false));
        }

        if (_entityManagerElement != null)
        {
            this.m_entityManagerPredefinedOptionsController = new GarmeLin.GarroTix.InstanceGeneratorWizard.EntityManagerPredefinedOptionsController(m_EsInstance.Model, this._entityManagerElement);
            this.AddPage(new LanviRa.Utils.UI.HtmlWizard.PredefinedOptions.PredefinedOptionsPage("Entity Manager", m_entityManagerPredefinedOptionsController, m_Result, false));            
        }
    }

    private PatternInstanceElement GetPreviewInstanceElement(PatternInstance instance, PatternInstanceElement nodeToFind)
    {
        // Finds the element at the same path as nodeToFind, but inside the given instance's
        // pattern part.
        return instance.PatternPart.SelectSingleElement(nodeToFind.Path);
    }

    private PatternInstanceElement GetDefaultWorkWithInstanceElement(PatternInstance instance)
    {
        // The "//workWith" query searches beneath the root at any depth, not only among direct
        // children.
        return instance.PatternPart.RootElement.SelectSingleElement("//workWith");
    }


    private PatternInstanceElement GetDefaultEntityManagerInstanceElement(PatternInstance instance)
    {
        return instance.PatternPart.RootElement.SelectSingleElement("//entityManager");
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]    
    public void ApplyOption()
    {
        // A null or empty selection skips the work-with option entirely, so its controller is not
        // touched.
        if (!String.IsNullOrEmpty(this.m_Result.SelectedWorkWithOption))
        {
            this.m_WorWithPredefinedOptionsController.ApplyOption(this.m_Result.SelectedWorkWithOption, GetDefaultWorkWithInstanceElement(m_EsInstance));
        }

        // Likewise, only a non-empty entity-manager selection reaches its controller.
        if (!String.IsNullOrEmpty(this.m_Result.SelectedEntityManagerOption))
        {
            this.m_entityManagerPredefinedOptionsController.ApplyOption(this.m_Result.SelectedEntityManagerOption, GetDefaultEntityManagerInstanceElement(m_EsInstance));
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void OnClose()
    {

    }
}
