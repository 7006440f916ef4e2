/*
 * Decides which predefined layout options the wizard offers for the current web panel, previews
 * them, and keeps the chosen option on the result. Option lists come from the shared option
 * generator, chosen by interaction type. A list option is hidden when a web panel it references is
 * missing from the model, or when a dummy designer built with that option shows no visible
 * detailed filters. Both the previews and that filter check go through CreateDummyDesigner, which
 * copies the current designer content into a throwaway panel before applying an option.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;

using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Resources;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Objects;

using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
	public class PELRETECPredefinedOptionsController : PredefinedOptionsController
	{
		/// <summary>
		/// Always true; the filter check below builds a whole dummy designer for each list option
		/// that asks for it.
		/// </summary>
		public override bool SlowLoadingOptions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
		{
			// Only list options are checked; every other kind of option is shown as is.
			if (predefinedOption is ListPredefinedOptionMetadata)
			{
				ListPredefinedOptionMetadata listPredefinedOption = (ListPredefinedOptionMetadata)predefinedOption;
				
				if (!ValidateWebPanelQualifiedName(listPredefinedOption.GridBasicLayoutQualifiedName))
					return false;
				
				if (!ValidateWebPanelQualifiedName(listPredefinedOption.WebPanelBasicLayoutQualifiedName))
					return false;
				
				if (!ValidateWebPanelQualifiedName(listPredefinedOption.DynamicLayoutQualifiedName))
					return false;
				
				// A null layout name passes the existence check above, so a grid rendered as a
				// dynamic layout is rejected here when it has no layout name.
				if (listPredefinedOption.GridControlRender == GridRenderEnum.DynamicLayout)
				{
					if (listPredefinedOption.DynamicLayoutQualifiedName == null)
						return false;
				}
				
				// Reached only after every referenced web panel name has been found or is null.
				return ValidateHasDetailedFilters(listPredefinedOption);
			}
			
			return true;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateHasDetailedFilters(ListPredefinedOptionMetadata listPredefinedOption)
		{
			/*ShowOnlyIfHasDetailedFilters*/
			if (listPredefinedOption.ShowOnlyIfHasDetailedFilters)
			{
				// A fresh result holding just the option name, the base object and the List
				// interaction is what the option is applied to.
				PELRETECResult result = new PELRETECResult();
				result.SelectedOption = listPredefinedOption.Name;
				result.BaseObject = m_BaseObject;
				result.Interaction = InteractionType.List;
				
				FormDesignerPart partWPDesigner = CreateDummyDesigner(result, listPredefinedOption.Name);
			
				// The grid is looked up under the root web form; a missing grid node or filters
				// node hides the option.
				BaseGridNode baseNode = ((WebFormNode)partWPDesigner.RootElement).GetChildByType<BaseGridNode>();
				
				if (baseNode == null)
					return false;
				
				FiltersNode filtersNode = baseNode.GetChildByType<FiltersNode>();
				
				if (filtersNode == null)
					return false;
				
				return filtersNode.HasVisibleDetailedFilters();
			}
			
			return true;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateWebPanelQualifiedName(string qualifiedName)
		{
			// A null name counts as valid; a non-null name must resolve to a web panel in the
			// model of _webPanel.
			if (qualifiedName != null && KBObject.Get(_webPanel.Model, ObjClass.WebPanel, new QualifiedName(qualifiedName)) == null)
				return false;
			
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StyleObject GetStyleObject()
		{
			return new StyleObject(WebPanelDesignerSettings.Get(m_Model).ResponsiveTheme.GetKBObject(m_Model));
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<WizardPredefinedOption> GetInteractionsToShow()
		{
			return PELRETECPredefinedOptionGenerator.OptionGenerator.InteractionsToShow().Select(it => new WizardPredefinedOption(it.Name, it.Description, it.Description, it.PreviewImagePath));
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
		{
			// When this result carries no base object, the one from an earlier call is kept, so
			// ValidateHasDetailedFilters still has one to use.
			if (result.BaseObject != null)
			   m_BaseObject = result.BaseObject;

			// Each interaction type maps to its own generator list; any other interaction yields
			// an empty sequence.
			if (result.Interaction == InteractionType.List)
				return PELRETECPredefinedOptionGenerator.OptionGenerator.ListPredefinedOptions();

			if (result.Interaction == InteractionType.Detail)
				return PELRETECPredefinedOptionGenerator.OptionGenerator.DetailPredefinedOptions();

			if (result.Interaction == InteractionType.EditData)
				return PELRETECPredefinedOptionGenerator.OptionGenerator.EditDataPredefinedOptions();

			if (result.Interaction == InteractionType.Wizard)
				return PELRETECPredefinedOptionGenerator.OptionGenerator.WizardPredefinedOptions();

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
			// Yields null when the result is not a PELRETECResult; that null is what gets passed to the
			// option generator.
			PELRETECResult pelretecResult = result as PELRETECResult;
			Jalnora.Elderen.Common.Objects.WebPanel webPanel = new Jalnora.Elderen.Common.Objects.WebPanel(m_Model);
			webPanel.Name = "DummyPanel";
			FormDesignerPart partWPDesigner = webPanel.Parts.Get<FormDesignerPart>();

			// The web panel designer generator manager is set on the part before the copied
			// content is loaded into it.
			Jalnora.SELDAZO.ObjectDesigner.Managers.IGeneratorManager generatorManager = partWPDesigner.GeneratorManagers.GetGeneratorManager(Constants.WebPanelDesignerGeneratorGUID);
			partWPDesigner.SetGeneratorManager(generatorManager);
			// Round-tripping the current designer part through XML gives the dummy panel the same
			// content, so the option is applied to the copy rather than to the part of _webPanel.
			partWPDesigner.DeserializeFromXml(_webPanel.Parts.Get<FormDesignerPart>().SerializeToXml());

			// With a null or empty option, the copy is returned without any option applied.
			if (!String.IsNullOrEmpty(selectedOption))
			{
				PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(selectedOption, pelretecResult, partWPDesigner);
			}

			return partWPDesigner;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetPreviewHtml(Result result, string selectedOption)
		{
			// Renders from the dummy designer's root, so the preview shows the option applied to a
			// copy of the current panel.
			LanviRaPreviewProvider previewProvider = new WebPanelDesignerPreviewProvider(CreateDummyDesigner(result, selectedOption).RootElement as WebFormNode);
			previewProvider.RefreshContents();
			return previewProvider.PreviewHtml;
		}

		/// <summary>
		/// The result must be a PELRETECResult for the selection to be stored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetSelectedOption(Result result, string selectedOption)
		{
			(result as PELRETECResult).SelectedOption = selectedOption;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetSelectedOption(Result result)
		{
			PELRETECResult pelretecResult = result as PELRETECResult;

			// With no wizard options, the stored choice is returned as is, even when it is null or
			// empty.
			if (!GetWizardPredefinedOptions(pelretecResult).Any())
				return pelretecResult.SelectedOption;

			// A stored choice is kept only when it matches the code of one of the current options.
			if (!String.IsNullOrEmpty(pelretecResult.SelectedOption))
			{
                if (GetWizardPredefinedOptions(pelretecResult).Any(option => option.Code == pelretecResult.SelectedOption))
                    return pelretecResult.SelectedOption;
			}

            // Otherwise the first option becomes the default and is written back; for example, a
            // stored code that is no longer listed is replaced by the first option's code.
            string firstOption = GetWizardPredefinedOptions(pelretecResult).First().Code;
            pelretecResult.SelectedOption = firstOption;
            return firstOption;
		}

	}
}
