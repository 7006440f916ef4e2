/*
 * Builds a wizard that adds a predefined-options page for each pattern element that is set, Work
 * With and Entity Manager. Both pages write their selections into one shared PatternResult.
 * ApplyOption later reads that result and passes each non-empty selection to the matching
 * controller. The controller's target is the first element of that kind found in the instance's
 * pattern part, so Initialize must run before ApplyOption.
 */
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
  public partial class InstanceGeneratorWizardContainer : Container
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Initialize()
    {
      // The result object must exist before any page is added, because each page is handed this
      // same instance to record its choice and ApplyOption reads it back.
      this.m_Result = new PatternResult();
      // A controller and page are created only for elements that are set; with neither element set
      // the wizard gets no pages.
      if (this._workWithElement != null)
      {
        this.m_WorWithPredefinedOptionsController = new WorkWithPredefinedOptionsController(this.m_EsInstance.Model, this._workWithElement);
        this.AddPage(new PredefinedOptionsPage("Work With", this.m_WorWithPredefinedOptionsController, this.m_Result, false));
      }
      if (this._entityManagerElement != null)
      {
        this.m_entityManagerPredefinedOptionsController = new EntityManagerPredefinedOptionsController(this.m_EsInstance.Model, this._entityManagerElement);
        this.AddPage(new PredefinedOptionsPage("Entity Manager", this.m_entityManagerPredefinedOptionsController, this.m_Result, false));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private PatternInstanceElement GetPreviewInstanceElement(
      PatternInstance instance,
      PatternInstanceElement nodeToFind)
    {
      // Maps an element to its counterpart in another instance by selecting the node at the same
      // path inside that instance's pattern part.
      return (PatternInstanceElement) instance.PatternPart.SelectSingleElement(nodeToFind.Path);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private PatternInstanceElement GetDefaultWorkWithInstanceElement(
      PatternInstance instance)
    {
      // The leading // matches a workWith element at any depth below the root, not just a direct
      // child.
      return (PatternInstanceElement) instance.PatternPart.RootElement.SelectSingleElement("//workWith");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private PatternInstanceElement GetDefaultEntityManagerInstanceElement(
      PatternInstance instance)
    {
      return (PatternInstanceElement) instance.PatternPart.RootElement.SelectSingleElement("//entityManager");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ApplyOption()
    {
      // A null or empty selection means no Work With option was chosen, so nothing is applied for
      // it.
      if (!string.IsNullOrEmpty(this.m_Result.SelectedWorkWithOption))
        this.m_WorWithPredefinedOptionsController.ApplyOption(this.m_Result.SelectedWorkWithOption, this.GetDefaultWorkWithInstanceElement(this.m_EsInstance));
      // The Entity Manager option is handled independently, so either, both or neither option may
      // be applied in one call.
      if (string.IsNullOrEmpty(this.m_Result.SelectedEntityManagerOption))
        return;
      this.m_entityManagerPredefinedOptionsController.ApplyOption(this.m_Result.SelectedEntityManagerOption, this.GetDefaultEntityManagerInstanceElement(this.m_EsInstance));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnClose()
    {
    }
  }
}
