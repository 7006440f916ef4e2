/*
 * Holds the support types for a design system configuration step, and a web panel is what ties
 * them together. Four preview helpers wrap a given web panel in one fixed LayoutObject for the
 * responsive layout helper bases. A serializable model describes master page elements, their
 * controls and their configurable properties. The properties bind to live controls at runtime.
 * Static XML helpers find control nodes in a web form document or insert new ones into it.
 * Extension methods read or write the settings slot that holds a layout web panel, choosing the
 * slot from the panel's "LanviRa_LayoutType" property.
 */
using System;
using Artech.Architecture.Common.Objects;
using System.Collections.Generic;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Helpers.ObjectLayoutHelper;
using Artech.Architecture.Common.Helpers;
using System.Linq;
using GarmeLin.SELDAZO.Common;
using static LanviRa.Utils.WebFormAttributes;
using static LanviRa.Utils.Settings;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Controls;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using GarmeLin.RaltaVio;
using System.Xml.Serialization;
using System.Xml;
using Newtonsoft.Json;
using System.IO;

namespace LanviRa.KBUtilities.DesignSystemConfiguration
{
	/// <summary>
	/// Whatever replace object the base asks about, this helper answers with the layout of the
	/// constructor's panel. It offers no object rules layout and reports no grid.
	/// </summary>
	public class WorkWithPreviewHelper : ResponsiveWorkWithObjectLayoutHelper
	{
		public WorkWithPreviewHelper(WebPanel webPanel)
		{
			// Built once, so every GetLayoutObject call returns this same instance.
			LayoutObject = new LayoutObject(webPanel);
		}

		public LayoutObject LayoutObject { get; }

		public override LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
		{
			return LayoutObject;
		}

		public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
		{
			return null;
		}

		public override bool IsGridLayout()
		{
			return false;
		}
	}

	/// <summary>
	/// Sub work-with counterpart of WorkWithPreviewHelper, with the same fixed layout, null rules
	/// and no grid.
	/// </summary>
	public class SubWorkWithPreviewHelper : ResponsiveSubWorkWithObjectLayoutHelper
	{
		public SubWorkWithPreviewHelper(WebPanel webPanel)
		{
			LayoutObject = new LayoutObject(webPanel);
		}

		public LayoutObject LayoutObject { get; }

		public override LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
		{
			return LayoutObject;
		}

		public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
		{
			return null;
		}

		public override bool IsGridLayout()
		{
			return false;
		}
	}

	/// <summary>
	/// Differs from the other preview helpers only in that the grid answer is supplied by the
	/// caller.
	/// </summary>
	public class EntityManagerPreviewHelper : ResponsiveEntityManagerObjectLayoutHelper
	{
		/// <summary>
		/// Fixed at construction and returned as is by IsGridLayout.
		/// </summary>
		private readonly bool m_hasGrid;

		public EntityManagerPreviewHelper(WebPanel webPanel, bool hasGrid)
		{
			m_hasGrid = hasGrid;
			LayoutObject = new LayoutObject(webPanel);
		}

		public LayoutObject LayoutObject { get; }

		public override LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
		{
			return LayoutObject;
		}

		public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
		{
			return null;
		}

		public override bool IsGridLayout()
		{
			return m_hasGrid;
		}
	}

	/// <summary>
	/// General-layout counterpart, with the same fixed layout, null rules and no grid.
	/// </summary>
	public class GeneralPreviewHelper : ResponsiveGeneralObjectLayoutHelper
	{
		public GeneralPreviewHelper(WebPanel webPanel)
		{
			LayoutObject = new LayoutObject(webPanel);
		}

		public LayoutObject LayoutObject { get; }

		public override LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
		{
			return LayoutObject;
		}

		public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
		{
			return null;
		}

		public override bool IsGridLayout()
		{
			return false;
		}
	}

