/*
 * Runs the wizard step where a predefined option is picked for a web panel. It decides which
 * options appear, lists the options for each interaction type, renders HTML previews, and tracks
 * the chosen option on a PELRETECResult. Both the detailed-filter check and the preview work on a
 * throwaway designer. That designer is a new in-memory WebPanel loaded with the current panel's
 * form-designer XML, with the option then applied to it. GetAllPredefinedOptionsFromMetadata is
 * the only place in this file that sets m_BaseObject, and ValidateHasDetailedFilters reads that
 * field when it builds its own result.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
    public class PELRETECPredefinedOptionsController : PredefinedOptionsController
    {
        public override bool SlowLoadingOptions
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Options that are not list options are always shown. A list option is hidden if any
        /// layout name it sets has no matching web panel in the model. It is also hidden if it
        /// renders as DynamicLayout but names no dynamic layout. The name lookups run first, so the
        /// costly designer build in ValidateHasDetailedFilters happens only after they pass.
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
                if (listPredefinedOption.GridControlRender == GridRenderEnum.DynamicLayout && listPredefinedOption.DynamicLayoutQualifiedName == null)
                {
                    return false;
                }

                return ValidateHasDetailedFilters(listPredefinedOption);
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Only options flagged ShowOnlyIfHasDetailedFilters pay for a designer build. The check
        /// applies the option to a dummy designer, then looks for a grid node under the root form
        /// and a filters node under that grid. If either node is missing, the option is hidden.
        /// </summary>
        private bool ValidateHasDetailedFilters(ListPredefinedOptionMetadata listPredefinedOption)
        {
            if (!listPredefinedOption.ShowOnlyIfHasDetailedFilters)
            {
                return true;
            }

            // The result is built here instead of using the wizard's one, with List interaction
            // and the base object last stored in m_BaseObject.
            PELRETECResult result = new PELRETECResult();
            result.BaseObject = m_BaseObject;
            result.Interaction = InteractionType.List;
            result.SelectedOption = listPredefinedOption.Name;

            var fakeDesigner = CreateDummyDesigner(result, listPredefinedOption.Name);
            var gridNode = ((WebFormNode)fakeDesigner.RootElement).GetChildByType<BaseGridNode>();
            if (gridNode == null)
            {
                return false;
            }

            FiltersNode filtersNode = gridNode.GetChildByType<FiltersNode>();
            if (filtersNode != null)
            {
                return filtersNode.HasVisibleDetailedFilters();
            }

            return false;
        }

        /// <summary>
        /// A null name means the option does not reference that layout, so it passes. A name such
        /// as "Module.Panel" fails only when no web panel with that qualified name exists in
        /// _webPanel's model.
        /// </summary>
        private bool ValidateWebPanelQualifiedName(string qualifiedName)
        {
            if (qualifiedName != null && KBObject.Get(_webPanel.Model, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(qualifiedName)) == null)
            {
                return false;
            }

            return true;
        }

        #region Styles

        /// <summary>
        /// The style comes from the responsive theme in the model's web panel designer settings,
        /// resolved to its KB object.
        /// </summary>
        public override StyleObject GetStyleObject()
        {
            var model = m_Model;
            return new StyleObject(WebPanelDesignerSettings.Get(model).ResponsiveTheme
                .GetKBObject(model));
        }

        #endregion

        #region Logic to load Predefine Options(and automatically selected in simple wizard)

        public IEnumerable<WizardPredefinedOption> GetInteractionsToShow()
        {
            // Each interaction's Description is passed as both the second and the third
            // constructor argument.
            return PELRETECPredefinedOptionGenerator.OptionGenerator.InteractionsToShow().Select(it => new WizardPredefinedOption(it.Name, it.Description, it.Description, it.PreviewImagePath));
        }

        /// <summary>
        /// A null BaseObject on the result keeps the previously stored one. An interaction type
        /// with no branch here gets an empty sequence, so no options are listed.
        /// </summary>
        public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
        {
            if (result.BaseObject != null)
            {
                m_BaseObject = result.BaseObject;
            }

            if (result.Interaction == InteractionType.List)
            {
                return PELRETECPredefinedOptionGenerator.OptionGenerator.ListPredefinedOptions();
            }
            else if (result.Interaction == InteractionType.Detail)
            {
                return PELRETECPredefinedOptionGenerator.OptionGenerator.DetailPredefinedOptions();
            }
            else if (result.Interaction == InteractionType.Edit)
            {
                return PELRETECPredefinedOptionGenerator.OptionGenerator.EditDataPredefinedOptions();
            }
            else if (result.Interaction == InteractionType.Wizard)
            {
                return PELRETECPredefinedOptionGenerator.OptionGenerator.WizardPredefinedOptions();
            }

            return Enumerable.Empty<GenericPredefinedOptionMetadata>();
        }
        #endregion

        public override string Namespace()
        {
            return "PELRETECSelection";
        }

        /// <summary>
        /// The dummy panel gets its designer part and the web panel designer generator manager,
        /// then takes on the current panel's serialized form design. Because the option is applied
        /// to this copy, _webPanel's own designer is left unchanged. A null or empty selectedOption
        /// returns the plain copy.
        /// </summary>
        public FormDesignerPart CreateDummyDesigner(Result result, string selectedOption)
        {
            FormDesignerPart designer;
            var model = m_Model; var dummyPanel = new WebPanel(model);
            dummyPanel.Name = "DummyPanel";
            designer = dummyPanel.Parts.Get<FormDesignerPart>();

            IGeneratorManager formDesignerGMan = designer.GeneratorManagers.GetGeneratorManager(Constants.WebPanelDesignerGeneratorGUID);
            designer.SetGeneratorManager(formDesignerGMan);
            designer.DeserializeFromXml(_webPanel.Parts.Get<FormDesignerPart>().SerializeToXml());

            if (!string.IsNullOrEmpty(selectedOption))
            {
                // The result is cast with "as", so a Result that is not a PELRETECResult reaches
                // ApplyOption as null.
                PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(selectedOption, result as PELRETECResult, designer);
            }
            return designer;
        }

        public override string GetPreviewHtml(Result result, string selectedOption)
        {
            // The helper times each stage; each Step call marks the end of the stage it names.
            PerformanceHelper performanceHelper = new PerformanceHelper("GetPreviewHtml", "");
            FormDesignerPart fakeDesigner = CreateDummyDesigner(result, selectedOption);
            performanceHelper.Step("CreateDummyDesigner");
            // The root is passed with "as", so a root that is not a WebFormNode reaches the
            // provider as null.
            WebPanelDesignerPreviewProvider prev = new WebPanelDesignerPreviewProvider(fakeDesigner.RootElement as WebFormNode);
            performanceHelper.Step("new WebPanelDesignerPreviewProvider");
            prev.RefreshContents();
            performanceHelper.Step("RefreshContents");
            string result2 = prev.PreviewHtml;
            performanceHelper.Step("PreviewHtml");
            performanceHelper.End();
            return result2;
        }

        /// <summary>
        /// The option is stored on the PELRETECResult, where GetSelectedOption later checks it
        /// against the available options.
        /// </summary>
        public override void SetSelectedOption(Result result, string selectedOption)
        {
            (result as PELRETECResult).SelectedOption = selectedOption;
        }

        /// <summary>
        /// A stored option is kept only if its code is among the current wizard options. Otherwise
        /// the first option's code is stored and returned. For example, with stored "Grid2" and
        /// option codes "Grid1" and "Cards", the stored value becomes "Grid1". With no options at
        /// all, the stored value is returned unchanged, even if it is null.
        /// </summary>
        public override string GetSelectedOption(Result result)
        {
            var pelretecResult = (result as PELRETECResult);

            // Load default value
            if (GetWizardPredefinedOptions(pelretecResult).Any())
            {
                if (!string.IsNullOrEmpty(pelretecResult.SelectedOption) && GetWizardPredefinedOptions(pelretecResult).Any(option => pelretecResult.SelectedOption == option.Code))
                {
                    return pelretecResult.SelectedOption;
                }

                var firstOption = GetWizardPredefinedOptions(pelretecResult).First();
                pelretecResult.SelectedOption = GetWizardPredefinedOptions(pelretecResult).First().Code;
                return firstOption.Code;
            }

            return (result as PELRETECResult).SelectedOption;
        }

        /// <summary>
        /// The value is the design system family property read from the model's general settings,
        /// returned as its string form.
        /// </summary>
        public override string GetDesignSystemFamily()
        {
            return DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(m_Model)).ToString();
        }
    }
}
