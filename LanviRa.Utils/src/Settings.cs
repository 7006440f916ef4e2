/*
 * Reads and writes typed settings sections inside a user settings XML document, with subclasses
 * deciding where that document is loaded from and saved to. A section is found by element name,
 * optionally narrowed by its Name attribute, and is turned into an object with XmlSerializer.
 * Unknown elements and attributes go first to DesignSystemCfg handlers and are otherwise reported
 * as warnings. Writing reloads the document, skips the save when the stored value equals the new
 * one, and otherwise replaces the section and saves. The nested types define the serialized shape
 * of the design system wizard state, form positions and color schemes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.ComponentModel;

using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

using LanviRa.Utils.Helpers;

namespace LanviRa.Utils
{
	public abstract class Settings
	{
		public const string PatternInstanceTemplateEditor = "PatternInstanceTemplateEditor";
		public const string DesignSystemConfigurationFormName = "DesignSystemConfiguration";
		public const string WebPanelDesignerTemplateEditor = "WebPanelDesignerTemplateEditor";
		public const string MobileDesignSystemConfigurationFormName = "MobileDesignSystemConfigurationForm";
		public const string ActivityLogItemsEditorFormName = "ActivityLogItemsEditor";

		/// <summary>
		/// Tag of the settings section, searched anywhere in the document; NameAttributeValue, when
		/// not null, narrows the search to the element whose Name attribute equals it.
		/// </summary>
		public readonly string ElementName;
		public readonly string NameAttributeValue;

        /// <summary>
        /// GetSettings and SetSettings call LoadUserSettings on every use, so each read or write
        /// works on a freshly loaded document, and SetSettings hands the changed document back to
        /// SaveUserSettings.
        /// </summary>
        public abstract XmlDocument LoadUserSettings();
		public abstract void SaveUserSettings(XmlDocument settings);

		/// <summary>
		/// Leaves NameAttributeValue null, so lookups take the first element with this tag whatever
		/// its Name attribute.
		/// </summary>
		public Settings(string elementName)
		{
			this.ElementName = elementName;
		}

		public Settings(string elementName, string nameAttributeValue) :
			this(elementName)
		{
			this.NameAttributeValue = nameAttributeValue;
		}

		public T GetSettings<T>()
		{
			return GetSettings<T>(ElementName, NameAttributeValue, LoadUserSettings());
		}
		/// <summary>
		/// Yields default(T) when the section is missing, is not an element, or fails to
		/// deserialize with InvalidOperationException, which is how XmlSerializer reports malformed
		/// input; callers get null for classes and a zeroed value for structs.
		/// </summary>
		public static T GetSettings<T>(string elementName, string nameAttributeValue, XmlDocument allSettings)
		{
			T result = default(T);

			XmlNode settingsNode = GetSettingsNode(elementName, nameAttributeValue, allSettings);
			if (settingsNode != null && settingsNode is XmlElement)
			{
				// A new serializer is built on each call, and the handlers attached to it are
				// static methods, so each handler is registered only on this one serializer.
				XmlSerializer deserializer = new XmlSerializer(typeof(T));
				deserializer.UnknownAttribute += new XmlAttributeEventHandler(Deserializer_UnknownAttribute);
				deserializer.UnknownElement += new XmlElementEventHandler(Deserializer_UnknownElement);
				try
				{
					// ReadSubtree bounds the reader to this node, so the serializer sees the
					// section element as its root and nothing after it.
					result = (T)deserializer.Deserialize(settingsNode.CreateNavigator().ReadSubtree());
				}
				catch (System.InvalidOperationException) {  }
			}
			return result;
		}

		/// <summary>
		/// DesignSystemCfg gets the first chance at the unexpected element; only when it reports
		/// false is a warning written, and deserialization then carries on past the element.
		/// </summary>
		private static void Deserializer_UnknownElement(object sender, XmlElementEventArgs e)
		{
			if (!Utils.DesignSystemCfg.DesignSystemCfg.Deserialize_UnknownElement(e))
			{
				SELDAZOOutput.Warning("Unexpected element \"" + e.Element.Name + "\" loading version settings.");
			}
		}

		private static void Deserializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
		{
			if (!Utils.DesignSystemCfg.DesignSystemCfg.Deserialize_UnknownAttribute(e))
			{
				SELDAZOOutput.Warning("Unexpected attribute " + e.Attr.Name + "=\"" + e.Attr.Value + "\" loading version settings.");
			}
		}

		/// <summary>
		/// The empty prefix and namespace pair in EmptyNamespaces, passed to Serialize, stops
		/// XmlSerializer from adding its default xsi and xsd declarations to the written root;
		/// DotNetNamespaces also maps prefix dnf to the XMLSchema-instance namespace.
		/// </summary>
		public static readonly XmlQualifiedName EmptyQualifiedName = new XmlQualifiedName("", "");
		public static readonly XmlQualifiedName DotNetFrameworkQualifiedName = new XmlQualifiedName("dnf", "http://www.w3.org/2001/XMLSchema-instance");

		public static readonly XmlSerializerNamespaces EmptyNamespaces = new XmlSerializerNamespaces(new XmlQualifiedName[] { EmptyQualifiedName });
		public static readonly XmlSerializerNamespaces DotNetNamespaces = new XmlSerializerNamespaces(new XmlQualifiedName[] { DotNetFrameworkQualifiedName, EmptyQualifiedName });
		
		/// <summary>
		/// Default struct value, so Name is null and every Position field is zero or false.
		/// </summary>
		public static readonly FormSettings EmptyFormSettings = new FormSettings();

		public void SetSettings<T>(T newValue)
		{
			SetSettings<T>(ElementName, NameAttributeValue, newValue, LoadUserSettings());
		}

		/// <summary>
		/// Finds the existing section, returns without saving when it deserializes to a value equal
		/// to newValue, and otherwise removes it. The new value is then serialized as the last
		/// child of the root, and the document is saved.
		/// </summary>
		private void SetSettings<T>(string elementName, string nameAttributeValue, T newValue, XmlDocument allSettings)
		{
			XmlNode settingsNode = GetSettingsNode(elementName, nameAttributeValue, allSettings);
			if (settingsNode != null)
			{
				T cur;
				XmlSerializer deserializer = new XmlSerializer(typeof(T));
				try
				{
					cur = (T)deserializer.Deserialize(settingsNode.CreateNavigator().ReadSubtree());
				}
				catch (System.InvalidOperationException) { cur = default(T); }

				// Types that do not override Equals compare by reference, so for them a freshly
				// deserialized copy never matches and the section is rewritten on every call;
				// structs such as FormPosition compare field by field.
				if (newValue.Equals(cur)) { return; }

				allSettings.DocumentElement.RemoveChild(settingsNode);
			}

			// Fragment conformance with no declaration lets the serializer output be inserted as
			// an element inside the existing document rather than as a standalone document;
			// OmitDuplicates drops namespace declarations already in scope.
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			settings.NamespaceHandling = NamespaceHandling.OmitDuplicates;
			settings.WriteEndDocumentOnClose = false;
			// The writer from AppendChild adds content as the last child of the document element,
			// and the nodes are committed when the using block disposes it.
			using (XmlWriter writer = XmlWriter.Create(allSettings.DocumentElement.CreateNavigator().AppendChild(), settings))
			{
				// Moves the writer out of its Start state without producing output, so Serialize
				// does not try to begin a document, which a fragment-level writer does not allow.
				writer.WriteWhitespace("");
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				serializer.Serialize(writer, newValue, EmptyNamespaces);
			}
			SaveUserSettings(allSettings);
		}
		
		public static XmlNode GetSettingsNode(string elementName, string nameAttributeValue, XmlDocument settings)
		{
			XmlNode settingsNode;
			if (nameAttributeValue != null)
				settingsNode = settings.SelectSingleNode("//" + elementName + "[@Name='" + nameAttributeValue + "']");
			else
				settingsNode = settings.SelectSingleNode("//" + elementName);
			return settingsNode;
		}

		/// <summary>
		/// XmlSerializer constructs an instance and assigns only what the XML contains, so field
		/// initializers act as defaults for absent elements, and list fields without initializers
		/// stay null.
		/// </summary>
		public class DesignSystemConfigurationWizard
		{
			[XmlAttribute("selectedThemeName")]
			public string SelectedThemeName;
			[XmlElement("actualThemeName")]
			public string ActualThemeName;
			[XmlElement("selectedMasterPageName")]
			public string SelectedMasterPageName;
			[XmlElement("selectedColorScheme")]
			public SelectedColorScheme ColorScheme;
			[XmlElement("selectedWebLayoutSetDescription")]
			public string SelectedWebLayoutSetDescription;

			[XmlElement("setDefaultTheme")]
			public bool SetDefaultTheme = true;

			[XmlElement("overwriteMasterPage")]
			public bool OverwriteMasterPage = true;
			[XmlElement("setDefaultMasterPage")]
			public bool SetDefaultMasterPage = true;

			[XmlElement("outputMasterPageName")]
			public string OutputMasterPageName = Defaults.OutputMasterPageName;
			[XmlElement("outputMasterPageDescription")]
			public string OutputMasterPageDescription = Defaults.OutputMasterPageDescription;
			
			[XmlArray("masterPageDefaults")]
			[XmlArrayItem("masterPageDefault")]
			public List<MasterPageItemValue> MasterPageDefaults;

			[XmlArray("layoutItems")]
			[XmlArrayItem("layoutItem")]
			public List<LayoutItem> LayoutElements;

			/// <summary>
			/// SavedSizes is the serialized list; SelectedSizes is a working copy built from it on
			/// first read, and Browsable(false) keeps this list out of property grids.
			/// </summary>
			[Browsable(false)]
			[XmlArray("sizableElements")]
			[XmlArrayItem("sizableElement")]
			public List<SizableElement> SavedSizes;

			[XmlAttribute("defaultBaseColor")]
			public string DefaultBaseColor;
			[XmlAttribute("defaultColorVariant")]
			public string DefaultColorVariant;

			/// <summary>
			/// Also runs on every deserialization. When a model is open and its color scheme
			/// property is not default, copies the scheme name, theme colors and theme name into
			/// this object and then resets the model property, so later constructions skip this
			/// block; values read from XML afterwards overwrite these.
			/// </summary>
			public DesignSystemConfigurationWizard()
			{
				if (Context.IsOpen && !PropertiesDefinition.ColorSchemeProperty.Instance.IsDefault(Context.Model))
				{
					// ColorScheme is a struct field, so its members are assigned in place on this
					// object's copy.
					ColorScheme.Name = PropertiesDefinition.ColorSchemeProperty.Instance.GetValue(Context.Model);
					Dictionary<string, string> themeColors = PropertiesDefinition.ThemeColorsProperty.GetColors(Context.Model);
					if (themeColors != null)
					{
						ColorScheme.ChangedColors = new List<HtmlColorMap>();
						foreach (KeyValuePair<string, string> color in themeColors)
						{
							ColorScheme.ChangedColors.Add(new HtmlColorMap(new SchemeColor
							{
								Name = color.Key,
								readHtmlColorString = color.Value
							}));
						}
					}
					KBObjectReference themeReference = PropertiesDefinition.ThemeProperty.Instance.GetValue(Context.ActiveVersion);
					if (themeReference != null)
						ActualThemeName = themeReference.GetFullQualifiedName(Context.Model);
					PropertiesDefinition.ColorSchemeProperty.Instance.Reset(Context.Model);
				}
			}

			/// <summary>
			/// Returns DesignSystem only for a design system object; a null StyleObject, a null
			/// KBObject or any other object gives Theme, and Any is never returned.
			/// </summary>
			public static AllowedStyles GetAllowedStyle(StyleObject StyleObject)
			{
				if (StyleObject?.KBObject is Artech.Genexus.Common.Objects.DesignSystem)
					return AllowedStyles.DesignSystem;
				else
					return AllowedStyles.Theme;
			}

			/// <summary>
			/// XmlSerializer cannot write a nullable value type as an attribute, so a string
			/// property carries it: null omits the attribute, an empty attribute reads back as
			/// null, and other text goes through bool.Parse, so "True" becomes true and anything
			/// but true or false fails the whole read.
			/// </summary>
			[XmlIgnore]
			public bool? EnableBaseColorSelection = true;
			[XmlAttribute("enableBaseColorSelection")]
			public string EnableBaseColorSelectionString
			{
				get
				{
					if (EnableBaseColorSelection == null)
						return null;
					else
						return EnableBaseColorSelection.ToString();
				}
				set => EnableBaseColorSelection = string.IsNullOrEmpty(value) ? default(bool?) : bool.Parse(value);
			}

			/// <summary>
			/// Same null-and-string handling as EnableBaseColorSelection.
			/// </summary>
			[XmlIgnore]
			public bool? EnableDarkModeSelection = true;
			[XmlAttribute("enableDarkModeSelection")]
			public string EnableDarkModeSelectionString
			{
				get
				{
					if (EnableDarkModeSelection == null)
						return null;
					else
						return EnableDarkModeSelection.ToString();
				}
				set => EnableDarkModeSelection = string.IsNullOrEmpty(value) ? default(bool?) : bool.Parse(value);
			}

			/// <summary>
			/// Same null-and-string handling as EnableBaseColorSelection.
			/// </summary>
			[XmlIgnore]
			public bool? EnableLanguageSelection = true;
			[XmlAttribute("enableLanguageSelection")]
			public string EnableLanguageSelectionString
			{
				get
				{
					if (EnableLanguageSelection == null)
						return null;
					else
						return EnableLanguageSelection.ToString();
				}
				set => EnableLanguageSelection = string.IsNullOrEmpty(value) ? default(bool?) : bool.Parse(value);
			}

			/// <summary>
			/// Null until SelectedSizes is first read or assigned.
			/// </summary>
			private List<SizableElement> m_SelectedSizes;

			[XmlIgnore]
			public IEnumerable<SizableElement> SelectedSizes
			{
				// On first read, each saved option value is pushed into the element's CfgProperty,
				// the saved value becoming its OldValue. The setter then copies SavedSizes with
				// Distinct, so entries that SizableElement.Equals treats as equal collapse to the
				// first, and a null SavedSizes gives an empty list.
				get
				{
					if (m_SelectedSizes == null)
					{
						if (SavedSizes != null)
						{
							foreach (SizableElement savedSize in SavedSizes)
							{
								foreach (SavedValue.PropertyVariantValue valueVariant in savedSize.OptionValues)
								{
									DesignSystemCfg.DesignSystemConfigurationPropertyValueVariant configValueVariant = savedSize.CfgProperty.GetOrAddOptionValue(valueVariant.Options.Select(o => (o.OptionName, o.OptionValueName)));
									configValueVariant.OldValue = valueVariant.Value;
									configValueVariant.CustomValue = valueVariant.CustomValue;
								}
							}
						}
						SelectedSizes = SavedSizes;
					}
					return m_SelectedSizes;
				}
				set
				{
					m_SelectedSizes = new List<SizableElement>();
					if (value != null)
						m_SelectedSizes.AddRange(value.Distinct());
				}
			}

			/// <summary>
			/// Works on m_SelectedSizes directly, so SelectedSizes must have been read or assigned
			/// beforehand.
			/// </summary>
			public void RemoveSelectedSize(SizableElement element)
			{
				m_SelectedSizes.Remove(element);
			}

			public SizableElement GetSizableElement(DesignSystemCfg.CssSelectorTypes selectorType, string selectorId, string variableId, DesignSystemCfg.CfgProperty cfgProperty)
			{
				return SelectedSizes.FirstOrDefault(x => IsSizebleElement(cfgProperty, variableId, selectorType, selectorId, x));
			}

			/// <summary>
			/// Types must agree. If cfgProperty does not treat VariableId as a CSS variable,
			/// selector type and selector name must match; otherwise elem must also be a CSS
			/// variable with the same id, both compared with EqualsIgnoreCase.
			/// </summary>
			public static bool IsSizebleElement(DesignSystemCfg.CfgProperty cfgProperty, string VariableId, DesignSystemCfg.CssSelectorTypes selectorType, string selectorId, SizableElement elem)
			{
				if (cfgProperty.Type == elem.Type)
				{
					if (!cfgProperty.IsCssVariable(VariableId))
					{
						return (selectorType == elem.SelectorType &&
							selectorId.EqualsIgnoreCase(elem.Name));
					}
					else
					{
						return (elem.CfgProperty.IsCssVariable(elem.VariableId) &&
							VariableId.EqualsIgnoreCase(elem.VariableId));
					}
				}
				return false;
			}

			/// <summary>
			/// Only the Type of cfgProperty is kept on a new element; its own CfgProperty is
			/// rebuilt lazily from these attributes.
			/// </summary>
			public SizableElement GetOrAddSizableElement(DesignSystemCfg.CssSelectorTypes selectorType, string selectorId, string variableId, DesignSystemCfg.CfgProperty cfgProperty)
			{
				SizableElement sizableElement = GetSizableElement(selectorType, selectorId, variableId, cfgProperty);
				if (sizableElement == null)
				{
					sizableElement = new SizableElement
					{
						Type = cfgProperty.Type,
						SelectorType = selectorType,
						Name = selectorId,
						VariableId = variableId
					};
					m_SelectedSizes.Add(sizableElement);
				}
				return sizableElement;
			}

			public class MasterPageItemValue
			{
				[XmlAttribute("element")]
				public string Name;
				[XmlAttribute("enabled")]
				public bool Enabled;

				/// <summary>
				/// Not serialized, so it is true again after every load.
				/// </summary>
				[XmlIgnore]
				public bool AllowedInStyle = true;


				[XmlArray("properties")]
				[XmlArrayItem("property")]
				public List<MasterPagePropertyValue> Properties = new List<MasterPagePropertyValue>();

				[Browsable(false)]
				public MasterPageItemValue() { }
				
				public MasterPageItemValue(string name) :
					this()
				{
					Name = name;
				}

				public MasterPageItemValue(string name, bool enabled) :
					this(name)
				{
					Enabled = enabled;
				}

				/// <summary>
				/// The fallback stores controlName on the old single property, so later lookups
				/// match exactly and the next save writes the control name.
				/// </summary>
				public MasterPagePropertyValue GetPropertyByName(string controlName, string propertyName)
				{
					MasterPagePropertyValue p = Properties.Find(x => (x.ControlName == controlName && x.PropertyName == propertyName));
					if (p == null && Properties.Count == 1 && Properties[0].ControlName == null && Properties[0].PropertyName == propertyName)
					{
						//In the old versions only one property per MasterPage element was stored. 
						//If there is only one item and it is for the requested propertyName, we return that property.
						Properties[0].ControlName = controlName;
						p = Properties[0];
					}
					return p;
				}

				public string GetPropertyValue(string controlName, string propertyName)
				{
					return GetPropertyByName(controlName, propertyName)?.Value;
				}
				/// <summary>
				/// Adds a property for a control and property pair that has no entry yet.
				/// </summary>
				public void SetPropertyValue(string controlName, string propertyName, string value)
				{
					MasterPagePropertyValue p = GetPropertyByName(controlName, propertyName);
					if (p == null)
					{
						p = new MasterPagePropertyValue()
						{
							ControlName = controlName,
							PropertyName = propertyName
						};
						Properties.Add(p);
					}
					p.Value = value;
				}

				/// <summary>
				/// Copies every property, but AllowedInStyle is not copied and the clone starts
				/// with true.
				/// </summary>
				public MasterPageItemValue Clone()
				{
					MasterPageItemValue clone = new MasterPageItemValue(Name, Enabled);
					foreach (MasterPagePropertyValue p in Properties)
					{
						clone.Properties.Add(p.Clone());
					}
					return clone;
				}
				public override string ToString()
				{
					return string.Format("{0}:{1}", Name, Enabled);
				}
			}

			public class MasterPagePropertyValue
			{
				[XmlAttribute("controlName")]
				public string ControlName;
				[XmlAttribute("propertyName")]
				public string PropertyName;
				[XmlAttribute("value")]
				public string Value;

				/// <summary>
				/// Joined with no separator, so Header and Visible give HeaderVisible.
				/// </summary>
				[XmlIgnore]
				public string ControlId
				{
					get { return ControlName + PropertyName; }
				}

				public MasterPagePropertyValue Clone()
				{
					return new MasterPagePropertyValue
					{
						ControlName = this.ControlName,
						PropertyName = this.PropertyName,
						Value = this.Value
					};
				}
				public override string ToString()
				{
					return this.ControlName + "-" + this.PropertyName + ":" + this.Value;
				}
			}

			[XmlInclude(typeof(SavedValue))]
			public class LayoutItem : SavedValue
			{ }

			public enum AllowedStyles
			{
				Any = 0,
				Theme = 1,
				DesignSystem = 2,
			}

			public class SizableElement : SavedValue
			{
				[XmlAttribute("type")]
				public DesignSystemCfg.CfgPropertyTypes Type;

				/// <summary>
				/// XmlSerializer's ShouldSerialize convention: the selectorType attribute is
				/// written only when it is not Element.
				/// </summary>
				public bool ShouldSerializeSelectorType()
				{
					return (SelectorType != DesignSystemCfg.CssSelectorTypes.Element);
				}
				[XmlAttribute("selectorType")]
				public DesignSystemCfg.CssSelectorTypes SelectorType;

				[XmlAttribute("variableId")]
				public string VariableId;

				[XmlAttribute("defaultValueVariableId")]
				public string DefaultValueVariableId;

				private DesignSystemCfg.CfgProperty m_cfgProperty;

				/// <summary>
				/// The getter builds the property once from the serialized attributes and caches
				/// it; the setter replaces the cache and rebuilds OptionValues from its variants,
				/// copying Value and OldValue but not CustomValue.
				/// </summary>
				[XmlIgnore]
				public DesignSystemCfg.CfgProperty CfgProperty
				{
					get
					{
						if (m_cfgProperty == null)
						{
							DesignSystemCfg.SizableItem item = new DesignSystemCfg.SizableItem
							{
								Type = this.Type,
								SelectorType = this.SelectorType,
								SelectorId = this.Name,
								VariableId = this.VariableId,
								DefaultValueVariableId = this.DefaultValueVariableId
							};
							m_cfgProperty = DesignSystemCfg.CfgProperty.Create(item);
						}
						return m_cfgProperty;
					}
					set
					{
						m_cfgProperty = value;
						OptionValues.Clear();
						foreach (DesignSystemCfg.DesignSystemConfigurationPropertyValueVariant variant in m_cfgProperty.OptionValues)
						{
							OptionValues.Add(new PropertyVariantValue
							{
								Options =
								variant.OptionValues
								.Select(t => new PropertyVariantOption { OptionName = t.Item1, OptionValueName = t.Item2 })
								.ToList(),
								Value = variant.Value,
								OldValue = variant.OldValue
							});
						}
					}
				}

				/// <summary>
				/// For each variant whose value has a mapping in cfgItem, rewrites the value and
				/// custom flag on both the config variant and the saved option with the same option
				/// combination, keeping the two in step.
				/// </summary>
				public void MapValues(DesignSystemCfg.SynchedSelector cfgItem)
				{
					foreach (DesignSystemCfg.DesignSystemConfigurationPropertyValueVariant valueVariant in CfgProperty.OptionValues)
					{
						if (cfgItem.GetMappedValue(valueVariant.Value, out DesignSystemCfg.MappedValue newValue))
						{
							valueVariant.Value = DesignSystemCfg.CfgProperty.GetValue(newValue.To, newValue.Important);
							valueVariant.CustomValue = newValue.CustomValue;
							PropertyVariantValue propertyVariantValue = OptionValues.First(o => o.IsMatch(valueVariant.OptionValues));
							propertyVariantValue.Value = valueVariant.Value;
							propertyVariantValue.CustomValue = valueVariant.CustomValue;
						}
					}
				}

				public override string ToString()
				{
					if (!CfgProperty.IsCssVariable(VariableId))
					{
						return string.Format("{0}-{1}", Name, Type);
					}
					else
					{
						return string.Format("{0}-{1}", VariableId, Type);
					}
				}

				/// <summary>
				/// Hashes only Type, which Equals also requires to match, so equal elements always
				/// share a hash and Distinct separates them with Equals.
				/// </summary>
				public override int GetHashCode()
				{
					return Type.GetHashCode();
				}
				/// <summary>
				/// Same rule as IsSizebleElement, with this element's CfgProperty deciding whether
				/// names or variable ids are compared.
				/// </summary>
				public override bool Equals(object obj)
				{
					return ((obj is SizableElement other) &&
						(Type == other.Type) &&
						(!CfgProperty.IsCssVariable(VariableId) ?
						(SelectorType == other.SelectorType &&
						Name.EqualsIgnoreCase(other.Name)) :
						(other.CfgProperty.IsCssVariable(other.VariableId) &&
						VariableId.EqualsIgnoreCase(other.VariableId))));
				}
			}

			public abstract class SavedValue
			{
				[XmlAttribute("name")]
				public string Name;
				[XmlArray("optionValues")]
				[XmlArrayItem("optionValue")]
				public virtual List<PropertyVariantValue> OptionValues { get; } = new List<PropertyVariantValue>();
				private bool m_isReadValue = false;

				/// <summary>
				/// Copies each Value into OldValue so Changed starts false, and marks the value as
				/// read so NeedsToBeSaved stays true for it; values that were never read are saved
				/// only once an option changes.
				/// </summary>
				public virtual SavedValue FixReadValues()
				{
					m_isReadValue = true;
					foreach (PropertyVariantValue option in OptionValues)
					{
						option.OldValue = option.Value;
					}
					return this;
				}

				public virtual bool NeedsToBeSaved
				{
					get
					{
						return OptionValues.Any(x => x.Changed) || m_isReadValue;
					}
				}

				public class PropertyVariantValue
				{
					[XmlArray("options")]
					[XmlArrayItem("option")]
					public List<PropertyVariantOption> Options = new List<PropertyVariantOption>
					{
						new PropertyVariantOption()
					};
					[XmlAttribute("customValue")]
					public bool CustomValue = false;
					[XmlAttribute("value")]
					public string Value;
					[XmlIgnore]
					public string OldValue;
					public bool Changed => OldValue != Value;
					/// <summary>
					/// If the first requested option name is the empty option, every variant
					/// matches. Otherwise each requested pair needs an option with that name and
					/// value name, and a missing option gives null, which fails unless the
					/// requested value name is also null.
					/// </summary>
					internal bool IsMatch((string, string)[] optionValues)
					{
						if (optionValues.First().Item1 == DesignSystemOptions.Definitions.EmptyOptions.OptionName)
							return true;
						foreach ((string optionName, string optionValueName) in optionValues)
						{
							if (Options.FirstOrDefault(o => o.OptionName == optionName)?.OptionValueName != optionValueName)
								return false;
						}
						return true;
					}
				}
				/// <summary>
				/// Leaves out the optionValues element when the list is empty.
				/// </summary>
				public bool ShouldSerializeOptionValues()
				{
					return OptionValues?.Count > 0;
				}
				public class PropertyVariantOption
				{
					[XmlAttribute("optionName")]
					public string OptionName = DesignSystemOptions.Definitions.EmptyOptions.OptionName;
					[XmlAttribute("optionValueName")]
					public string OptionValueName = DesignSystemOptions.Definitions.EmptyOptions.OptionValues[0];
				}

				/// <summary>
				/// Adds a default variant only to an empty list; otherwise returns the existing
				/// first entry, whatever its options.
				/// </summary>
				public PropertyVariantValue DefaultOptionValue()
				{
					if (OptionValues.FirstOrDefault() == null)
						OptionValues.Add(new PropertyVariantValue());
					return OptionValues.FirstOrDefault();
				}

				/// <summary>
				/// Copies only Value, and only into variants of cfgProperty with the same option
				/// combination; combinations it lacks are ignored.
				/// </summary>
				public void SetValues(DesignSystemCfg.CfgProperty cfgProperty)
				{
					foreach (PropertyVariantValue valueVariant in OptionValues)
					{
						DesignSystemCfg.DesignSystemConfigurationPropertyValueVariant variant = cfgProperty.GetOptionValue(valueVariant.Options.Select(o => (o.OptionName, o.OptionValueName)));
						if (variant != null)
						{
							variant.Value = valueVariant.Value;
						}
					}
				}
			}

			public static class Defaults
			{
				public const string OutputMasterPageName = "K2BT_MasterPage";
				public const string OutputMasterPageDescription = "LanviRa Master Page";

				public const bool SetDefaultTheme = true;
				public const bool OverwriteMasterPage = true;
				public const bool SetDefaultMasterPage = true;
			}
		}

		/// <summary>
		/// Every field is written as an attribute named after the field.
		/// </summary>
		public struct FormPosition
		{
			[XmlAttribute]
			public bool Maximized;
			[XmlAttribute]
			public bool Minimized;

			[XmlAttribute]
			public int LocationX;
			[XmlAttribute]
			public int LocationY;

			[XmlAttribute]
			public int Height;
			[XmlAttribute]
			public int Width;
		}

		public struct FormSettings
		{
			[XmlAttribute]
			public string Name;
			[XmlElement]
			public FormPosition Position;
		}

		/// <summary>
		/// A struct, so a copy taken from ColorScheme does not change the wizard's own field when
		/// modified.
		/// </summary>
		public struct SelectedColorScheme
		{
			[XmlAttribute("colorScheme")]
			public string Name;
			[XmlArray("colors")]
			[XmlArrayItem("color")]
			public List<HtmlColorMap> ChangedColors;
		}
	}
}
