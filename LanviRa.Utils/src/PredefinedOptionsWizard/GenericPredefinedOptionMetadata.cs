/*
 * Describes one predefined option as XML attributes: names and descriptions, a preview image file
 * name, show-only-if conditions named for images, dates and field counts, and a design system
 * family. PreviewImagePath is left out of serialization. It joins the tools directory, the
 * PredefinedOptionsMetadata folder and PreviewImageName. Path.Combine throws ArgumentNullException
 * when PreviewImageName is null.
 */
namespace LanviRa.Utils.PredefinedOptionsWizard
{
    using System.IO;
    using System.Xml.Serialization;

    public class GenericPredefinedOptionMetadata
    {
        public const string PredefinedOptionsMetadataFolder = "PredefinedOptionsMetadata";

        [XmlAttribute("Name")]
        public string Name;

        [XmlAttribute("Description")]
        public string Description;

        [XmlAttribute("LongDescription")]
        public string LongDescription;

        [XmlAttribute("PreviewImageName")]
        public string PreviewImageName;

        [XmlAttribute("ShowOnlyIfHasImage")]
        public bool ShowOnlyIfHasImage;

        [XmlAttribute("ShowOnlyIfHasDate")]
        public bool ShowOnlyIfHasDate;

        [XmlAttribute("ShowOnlyIfHasMoreThanXFields")]
        public int ShowOnlyIfHasMoreThanXFields;

        [XmlAttribute("ShowOnlyIfHasLessThanXFields")]
        public int ShowOnlyIfHasLessThanXFields;

        [XmlAttribute("DesignSystemFamily")]
        public string DesignSystemFamily;

        [XmlIgnore]
        public string PreviewImagePath => Path.Combine(Constants.ToolsDirectory, PredefinedOptionsMetadataFolder, PreviewImageName);

    }
}
