/*
 * Defines the XML shape of a predefined-options metadata file, plus the result type that carries a
 * selected option. An XmlSerializer reading the root element fills five lists, one per kind of
 * entry, and most per-item settings come from XML attributes. List, detail, edit and wizard
 * entries also inherit the fields of GenericPredefinedOptionMetadata. Interaction entries work out
 * where their preview image sits under the tools directory.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using GridRenderEnum = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridRenderEnum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
   [XmlRoot("PELRETECPredefinedOptionMetadata")]   
   public class PELRETECPredefinedOptionMetadata 
    {
        /// <summary>
        /// Each XmlArray/XmlArrayItem pair names the wrapper element and the per-item element, so
        /// the file format follows these attribute strings and not the field names.
        /// </summary>
        [XmlArray("PELRETECInteractions")]
        [XmlArrayItem("PELRETECInteraction")]
        public System.Collections.Generic.List<PELRETECInteraction> PELRETECInteraction;

        [XmlArray("ListPredefinedOptionsMetadata")]
        [XmlArrayItem("ListPredefinedOptionMetadata")]
        public System.Collections.Generic.List<ListPredefinedOptionMetadata> ListPredefinedOptionMetadata;

        [XmlArray("DetailPredefinedOptionsMetadata")]
        [XmlArrayItem("DetailPredefinedOptionMetadata")]
        public System.Collections.Generic.List<DetailPredefinedOptionMetadata> DetailPredefinedOptionMetadata;

      /// <summary>
      /// The field and its XML names say Edit while the item type is
      /// EditDataPredefinedOptionMetadata; the XML names come only from these attribute strings.
      /// </summary>
      [XmlArray("EditPredefinedOptionsMetadata")]
      [XmlArrayItem("EditPredefinedOptionMetadata")]
      public System.Collections.Generic.List<EditDataPredefinedOptionMetadata> EditPredefinedOptionMetadata;

      [XmlArray("WizardPredefinedOptionsMetadata")]
      [XmlArrayItem("WizardPredefinedOptionMetadata")]
      public System.Collections.Generic.List<WizardPredefinedOptionMetadata> WizardPredefinedOptionMetadata;
        
        /// <summary>
        /// The lists start empty, so a file that lacks one of the wrapper elements leaves an empty
        /// list instead of null, and code looping over them needs no null check.
        /// </summary>
        public PELRETECPredefinedOptionMetadata()
        {
            PELRETECInteraction = new List<PELRETECInteraction>();
            ListPredefinedOptionMetadata = new List<ListPredefinedOptionMetadata>();
            DetailPredefinedOptionMetadata = new List<DetailPredefinedOptionMetadata>();
            EditPredefinedOptionMetadata = new List<EditDataPredefinedOptionMetadata>();
            WizardPredefinedOptionMetadata = new List<WizardPredefinedOptionMetadata>();
        }
    }

    public class PELRETECInteraction
    {
        [XmlAttribute("Name")]
        public string Name;

        [XmlAttribute("Description")]
        public string Description;

        [XmlAttribute("PreviewImageName")]
        public string PreviewImageName;

        /// <summary>
        /// This property is read-only and has no XML attribute, so the serializer skips it. For a
        /// PreviewImageName of "a.png" it returns ToolsDirectory/PredefinedOptionsMetadata/a.png. A
        /// null name makes Path.Combine throw, and a rooted name replaces the whole prefix.
        /// </summary>
        public string PreviewImagePath
        {
            get
            {
                return Path.Combine(LanviRa.Utils.Constants.ToolsDirectory, "PredefinedOptionsMetadata", PreviewImageName); ;
            }
        }
    }

    public class ListPredefinedOptionMetadata : LanviRa.Utils.PredefinedOptionsWizard.GenericPredefinedOptionMetadata
    {
        /// <summary>
        /// Any boolean attribute missing from the file stays false.
        /// </summary>
        [XmlAttribute("GenerateInsideCard")]
        public bool GenerateInsideCard;

        [XmlAttribute("CollapsibleCard")]
        public bool CollapsibleCard;

        [XmlAttribute("GridControlRender")]
        public GridRenderEnum GridControlRender;

        [XmlAttribute("DynamicLayoutQualifiedName")]
        public string DynamicLayoutQualifiedName;

        [XmlAttribute("HasRowSelection")]
        public bool HasRowSelection;

        [XmlAttribute("HasSelectionSummary")]
        public bool HasSelectionSummary;

        [XmlAttribute("SetHorizontalScroll")]
        public bool SetHorizontalScroll;

        [XmlAttribute("RemoveDetailedFilters")]
        public bool RemoveDetailedFilters;

        [XmlAttribute("RemoveGenericFilter")]
        public bool RemoveGenericFilter;

        [XmlAttribute("WebPanelBasicLayoutQualifiedName")]
        public string WebPanelBasicLayoutQualifiedName;

        [XmlAttribute("GridBasicLayoutQualifiedName")]
        public string GridBasicLayoutQualifiedName;

        /// <summary>
        /// The attribute text must match a member name exactly, such as NewestFirst; any other text
        /// makes deserialization fail.
        /// </summary>
        [XmlAttribute("SortOnlyBy")]
        public SortOnlyByValue SortOnlyBy;

        [XmlAttribute("DisablePaging")]
        public bool DisablePaging;

        [XmlAttribute("ShowOnlyIfHasDetailedFilters")]
        public bool ShowOnlyIfHasDetailedFilters;

        /// <summary>
        /// This is an element, not an attribute, because the serializer cannot map a nullable value
        /// type to an attribute. When the element is missing the value stays null, which keeps "not
        /// set" apart from false.
        /// </summary>
        [XmlElement("GenerateGridSettings")]
        public bool? GenerateGridSettings;

        public enum SortOnlyByValue { Default, DAAscending, NewestFirst }
    }


    public class DetailPredefinedOptionMetadata : LanviRa.Utils.PredefinedOptionsWizard.GenericPredefinedOptionMetadata
    {
        [XmlAttribute("GenerateInsideCard")]
        public bool GenerateInsideCard;

        [XmlAttribute("CollapsibleCard")]
        public bool CollapsibleCard;

        [XmlAttribute("DynamicLayoutQualifiedName")]
        public string DynamicLayoutQualifiedName;

        [XmlAttribute("SetAsWebComponent")]
        public bool SetAsWebComponent;
    }

  public class EditDataPredefinedOptionMetadata : LanviRa.Utils.PredefinedOptionsWizard.GenericPredefinedOptionMetadata
  {
    [XmlAttribute("GenerateInsideCard")]
    public bool GenerateInsideCard;

    [XmlAttribute("CollapsibleCard")]
    public bool CollapsibleCard;
  }

  public class WizardPredefinedOptionMetadata : LanviRa.Utils.PredefinedOptionsWizard.GenericPredefinedOptionMetadata
  {
    [XmlAttribute("GenerateInsideCard")]
    public bool GenerateInsideCard;

    [XmlAttribute("CollapsibleCard")]
    public bool CollapsibleCard;
  }

    public class PELRETECResult : LanviRa.Utils.PredefinedOptionsWizard.Result
    {
        /// <summary>
        /// Stays null until a caller assigns a choice.
        /// </summary>
        private string _selectedOption = null;

        public string SelectedOption 
        {
            get { return _selectedOption; } 
            set { _selectedOption = value; } 
        }
    }
}
