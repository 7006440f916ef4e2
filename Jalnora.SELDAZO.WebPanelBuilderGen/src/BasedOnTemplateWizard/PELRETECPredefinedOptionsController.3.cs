/*
 * Supplies the predefined layout options a template-based wizard offers for each interaction type,
 * hides list options that cannot work for the current web panel, and renders HTML previews.
 * Options come from the shared PELRETECPredefinedOptionGenerator, chosen by interaction type:
 * list, detail, edit or landing. Both previews and the detailed-filter check build a throwaway web
 * panel whose form is an XML copy of the current panel's form, apply an option to it, then render
 * or inspect the result. The filter check reads m_BaseObject, which
 * GetAllPredefinedOptionsFromMetadata updates from each result that carries a base object.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.Preview;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using PreviewType = LanviRa.Utils.UI.HtmlWizard.PredefinedOptions.InteractionType;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
	public class PELRETECPredefinedOptionsController : PredefinedOptionsController
	{
		/// <summary>
		/// Returns true; checking list options may build and populate a whole dummy designer for
		/// each option.
		/// </summary>
		public override bool SlowLoadingOptions => true;

		/// <summary>
		/// Non-list options are always shown. A list option is shown only if each layout name it
		/// sets resolves to a web panel, dynamic rendering has a layout name, and the
		/// detailed-filter check passes.
		/// </summary>
		protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
		{
			if (predefinedOption is ListPredefinedOptionMetadata listPredefinedOption)
			{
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
				// A null name passes ValidateWebPanelQualifiedName, so this catches dynamic
				// rendering with no layout configured.
				if (listPredefinedOption.GridControlRender == GridRenderEnum.DynamicLayout && listPredefinedOption.DynamicLayoutQualifiedName == null)
				{
					return false;
				}
				return ValidateHasDetailedFilters(listPredefinedOption);
			}
			return true;
		}

		private bool ValidateHasDetailedFilters(ListPredefinedOptionMetadata listPredefinedOption)
		{
			// Options that do not ask for detailed filters pass without the cost of building a
			// designer.
			if (!listPredefinedOption.ShowOnlyIfHasDetailedFilters)
			{
				return true;
			}

			// Builds a list-interaction result for just this option so the generator can apply it
			// to a copy of the form.
			var inteactionResult = new PELRETECResult();
			inteactionResult.BaseObject = m_BaseObject;
			inteactionResult.Interaction = PreviewType.List;
			inteactionResult.SelectedOption = listPredefinedOption.Name;

			var form = (WebFormNode)CreateDummyDesigner(inteactionResult, listPredefinedOption.Name).RootElement;
			var grid = form.GetChildByType<BaseGridNode>();
			// No grid or no filters node after applying the option means there is nothing to
			// filter, so the option is hidden.
			if (grid == null)
			{
				return false;
			}
			var filtersNode = grid.GetChildByType<FiltersNode>();
			if (filtersNode == null)
			{
				return false;	
			}

			return filtersNode.HasVisibleDetailedFilters();
		}

		/// <summary>
		/// Null means the layout is not configured and passes; a non-null name must match an
		/// existing web panel in the current panel's model.
		/// </summary>
		private bool ValidateWebPanelQualifiedName(string qualifiedName)
		{
			if (qualifiedName != null && Jalnora.Architecture.Common.Objects.KBObject.Get(_webPanel.Model, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(qualifiedName)) == null)
			{
				return false;
			}
			return true;
		}

		public override StyleObject GetStyleObject()
		{
			return new StyleObject(WebPanelDesignerSettings.Get(m_Model).ResponsiveTheme.GetKBObject(m_Model));
		}

		public IEnumerable<WizardPredefinedOption> GetInteractionsToShow()
		{
			// Each interaction's description fills both text fields of the wizard option.
			return PELRETECPredefinedOptionGenerator.OptionGenerator.InteractionsToShow().Select(it =>
				new WizardPredefinedOption(it.Name, it.Description, it.Description, it.PreviewImagePath));
		}

		public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
		{
			if (result.BaseObject != null)
			{
				m_BaseObject = result.BaseObject;
			}
			
			if (result.Interaction == PreviewType.List)
			{
				return PELRETECPredefinedOptionGenerator.OptionGenerator.ListPredefinedOptions();
			}

			if (result.Interaction == PreviewType.Detail)
			{
				return PELRETECPredefinedOptionGenerator.OptionGenerator.DetailPredefinedOptions();
			}

			if (result.Interaction == PreviewType.Edit)
			{
				return PELRETECPredefinedOptionGenerator.OptionGenerator.EditDataPredefinedOptions();
			}

			if (result.Interaction == PreviewType.Landing)
			{
				return PELRETECPredefinedOptionGenerator.OptionGenerator.WizardPredefinedOptions();
			}

			// Interaction types other than the four handled yield no options.
			return Enumerable.Empty<GenericPredefinedOptionMetadata>();
		}

		public override string Namespace() => "PELRETECSelection";
		
		/// <summary>
		/// Copies the current panel's form into a new in-memory panel by serializing and
		/// deserializing its XML, so applying an option changes only the copy. A null or empty
		/// option returns the unchanged copy.
		/// </summary>
		public FormDesignerPart CreateDummyDesigner(Result result, string selectedOption)
		{
			var e = new WebPanel(m_Model);
			e.Name = "DummyPanel";

			var dummyDesigner = e.Parts.Get<FormDesignerPart>();
			var generatorManager = (IGeneratorManager)dummyDesigner.GeneratorManagers.GetGeneratorManager(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID);
			dummyDesigner.SetGeneratorManager(generatorManager);

			dummyDesigner.DeserializeFromXml(_webPanel.Parts.Get<FormDesignerPart>().SerializeToXml());

			if (string.IsNullOrEmpty(selectedOption))
			{
				return dummyDesigner;
			}
			// The result is cast with as, so a result of any other type reaches ApplyOption as
			// null.
			PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(selectedOption, result as PELRETECResult, dummyDesigner);
			return dummyDesigner;
		}

		public override string GetPreviewHtml(Result result, string selectedOption)
		{
			// Each Step call times the stage before it, and End closes the measurement.
			var pdh = new PerformanceHelper("GetPreviewHtml");
			var dummyDesigner = CreateDummyDesigner(result, selectedOption);
			pdh.Step("CreateDummyDesigner");
			WebPanelDesignerPreviewProvider webPanelPreview;
			webPanelPreview = new WebPanelDesignerPreviewProvider(dummyDesigner.RootElement as WebFormNode);
			pdh.Step("new WebPanelDesignerPreviewProvider");
			webPanelPreview.RefreshContents();
			pdh.Step("RefreshContents");
			var html = webPanelPreview.PreviewHtml;
			pdh.Step("PreviewHtml");
			pdh.End();
			return html;
		}

		/// <summary>
		/// The result must be a PELRETECResult; any other type causes a NullReferenceException
		/// here.
		/// </summary>
		public override void SetSelectedOption(Result result, string selectedOption)
		{
			(result as PELRETECResult).SelectedOption = selectedOption;
		}

		/// <summary>
		/// With no wizard options, the stored selection is returned as it is, even if null.
		/// Otherwise an empty or unknown selection falls back to the first option's code and is
		/// stored. For example, with codes A and B and a stored C, this returns A and stores A.
		/// </summary>
		public override string GetSelectedOption(Result result)
		{
			var pelretecResult = result as PELRETECResult;
			if (!GetWizardPredefinedOptions(pelretecResult).Any())
			{
				return pelretecResult.SelectedOption;
			}
			if (string.IsNullOrEmpty(pelretecResult.SelectedOption) || !GetWizardPredefinedOptions(pelretecResult).Any(option => pelretecResult.SelectedOption == option.Code))
			{
				var code = GetWizardPredefinedOptions(pelretecResult).First().Code;
				pelretecResult.SelectedOption = GetWizardPredefinedOptions(pelretecResult).First().Code;
				return code;
			}
			return pelretecResult.SelectedOption;
		}

		public override string GetDesignSystemFamily()
		{
			return DesignSystemFamilyProperty.Instance.GetValue(K2BGeneralSettings.GetK2BGeneralSettings(m_Model)).ToString();
		}
	}
}
