/*
 * Runs a two-page template picker for a web panel's form designer. The container creates one
 * PELRETECResult and hands it to both pages. The controller lists the panel types, returns the
 * template metadata for the chosen type and hides list templates that fail its checks. For
 * previews it copies the real panel's designer layout into a separate panel named DummyPanel and
 * applies the template there. The container's ApplyOption applies the stored option to a new,
 * empty designer and returns it as serialized text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.Preview;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using LanviRa.Resources;
using PELRETEC = Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using LanviRa.Utils.UI.HtmlWizard.InteractionSelection;
using LanviRa.Utils.PredefinedOptionsWizard;
using Result = LanviRa.Utils.PredefinedOptionsWizard.Result;
using WizardPredefinedOption = LanviRa.Utils.UI.HtmlWizard.PredefinedOptions.WizardPredefinedOption;
using System.Xml.Serialization;

using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.BasedOnTemplateWizard
{
	/// <summary>
	/// Supplies the wizard pages with panel types, templates, previews and the selected option, all
	/// read from or written to the shared result.
	/// </summary>
	public class PELRETECPredefinedOptionsController : PredefinedOptionsController
	{
		/// <summary>
		/// Source panel whose designer layout is copied into each preview, and whose model is
		/// searched when checking layout names.
		/// </summary>
		private readonly PELRETEC.WebPanel _webPanel;

		public override bool SlowLoadingOptions => true;

		protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
		{
			// A list template is shown only if every layout it names exists in the model, a DynamicLayout
			// render also names a dynamic layout, and the detailed-filter rule passes; other kinds
			// are always shown.
			return predefinedOption is ListPredefinedOptionMetadata listPredefinedOption
				? ValidateWebPanelQualifiedName(listPredefinedOption.GridBasicLayoutQualifiedName) && ValidateWebPanelQualifiedName(listPredefinedOption.WebPanelBasicLayoutQualifiedName) && ValidateWebPanelQualifiedName(listPredefinedOption.DynamicLayoutQualifiedName) && (listPredefinedOption.GridControlRender != GridRenderEnum.DynamicLayout || listPredefinedOption.DynamicLayoutQualifiedName != null) && ValidateHasDetailedFilters(listPredefinedOption)
				: true;
		}

		/// <summary>
		/// When the template sets ShowOnlyIfHasDetailedFilters, builds a whole dummy designer with
		/// the template applied and reads the grid's filters node. It returns false when there is
		/// no grid or no filters node. Each call pays the full cost of a preview build.
		/// </summary>
		private bool ValidateHasDetailedFilters(ListPredefinedOptionMetadata listPredefinedOption)
		{
			if (listPredefinedOption.ShowOnlyIfHasDetailedFilters)
			{
				// m_BaseObject is whatever GetAllPredefinedOptionsFromMetadata last stored, and
				// may still be unset.
				PELRETECResult result = new PELRETECResult() { BaseObject = m_BaseObject, Interaction = InteractionType.List, SelectedOption = listPredefinedOption.Name };
				FormDesignerPart designerPart = CreateDummyDesigner(result, listPredefinedOption.Name);
				BaseGridNode gridNode = designerPart.RootElement.GetChildByType<BaseGridNode>();
				if (gridNode != null)
				{
					FiltersNode filtersNode = gridNode.GetChildByType<FiltersNode>();
					if (filtersNode != null)
						return filtersNode.HasVisibleDetailedFilters();
				}
				return false;
			}

			return true;
		}

		/// <summary>
		/// A null name passes. Any other name must match an existing WebPanel in the source panel's
		/// model, so a template naming a missing layout is hidden.
		/// </summary>
		private bool ValidateWebPanelQualifiedName(string qualifiedName)
		{
			if (qualifiedName != null)
			{
				return KBObject.Get(_webPanel.Model, ObjClass.WebPanel, new QualifiedName(qualifiedName)) != null;
			}
			return true;
		}

		/// <summary>
		/// The style object comes from the responsive theme in the model's web panel designer
		/// settings.
		/// </summary>
		public override StyleObject GetStyleObject()
		{
			return new StyleObject(WebPanelDesignerSettings.Get(m_Model).ResponsiveTheme.GetKBObject(m_Model));
		}

		public PELRETECPredefinedOptionsController(KBModel model, PELRETEC.WebPanel webPanel) : base(model)
		{
			_webPanel = webPanel;
		}

		/// <summary>
		/// Maps each interaction from the generator to a wizard option, passing Description as both
		/// the second and third constructor argument.
		/// </summary>
		public IEnumerable<WizardPredefinedOption> GetInteractionsToShow()
		{
			return PELRETECPredefinedOptionGenerator.OptionGenerator.InteractionsToShow().Select(it => new WizardPredefinedOption(it.Name, it.Description, it.Description, it.PreviewImagePath));
		}

		/// <summary>
		/// A null BaseObject leaves the stored base object as it was. Interaction types other than
		/// the four handled here yield no templates.
		/// </summary>
		public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
		{
			if (result.BaseObject != null)
			{
				m_BaseObject = result.BaseObject;
			}

			if (result.Interaction == InteractionType.List)
				return PELRETECPredefinedOptionGenerator.OptionGenerator.ListPredefinedOptions();

			if (result.Interaction == InteractionType.Detail)
				return PELRETECPredefinedOptionGenerator.OptionGenerator.DetailPredefinedOptions();

			if (result.Interaction == InteractionType.Edit)
				return PELRETECPredefinedOptionGenerator.OptionGenerator.EditDataPredefinedOptions();

			if (result.Interaction == InteractionType.Wizard)
				return PELRETECPredefinedOptionGenerator.OptionGenerator.WizardPredefinedOptions();

			return Enumerable.Empty<GenericPredefinedOptionMetadata>();
		}

		public override string Namespace()
		{
			return "PELRETECSelection";
		}

		/// <summary>
		/// Builds a preview designer on a new, unsaved panel in m_Model. The real panel's designer
		/// part is only serialized to XML and read into the new part. ApplyOption then acts on the
		/// new part, so the source layout never receives the template.
		/// </summary>
		public FormDesignerPart CreateDummyDesigner(Result result, string selectedOption)
		{
			FormDesignerPart designerPart = new PELRETEC.WebPanel(this.m_Model) { Name = "DummyPanel" }.Parts.Get<FormDesignerPart>();
			IGeneratorManager generatorManager = designerPart.GeneratorManagers.GetGeneratorManager(Constants.WebPanelDesignerGeneratorGUID);
			// The web panel designer generator manager is attached to the new part before its
			// content is loaded.
			designerPart.SetGeneratorManager(generatorManager);
			designerPart.DeserializeFromXml(_webPanel.Parts.Get<FormDesignerPart>().SerializeToXml());

			if (!string.IsNullOrEmpty(selectedOption))
			{
				// An empty option returns the copied layout unchanged. Passing a result that is
				// not a PELRETECResult hands null to ApplyOption.
				PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(selectedOption, result as PELRETECResult, designerPart);
			}

			return designerPart;
		}

		/// <summary>
		/// Times each stage through PerformanceHelper. If the dummy root is not a WebFormNode, the
		/// provider receives null.
		/// </summary>
		public override string GetPreviewHtml(Result result, string selectedOption)
		{
			var measure = new PerformanceHelper("GetPreviewHtml", "");
			var dummyDesigner = CreateDummyDesigner(result, selectedOption);
			measure.Step("CreateDummyDesigner");
			var provider = new WebPanelDesignerPreviewProvider(dummyDesigner.RootElement as WebFormNode);
			measure.Step("new WebPanelDesignerPreviewProvider");
			provider.RefreshContents();
			measure.Step("RefreshContents");
			string previewHtml = provider.PreviewHtml;
			measure.Step("PreviewHtml");
			measure.End();
			return previewHtml;
		}

		public override void SetSelectedOption(Result result, string selectedOption)
		{
			// Requires a PELRETECResult; any other result type throws a null reference on the next
			// line.
			PELRETECResult pelretecResult = result as PELRETECResult;
			pelretecResult.SelectedOption = selectedOption;
		}

		/// <summary>
		/// Makes sure the stored option is a valid code whenever templates exist. Example: with
		/// options A and B and a stored value of "C" or empty, it stores and returns "A". When no
		/// templates exist, the stored value is returned unchanged, possibly null. The option list
		/// is fetched again on each call to GetWizardPredefinedOptions here.
		/// </summary>
		public override string GetSelectedOption(Result result)
		{
			PELRETECResult pelretecResult = result as PELRETECResult;
			if (GetWizardPredefinedOptions(pelretecResult).Any() && (string.IsNullOrEmpty((result as PELRETECResult).SelectedOption) || !GetWizardPredefinedOptions(pelretecResult).Any(option => pelretecResult.SelectedOption == option.Code)))
			{
				string firstCode = GetWizardPredefinedOptions(pelretecResult).First().Code;
				pelretecResult.SelectedOption = GetWizardPredefinedOptions(pelretecResult).First().Code;
				return firstCode;
			}

			return (result as PELRETECResult).SelectedOption;
		}

		/// <summary>
		/// Returns the design system family from the model's general settings, converted to a
		/// string.
		/// </summary>
		public override string GetDesignSystemFamily()
		{
			var generalSetting = SELDAZOGeneralSettings.Get(m_Model);
			return DesignSystemFamilyProperty.Instance.GetValue(generalSetting).ToString();
		}
	}

	/// <summary>
	/// Shared wizard state. Both pages and the container's ApplyOption read SelectedOption from the
	/// same instance.
	/// </summary>
	public class PELRETECResult : Result
	{
		public string SelectedOption { get; set; }
	}

	public class PELRETECWizardContainer : Container
	{
		/// <summary>
		/// Created once in Initialize. The same instance is given to both pages, so their choices
		/// land here for ApplyOption.
		/// </summary>
		private PELRETECResult m_result;
		private PELRETECPredefinedOptionsController _pelretecController;
		private readonly FormDesignerPart _fromDesignerPart;

		/// <summary>
		/// Initialize runs only after the part is stored, because it reads the part's model and
		/// object.
		/// </summary>
		public PELRETECWizardContainer(WebBrowser browser, FormDesignerPart formDesignerPart) : base("Web Panel Designer Template Selection", browser, true, false)
		{
			_fromDesignerPart = formDesignerPart;
			this.Initialize();
		}

		private void Initialize()
		{
			this.m_result = new PELRETECResult();
			// If the part's object is not a WebPanel, the controller receives null. Any later
			// layout check or preview would then fail.
			_pelretecController = new PELRETECPredefinedOptionsController(_fromDesignerPart.Model, _fromDesignerPart.KBObject as PELRETEC.WebPanel);
			this.AddPage(new InteractionSelectionPage(Messages.PanelType, _pelretecController.GetInteractionsToShow(), _pelretecController, m_result));
			this.AddPage(new PredefinedOptionsPage("Template", _pelretecController, m_result, true));
		}

		/// <summary>
		/// Unlike the previews, this starts from an empty designer without copying the current
		/// layout. So the returned text holds only what the template generates for the stored
		/// option and interaction.
		/// </summary>
		public string ApplyOption()
		{
			FormDesignerPart designerPart = new PELRETEC.WebPanel(_fromDesignerPart.Model) { Name = "DummyPanel" }.Parts.Get<FormDesignerPart>();
			IGeneratorManager generatorManager = designerPart.GeneratorManagers.GetGeneratorManager(Constants.WebPanelDesignerGeneratorGUID);
			designerPart.SetGeneratorManager(generatorManager);
			PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(m_result.SelectedOption, m_result, designerPart);
			StringWriter stringWriter = new StringWriter();
			designerPart.Serialize(stringWriter);
			return stringWriter.ToString();
		}

		/// <summary>
		/// Closing the wizard takes no action here.
		/// </summary>
		public override void OnClose()
		{
		}
	}

	/// <summary>
	/// Settings for one list template, read from XML attributes. Its layout names and flags control
	/// whether ShowPredefinedOptionBasedOnDefinition lists it.
	/// </summary>
	public class ListPredefinedOptionMetadata : GenericPredefinedOptionMetadata
	{
		[XmlAttribute("GenerateInsideCard")] public bool GenerateInsideCard = false;
		[XmlAttribute("CollapsibleCard")] public bool CollapsibleCard = false;
		[XmlAttribute("GridControlRender")] public GridRenderEnum GridControlRender;
		/// <summary>
		/// Required for templates whose GridControlRender is DynamicLayout; without it the template is
		/// hidden.
		/// </summary>
		[XmlAttribute("DynamicLayoutQualifiedName")] public string DynamicLayoutQualifiedName = null;
		[XmlAttribute("HasRowSelection")] public bool HasRowSelection = false;
		[XmlAttribute("HasSelectionSummary")] public bool HasSelectionSummary = false;
		[XmlAttribute("SetHorizontalScroll")] public bool SetHorizontalScroll = false;
		[XmlAttribute("RemoveDetailedFilters")] public bool RemoveDetailedFilters = false;
		[XmlAttribute("RemoveGenericFilter")] public bool RemoveGenericFilter = false;
		/// <summary>
		/// Must name an existing WebPanel in the model, or be null, for the template to appear.
		/// </summary>
		[XmlAttribute("WebPanelBasicLayoutQualifiedName")] public string WebPanelBasicLayoutQualifiedName = null;
		/// <summary>
		/// Checked the same way as the web panel layout name.
		/// </summary>
		[XmlAttribute("GridBasicLayoutQualifiedName")] public string GridBasicLayoutQualifiedName = null;
		[XmlAttribute("SortOnlyBy")] public SortOnlyByValue SortOnlyBy = SortOnlyByValue.Default;
		[XmlAttribute("DisablePaging")] public bool DisablePaging = false;
		/// <summary>
		/// Turning this on makes the visibility check build a full preview designer for this
		/// template.
		/// </summary>
		[XmlAttribute("ShowOnlyIfHasDetailedFilters")] public bool ShowOnlyIfHasDetailedFilters = false;

		/// <summary>
		/// Read from an XML element rather than an attribute. Null means the template does not set
		/// it.
		/// </summary>
		[XmlElement("GenerateGridSettings")]
		public bool? GenerateGridSettings = null;

		/// <summary>
		/// Sort choice for the list template; fields left unset default to Default.
		/// </summary>
		public enum SortOnlyByValue
		{
			Default,
			DAAscending,
			NewestFirst
		}
	}

	/// <summary>
	/// Detail template settings. The visibility check does not inspect this type's
	/// DynamicLayoutQualifiedName, so detail templates are always listed.
	/// </summary>
	public class DetailPredefinedOptionMetadata : GenericPredefinedOptionMetadata
	{
		[XmlAttribute("GenerateInsideCard")] public bool GenerateInsideCard = false;
		[XmlAttribute("CollapsibleCard")] public bool CollapsibleCard = false;
		[XmlAttribute("DynamicLayoutQualifiedName")] public string DynamicLayoutQualifiedName = null;
		[XmlAttribute("SetAsWebComponent")] public bool SetAsWebComponent = false;
	}

	/// <summary>
	/// Edit template settings, limited to the card flags.
	/// </summary>
	public class EditDataPredefinedOptionMetadata : GenericPredefinedOptionMetadata
	{
		[XmlAttribute("GenerateInsideCard")] public bool GenerateInsideCard = false;
		[XmlAttribute("CollapsibleCard")] public bool CollapsibleCard = false;
	}

	/// <summary>
	/// Wizard template settings, with the same card flags as the edit template.
	/// </summary>
	public class WizardPredefinedOptionMetadata : GenericPredefinedOptionMetadata
	{
		[XmlAttribute("GenerateInsideCard")] public bool GenerateInsideCard = false;
		[XmlAttribute("CollapsibleCard")] public bool CollapsibleCard = false;
	}
}
