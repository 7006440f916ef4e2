/*
 * Loads a catalog of themes, images, layout sets and color schemes from an XML metadata file with
 * XmlSerializer and keeps it in a lazily created static instance. Layout and image entries are
 * only names that point into a companion .xpz package. RefToXpz.Get looks the object up in the
 * model by type GUID and name. Only when the object is absent does it create a new one and import
 * its XML from that package. The package wrapper and the catalog are each built on first access
 * and then reused.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.ImportExport;
using LanviRa.Utils.PropertiesDefinition;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	[XmlRoot("DesignSystemCfg")]
	public class DesignSystemCfg
	{
		/// <summary>
		/// The constructor sets both lists to empty, so a document without these elements yields
		/// empty lists rather than null.
		/// </summary>
		[XmlArrayItem("theme")]
		[XmlArray("themes")]
		public List<Theme> Themes;
		[XmlArrayItem("image")]
		[XmlArray("images")]
		public List<Image> Images;

		/// <summary>
		/// Both paths are built once when the type is initialized, from the inherited tools
		/// directory, the templates subdirectory and a fixed file name.
		/// </summary>
		[XmlIgnore]
		private static readonly string DesignSystemCfgXpzName = Path.Combine(Constants.ToolsDirectory, Constants.DscTemplatesDirectory, "DesignSystemCfg.xpz");

		[XmlIgnore]
		private static readonly string DesignSystemCfgXmlName = Path.Combine(Constants.ToolsDirectory, Constants.DscTemplatesDirectory, "DesignSystemCfg.metadata.xml");

		private static Xpz m_xpz;
		[XmlIgnore]
		public static Xpz Xpz
		{
			get
			{
				// The package is opened on first read and the same wrapper is shared by every
				// RefToXpz.Get call.
				if (m_xpz == null)
				{
					m_xpz = new Xpz(DesignSystemCfgXpzName);
				}
				return m_xpz;
			}
		}

		private static DesignSystemCfg m_designSystemCfg;
		public static DesignSystemCfg Instance
		{
			get
			{
				// If the file is missing, StreamReader throws before anything is cached, so the
				// next access tries to read it again.
				if (m_designSystemCfg == null)
				{
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(DesignSystemCfg));
					using (TextReader fs = new StreamReader(DesignSystemCfgXmlName))
						m_designSystemCfg = xmlSerializer.Deserialize(fs) as DesignSystemCfg;
				}

				return m_designSystemCfg;
			}
		}

		public DesignSystemCfg()
		{
			Themes = new List<Theme>();
			Images = new List<Image>();
		}
	}

	/// <summary>
	/// XmlInclude registers the derived reference types so the serializer can handle them where
	/// RefToXpz appears.
	/// </summary>
	[XmlInclude(typeof(WebLayout))]
	[XmlInclude(typeof(Image))]
	public abstract class RefToXpz
	{
		/// <summary>
		/// Set only by the derived constructors and private, so XmlSerializer never reads or writes
		/// it.
		/// </summary>
		private Guid type;
		[XmlAttribute("name")]
		public string Name;
		public abstract KBObject GetNew(KBModel model);

		public RefToXpz()
		{
		}
		public RefToXpz(Guid guid)
			: this()
		{
			this.type = guid;
		}
		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// Returns the existing model object when one matches the type and name; otherwise it
		/// returns a fresh object filled from the package XML.
		/// </summary>
		public virtual KBObject Get(KBModel model)
		{
			KBObject instance = KBObject.Get(model, type, new QualifiedName(Name));

			if (instance == null)
			{
				instance = GetNew(model);

				// If the package has no entry for this name and type, the result of this lookup
				// decides the outcome, which is not handled here.
				string instanceXml = DesignSystemCfg.Xpz.GetObjectXml(Name, type).OuterXml;
				ImportExport.ImportInObject(instanceXml, ImportExport.DefaultImportOptions, instance);
			}
			return instance;
		}
	}



	public class Theme
	{
		[XmlAttribute("name")]
		public string Name;
		[XmlAttribute("sampleImage")]
		public string SampleImageName;
		[XmlAttribute("UX")]
		public string UX;
		[XmlAttribute("defaultColorScheme")]
		public string DefaultColorSchemeName;
		[XmlArray("webLayoutSets")]
		[XmlArrayItem("webLayoutSet")]
		public List<WebLayoutSet> WebLayoutSets;
		[XmlArrayItem("image")]
		[XmlArray("images")]
		public List<ImageDescription> Images;
		[XmlArrayItem("colorScheme")]
		[XmlArray("colorSchemes")]
		public List<ColorSchemeDescription> ColorSchemes;

		[XmlIgnore]
		public string SampleImageFile
		{
			get
			{
				return Path.Combine(LanviRa.Utils.Constants.ToolsDirectory, Constants.DscTemplatesDirectory, SampleImageName);
			}
		}

		/// <summary>
		/// Tries the UX attribute first, then the theme name, both case-sensitive; when both are
		/// null or unparsable the result is None.
		/// </summary>
		[XmlIgnore]
		public DefaultUXConfiguration DefaultUX
		{
			get
			{
				DefaultUXConfiguration ux;
				if (!Enum.TryParse<DefaultUXConfiguration>(this.UX, out ux))
				{
					if (!Enum.TryParse<DefaultUXConfiguration>(this.Name, out ux))
						ux = DefaultUXConfiguration.None;
				}
				return ux;
			}
		}

		public override string ToString()
		{
			return string.Format("{0}", this.Name);
		}

		public Theme()
		{
			WebLayoutSets = new List<WebLayoutSet>();
			Images = new List<ImageDescription>();
			ColorSchemes = new List<ColorSchemeDescription>();
		}
	}

	/// <summary>
	/// A described group of web layout references.
	/// </summary>
	public class WebLayoutSet
	{
		[XmlAttribute("description")]
		public string Description;
		[XmlArray("webLayouts")]
		[XmlArrayItem("webLayout")]
		public List<WebLayout> WebLayouts;

		public override string ToString()
		{
			return Description;
		}

		public WebLayoutSet()
		{
			WebLayouts = new List<WebLayout>();
		}
	}

	public class WebLayout : RefToXpz
	{
		public WebLayout() : base(typeof(WebPanel).GUID) { }
		/// <summary>
		/// Hides the base Get with a typed cast, so a non-WebPanel result becomes null; calls
		/// through a RefToXpz reference still get KBObject.
		/// </summary>
		public WebPanel Get(KBModel model)
		{
			return base.Get(model) as WebPanel;
		}

		public override KBObject GetNew(KBModel model)
		{
			return new WebPanel(model);
		}
	}

	public class Image : RefToXpz
	{
		public Image() : base(typeof(Jalnora.Genexus.Common.Objects.Image).GUID) { }
		/// <summary>
		/// Same pattern as WebLayout, cast to the image object type.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.Image Get(KBModel model)
		{
			return base.Get(model) as Jalnora.Genexus.Common.Objects.Image;
		}

		public override Jalnora.Architecture.Common.Objects.KBObject GetNew(Jalnora.Architecture.Common.Objects.KBModel model)
		{
			return new Jalnora.Genexus.Common.Objects.Image(model);
		}
	}


	public class ColorSchemeDescription
	{
		[XmlAttribute("name")]
		public string Name;
		[XmlArray("colors")]
		[XmlArrayItem("color")]
		public List<ColorDescription> Colors;

		/// <summary>
		/// Matches the first color whose name is exactly equal, using case-sensitive ordinal
		/// comparison; returns null when none matches.
		/// </summary>
		public string GetHtmlColor(string colorName)
		{
			var color = this.Colors.FirstOrDefault(x => x.Name == colorName);
			if (color == null)
				return null;
			return color.HtmlColorString;
		}

		/// <summary>
		/// Copies each color into a new ColorDescription, so editing the clone leaves this scheme
		/// unchanged.
		/// </summary>
		public ColorSchemeDescription Clone()
		{
			var newColorScheme = new ColorSchemeDescription();
			newColorScheme.Name = this.Name;
			foreach (var color in this.Colors)
				newColorScheme.Colors.Add(new ColorDescription() { Name = color.Name, HtmlColorString = color.HtmlColorString });
			return newColorScheme;
		}

		public override string ToString()
		{
			return string.Format("{0}", this.Name);
		}

		public ColorSchemeDescription()
		{
			Colors = new List<ColorDescription>();
		}
	}

	public class ColorDescription
	{
		[XmlAttribute("name")]
		public string Name;
		[XmlAttribute("htmlColor")]
		public string HtmlColorString;

		public override string ToString()
		{
			return string.Format("{0}", this.Name);
		}
	}

	/// <summary>
	/// Links an image to a palette color by name; for example, Name "logo" with color "primary"
	/// prints "logo:primary".
	/// </summary>
	public class ImageDescription
	{
		[XmlAttribute("name")]
		public string Name;
		[XmlAttribute("color")]
		public string PalettColorName;

		public override string ToString()
		{
			return string.Format("{0}:{1}", this.Name, this.PalettColorName);
		}
	}
}
