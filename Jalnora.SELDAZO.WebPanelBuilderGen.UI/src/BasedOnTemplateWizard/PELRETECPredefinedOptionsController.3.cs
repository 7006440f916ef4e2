/*
 * Supplies the predefined layout options for a template-based web panel wizard. It picks the
 * option list by interaction kind and hides list options whose referenced web panels don't exist
 * or that lack visible detailed filters. It also renders HTML previews and keeps the chosen option
 * code on the PELRETECResult passed in by the wizard. Previews and the filter check both build a
 * throwaway designer part: the current web panel's form designer XML is copied into a new panel,
 * and the chosen option is applied to that copy. GetAllPredefinedOptionsFromMetadata stores the
 * result's base object, which ValidateHasDetailedFilters later reads from base state.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.BasedOnTemplateWizard
{
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Common.Properties;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common.Entities;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Managers;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
    using LanviRa.Utils;
    using LanviRa.Utils.Helpers;
    using LanviRa.Utils.PropertiesDefinition;
    using LanviRa.Utils.Preview;
    using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    public class PELRETECPredefinedOptionsController : PredefinedOptionsController
    {
        public override bool SlowLoadingOptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Fixed at true; deciding whether an option shows can mean building and applying a
                // whole dummy designer for it.
                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
        {
            // Only list options are filtered; detail, edit-data and wizard options are always
            // shown.
            ListPredefinedOptionMetadata listPredefinedOption = predefinedOption as ListPredefinedOptionMetadata;
            if (listPredefinedOption == null)
            {
                return true;
            }
            // Each layout name may be null, meaning that layout isn't used, but a non-null name
            // must resolve to an existing web panel.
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
            // A responsive grid needs a dynamic layout, so an option with GridControlRender
            // Responsive and no DynamicLayoutQualifiedName is hidden.
            if (listPredefinedOption.GridControlRender == GridRenderEnum.Responsive && listPredefinedOption.DynamicLayoutQualifiedName == null)
            {
                return false;
            }
            // The costly filter check runs last, only after the cheap name lookups have passed.
            return this.ValidateHasDetailedFilters(listPredefinedOption);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateHasDetailedFilters(ListPredefinedOptionMetadata listPredefinedOption)
        {
            // Options not flagged ShowOnlyIfHasDetailedFilters skip building a designer entirely.
            if (!listPredefinedOption.ShowOnlyIfHasDetailedFilters)
            {
                return true;
            }
            PELRETECResult result = new PELRETECResult();
            // m_BaseObject is whatever GetAllPredefinedOptionsFromMetadata last stored, or the
            // base class value if no result carried one.
            result.BaseObject = base.m_BaseObject;
            result.Interaction = InteractionType.List;
            result.SelectedOption = listPredefinedOption.Name;
            PELRETECResult wizardResult = result;
            // Applies this option to a copy of the current design and looks for a grid node under
            // the root web form; with no grid node, or no filters node under it, the option is
            // hidden.
            BaseGridNode gridNode = ((WebFormNode)this.CreateDummyDesigner(wizardResult, listPredefinedOption.Name).RootElement).GetChildByType<BaseGridNode>();
            if (gridNode == null)
            {
                return false;
            }
            FiltersNode filtersNode = gridNode.GetChildByType<FiltersNode>();
            if (filtersNode == null)
            {
                return false;
            }
            return filtersNode.HasVisibleDetailedFilters();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateWebPanelQualifiedName(string qualifiedName)
        {
            // Looks the name up as a WebPanel in the model of the panel being edited. For example,
            // null returns true, and a name with no such panel returns false.
            if (qualifiedName != null && KBObject.Get(base._webPanel.Model, ObjClass.WebPanel, new QualifiedName(qualifiedName)) == null)
            {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StyleObject GetStyleObject()
        {
            // The style comes from the responsive theme referenced in the model's web panel
            // designer settings.
            WebPanelDesignerSettings instance = WebPanelDesignerSettings.Get(this.m_Model);
            KBObjectReference responsiveTheme = instance.ResponsiveTheme;
            return new StyleObject(responsiveTheme.GetKBObject(this.m_Model));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<WizardPredefinedOption> GetInteractionsToShow()
        {
            // Maps each interaction from the option generator to a wizard option, using
            // Description for both text fields.
            return from it in PELRETECPredefinedOptionGenerator.OptionGenerator.InteractionsToShow()
                   select new WizardPredefinedOption(it.Name, it.Description, it.Description, it.PreviewImagePath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
        {
            // A result without a base object leaves the previously stored one in place.
            if (result.BaseObject != null)
            {
                base.m_BaseObject = result.BaseObject;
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
            // Any other interaction kind yields an empty list rather than null.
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
            // A fresh panel in the same model, so the editing panel's parts are not used directly.
            WebPanel dummyPanel = new WebPanel(base.m_Model);
            dummyPanel.Name = "DummyPanel";
            FormDesignerPart designerPart = dummyPanel.Parts.Get<FormDesignerPart>();
            // The web panel designer generator manager is set on the new part before the copied
            // XML is loaded into it.
            IGeneratorManager dummyDesignerGenerator = designerPart.GeneratorManagers.GetGeneratorManager(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID);
            designerPart.SetGeneratorManager(dummyDesignerGenerator);
            // Round-trips the current panel's form design through XML so that ApplyOption works on
            // this copy.
            designerPart.DeserializeFromXml(base._webPanel.Parts.Get<FormDesignerPart>().SerializeToXml());
            // A null or empty option returns the unmodified copy of the current design.
            if (!string.IsNullOrEmpty(selectedOption))
            {
                PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(selectedOption, result as PELRETECResult, designerPart);
            }
            return designerPart;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetPreviewHtml(Result result, string selectedOption)
        {
            // Records timing for each named step below; End is called once before the HTML is
            // returned.
            PerformanceHelper helper = new PerformanceHelper("GetPreviewHtml", "");
            FormDesignerPart designerPart = this.CreateDummyDesigner(result, selectedOption);
            helper.Step("CreateDummyDesigner");
            WebPanelDesignerPreviewProvider webPanelDesignerPreviewProvider = new WebPanelDesignerPreviewProvider(designerPart.RootElement as WebFormNode);
            helper.Step("new WebPanelDesignerPreviewProvider");
            // Contents are refreshed before PreviewHtml is read, so the HTML reflects the option
            // applied to the dummy designer.
            webPanelDesignerPreviewProvider.RefreshContents();
            helper.Step("RefreshContents");
            string previewHtml = webPanelDesignerPreviewProvider.PreviewHtml;
            helper.Step("PreviewHtml");
            helper.End();
            return previewHtml;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetSelectedOption(Result result, string selectedOption)
        {
            // The wizard is expected to pass a PELRETECResult here; any other result type yields null.
            PELRETECResult wizardResult = result as PELRETECResult;
            wizardResult.SelectedOption = selectedOption;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSelectedOption(Result result)
        {
            PELRETECResult pelretecResult = result as PELRETECResult;
            // With no options available, the stored value is returned as is, even if it is null or
            // empty.
            if (!base.GetWizardPredefinedOptions(pelretecResult).Any())
            {
                return pelretecResult.SelectedOption;
            }
            // A stored code is kept only when it matches the Code of one of the offered options.
            if (!string.IsNullOrEmpty(pelretecResult.SelectedOption) && base.GetWizardPredefinedOptions(pelretecResult).Any(option => pelretecResult.SelectedOption == option.Code))
            {
                return pelretecResult.SelectedOption;
            }
            // Otherwise the first option becomes the selection and is written back to the result.
            // For example, stored "X" with options [A, B] stores and returns A.
            string code = base.GetWizardPredefinedOptions(pelretecResult).First<WizardPredefinedOption>().Code;
            pelretecResult.SelectedOption = base.GetWizardPredefinedOptions(pelretecResult).First<WizardPredefinedOption>().Code;
            return code;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDesignSystemFamily()
        {
            KBModel model = this.m_Model;
            // The design system family is read from the model's general settings and returned as a
            // string.
            return DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(model)).ToString();
        }
    }
}
