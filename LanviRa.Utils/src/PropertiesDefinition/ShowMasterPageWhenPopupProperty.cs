/*
 * Defines property descriptors for objects and models, each a singleton reached through a static
 * Instance behind a private constructor. Most only fix a property name and display name, but a few
 * add encoding or parsing. Theme colors are packed into one string of key|value pairs joined by
 * ';' and saved on the model. The theme reference is parsed from an XML node into an object name
 * key. The web object kind is read and written as the raw strings "Yes", "Master" and "No" under
 * the name "WEB_COMP". Two descriptors share that name, one typed with an enum and one with a
 * string.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;
using LanviRa.Utils.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace LanviRa.Utils.PropertiesDefinition
{
	public class ShowMasterPageWhenPopupProperty : Property<bool>
	{
		private ShowMasterPageWhenPopupProperty() : base("SHOWMASTERPAGE_POPUP", "Show master page when popup")
		{
		}


		public static readonly ShowMasterPageWhenPopupProperty Instance = new ShowMasterPageWhenPopupProperty();
	}
	public class ThemeColorsProperty : Property<string>
	{
		private ThemeColorsProperty() : base("LanviRa_ThemeColors", "Theme colors")
		{
			DefaultValue = "";
			Category = "Version\\LanviRa\\Themes";
			Visible = false;
		}
		public static void SetColors(Artech.Architecture.Common.Objects.KBModel model, System.Collections.Generic.Dictionary<string, string> colors)
		{
			// Keys and values are joined as key|value and separated by ';', so {a: #fff, b: #000}
			// is stored as "a|#fff;b|#000". GetColors reads back only pairs whose text contains
			// neither separator.
			Instance.SetValue(model, string.Join(";", colors.Keys.Select(k => k + "|" + colors[k])));
			// Saves the model right away, so the new value persists without a further save by the
			// caller.
			model.Save();
		}
		public static Dictionary<string, string> GetColors(Artech.Architecture.Common.Objects.KBModel model)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			var value = Instance.GetValue(model);
			// A null, empty or whitespace value yields an empty dictionary.
			if (!string.IsNullOrWhiteSpace(value))
			{
				foreach (string line in value.Split(';'))
				{
					var parts = line.Split('|');
					// Segments without exactly one '|' are skipped. A repeated key makes Add
					// throw.
					if (parts.Length == 2)
					{
						result.Add(parts[0], parts[1]);
					}
				}
			}
			return result;
		}

		public static Artech.Common.Properties.PropDefinition PropertyDefinition => Instance.Definition;

		public static ThemeColorsProperty Instance { get; private set; } = new ThemeColorsProperty();
	}

	public class ThemeProperty : Property<ThemeWebReference>
	{
		private ThemeProperty() : base("Theme", WBP.Theme_DisplayName)
		{
		}

		public Artech.Architecture.Common.Objects.KBObjectReference GetValue(System.Xml.XmlNode node, Artech.Architecture.Common.Objects.KBModel model)
		{
			// Returns KBObjectReference.None rather than null when the node's text does not parse
			// as a name in this model.
			Artech.Architecture.Common.Objects.KBObjectNameKey nameKey = GetNameKey(node, model);
			if (nameKey != null)
				return new Artech.Architecture.Common.Objects.KBObjectReference(nameKey);

			return Artech.Architecture.Common.Objects.KBObjectReference.None;
		}

		public Artech.Architecture.Common.Objects.KBObjectNameKey GetNameKey(System.Xml.XmlNode node, Artech.Architecture.Common.Objects.KBModel model)
		{
			Artech.Architecture.Common.Objects.KBObjectNameKey nameKey;
			// Parses the node's string value against the model. A failed parse gives null to the
			// caller.
			if (Artech.Architecture.Common.Objects.KBObjectNameKey.TryParse(base.GetStringValue(node), model, out nameKey))
				return nameKey;

			return null;
		}
		
		public static Artech.Common.Properties.PropDefinition PropertyDefinition => Instance.Definition;

		public static ThemeProperty Instance { get; private set; } = new ThemeProperty();
	}
	
	public class TranslationTypeProperty : Property<string>
	{
		private TranslationTypeProperty() : base("TranslationType", MODEL.TranslationType_DisplayName)
		{
		}

		/// <summary>
		/// Translation types are stored as these plain strings, not as an enum.
		/// </summary>
		public static readonly string RunTime = "RunTime";
		public static readonly string NoTranslation = "None";
		public static readonly string Static = "Static";


		public static Artech.Common.Properties.PropDefinition PropertyDefinition => Instance.Definition;

		public static TranslationTypeProperty Instance { get; private set; } = new TranslationTypeProperty();
	}
	public class UseExternalNameProperty : Property<bool>
	{
		private UseExternalNameProperty() : base("EXTNAM", "Use external name")
		{
		}

		public override bool GetValue(Artech.Common.Properties.IPropertyBag kbobject)
		{
			// Ignores the typed base value and compares the raw stored string with "yes" through
			// EqualsIgnoreCase.
			return kbobject.GetPropertyValue<string>(Name).EqualsIgnoreCase("yes");
		}
		public static Artech.Common.Properties.PropDefinition PropertyDefinition => Instance.Definition;

		public static UseExternalNameProperty Instance { get; private set; } = new UseExternalNameProperty();
	}
	public class VersionSettingsProperty : Property<string>
	{
		private VersionSettingsProperty() : base("LanviRaVersionSettings", "LanviRa Version Settings")
		{
			Category = "item\\SELDAZO Tools";
			// Visibility depends on the file flag and is evaluated once, when the static Instance
			// is built.
			Visible = FileUtils.GetFileFlag("K2BT_ViewHiddenProperties.flag");
		}
		public static VersionSettingsProperty Instance { get; } = new VersionSettingsProperty();
	}
	public class WebFormDefaultsProperty : Property<MODEL.WebFormDefaults_Enum>
	{
		private WebFormDefaultsProperty() : base("WebFormDefaults", MODEL.WebFormDefaults_DisplayName)
		{
			// Values are handled as int even though the property is typed with the enum.
			ValuesType = typeof(int);
		}

		public static bool IsResponsive(Artech.Common.Properties.IPropertyBag properties)
		{
			// A null bag counts as not responsive. Otherwise responsive means the stored value
			// equals the enum's default, its zero value.
			return properties != null && Instance.GetValue(properties) == default(MODEL.WebFormDefaults_Enum);
		}

		public static Artech.Common.Properties.PropDefinition PropertyDefinition => Instance.Definition;

		public static WebFormDefaultsProperty Instance { get; private set; } = new WebFormDefaultsProperty();
	}

	public class WebObjectTypeProperty : Property<WBP.Type_Enum>
	{
		/// <summary>
		/// Borrows the name and display name of the string-typed descriptor, so both address the
		/// same stored value.
		/// </summary>
		private WebObjectTypeProperty() : base(ActualWebObjectTypeProperty.Instance.Name, ActualWebObjectTypeProperty.Instance.DisplayName)
		{
		}

		public static bool IsWebComponent(Artech.Common.Properties.IPropertyBag properties)
		{
			// Comparisons are exact and case-sensitive, so any other stored string, including
			// null, makes all three Is checks false.
			return ActualWebObjectTypeProperty.Instance.GetValue(properties) == "Yes";
		}
		public static void SetAsWebComponent(Artech.Common.Properties.IPropertyBag properties)
		{
			ActualWebObjectTypeProperty.Instance.SetValue(properties, "Yes");
		}

		public static bool IsMasterPage(Artech.Common.Properties.IPropertyBag properties)
		{
			return ActualWebObjectTypeProperty.Instance.GetValue(properties) == "Master";
		}
		public static void SetAsMasterPage(Artech.Common.Properties.IPropertyBag properties)
		{
			ActualWebObjectTypeProperty.Instance.SetValue(properties, "Master");
		}

		public static bool IsWebPage(Artech.Common.Properties.IPropertyBag properties)
		{
			return ActualWebObjectTypeProperty.Instance.GetValue(properties) == "No";
		}
		public static void SetAsWebPage(Artech.Common.Properties.IPropertyBag properties)
		{
			ActualWebObjectTypeProperty.Instance.SetValue(properties, "No");
		}

	}

	/// <summary>
	/// String view of WEB_COMP through which WebObjectTypeProperty's helpers read and write the raw
	/// kind values.
	/// </summary>
	class ActualWebObjectTypeProperty : Property<string>
	{
		private ActualWebObjectTypeProperty() : base("WEB_COMP", WBP.Type_DisplayName)
		{
		}

		public static ActualWebObjectTypeProperty Instance { get; private set; } = new ActualWebObjectTypeProperty();
	}

	public class WebPanelTypeProperty : Property<WBP.Type_Enum>
	{
		/// <summary>
		/// Uses the same name as ActualWebObjectTypeProperty, but is typed with WBP.Type_Enum, has
		/// value type WBP.Type_Values and defaults to WebPanel.
		/// </summary>
		private WebPanelTypeProperty() : base("WEB_COMP", WBP.Type_DisplayName)
		{
			ValuesType = typeof(WBP.Type_Values);
			DefaultValue = WBP.Type_Enum.WebPanel;
		}

		public static Artech.Common.Properties.PropDefinition PropertyDefinition => Instance.Definition;

		public static WebPanelTypeProperty Instance { get; private set; } = new WebPanelTypeProperty();
	}
}