	/// <summary>
	/// Root of the master page description file, which lists the configurable elements.
	/// </summary>
	[XmlRoot("MasterPageDescription")]
	public class MasterPageDescription
	{
		[XmlAttribute("applicationLogoImage")]
		public string ApplicationLogoImageName;

		/// <summary>
		/// Cache filled by the first successful read of Instance; later reads return it without
		/// touching the file again.
		/// </summary>
		private static MasterPageDescription m_masterPageDescription;

		public static MasterPageDescription Instance
		{
			get
			{
				if (m_masterPageDescription == null)
				{
					var serializer = new XmlSerializer(typeof(MasterPageDescription));
					// The file is read from
					// Constants.ToolsDirectory\DesignSystemConfigurationWizard\MasterPageDescription.xml.
					// If opening or deserializing throws, the cache stays null and the next access
					// tries again.
					TextReader reader = new StreamReader(Path.Combine(Constants.ToolsDirectory, "DesignSystemConfigurationWizard", "MasterPageDescription.xml"));
					m_masterPageDescription = serializer.Deserialize(reader) as MasterPageDescription;
					reader.Close();
				}
				return m_masterPageDescription;
			}
		}

		/// <summary>
		/// Written as &lt;elements&gt;&lt;element .../&gt;&lt;/elements&gt; in XML and as
		/// "elements" in JSON; starts as an empty list.
		/// </summary>
		[JsonProperty("elements")]
		[XmlArray("elements")]
		[XmlArrayItem("element")]
		public List<Element> Elements = new List<Element>();
	}

	/// <summary>
	/// One configurable element of the master page. Its first control is treated as the root, and
	/// its allowed style limits where it may be offered.
	/// </summary>
	public class Element
	{
		[XmlAttribute("id")]
		public string Id { get; set; }

		[XmlAttribute("text")]
		public string Text { get; set; }

		/// <summary>
		/// XmlSerializer leaves this initializer in place when the "enabled" attribute is missing,
		/// so an element defaults to enabled by default.
		/// </summary>
		[XmlAttribute("enabled")]
		public bool EnabledByDefault { get; set; } = true;

		[XmlAttribute("allowedStyle")]
		public DesignSystemConfigurationWizard.AllowedStyles AllowedStyle { get; set; } = DesignSystemConfigurationWizard.AllowedStyles.Any;

		/// <summary>
		/// Null when Controls is empty.
		/// </summary>
		[XmlIgnore]
		public Control RootControl
		{
			get
			{
				return Controls.FirstOrDefault();
			}
		}

		/// <summary>
		/// Any accepts every style; any other value must equal what GetAllowedStyle reports for the
		/// given style.
		/// </summary>
		public bool AllowedInStyle(StyleObject style)
		{
			return AllowedStyle == DesignSystemConfigurationWizard.AllowedStyles.Any || AllowedStyle == DesignSystemConfigurationWizard.GetAllowedStyle(style);
		}

		private List<Control> _controls;

		[XmlArray("controls")]
		[XmlArrayItem("control")]
		public List<Control> Controls
		{
			// Created on demand, so the getter returns an empty list rather than null, even after
			// null was assigned.
			get
			{
				if (_controls == null)
				{
					_controls = new List<Control>();
				}
				return _controls;
			}
			set { _controls = value; }
		}

		/// <summary>
		/// Unlike EnabledByDefault, this depends only on runtime state. It is true when the root
		/// control exists and its Xml node has been assigned, and false when there are no controls.
		/// </summary>
		[XmlIgnore]
		public bool Enabled
		{
			get
			{
				return RootControl?.Xml != null;
			}
		}

		/// <summary>
		/// An element is available only when it is both found in the form and allowed for the
		/// style.
		/// </summary>
		public bool Available(StyleObject style)
		{
			return Enabled && AllowedInStyle(style);
		}

		/// <summary>
		/// A root control named Header with the default identifier attribute gives
		/// "controlName=Header".
		/// </summary>
		public override string ToString()
		{
			if (RootControl != null)
			{
				return RootControl.IdentifierAttribute + "=" + RootControl.Identifier;
			}
			return base.ToString();
		}
	}

