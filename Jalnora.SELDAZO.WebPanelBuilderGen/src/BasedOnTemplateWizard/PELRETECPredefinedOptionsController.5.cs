/*
 * Supplies a wizard's predefined layout options, decides which ones to show, and renders HTML
 * previews by building a throwaway web panel. The option sets come from the shared generator and
 * are chosen by interaction type. A list option is shown only if the web panels it names exist in
 * the model and, when it asks for it, a trial designer built from it has visible detailed filters.
 * CreateDummyDesigner copies the current panel's form designer through XML and then applies the
 * chosen option, so previews and filter checks work on a copy. Filter checks reuse the base object
 * stored by GetAllPredefinedOptionsFromMetadata.
 */
using System.Collections.Generic;
using System.Linq;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;

using LanviRaConstants = LanviRa.Utils.Constants;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
	public class PELRETECPredefinedOptionsController : PredefinedOptionsController
	{
		public override bool SlowLoadingOptions => true;

		protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
		{
			switch (predefinedOption)
			{
				case ListPredefinedOptionMetadata predefinedOptionMetadata :
					// Every name must resolve, a DynamicLayout render needs a dynamic layout name,
					// and the filter rule must pass. For example, DynamicLayout with a null
					// DynamicLayoutQualifiedName hides the option.
					return ValidateWebPanelQualifiedName(predefinedOptionMetadata.GridBasicLayoutQualifiedName) &&
					       ValidateWebPanelQualifiedName(predefinedOptionMetadata.WebPanelBasicLayoutQualifiedName) &&
					       ValidateWebPanelQualifiedName(predefinedOptionMetadata.DynamicLayoutQualifiedName) &&
					       (predefinedOptionMetadata.DynamicLayoutQualifiedName != null ||
					        predefinedOptionMetadata.GridControlRender != GridRenderEnum.DynamicLayout) && ValidateHasDetailedFilters(predefinedOptionMetadata);
				// Options that are not list options are always shown.
				default:
					return true;
			}
		}

		private bool ValidateHasDetailedFilters(ListPredefinedOptionMetadata listPredefinedOption)
		{
			if (listPredefinedOption.ShowOnlyIfHasDetailedFilters)
			{
				// Built as a List interaction so ApplyOption sees the same context the list
				// options are generated for.
				var pelretecResult = new PELRETECResult {BaseObject = m_BaseObject};
				pelretecResult.Interaction = InteractionType.List;
				pelretecResult.SelectedOption = listPredefinedOption.Name;
				// Applies the option to a dummy designer and looks for its grid node. A missing
				// grid or a missing filters node hides the option.
				var dummyNode = ((WebFormNode) CreateDummyDesigner(pelretecResult, listPredefinedOption.Name).RootElement).GetChildByType<BaseGridNode>();
				if (dummyNode != null)
				{
					var filterNode = dummyNode.GetChildByType<FiltersNode>();
					if (filterNode != null)
						return filterNode.HasVisibleDetailedFilters();
				}
				return false;
			}
			// Options that don't require detailed filters pass without building a designer.
			return true;
		}

		/// <summary>
		/// A null name counts as valid. A name fails only when no web panel with that qualified
		/// name is found in the model.
		/// </summary>
		private bool ValidateWebPanelQualifiedName(string qualifiedName) =>
			!(qualifiedName != null && KBObject.Get(_webPanel.Model, ObjClass.WebPanel, new QualifiedName(qualifiedName)) == null);

		public override StyleObject GetStyleObject()
		{
			// The style comes from the responsive theme set in the model's web panel designer
			// settings.
			return new StyleObject(Nodes.Settings.WebPanelDesignerSettings.Get(m_Model).ResponsiveTheme.GetKBObject(m_Model));
		}

		public IEnumerable<WizardPredefinedOption> GetInteractionsToShow()
		{
			// The description is passed for both the second and the third argument.
			return PELRETECPredefinedOptionGenerator.OptionGenerator.InteractionsToShow().Select(it => new WizardPredefinedOption(it.Name, it.Description, it.Description, it.PreviewImagePath));
		}


		/// <summary>
		/// Remembers a non-null base object for later filter checks. Wizard maps to the wizard
		/// option set; any other interaction yields no options.
		/// </summary>
		public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
		{
			// A result without a base object keeps the one stored earlier.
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

			if (result.Interaction == InteractionType.EditData)
			{
				return PELRETECPredefinedOptionGenerator.OptionGenerator.EditDataPredefinedOptions();
			}

			if (result.Interaction == InteractionType.Wizard)
			{
				return PELRETECPredefinedOptionGenerator.OptionGenerator.WizardPredefinedOptions();
			}

			// Any other interaction yields no options.
			return Enumerable.Empty<GenericPredefinedOptionMetadata>();
		}

		public override string Namespace()
		{
			return "PELRETECSelection";
		}

		public FormDesignerPart CreateDummyDesigner(Result result, string selectedOption)
		{
			var designer = new WebPanel(m_Model);
			designer.Name = "DummyPanel";
			FormDesignerPart dummyDesigner = designer.Parts.Get<FormDesignerPart>();
			var managers = dummyDesigner.GeneratorManagers;
			var generatorManager = managers.GetGeneratorManager(LanviRaConstants.WebPanelDesignerGeneratorGUID);

			// After the generator manager is set, the real panel's form designer properties are
			// copied in through XML, so changes land only on the dummy.
			dummyDesigner.SetGeneratorManager(generatorManager);

			((PropertiesObject) dummyDesigner).DeserializeFromXml(((PropertiesObject) (_webPanel.Parts.Get<FormDesignerPart>())).SerializeToXml());

			// With a null or empty option, the copy is returned as it is.
			if (!string.IsNullOrEmpty(selectedOption))
			{
				// A result that is not a PELRETECResult is passed on as null.
				PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(selectedOption, result as PELRETECResult, dummyDesigner);
			}
			return dummyDesigner;
		}

		public override string GetPreviewHtml(Result result, string selectedOption)
		{
			var pelretecFormPrevideProvider = new WebPanelDesignerPreviewProvider(CreateDummyDesigner(result, selectedOption).RootElement as WebFormNode);
			// The contents are refreshed before PreviewHtml is read.
			pelretecFormPrevideProvider.RefreshContents();
			string previewHtml = pelretecFormPrevideProvider.PreviewHtml;
			return previewHtml;

		}

		/// <summary>
		/// Requires a PELRETECResult. Other Result types fail the cast.
		/// </summary>
		public override void SetSelectedOption(Result result, string selectedOption)
		{
			((PELRETECResult) result).SelectedOption = selectedOption;
		}

		public override string GetSelectedOption(Result result)
		{
			var pelretecResult = result as PELRETECResult;
			if (GetWizardPredefinedOptions(pelretecResult).Any())
			{
				// When wizard options exist and the stored choice is empty or matches no option
				// code, the first option becomes the selection and is saved. Otherwise the stored
				// value is returned unchanged.
				if (string.IsNullOrEmpty(pelretecResult.SelectedOption) ||
				    !GetWizardPredefinedOptions(pelretecResult).Any(option => pelretecResult.SelectedOption == option.Code))
				{
					var optionRecomend = GetWizardPredefinedOptions(pelretecResult).First();
					SetSelectedOption(pelretecResult, optionRecomend.Code);
					return optionRecomend.Code;
				}
			}
			return pelretecResult.SelectedOption;
		}
	}
}
