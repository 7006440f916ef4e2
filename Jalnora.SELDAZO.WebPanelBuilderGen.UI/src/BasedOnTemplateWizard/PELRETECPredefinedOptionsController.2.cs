/*
 * Supplies a template wizard with predefined layout options, filters them, renders previews and
 * tracks the chosen option. GetAllPredefinedOptionsFromMetadata stores the base object and picks
 * the option list for the interaction kind. ShowPredefinedOptionBasedOnDefinition then hides list
 * options whose referenced web panels are absent, or whose grid would have no visible detailed
 * filters. Both that filter check and GetPreviewHtml rely on CreateDummyDesigner, which copies the
 * current web panel's form design into a throwaway panel and applies the option there. The filter
 * check uses the base object stored by GetAllPredefinedOptionsFromMetadata, so that call has to
 * come first.
 */
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using PropertiesDefinition = LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.BasedOnTemplateWizard
{
	public class PELRETECPredefinedOptionsController : PredefinedOptionsController
	{
		/// <summary>
		/// Constant true, independent of any state.
		/// </summary>
		public override bool SlowLoadingOptions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => true;
		}

		/// <summary>
		/// Options that are not list options are always shown. A list option must pass each check
		/// in order, and the first failing check hides it. Example: an option with
		/// GridControlRender DynamicForm and no DynamicLayoutQualifiedName passes the three name
		/// checks, because null names count as valid, and is hidden at the DynamicForm check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
		{
			ListPredefinedOptionMetadata listPredefinedOption = predefinedOption as ListPredefinedOptionMetadata;
			if (listPredefinedOption == null)
			{
				return true;
			}
			if (!ValidateWebPanelQualifiedName(listPredefinedOption.GridBasicLayoutQualifiedName))
			{
				return false;
			}
			if (!ValidateWebPanelQualifiedName(listPredefinedOption.WebPanelBasicLayoutQualifiedName))
			{
				return false;
			}
			if (!ValidateWebPanelQualifiedName(listPredefinedOption.DynamicLayoutQualifiedName))
			{
				return false;
			}
			if (listPredefinedOption.GridControlRender == GridRenderEnum.DynamicForm && listPredefinedOption.DynamicLayoutQualifiedName == null)
			{
				return false;
			}
			return ValidateHasDetailedFilters(listPredefinedOption);
		}

		/// <summary>
		/// Builds a fresh List result with the stored base object and applies the option to a dummy
		/// designer. It then inspects the filters node of the resulting grid, and a missing grid or
		/// filters node hides the option.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateHasDetailedFilters(ListPredefinedOptionMetadata listPredefinedOption)
		{
			// Options not flagged with ShowOnlyIfHasDetailedFilters skip the costly dummy-designer
			// build.
			if (!listPredefinedOption.ShowOnlyIfHasDetailedFilters)
			{
				return true;
			}
			PELRETECResult pelreTecResult = new PELRETECResult();
			pelreTecResult.BaseObject = m_BaseObject;
			pelreTecResult.Interaction = InteractionType.List;
			pelreTecResult.SelectedOption = listPredefinedOption.Name;
			BaseGridNode gridNode = ((WebFormNode)CreateDummyDesigner(pelreTecResult, listPredefinedOption.Name).RootElement).GetChildByType<BaseGridNode>();
			if (gridNode == null)
			{
				return false;
			}
			FiltersNode filters = gridNode.GetChildByType<FiltersNode>();
			if (filters == null)
			{
				return false;
			}
			return filters.HasVisibleDetailedFilters();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateWebPanelQualifiedName(string qualifiedName)
		{
			// A null name is accepted. A given name must resolve to a WebPanel object in the model
			// of _webPanel.
			if (qualifiedName != null && Jalnora.Architecture.Common.Objects.KBObject.Get(_webPanel.Model, Jalnora.Genexus.Common.ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(qualifiedName)) == null)
			{
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StyleObject GetStyleObject()
		{
			// The style comes from the responsive theme in the designer settings of m_Model,
			// resolved to its knowledge base object.
			return new StyleObject(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.Get(m_Model).ResponsiveTheme.GetKBObject(m_Model));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<WizardPredefinedOption> GetInteractionsToShow()
		{
			// Each generator interaction becomes one wizard option, with its description used for
			// both text fields.
			return from it in PELRETECPredefinedOptionGenerator.OptionGenerator.InteractionsToShow()
				select new WizardPredefinedOption(it.Name, it.Description, it.Description, it.PreviewImagePath);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
		{
			// A null base object keeps the previously stored one, so later calls still validate
			// against the earlier base object.
			if (result.BaseObject != null)
			{
				m_BaseObject = result.BaseObject;
			}
			if (result.Interaction == InteractionType.List)
			{
				return PELRETECPredefinedOptionGenerator.OptionGenerator.ListPredefinedOptions();
			}
			if (result.Interaction == InteractionType.Detail)
			{
				return PELRETECPredefinedOptionGenerator.OptionGenerator.DetailPredefinedOptions();
			}
			if (result.Interaction == InteractionType.Edit)
			{
				return PELRETECPredefinedOptionGenerator.OptionGenerator.EditDataPredefinedOptions();
			}
			if (result.Interaction == InteractionType.Wizard)
			{
				return PELRETECPredefinedOptionGenerator.OptionGenerator.WizardPredefinedOptions();
			}
			// Interaction kinds other than these four yield no options.
			return Enumerable.Empty<GenericPredefinedOptionMetadata>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string Namespace()
		{
			return "PELRETECSelection";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FormDesignerPart CreateDummyDesigner(Result result, string selectedOption)
		{
			Jalnora.Genexus.Common.Objects.WebPanel webPanel = new Jalnora.Genexus.Common.Objects.WebPanel(m_Model);
			webPanel.Name = "DummyPanel";
			FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
			IGeneratorManager generatorManager = (IGeneratorManager)formDesignerPart.GeneratorManagers.GetGeneratorManager(Constants.WebPanelDesignerGeneratorGUID);
			formDesignerPart.SetGeneratorManager(generatorManager);
			formDesignerPart.DeserializeFromXml(_webPanel.Parts.Get<FormDesignerPart>().SerializeToXml());
			// A null or empty option returns the unmodified copy. Because the result is cast with
			// "as", a result of another type reaches ApplyOption as null.
			if (!string.IsNullOrEmpty(selectedOption))
			{
				PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(selectedOption, result as PELRETECResult, formDesignerPart);
			}
			return formDesignerPart;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetPreviewHtml(Result result, string selectedOption)
		{
			// Each Step call labels the timing of the stage just finished, and End closes the
			// measurement.
			PerformanceHelper performanceHelper = new PerformanceHelper("GetPreviewHtml", "");
			FormDesignerPart formDesignerPart = CreateDummyDesigner(result, selectedOption);
			performanceHelper.Step("CreateDummyDesigner");
			WebPanelDesignerPreviewProvider webPanelDesignerPreviewProvider = new WebPanelDesignerPreviewProvider(formDesignerPart.RootElement as WebFormNode);
			performanceHelper.Step("new WebPanelDesignerPreviewProvider");
			webPanelDesignerPreviewProvider.RefreshContents();
			performanceHelper.Step("RefreshContents");
			// Read only after RefreshContents, so the HTML reflects the applied option.
			object previewHtml = webPanelDesignerPreviewProvider.PreviewHtml;
			performanceHelper.Step("PreviewHtml");
			performanceHelper.End();
			return (string)previewHtml;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetSelectedOption(Result result, string selectedOption)
		{
			((PELRETECResult)result).SelectedOption = selectedOption;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetSelectedOption(Result result)
		{
			PELRETECResult pelreTecResult = result as PELRETECResult;
			if (!base.GetWizardPredefinedOptions(pelreTecResult).Any())
			{
				return pelreTecResult.SelectedOption;
			}
			if (!string.IsNullOrEmpty(pelreTecResult.SelectedOption) && base.GetWizardPredefinedOptions(pelreTecResult).Any((WizardPredefinedOption option) => pelreTecResult.SelectedOption == option.Code))
			{
				return pelreTecResult.SelectedOption;
			}
			object first = base.GetWizardPredefinedOptions(pelreTecResult).First().Code;
			pelreTecResult.SelectedOption = base.GetWizardPredefinedOptions(pelreTecResult).First().Code;
			return (string)first;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDesignSystemFamily()
		{
			// Reads the design system family from the general settings of m_Model and returns it
			// as text.
			return PropertiesDefinition.DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(m_Model)).ToString();
		}
	}
}
