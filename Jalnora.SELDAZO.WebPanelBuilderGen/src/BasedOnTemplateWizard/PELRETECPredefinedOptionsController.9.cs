/*
 * Works out which predefined layout options a template-based wizard offers for a web panel,
 * renders their previews and keeps track of the chosen option on the wizard result. Option lists
 * come from PELRETECPredefinedOptionGenerator.OptionGenerator, one list per interaction type. List
 * options are filtered by checking that the web panels they reference exist in the model of
 * _webPanel and, when required, by applying the option to a throwaway designer to see whether it
 * produces visible detailed filters. CreateDummyDesigner is shared by that check and by preview
 * generation. GetAllPredefinedOptionsFromMetadata records the base object that the filter check
 * later reads.
 */
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CoreServices;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.GUI.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Parsing;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Parsing;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Providers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Providers.Parameters;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Versions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.EditorControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Events;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
    /// <summary>
    /// The controller contains the business logic of the action. It is also the main communication hub between the different parts of this widget. It is usually the object which plugs itself to events triggered by other parts of the code and drives their flow.
    /// </summary>
    public class PELRETECPredefinedOptionsController : PredefinedOptionsController
    { 
        /// <summary>
        /// Indicates whether the options loading process should appear as a slow process in the caller's control. Used to show a wait cursor if the calculation could take some time; so it must be thread safe. 
        /// </summary>
        public override bool SlowLoadingOptions
        {
            get
            {
                // Always true, because filtering options here can build and deserialize a whole
                // designer copy for an option.
                return true;
            }
        }
        /// <summary>
        /// Options that are not list options are always shown. A list option is hidden if a
        /// referenced web panel name is set but not found, if it renders as DynamicLayout without a
        /// dynamic layout name, or if it fails the detailed-filter check.
        /// </summary>
        protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
        {
            if (predefinedOption is ListPredefinedOptionMetadata)
            {
                ListPredefinedOptionMetadata listPredefinedOption = (ListPredefinedOptionMetadata)predefinedOption;
                // A null name passes ValidateWebPanelQualifiedName, so only names that are
                // actually set must resolve to an existing web panel.
                if ((!ValidateWebPanelQualifiedName(listPredefinedOption.DynamicLayoutQualifiedName)) || (!ValidateWebPanelQualifiedName(listPredefinedOption.GridBasicLayoutQualifiedName))
                    || (!ValidateWebPanelQualifiedName(listPredefinedOption.WebPanelBasicLayoutQualifiedName)))
                {
                    return false;
                }
                
                // For example, GridControlRender DynamicLayout with DynamicLayoutQualifiedName
                // null hides the option before the costlier filter check runs.
                if (listPredefinedOption.GridControlRender == GridRenderEnum.DynamicLayout && listPredefinedOption.DynamicLayoutQualifiedName == null)
                {
                    return false;
                }
                else
                {
                    return ValidateHasDetailedFilters(listPredefinedOption);
                }
            }
            return true;
        }

        /// <summary>
        /// Only options flagged ShowOnlyIfHasDetailedFilters are checked. The option is applied to
        /// a dummy designer as a List interaction on m_BaseObject, and it passes only if the
        /// resulting grid has a filters node with visible detailed filters. A missing grid or
        /// filters node counts as failure.
        /// </summary>
        private bool ValidateHasDetailedFilters(ListPredefinedOptionMetadata listPredefinedOption)
        {
            if (listPredefinedOption.ShowOnlyIfHasDetailedFilters)
            {
                PELRETECResult result = new PELRETECResult();
                // m_BaseObject holds the last non-null base object passed to
                // GetAllPredefinedOptionsFromMetadata.
                result.BaseObject = m_BaseObject;
                result.Interaction = InteractionType.List;
                result.SelectedOption = listPredefinedOption.Name;
                FormDesignerPart designer = CreateDummyDesigner(result, listPredefinedOption.Name);
                // A null root gives null here, but a root of another type makes the direct cast
                // throw.
                BaseGridNode dummyGrid = ((WebFormNode)designer.RootElement)?.GetChildByType<BaseGridNode>();
                if (dummyGrid != null)
                {
                    FiltersNode filtersNode = dummyGrid.GetChildByType<FiltersNode>();
                    if (filtersNode != null)
                    {
                        return filtersNode.HasVisibleDetailedFilters();
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Looks the name up among web panels in the model of _webPanel; null means "not set" and
        /// is accepted.
        /// </summary>
        private bool ValidateWebPanelQualifiedName(string qualifiedName)
        {
            if (qualifiedName != null && KBObject.Get(_webPanel.Model, ObjClass.WebPanel, new QualifiedName(qualifiedName)) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The getter of the object whose style will be use in the predefined options control.
        /// <returns>The StyleObject generated from the current model.</returns>
        /// </summary>
        public override StyleObject GetStyleObject()
        {
            // The preview style comes from the responsive theme in the designer settings of
            // m_Model.
            return new StyleObject(WebPanelDesignerSettings.Get(m_Model).ResponsiveTheme.GetKBObject(m_Model));
        }
        public IEnumerable<WizardPredefinedOption> GetInteractionsToShow()
        {
            // Description is passed as both the second and third constructor arguments.
            return PELRETECPredefinedOptionGenerator.OptionGenerator.InteractionsToShow().Select(it => new WizardPredefinedOption(it.Name, it.Description, it.Description, it.PreviewImagePath));
        }

        /// <summary>
        /// The base object is only overwritten when a non-null one is supplied, so an earlier value
        /// survives. Any interaction other than the four handled yields an empty list.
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
            else if (result.Interaction == InteractionType.EditData)
            {
                return PELRETECPredefinedOptionGenerator.OptionGenerator.EditDataPredefinedOptions();
            }
            else if (result.Interaction == InteractionType.Wizard)
            {
                return PELRETECPredefinedOptionGenerator.OptionGenerator.WizardPredefinedOptions();
            }
            return Enumerable.Empty<GenericPredefinedOptionMetadata>();
        }

        public override string Namespace()
        {
            return "PELRETECSelection";
        }

        public FormDesignerPart CreateDummyDesigner(Result result, string selectedOption)
        {
            FormDesignerPart designer;
            // A new, separate web panel receives the designer copy, so applying an option changes
            // the copy and leaves _webPanel untouched.
            WebPanel webPanel = new WebPanel(m_Model);
            webPanel.Name = "DummyPanel";
            designer = webPanel.Parts.Get<FormDesignerPart>();
            // The generator manager is found by the web panel designer generator GUID and attached
            // before the XML is loaded.
            IGeneratorManager generatorManager = designer.GeneratorManagers.GetGeneratorManager(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID);
            designer.SetGeneratorManager(generatorManager);
            // Copies the current designer state of _webPanel through an XML round trip.
            designer.DeserializeFromXml(_webPanel.Parts.Get<FormDesignerPart>().SerializeToXml());
            // A null or empty option returns the unmodified copy.
            if (!string.IsNullOrEmpty(selectedOption))
            {
                (PELRETECPredefinedOptionGenerator.OptionGenerator).ApplyOption(selectedOption, result as PELRETECResult, designer);
            }
            return designer;
        }

        public override string GetPreviewHtml(Result result, string selectedOption)
        {
            // The preview is rendered from the dummy designer's root; a root that is not a
            // WebFormNode is passed as null.
            WebPanelDesignerPreviewProvider preview = new WebPanelDesignerPreviewProvider(CreateDummyDesigner(result, selectedOption).RootElement as WebFormNode);
            preview.RefreshContents();
            return preview.PreviewHtml;
        }

        /// <summary>
        /// The result must be a PELRETECResult; otherwise the as-cast yields null and the
        /// assignment throws.
        /// </summary>
        public override void SetSelectedOption(Result result, string selectedOption)
        {
            (result as PELRETECResult).SelectedOption = selectedOption;
        }

        /// <summary>
        /// If the stored option is empty or not among the offered codes, the first offered code is
        /// stored and returned. Example: stored "X" with offered codes A and B stores and returns
        /// A. If nothing is offered, the stored value is returned unchanged, even if null or stale.
        /// </summary>
        public override string GetSelectedOption(Result result)
        {
            if (string.IsNullOrEmpty((result as PELRETECResult)?.SelectedOption) 
                || (GetWizardPredefinedOptions(result).Any(p => (p.Code == (result as PELRETECResult)?.SelectedOption)) == false))
            {
                var pelretecResult = result as PELRETECResult;
                if (GetWizardPredefinedOptions(pelretecResult).Any())
                {
                    SetSelectedOption(pelretecResult, GetWizardPredefinedOptions(pelretecResult).First().Code);
                    return GetWizardPredefinedOptions(pelretecResult).First().Code;
                }
            }
            return (result as PELRETECResult)?.SelectedOption;
        }
    }
}