	/// <summary>
	/// Describes a control in a web form XML document, located by an attribute whose name is
	/// IdentifierAttribute and whose value is Identifier.
	/// </summary>
	public class Control
	{
		/// <summary>
		/// XmlSerializer needs this parameterless constructor, and the named constructor chains to
		/// it. An "identifierAttribute" attribute in the XML overrides the default set here.
		/// </summary>
		public Control()
		{
			IdentifierAttribute = "controlName";
		}

		public Control(string name)
			: this()
		{
			Identifier = name;
		}

		[JsonProperty("name")]
		[XmlAttribute("name")]
		public string Identifier { get; set; }


		[JsonProperty("identifierAttribute")]
		[XmlAttribute("identifierAttribute")]
		public string IdentifierAttribute { get; set; }


		/// <summary>
		/// Has no initializer, so it stays null until deserialization or other code assigns it.
		/// </summary>
		[JsonProperty("properties")]
		[XmlArray("properties")]
		[XmlArrayItem("property")]
		public List<ConfigProperty> Properties;

		/// <summary>
		/// Write-only converter that emits the enum name, such as "Boolean", instead of its number.
		/// Reading throws NotSupportedException, so it can't deserialize JSON.
		/// </summary>
		public class PropertyTypeJsonConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof(PropertyType);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				writer.WriteValue(value.ToString());
			}
		}

		public enum PropertyType
		{
			String,
			Boolean
		}

		/// <summary>
		/// Pairs a control name with a property name. Definition and Value work only once GxControl
		/// has been set at runtime.
		/// </summary>
		public class ConfigProperty
		{
			[JsonProperty("controlName")]
			[XmlAttribute("controlName")]
			public string ControlName;

			/// <summary>
			/// A plain concatenation: ControlName "Header" and PropertyName "Class" give
			/// "HeaderClass". It is read-only and has no XML attribute, so XmlSerializer skips it
			/// and only JSON output carries it.
			/// </summary>
			[JsonProperty("controlId")]
			public string ControlId
			{
				get
				{
					return ControlName + PropertyName;
				}
			}

			[JsonProperty("propertyName")]
			[XmlAttribute("propertyName")]
			public string PropertyName;

			[JsonProperty("dataType")]
			[JsonConverter(typeof(PropertyTypeJsonConverter))]
			[XmlAttribute("dataType")]
			public PropertyType Type;

			/// <summary>
			/// Null while GxControl is null; otherwise the definition looked up by PropertyName.
			/// </summary>
			[JsonIgnore]
			[XmlIgnore]
			public PropDefinition Definition
			{
				get
				{
					return GxControl?.Properties.PropDefinitionCollection[PropertyName];
				}
			}

			[JsonIgnore]
			[XmlIgnore]
			public XmlNode ControlXml;

			[JsonIgnore]
			[XmlIgnore]
			public IGxControl GxControl;


			/// <summary>
			/// While GxControl is null the getter returns null and the setter does nothing. JSON
			/// output therefore holds the live value read from the control.
			/// </summary>
			[JsonProperty("value")]
			public string Value
			{
				get
				{
					return GxControl?.Properties.GetPropertyValueString(PropertyName);
				}
				set
				{
					GxControl?.Properties.SetPropertyValue(PropertyName, value);
				}
			}

			[JsonProperty("attributeName")]
			[XmlAttribute("attributeName")]
			public string AttributeName = "controlName";

			/// <summary>
			/// Further control/property pairs tied to this property; starts as an empty list.
			/// </summary>
			[JsonProperty("synchproperties")]
			[XmlArray("synchproperties")]
			[XmlArrayItem("synchproperty")]
			public List<SynchProperty> SyncProperties = new List<SynchProperty>();

			public class SynchProperty
			{
				/// <summary>
				/// Same naming scheme as ConfigProperty, with the control located through
				/// AttributeName.
				/// </summary>
				[XmlAttribute("controlName")]
				public string ControlName;

				public string ControlId
				{
					get
					{
						return ControlName + PropertyName;
					}
				}

				[XmlAttribute("propertyName")]
				public string PropertyName;

				[XmlAttribute("attributeName")]
				public string AttributeName = "controlName";
			}
		} // ConfigProperty


		/// <summary>
		/// Runtime-only state, left out of both XML and JSON serialization.
		/// </summary>
		[JsonIgnore]
		[XmlIgnore]
		public string ContainerClasses;

		[JsonIgnore]
		[XmlIgnore]
		public XmlNode Xml;

		/// <summary>
		/// Looks up this control by its own identifier attribute and value.
		/// </summary>
		public XmlNode GetNode(XmlNode parent)
		{
			return GetNode(parent, Identifier, IdentifierAttribute);
		}


		public static XmlNode GetNode(XmlNode parent, string attributeValue, string attributeName)
		{
			XmlNode result = parent.SelectSingleNode("//*[@" + attributeName + "=\'" + attributeValue + "\']");

			// Fallback search. Each ucw node carrying PATTERN_ELEMENT_CUSTOM_PROPERTIES has that
			// attribute parsed into Custom, and the first one reporting the name/value pair is
			// returned. The result is null when nothing matches.
			if (result == null)
			{
				// search for given node in configuration panel
				foreach (XmlNode node in parent.SelectNodes("//ucw[@PATTERN_ELEMENT_CUSTOM_PROPERTIES]"))
				{
					Custom properties = new Custom(node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value);

					if (properties.HasPropertyWithValue(attributeName, attributeValue))
					{
						result = node;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Inserts child into parent and returns child, or null when child is null. If parent's
		/// first child is a row, a new cell is created at the start or the end of that row
		/// depending on prepend, and child goes into the cell. Otherwise child goes directly into
		/// parent, or into the root element when parent is a document.
		/// </summary>
		public static XmlNode AddNode(XmlNode parent, XmlNode child, string containerClass, bool prepend)
		{
			if (child == null)
			{
				return null;
			}
			// An empty table gets a row first, so the result is table/row/cell/child and the cell
			// receives cellClass.
			if (parent.Name == "table" && !parent.HasChildNodes)
			{
				parent.AppendChild(parent.OwnerDocument.CreateElement("row"));
			}
			XmlNode target = (parent.FirstChild != null && parent.FirstChild.Name == "row") ? parent.FirstChild : parent;
			// Add cell if target is a row.
			if (target.Name == "row")
			{
				target = prepend ? target.PrependChild(parent.OwnerDocument.CreateElement("cell")) : target.AppendChild(parent.OwnerDocument.CreateElement("cell"));
			}
			// When parent is the document itself, the child goes under its root element.
			if (target is XmlDocument)
			{
				target = ((XmlDocument)target).DocumentElement;
			}

			// cellClass is set on whichever node receives child. That is the new cell, or parent
			// itself when there is no row, and an existing value is overwritten.
			if (containerClass != null)
			{
				XmlAttribute attribute = target.Attributes["cellClass"];

				if (attribute == null)
				{
					attribute = target.OwnerDocument.CreateAttribute("cellClass");
					target.Attributes.Append(attribute);
				}
				attribute.Value = containerClass;
			}

			// AppendChild throws when child belongs to a different XmlDocument, so callers must
			// create or import it into parent's document first.
			target = target.AppendChild(child);

			return target;
		}

	}

	public static class PropertyHelpers
	{
		/// <summary>
		/// Returns the panel the settings currently hold for this panel's layout type, which is not
		/// necessarily the panel passed in. An unknown type logs a warning and returns null.
		/// </summary>
		public static WebPanel GetLayoutPropertyValue(this WebPanel layoutWebPanel)
		{
			switch (layoutWebPanel.GetPropertyValue<Constants.LayoutType_Enum>("LanviRa_LayoutType"))
			{
				case Constants.LayoutType_Enum.WorkWith:
					GarroTixSettings garroTixSettingsWorkWith = GarroTixSettings.Get(layoutWebPanel.Model);
					return garroTixSettingsWorkWith.Layout.ResponsiveWorkWithLayout;

				case Constants.LayoutType_Enum.EntityManager:
					// A textblock named ComponentsSection in the form selects the
					// component-defined entity manager slot; SetLayoutPropertyValue makes the same
					// choice.
					XmlNode xmlNodeComponentsSection = layoutWebPanel.WebForm.Document.SelectSingleNode("//textblock[@controlName='ComponentsSection']");

					return xmlNodeComponentsSection != null
						? GarroTixSettings.Get(layoutWebPanel.Model).Layout.ResponsiveComponentDefinedEntityManagerLayout
						: GarroTixSettings.Get(layoutWebPanel.Model).Layout.ResponsiveEntityManagerLayout;

				case Constants.LayoutType_Enum.General:
					GarroTixSettings garroTixSettingsGeneral = GarroTixSettings.Get(layoutWebPanel.Model);
					return garroTixSettingsGeneral.Layout.ResponsiveGeneralLayout;

				case Constants.LayoutType_Enum.SubWorkWith:
					GarroTixSettings garroTixSettingsSubworkWith = GarroTixSettings.Get(layoutWebPanel.Model);
					return garroTixSettingsSubworkWith.Layout.ResponsiveSubWorkWithLayout;

				case Constants.LayoutType_Enum.TwoPaneWorkWith:
					GarroTixSettings garroTixSettingsWorkWithTwoPane = GarroTixSettings.Get(layoutWebPanel.Model);
					return garroTixSettingsWorkWithTwoPane.Layout.ResponsiveWorkWithTwoPaneLayout;

				case Constants.LayoutType_Enum.TwoPaneSubWorkWith:
					GarroTixSettings garroTixSettingsSubWorkWithTwoPane = GarroTixSettings.Get(layoutWebPanel.Model);
					return garroTixSettingsSubWorkWithTwoPane.Layout.ResponsiveSubWorkWithTwoPaneLayout;

				case Constants.LayoutType_Enum.WebPanelDesigner:
					WebPanelDesignerSettings webPanelDesignerSettings = WebPanelDesignerSettings.Get(layoutWebPanel.Model);
					// Null when no reference is set or when the referenced object isn't a
					// WebPanel.
					return webPanelDesignerSettings.ResponsiveLayoutObject?.GetKBObject(layoutWebPanel.Model) as WebPanel;

				case Constants.LayoutType_Enum.WizardLayout:
					WebPanelDesignerSettings webPanelDesignerSettingsForWizard = WebPanelDesignerSettings.Get(layoutWebPanel.Model);
					return webPanelDesignerSettingsForWizard.WizardMainLayoutWebPanel;

				case Constants.LayoutType_Enum.Prompt:
					RaltaVioSettings raltaVioSettings = RaltaVioSettings.Get(layoutWebPanel.Model);
					return raltaVioSettings.Layout.ResponsivePromptLayout;

				default:
					SELDAZOOutput.Warning("Do not know what to do with Web Layout \'" + layoutWebPanel.QualifiedNameString + "\' referenced by \'" + LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.DesignSystemCfgXmlName + "\'.");
					break;
			}

			return null;
		}

		/// <summary>
		/// Convenience overload that loads all three settings objects from the panel's model.
		/// </summary>
		public static bool SetLayoutPropertyValue(this WebPanel layoutWebPanel)
		{
			return SetLayoutPropertyValue(layoutWebPanel, GarroTixSettings.Get(layoutWebPanel.Model), WebPanelDesignerSettings.Get(layoutWebPanel.Model), RaltaVioSettings.Get(layoutWebPanel.Model));
		}

		/// <summary>
		/// Stores the panel in the slot selected by its layout type and returns true only when that
		/// slot held a different value. An unknown type returns false without a warning. The
		/// settings are changed in memory only, and nothing here saves them.
		/// </summary>
		public static bool SetLayoutPropertyValue(
			WebPanel layoutWebPanel,
			GarroTixSettings entityServicesSettings,
			WebPanelDesignerSettings designerSettings,
			RaltaVioSettings promptSettings)
		{
			bool changed = false;
			switch (layoutWebPanel.GetPropertyValue<Constants.LayoutType_Enum>("LanviRa_LayoutType"))
			{
				case Constants.LayoutType_Enum.WorkWith:
					changed = entityServicesSettings.Layout.ResponsiveWorkWithLayout != layoutWebPanel;
					if (changed)
					{
						entityServicesSettings.Layout.ResponsiveWorkWithLayout = layoutWebPanel;
					}

					break;

				case Constants.LayoutType_Enum.EntityManager:
					XmlNode xmlNodeComponentsSection = layoutWebPanel.WebForm.Document.SelectSingleNode("//textblock[@controlName='ComponentsSection']");
					if (xmlNodeComponentsSection != null)
					{
						changed = entityServicesSettings.Layout.ResponsiveComponentDefinedEntityManagerLayout != layoutWebPanel;
						if (changed)
						{
							entityServicesSettings.Layout.ResponsiveComponentDefinedEntityManagerLayout = layoutWebPanel;
						}
					}
					else
					{
						changed = entityServicesSettings.Layout.ResponsiveEntityManagerLayout != layoutWebPanel;
						if (changed)
						{
							entityServicesSettings.Layout.ResponsiveEntityManagerLayout = layoutWebPanel;
						}
					}

					break;

				case Constants.LayoutType_Enum.General:
					changed = entityServicesSettings.Layout.ResponsiveGeneralLayout != layoutWebPanel;
					if (changed)
					{
						entityServicesSettings.Layout.ResponsiveGeneralLayout = layoutWebPanel;
					}

					break;

				case Constants.LayoutType_Enum.SubWorkWith:
					changed = entityServicesSettings.Layout.ResponsiveSubWorkWithLayout != layoutWebPanel;
					if (changed)
					{
						entityServicesSettings.Layout.ResponsiveSubWorkWithLayout = layoutWebPanel;
					}

					break;

				case Constants.LayoutType_Enum.TwoPaneWorkWith:
					changed = entityServicesSettings.Layout.ResponsiveWorkWithTwoPaneLayout != layoutWebPanel;
					if (changed)
					{
						entityServicesSettings.Layout.ResponsiveWorkWithTwoPaneLayout = layoutWebPanel;
					}

					break;

				case Constants.LayoutType_Enum.TwoPaneSubWorkWith:
					changed = entityServicesSettings.Layout.ResponsiveSubWorkWithTwoPaneLayout != layoutWebPanel;
					if (changed)
					{
						entityServicesSettings.Layout.ResponsiveSubWorkWithTwoPaneLayout = layoutWebPanel;
					}

					break;

				case Constants.LayoutType_Enum.WebPanelDesigner:
					// This slot stores a KBObjectReference rather than the panel, so the
					// comparison and the assignment both wrap the panel in a new reference.
					changed = designerSettings.ResponsiveLayoutObject != new KBObjectReference(layoutWebPanel);
					if (changed)
					{
						designerSettings.ResponsiveLayoutObject = new KBObjectReference(layoutWebPanel);
					}

					break;

				case Constants.LayoutType_Enum.WizardLayout:
					changed = designerSettings.WizardMainLayoutWebPanel != layoutWebPanel;
					if (changed)
					{
						designerSettings.WizardMainLayoutWebPanel = layoutWebPanel;
					}

					break;

				case Constants.LayoutType_Enum.Prompt:
					changed = promptSettings.Layout.ResponsivePromptLayout != layoutWebPanel;
					if (changed)
					{
						promptSettings.Layout.ResponsivePromptLayout = layoutWebPanel;
					}

					break;
			}

			return changed;
		}
	}
}
