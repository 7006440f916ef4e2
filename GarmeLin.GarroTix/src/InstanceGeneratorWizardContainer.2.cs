/*
 * Builds a wizard with one predefined-options page for each of the work-with and entity-manager
 * elements that is present, and applies the chosen options afterwards. Initialize creates one
 * PatternResult that both pages write their selections into, along with the controller behind each
 * page. ApplyOption reads those selections from that shared result. It hands each non-empty one to
 * the matching controller, together with the element found by a descendant search of the instance.
 * This means Initialize must run before ApplyOption, because the controllers and the result exist
 * only after it.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.GarroTix.InstanceGeneratorWizard;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using System.Linq;
using System.Security.AccessControl;

public partial class InstanceGeneratorWizardContainer : Container
{
	#region Private Methods

	/// <summary>
	/// Initializes each page with the corresponding preddefine option controller.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void Initialize()
	{
		// A single result object is shared by both pages, so ApplyOption sees every selection in
		// one place.
		m_Result = new PatternResult();
		if (_workWithElement != null)
		{
			// The controller is kept in a field because ApplyOption later calls it again to carry
			// out the chosen option.
			m_WorWithPredefinedOptionsController = new WorkWithPredefinedOptionsController((KBModel)m_EsInstance.Model, _workWithElement);

			AddPage(new PredefinedOptionsPage(
				"Work With",
				m_WorWithPredefinedOptionsController,
				m_Result,
				false));
		}
		if (_entityManagerElement != null)
		{
			m_entityManagerPredefinedOptionsController = new EntityManagerPredefinedOptionsController((KBModel)m_EsInstance.Model, _entityManagerElement);

			AddPage(new PredefinedOptionsPage(
				"Entity Manager",
				m_entityManagerPredefinedOptionsController,
				m_Result,
				false));
		}
	}

	/// <summary>
	/// Returns the corresponding item from the specified instance using the item path.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private PatternInstanceElement GetPreviewInstanceElement(PatternInstance instance, PatternInstanceElement nodeToFind)
	{
		// Finds the element at the same path as nodeToFind, but inside the given instance, for
		// example a preview copy of the pattern.
		return (PatternInstanceElement)instance.PatternPart.SelectSingleElement(nodeToFind.Path);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private PatternInstanceElement GetDefaultWorkWithInstanceElement(PatternInstance instance)
	{
		// The "//" search matches a workWith element at any depth below the root and returns the
		// first match.
		return (PatternInstanceElement)instance.PatternPart.RootElement.SelectSingleElement("//workWith");
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private PatternInstanceElement GetDefaultEntityManagerInstanceElement(PatternInstance instance)
	{
		return (PatternInstanceElement)instance.PatternPart.RootElement.SelectSingleElement("//entityManager");
	}

	#endregion

	#region Protected Methods

	/// <summary>
	/// Implements the changes over the pattern.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void ApplyOption()
	{
		// A null or empty selection means nothing was chosen on that page, so its controller is
		// not called.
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
	/// Nothing happens when the wizard closes; changes reach the pattern only through an explicit
	/// call to ApplyOption.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override void OnClose()
	{
	}

	#endregion
}
